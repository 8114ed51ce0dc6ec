/*
 * Heads for where another moving actor will be, looking ahead by the time it would need to cover
 * the current gap.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Pursue")]
    public class Pursue : SteeringBehaviour
    {
        public IMovingActor TargetAgent;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Pursue; }
        }

        public override Vector2 GetVelocity()
        {
            Vector2 targetPosition = TargetAgent.Position;

            Vector2 thisPosition = agent.Position;

            float dist = Vector2.Distance(thisPosition, targetPosition);
            // With dist 4 and a target MaxVelo of 2, the look-ahead is 2 s along the target's
            // velocity.
            float time = dist / TargetAgent.MaxVelo;

            Vector2 prediction = targetPosition + TargetAgent.Velocity * time;

            return (prediction - thisPosition).normalized;
        }
    }
}
