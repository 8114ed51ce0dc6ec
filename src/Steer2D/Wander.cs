/*
 * Sends the agent to random points around a centre, given as a point or a transform, and picks the
 * next point on arrival. Points are drawn from a ring or a box, optionally scaled by the map
 * width. In the ring case, a turn sharper than MidPointAngleLimit inserts an intermediate point
 * that is visited first. Start picks the first point after Awake has run.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Wander")]
    public class Wander : SteeringBehaviour
    {
        public Vector2 CircleRadiusRange = new Vector2(0, 0.4f);
        [Tooltip("Height in case of box")]
        public bool UseRelativeSizeInner;
        [Tooltip("Width in case of box")]
        public bool UseRelativeSizeOuter = true;
        public Vector2 TargetOffset = Vector2.zero;
        [Tooltip("When within this radius from target point, next wander point will be generated")]
        public float ArrivalRadius = 0.5f;
        public WanderAreaShape OffsetType = WanderAreaShape.Box;
        [Tooltip("When next generated wander point is more than these degrees from current - the mid point will be generated and used")]
        public float MidPointAngleLimit = 120.0f;

        private Vector2 currentTargetOffset = Vector2.zero;

        private bool usingMidPoint = false;
        private Vector2 currentMidPoint = Vector2.zero;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Wander; }
        }

        public Vector2 TargetPoint
        {
            get { return targetPoint; }
            set
            {
                targetPoint = value;
                targetTransform = null;
            }
        }
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            GenerateNextOffset();
        }

        public override Vector2 GetVelocity()
        {
            Vector2 thisPosition = agent.Position;
            Vector2 currentCenter = GetTarget();
            // Offsets are relative to the centre, so a moving target transform carries the wander
            // points along with it.
            Vector2 demand = currentCenter + (usingMidPoint ? currentMidPoint : currentTargetOffset);
            if (Vector2.Distance(thisPosition, demand) < ArrivalRadius)
            {
                // Reaching a midpoint just switches back to the pending point; reaching the point
                // itself draws a new one.
                if (usingMidPoint)
                    usingMidPoint = false;
                else
                    GenerateNextOffset(currentTargetOffset);

                demand = currentCenter + currentTargetOffset;
            }
            return (demand - thisPosition).normalized;
        }

        public void GenerateNextOffset()
        {
            // The agent's own offset from the centre serves as the previous direction for the
            // angle test.
            GenerateNextOffset(agent.Position - GetTarget());
        }

        private void GenerateNextOffset(Vector2 previousOffset)
        {
            MapManager map = GameManager.MapManager;
            if (OffsetType == WanderAreaShape.Circle)
            {
                // Each radius is multiplied by the map width when its flag is set. For example,
                // range (0, 0.4) on a map 10 wide with only the outer flag set gives radii 0 and
                // 4.
                Vector2 minMaxRadius = new Vector2(UseRelativeSizeInner ? CircleRadiusRange.x * map.Width : CircleRadiusRange.x, UseRelativeSizeOuter ? CircleRadiusRange.y * map.Width : CircleRadiusRange.y);
                currentTargetOffset = minMaxRadius;
                Utility.RandomOnDonut(ref currentTargetOffset);
                currentTargetOffset += TargetOffset;

                previousOffset.Normalize();
                Vector2 currentTargetNormalized = currentTargetOffset.normalized;
                float angle = Utility.AngleNormalized(previousOffset, currentTargetNormalized);
                // The limit is converted to radians before the comparison.
                if (angle > MidPointAngleLimit * Mathf.Deg2Rad)
                {
                    usingMidPoint = true;
                    // The midpoint lies on the bisector of the old and new directions, at a random
                    // radius from the same range. When the two directions are exactly opposite
                    // their sum is zero, so the midpoint sits on the centre.
                    currentMidPoint = (previousOffset + currentTargetNormalized).normalized * Utility.RandomFromRange(minMaxRadius);
                }
                else
                    usingMidPoint = false;
            }
            else
            {
                // The box uses the flags the other way round: x, the width, follows
                // UseRelativeSizeOuter and y, the height, follows UseRelativeSizeInner, as the
                // tooltips say. This branch leaves usingMidPoint unchanged.
                currentTargetOffset = new Vector2(UseRelativeSizeOuter ? CircleRadiusRange.x * map.Width : CircleRadiusRange.x, UseRelativeSizeInner ? CircleRadiusRange.y * map.Width : CircleRadiusRange.y);
                Utility.RandomFromSize(ref currentTargetOffset);
                currentTargetOffset += TargetOffset;
            }
        }
    }
}
