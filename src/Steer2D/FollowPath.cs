using UnityEngine;

namespace Steer2D
{
    /// <summary>
    /// Heads for the points of Path in order, taking the next one once within NextPointRadius; the
    /// last point is held.
    /// </summary>
    [AddComponentMenu("Steer2D/FollowPath")]
    public class FollowPath : SteeringBehaviour
    {
        public Vector2[] Path;
        public float NextPointRadius = 0.2f;

        private int currentPoint;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.FollowPath; }
        }

        public override Vector2 GetVelocity()
        {
            if (Path == null || Path.Length == 0)
            {
                return Vector2.zero;
            }

            Vector2 thisPosition = agent.Position;
            if (currentPoint < Path.Length - 1 && Vector2.Distance(thisPosition, Path[currentPoint]) < NextPointRadius)
            {
                currentPoint++;
            }

            return (Path[currentPoint] - thisPosition).normalized;
        }
    }
}
