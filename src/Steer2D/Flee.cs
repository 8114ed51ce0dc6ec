using UnityEngine;

namespace Steer2D
{
    /// <summary>
    /// Moves away from the target only while within FleeRadius. Outside it, the result is zero.
    /// </summary>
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
            Vector2 opponentPosition = Vector2.zero;

            Vector3 thisPosition = agent.Position;

            Vector3 demand = GetTarget();

            float dist = Vector3.Distance(thisPosition, demand);
            if (dist < FleeRadius)
            {
                if (SideFlee)
                {
                    // The away vector is turned 90° clockwise, e.g. (1,0) becomes (0,-1). This
                    // makes the agent circle round the target instead of backing straight off.
                    Vector3 v1 = thisPosition - demand;
                    float awayX = v1.x;
                    v1.x = v1.y;
                    v1.y = -awayX;

                    v1.Normalize();
                    return v1;
                }
                else
                    return (thisPosition - demand).normalized;

            }
            return opponentPosition;
        }

        public void SetTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            setTargetPoint(position, inScreenCoordinates);
        }
    }
}
