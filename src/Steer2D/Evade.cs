using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Evade")]
    public class Evade : SteeringBehaviour
    {
        public IMovingActor TargetAgent;
        public float FleeRadius = 1.0f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Evade; }
        }

        public override Vector2 GetVelocity()
        {
            // TargetAgent must be assigned and have a non-zero MaxVelo.
            Vector2 targetAgent = TargetAgent.Position;
            Vector2 thisPosition = agent.Position;
            float dist = Vector2.Distance(thisPosition, targetAgent);
            if (dist < FleeRadius)
            {
                // Looks ahead by the time the target needs to cover the gap. For example, dist 1
                // at MaxVelo 2 gives 0.5 s.
                float time = dist / TargetAgent.MaxVelo;
                Vector2 demand2 = targetAgent + TargetAgent.Velocity * time;
                Vector2 away2 = (thisPosition - demand2).normalized;
                return away2;
            }
            return Vector2.zero;
        }
    }
}
