/*
 * Blends every enabled steering behaviour on the same GameObject into one velocity and drives a
 * Rigidbody2D with it during gameplay. Awake collects the behaviours, passes the None mask to
 * each, and caches one reference per behaviour type. Update sums weighted behaviour vectors into
 * Velocity each frame. FixedUpdate applies that velocity, scaled by two static factors, to the
 * body and turns the body toward its motion. Behaviours read Position, Velocity, MaxVelo and Layer
 * back from this agent.
 */
using UnityEngine;

namespace Steer2D
{
    [AddComponentMenu("Steer2D/SteeringAgent")]
    public class SteeringAgent : MonoBehaviour, IMovingActor
    {
        private Vector2 currentVelocity = Vector2.zero;
        private float currentVelocityMag;

        private GameObject go;

        [SerializeField]
        private float maxVelocity = 1f;
        [SerializeField]
        private bool rotateSprite = true;
        [SerializeField]
        private float rotationSpeedScale = 1f;

        private Rigidbody2D body;

        private SteeringBehaviour[] allBehaviors;

        /// <summary>
        /// These are static, so all agents share them. Their product scales both body velocity and
        /// turn rate, and every agent's Awake resets both to 1.
        /// </summary>
        public static float GlobalVelocityScaleSlot1 = 1.0f;
        public static float GlobalVelocityScaleSlot2 = 1.0f;

        public Arrive Arrive { get; private set; }
        public Evade Evade { get; private set; }
        public Flee Flee { get; private set; }
        public FollowPath FollowPath { get; private set; }
        public Pursue Pursue { get; private set; }
        public Seek Seek { get; private set; }
        public Dash Dash { get; private set; }
        public Avoid Avoid { get; private set; }
        public Wander Wander { get; private set; }
        public FollowParametricCurve FollowParametricCurve { get; private set; }

        public Rigidbody2D Body { get { return body; } }
        public Vector2 OldPosition { get; private set; }
        public float OldDistanceSqr { get; private set; }

        public Vector2 Position { get { return body.position; } }
        /// <summary>
        /// The setter keeps the cached magnitude in step, so callers such as Avoid can read
        /// VelocityMag cheaply.
        /// </summary>
        public Vector2 Velocity { get { return currentVelocity; } set { currentVelocity = value; currentVelocityMag = value.magnitude; } }
        public float VelocityMag { get { return currentVelocityMag; } }
        public float MaxVelo
        {
            get
            {
                // maxVelocity 1 with an enabled Dash whose multiplier is 3 gives 3.
                return Dash != null && Dash.enabled ? maxVelocity * Dash.MaxVelocityMultiplier : maxVelocity;
            }
        }
        public int Layer { get { return go.layer; } set { go.layer = value; } }

        private void Awake()
        {
            go = gameObject;
            body = GetComponent<Rigidbody2D>();

            allBehaviors = GetComponents<SteeringBehaviour>();
            ChangeEnabledBehaviors(SteeringBehaviors.None);

            // Each of these is null when its component is absent from the GameObject.
            Arrive = GetComponent<Arrive>();
            Evade = GetComponent<Evade>();
            Flee = GetComponent<Flee>();
            FollowPath = GetComponent<FollowPath>();
            Pursue = GetComponent<Pursue>();
            Seek = GetComponent<Seek>();
            Dash = GetComponent<Dash>();
            Avoid = GetComponent<Avoid>();
            Wander = GetComponent<Wander>();
            FollowParametricCurve = GetComponent<FollowParametricCurve>();

            GlobalVelocityScaleSlot1 = 1.0f;
            GlobalVelocityScaleSlot2 = 1.0f;
        }

        private void OnDisable()
        {
            OldPosition = Vector2.zero;
            OldDistanceSqr = 0;
        }

        private void Update()
        {
            if (GameManager.GameState != GameState.Gameplay)
                return;

            // Records the position, and its squared distance from the origin, before this frame's
            // steering.
            OldPosition = Position;
            OldDistanceSqr = OldPosition.sqrMagnitude;

            Vector2 demand = Vector2.zero;

            int sbCount = allBehaviors.Length;
            for (int i = 0; i < sbCount; i++)
            {
                SteeringBehaviour behavior = allBehaviors[i];
                if (!behavior.enabled)
                    continue;

                demand += behavior.GetVelocity() * behavior.Weight;
            }

            // Clamping the weighted sum to length one caps speed at MaxVelo. Seek (1,0) and Avoid
            // (0,1) at weight 1 sum to (1,1), which becomes about (0.71,0.71) times MaxVelo.
            Velocity = Vector2.ClampMagnitude(demand, 1.0f) * MaxVelo;
        }

        private void FixedUpdate()
        {
            if (GameManager.GameState != GameState.Gameplay)
                return;

            float globalScale = GlobalVelocityScaleSlot1 * GlobalVelocityScaleSlot2;
            // Velocity is computed once per rendered frame in Update and applied here once per
            // physics step.
            body.velocity = Velocity * globalScale;

            if (rotateSprite)
            {
                //Rotate sprite
                float currentVelocityAbsX = Mathf.Abs(currentVelocity.x);
                float currentVelocityAbsY = Mathf.Abs(currentVelocity.y);
                //Too small velocity
                if (currentVelocityAbsX < 0.0001f && currentVelocityAbsY < 0.0001f)
                {
                    // Below this threshold the heading is undefined, so the current rotation is
                    // kept.
                    return;
                }

                // Subtracting 90 degrees aligns the sprite's up axis with the motion, so velocity
                // (0,1) gives an angle of 0.
                float angle = Mathf.Atan2(currentVelocity.y, currentVelocity.x) - Mathf.PI * 0.5f;
                body.MoveRotation(Mathf.LerpAngle(body.rotation, angle * Mathf.Rad2Deg, Time.fixedDeltaTime * globalScale * rotationSpeedScale));
            }
        }

        public void SlowDown(float smoothness)
        {
            // During gameplay, the next FixedUpdate overwrites the body velocity with Velocity
            // again.
            body.velocity = Vector2.Lerp(body.velocity, Vector2.zero, smoothness);
        }

        public Vector2 PredictPosition(float time)
        {
            return Position + Velocity * time;
        }

        public void ChangeEnabledBehaviors(SteeringBehaviors newMask)
        {
            int behCount = allBehaviors.Length;
            for (int i = 0; i < behCount; i++)
            {
                allBehaviors[i].CheckEnabled(newMask);
            }
        }
    }
}
