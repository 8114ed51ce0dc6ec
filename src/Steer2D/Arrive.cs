/*
 * Produces the Arrive steering vector from the agent's distance to its target, which callers set
 * as a point or a transform.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Arrive")]
    public class Arrive : SteeringBehaviour
    {
        public float SlowRadius = 1.0f;
        public float StopRadius = 0.2f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Arrive; }
        }

        public Vector2 TargetPoint { get { return targetPoint; } }
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }

        public override Vector2 GetVelocity()
        {
            Vector2 thisPosition = agent.Position;
            Vector2 target = GetTarget();
            float dist = Vector2.Distance(thisPosition, target);
            Vector2 dirNormed = (thisPosition - target).normalized;
            // The result points from the target toward the agent. It has full length inside
            // StopRadius, is zero beyond SlowRadius, and is scaled linearly in between: StopRadius
            // 0.2, SlowRadius 1 and dist 0.6 give 0.5. The middle branch cannot run when the two
            // radii are equal, so its divisor is never zero.
            if (dist < StopRadius)
                return dirNormed;
            else if (dist < SlowRadius)
                return dirNormed * ((dist - StopRadius) / (SlowRadius - StopRadius));
            else
                return Vector2.zero;
        }

        public void SetTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            setTargetPoint(position, inScreenCoordinates);
        }
    }
}
