/*
 * Pushes the agent away from a point or transform when it is closer than FleeRadius, either
 * straight back or sideways.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Flee")]
    public class Flee : SteeringBehaviour
    {
        public float FleeRadius = 1.0f;
        public bool SideFlee = true;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Flee; }
        }

        public Vector2 TargetPoint { get { return targetPoint; } }
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }

        public override Vector2 GetVelocity()
        {
            // Converting Vector2 to Vector3 leaves z at zero, so the distance below stays planar.
            // The Vector3 results convert back to Vector2 on return by dropping z.
            Vector3 thisPosition = agent.Position;

            Vector3 target = GetTarget();

            float dist = Vector3.Distance(thisPosition, target);
            if (dist < FleeRadius)
            {
                if (SideFlee)
                {
                    // Side flee rotates the away vector clockwise, so (0,1) becomes (1,0) and the
                    // agent moves across rather than back. Inside the radius the result has unit
                    // length in both modes.
                    Vector3 away = thisPosition - target;
                    float awayX = away.x;
                    away.x = away.y;
                    away.y = -awayX;

                    away.Normalize();
                    return away;
                }
                else
                    return (thisPosition - target).normalized;

            }
            return Vector2.zero;
        }

        public void SetTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            setTargetPoint(position, inScreenCoordinates);
        }
    }
}
