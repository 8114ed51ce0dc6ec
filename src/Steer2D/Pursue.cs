using UnityEngine;

namespace Steer2D
{
    /// <summary>
    /// Steers toward where the target agent is predicted to be.
    /// </summary>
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
            Vector2 targetAgent = TargetAgent.Position;

            Vector2 thisPosition = agent.Position;

            float dist = Vector2.Distance(thisPosition, targetAgent);
            // The target's MaxVelo must be non-zero. Example: dist 4 at MaxVelo 2 looks 2 s ahead.
            float time = dist / TargetAgent.MaxVelo;

            Vector2 prediction = targetAgent + TargetAgent.Velocity * time;

            Vector2 demand = (prediction - thisPosition).normalized;
            return demand;
        }
    }
}
