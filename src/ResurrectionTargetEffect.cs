using UnityEngine;


/// <summary>
/// Pooled marker shown at the point where a casting angel is about to resurrect a unit.
/// </summary>
public class ResurrectionTargetEffect : MonoBehaviour
{
    public ResurrectionTargetEffect Reset(Vector2 position)
    {
        transform.position = position;

        return this;
    }
}
