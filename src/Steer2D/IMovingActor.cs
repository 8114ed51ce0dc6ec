using UnityEngine;

namespace Steer2D
{
    /// <summary>
    /// A moving target that Evade and Pursue predict from its position and velocity.
    /// </summary>
    public interface IMovingActor
    {
        Vector2 Position { get; }
        Vector2 Velocity { get; }
        float MaxVelo { get; }
    }
}
