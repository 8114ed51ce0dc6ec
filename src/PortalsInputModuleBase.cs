using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base class for portal manager input modules.
/// </summary>
public abstract class PortalsInputModuleBase : MonoBehaviour {

	#region Editor fields
	[SerializeField]
	private float dragThreshold = 0.03f;

	[SerializeField]
	private float rotationSmoothing = 0.5f;
	#endregion

	protected PortalManager manager;

	private float previousDeltaAngle;
	private float targetAngle;
	private bool wasUnderInertia;

	protected bool wasRotatingCircle;

	/// <summary>
	/// Raises the pointer dragged event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	protected abstract void OnPointerDragged(PointerEventData eventData);

	/// <summary>
	/// Raises the pointer drad ended event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	protected abstract void OnPointerDradEnded(PointerEventData eventData);

	/// <summary>
	/// Called from PortalManager.Awake; manager must be set before any drag event can arrive.
	/// </summary>
	public virtual void Init(float radius, PortalManager manager) {
		this.manager = manager;

		targetAngle = transform.localRotation.eulerAngles.z;

		// Initialize relays:
		EventRelay.OnPointerDragged += OnPointerDragged;
		EventRelay.OnPointerDradEnded += OnPointerDradEnded;
	}

	/// <summary>
	/// Under inertia the drag rotates directly and feeds the inertial speed; otherwise it eases
	/// toward a tracked target angle.
	/// </summary>
	protected void ApplyRotation(float deltaAngleDeg) {
		ValidateAngle(ref deltaAngleDeg);

		if(manager.CurrentlyUnderInertiaEffect) {
			wasUnderInertia = true;

			// Do direct rotation if there is enough "inertia".
			transform.Rotate(0f, 0f, deltaAngleDeg);
			UpdateManagersInertialRotationSpeed(deltaAngleDeg);
		} else {
			if(wasUnderInertia) {
				wasUnderInertia = false;
				// Leaving inertia moves the target to the current rotation, so smoothing does not
				// snap back to an old angle.
				targetAngle = transform.localRotation.eulerAngles.z;
			}

			// A sudden reversal larger than dragThreshold is dropped once; the stored sign then
			// makes the next step in the same direction accepted.
			if(Mathf.Sign(previousDeltaAngle) != Mathf.Sign(deltaAngleDeg) && Mathf.Abs(deltaAngleDeg) > dragThreshold) {
				// Ignore this sudden rotation and try to go back:
				previousDeltaAngle = deltaAngleDeg;
				return;
			}

			targetAngle += deltaAngleDeg;

			// Bit shaky but simple. This must be more precise, if only it worked:
			Vector3 euler = transform.localRotation.eulerAngles;
			euler.z = Mathf.LerpAngle(euler.z, targetAngle, rotationSmoothing);

			transform.localRotation = Quaternion.Euler(euler);
			previousDeltaAngle = deltaAngleDeg;
		}
	}

	private void ValidateAngle(ref float deltaAngleDeg) {
		if(float.IsNaN(deltaAngleDeg) || float.IsInfinity(deltaAngleDeg)) {
			deltaAngleDeg = 0f;
		}
		else if(Mathf.Abs(deltaAngleDeg) > 360f) {
			// A step is limited to one full turn, so a bad input cannot spin the ring several
			// times in one step.
			deltaAngleDeg = Mathf.Sign(deltaAngleDeg) * 360f;
		}
	}

	private void UpdateManagersInertialRotationSpeed(float deltaAngleDeg) {
		// A Time.deltaTime of zero gives infinity or NaN, which the check below skips.
		float estimatedSpeed = deltaAngleDeg / Time.deltaTime;
		float estimatedSpeedModulo = Mathf.Abs(estimatedSpeed);

		// Speed only goes up here, capped at MaxInertialRotationSpeed; the decay happens in
		// PortalManager.Update.
		if(!float.IsNaN(estimatedSpeed) && !float.IsInfinity(estimatedSpeed) && estimatedSpeedModulo > Mathf.Abs(manager.InertialRotationSpeed)) {
			if(estimatedSpeedModulo > manager.MaxInertialRotationSpeed) {
				manager.SetInertialRotationSpeed(Mathf.Sign(estimatedSpeed) * manager.MaxInertialRotationSpeed);
			}
			else {
				manager.SetInertialRotationSpeed(estimatedSpeed);
			}
		}
	}
}
