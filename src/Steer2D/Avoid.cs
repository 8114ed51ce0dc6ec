/*
 * Steers the agent away from colliders found in a circle placed where its current velocity would
 * carry it, either straight away from each obstacle or sideways past it. Awake chooses between a
 * single-hit query and a pooled multi-hit query, and GetVelocity runs that query. AddAvoidance
 * then adds one unit vector per obstacle to a running sum, which is normalized at the end.
 */
using System;
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/Avoid")]
    public class Avoid : SteeringBehaviour
    {
        /// <summary>
        /// Allocated only when more than one target is allowed; while it is null, GetVelocity takes
        /// the single-collider path.
        /// </summary>
        private Collider2D[] collidersPool;

        [SerializeField]
        private float radius = 1.0f;
        [SerializeField]
        private LayerMask collisionMask = ~0;

        [SerializeField, Tooltip("Optimized for 1")]
        private int maxAvoidanceTargets = 1;

        [SerializeField, Tooltip("Center of check is offseted from current by ActorVelocity * PredictionTime")]
        private float agentPredictionTime = 1.0f;
        [SerializeField]
        private float otherAgentPredictionTime = 1.0f;

        [SerializeField]
        private bool avoidToSide = true;

        public override SteeringBehaviors Type
        {
            get { return SteeringBehaviors.Avoid; }
        }


        protected override void Awake()
        {
            base.Awake();

            // A value of 0 or 1 leaves the pool null.
            if (maxAvoidanceTargets > 1)
            {
                collidersPool = new Collider2D[maxAvoidanceTargets];
            }
        }

        public override Vector2 GetVelocity()
        {
            Vector2 desiredVelocity = Vector2.zero;
            Vector2 agentPos = agent.Position;
            Vector2 agentVel = agent.Velocity;
            // With position (0,0), velocity (2,0) and prediction time 1, the check is centred at
            // (2,0).
            Vector2 predAgentPos = agentPos + agentVel * agentPredictionTime;
            int thisLayer = agent.Layer;
            // The agent's own layer is saved and replaced by GameManager.LayerIgnoreRaycast for
            // the overlap query. Each branch restores it straight after its query, before any
            // return.
            agent.Layer = GameManager.LayerIgnoreRaycast;

            if (collidersPool == null)
            {
                Collider2D obst = Physics2D.OverlapCircle(predAgentPos, radius, collisionMask);
                agent.Layer = thisLayer;
                if (obst == null)
                    return desiredVelocity;
                else
                    AddAvoidance(obst, agentPos, ref desiredVelocity);
            }
            else
            {
                // At most maxAvoidanceTargets colliders are written into the pool. A count of 0
                // leaves the sum at zero, and normalizing a zero vector gives zero.
                int listSize = Physics2D.OverlapCircleNonAlloc(predAgentPos, radius, collidersPool, collisionMask);
                agent.Layer = thisLayer;

                for (int i = 0; i < listSize; i++)
                {
                    AddAvoidance(collidersPool[i], agentPos, ref desiredVelocity);
                }
            }

            // Contributions from opposite sides can cancel, and the result is then zero rather
            // than a direction.
            return desiredVelocity.normalized;
        }

        private void AddAvoidance(Collider2D obstacle, Vector2 position, ref Vector2 desiredVelocity)
        {
            Vector2 obstaclePos = obstacle.transform.position;
            Vector2 awayDirection = position - obstaclePos;
            Vector2 awaySideDirection = Vector2.zero;

            if (avoidToSide)
            {
                if (otherAgentPredictionTime > 0)
                {
                    SteeringAgent otherAgent = obstacle.GetComponent<SteeringAgent>();
                    if (otherAgent != null && otherAgent.VelocityMag > 0.01f)
                    {
                        Vector2 otherAgentTargetPos = otherAgent.PredictPosition(otherAgentPredictionTime);
                        Vector2 to = otherAgentTargetPos - obstaclePos;
                        // This is the cross product of away with the other agent's travel. It
                        // picks whichever perpendicular of that travel has a positive dot product
                        // with away, which is the side this agent is already on. For example,
                        // other moving (1,0) with away (0,1) gives -1, so the else branch yields
                        // (0,1).
                        if (to.y * awayDirection.x - to.x * awayDirection.y > 0)
                        {
                            awaySideDirection.x = to.y;
                            awaySideDirection.y = -to.x;
                        }
                        else
                        {
                            awaySideDirection.x = -to.y;
                            awaySideDirection.y = to.x;
                        }
                    }
                }

                // Without a moving agent to pass, rotates the away direction 90° clockwise, e.g.
                // away (1,0) gives (0,-1), so the agent slides past rather than backing off.
                if (awaySideDirection == Vector2.zero)
                {
                    awaySideDirection.x = awayDirection.y;
                    awaySideDirection.y = -awayDirection.x;
                }
            }
            else
            {
                awaySideDirection = awayDirection;
            }

            // Each obstacle adds a unit vector, so near and far obstacles weigh the same.
            awaySideDirection.Normalize();
            desiredVelocity += awaySideDirection;
        }
    }
}
