using UnityEngine;

/// <summary>
/// Marks a serialized field that must be assigned in the editor; it has no effect at run time.
/// </summary>
public class NonNullAttribute : PropertyAttribute {
}
