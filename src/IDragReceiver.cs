using UnityEngine;

/// <summary>
/// Takes a dragged UI item; returns true when the drop is accepted.
/// </summary>
public interface IDragReceiver
{
    bool Push(GameObject go);
}
