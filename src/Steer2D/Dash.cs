/*
 * Steers the agent straight at a point or transform with a boosted length, and reports whether it
 * is within a given distance of that target.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Dash")]
    public class Dash : SteeringBehaviour
    {
        public float MaxVelocityMultiplier = 3f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Dash; }
        }

        public float MaxVelocity
        {
            get { return agent.MaxVelo * MaxVelocityMultiplier; }
        }

        public Vector2 TargetPoint
        {
            get { return targetPoint; }
            set
            {
                targetPoint = value;
                // Setting a point also clears any stored transform, so only the point remains set.
                targetTransform = null;
            }
        }
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }


        public override Vector2 GetVelocity()
        {
            Vector2 targ = GetTarget();
            // The unit direction is scaled by MaxVelocityMultiplier, so the vector is longer than
            // one. SteeringAgent clamps the weighted sum of all behaviours to length one before
            // applying speed.
            Vector2 desiredVelocity = (targ - agent.Position).normalized * MaxVelocityMultiplier;
            return desiredVelocity;
        }

        public void SetTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            setTargetPoint(position, inScreenCoordinates);
        }

        public bool IsNearTarget(float precision)
        {
            // The comparison is strict, so a distance exactly equal to precision is not near.
            return Vector2.Distance(GetTarget(), agent.Position) < precision;
        }
    }
}
