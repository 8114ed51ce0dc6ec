/*
 * Steers the agent toward a point or transform, easing off inside ArrivalRadius, and reports
 * whether it is within a given distance of the target.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Seek")]
    public class Seek : SteeringBehaviour
    {
        public float ArrivalRadius = 1.0f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Seek; }
        }

        public Vector2 TargetPoint { get { return targetPoint; } }
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }

        public override Vector2 GetVelocity()
        {
            Vector2 targ = GetTarget();
            Vector2 desiredVelocity = targ - agent.Position;
            float dist = desiredVelocity.magnitude;
            // Full strength outside the radius and linear inside it: ArrivalRadius 1 and dist 0.25
            // give 0.25, falling to zero at the target.
            float multiplier = dist > ArrivalRadius ? 1 : dist / ArrivalRadius;

            // Dividing by dist gives a unit direction before the multiplier; on the target itself
            // there is no direction to go.
            return dist > 0 ? desiredVelocity / dist * multiplier : Vector2.zero;
        }

        public void SetTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            setTargetPoint(position, inScreenCoordinates);
        }

        public bool IsNearTarget(float precision)
        {
            // The comparison is strict, so a distance exactly equal to precision does not count.
            return Vector2.Distance(GetTarget(), agent.Position) < precision;
        }
    }
}
