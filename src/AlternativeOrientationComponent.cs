using UnityEngine;

/// <summary>
/// This component is used by OtientationManager to determine with which GameObjects it should work
/// </summary>
public class AlternativeOrientationComponent : MonoBehaviour
{
}
