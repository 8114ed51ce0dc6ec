using System;

namespace Steer2D
{
    /// <summary>
    /// One bit per steering behaviour; a mask of them enables behaviours on an agent.
    /// </summary>
    [Flags]
    public enum SteeringBehaviors
    {
        None = 0,
        Seek = 1 << 0,
        Avoid = 1 << 1,
        Wander = 1 << 2,
        Flee = 1 << 3,
        Evade = 1 << 4,
        Pursue = 1 << 5,
        Dash = 1 << 6,
        Arrive = 1 << 7,
        FollowParametricCurve = 1 << 8,
        FollowPath = 1 << 9
    }
}
