/*
 * Moves the agent along a curve given as a function from a parameter t to a point. ParametricCurve
 * holds that function plus a length, which is either sampled or supplied. FollowParametricCurve
 * keeps a current t and a target point on the curve. Each GetVelocity advances t by about one
 * frame of travel once the agent is near the target or has passed it. SetCurve must run first:
 * until then the length is zero, and GetVelocity logs an error and returns zero.
 */
using UnityEngine;

namespace Steer2D
{
    public struct ParametricCurve
    {
        public ParametricCurve(System.Func<float, Vector2> getPoint, int lengthSamples)
        {
            this.getPoint = getPoint;
            Length = GetLength(getPoint, lengthSamples);
        }

        public ParametricCurve(System.Func<float, Vector2> getPoint, float length)
        {
            this.getPoint = getPoint;
            Length = length;
        }

        private System.Func<float, Vector2> getPoint;
        public float Length { get; private set; }

        /// <summary>
        /// Let d = target - old. Then c equals the squared length of d, and v1 equals minus the dot
        /// product of d with (current - target). The test is therefore true when the current
        /// position lies past the target along the old-to-target direction. If old equals target, c
        /// is zero and the test is false.
        /// </summary>
        public bool CheckHalfSpaceReach(Vector2 currentPosition, Vector2 targetPosition, Vector2 oldTargetPosition)
        {
            float a = oldTargetPosition.y - targetPosition.y;
            float b = targetPosition.x - oldTargetPosition.x;
            float c = -b * (oldTargetPosition.x - targetPosition.x) + a * (oldTargetPosition.y - targetPosition.y);
            float v1 = -b * (currentPosition.x - targetPosition.x) + a * (currentPosition.y - targetPosition.y);

            return c * v1 < 0;
        }

        public Vector2 GetPoint(float t)
        {
            return getPoint(t);
        }

        public static float GetLength(System.Func<float, Vector2> getPoint, int lengthSamples)
        {
            float length = 0;
            float t = 0;
            // Samples t in even steps from 0 to 1 and sums the chord lengths; 3 samples use t = 0,
            // 0.5 and 1. At least two samples are needed for any step to exist.
            float scale = 1.0f / (lengthSamples - 1);
            Vector2 oldPos = getPoint(0);
            Vector2 pos;
            for (int i = 1; i < lengthSamples; i++)
            {
                //Get curve position at time t
                pos = getPoint(t += scale);
                length += Mathf.Sqrt((pos.x - oldPos.x) * (pos.x - oldPos.x) + (pos.y - oldPos.y) * (pos.y - oldPos.y));
                oldPos = pos;
            }
            return length;
        }
    }

    [AddComponentMenu("Steer2D/FollowParametricCurve")]
    public class FollowParametricCurve : SteeringBehaviour
    {
        private ParametricCurve curve;
        private float currentT;
        private Vector2 oldTarget;

        [SerializeField]
        private float minDistanceForNextSample = 0.2f;
        [SerializeField]
        private float forwardTimeScale = 1.0f;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.FollowParametricCurve; }
        }

        public override Vector2 GetVelocity()
        {
            if (curve.Length == 0f)
            {
                Logger.LogError("Tried to get velocity in FollowParametricCurve but no curve is set", this);
                return Vector2.zero;
            }

            Vector2 thisPosition = agent.Position;

            if (Vector2.Distance(thisPosition, targetPoint) < minDistanceForNextSample || curve.CheckHalfSpaceReach(thisPosition, targetPoint, oldTarget))
            {
                oldTarget = targetPoint;
                // Converts one frame of travel into a parameter step: MaxVelo 2, deltaTime 0.02,
                // scale 1 and length 10 add 0.004. At most one step is taken per call. currentT
                // has no upper bound, so values past 1 are passed to the supplied function.
                currentT += agent.MaxVelo * Time.deltaTime * forwardTimeScale / curve.Length;
                targetPoint = curve.GetPoint(currentT);
            }

            return (targetPoint - thisPosition).normalized;
        }

        public void SetCurve(ParametricCurve curve, float initialT)
        {
            this.curve = curve;
            currentT = initialT;
            targetPoint = curve.GetPoint(initialT);
            // Setting oldTarget equal to the target keeps the half-space test false until the
            // first advance, so only the distance check can start the motion.
            oldTarget = targetPoint;
        }
    }
}
