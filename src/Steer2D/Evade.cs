/*
 * Flees from another moving actor's predicted position while that actor is within FleeRadius;
 * otherwise contributes nothing.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Evade")]
    public class Evade : SteeringBehaviour
    {
        /// <summary>
        /// Must be assigned from code before GetVelocity runs, since it is read without a null
        /// check.
        /// </summary>
        public IMovingActor TargetAgent;
        public float FleeRadius = 1.0f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Evade; }
        }

        public override Vector2 GetVelocity()
        {
            Vector2 targetPosition = TargetAgent.Position;
            Vector2 thisPosition = agent.Position;
            float dist = Vector2.Distance(thisPosition, targetPosition);
            if (dist < FleeRadius)
            {
                // Looks ahead by the time the target would need to cover the gap: dist 0.5 and
                // MaxVelo 2 give 0.25 s.
                float time = dist / TargetAgent.MaxVelo;
                Vector2 prediction = targetPosition + TargetAgent.Velocity * time;
                return (thisPosition - prediction).normalized;
            }
            return Vector2.zero;
        }
    }
}
