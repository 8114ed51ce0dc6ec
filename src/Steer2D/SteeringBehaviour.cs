using UnityEngine;
namespace Steer2D
{
    [RequireComponent(typeof(SteeringAgent))]
    public abstract class SteeringBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The weight of this SteeringBehaviour. Influences the final sum of SteeringBehaviours' output.
        /// </summary>
        public float Weight = 1;

        /// <summary>
        /// If set, this point will be targeted if no target transform is set
        /// </summary>
        protected Vector2 targetPoint = Vector2.zero;

        /// <summary>
        /// Used to track targets
        /// </summary>
        protected Transform targetTransform;

        protected SteeringAgent agent;

        /// <summary>
        /// Determines what type of behaviour this is.
        /// </summary>
        public abstract SteeringBehaviors Type { get; }

        /// <summary>
        /// If targetPoint is in screen coordinates, true
        /// </summary>
        protected bool isInScreenCoords = false; 

        /// <summary>
        /// Calculates and returns the corresponding velocity
        /// </summary>
        public abstract Vector2 GetVelocity();

        protected virtual void Awake()
        {
            agent = GetComponent<SteeringAgent>();
        }

        public void CheckEnabled(SteeringBehaviors mask)
        {
            // Enabled when Type shares any bit with mask; a zero mask disables every behaviour.
            enabled = (Type & mask) != 0;
        }

        protected Vector2 GetTarget()
        {
            // A followed transform wins over targetPoint, and a destroyed one compares equal to
            // null. Screen proportions are converted on every call; z is dropped.
            return (targetTransform == null) ? (
                (isInScreenCoords) ? GameManager.MapManager.ScreenPercentageToWorld(targetPoint) : targetPoint) : 
                (Vector2)targetTransform.position;
        }

        protected void setTargetPoint(Vector2 position, bool inScreenCoordinates)
        {
            targetPoint = position;
            // Cleared because a set transform always takes precedence in GetTarget, so the new
            // point would otherwise be ignored.
            targetTransform = null;
            isInScreenCoords = inScreenCoordinates;
        }
    }
}
