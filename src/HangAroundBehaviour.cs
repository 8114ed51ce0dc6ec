/*
 * Moves an object around inside a rectangle that is fixed once in Awake from its starting position
 * plus initialBoundsOffset. Each frame it spins about the world Z axis and moves along
 * currentDirection, which slowly turns while the object is inside. On the frame it leaves, it aims
 * at a random point inside and reverses its spin.
 */
using UnityEngine;

public class HangAroundBehaviour : MonoBehaviour {

	#region Cached variables
	Transform tr;
	#endregion

	#region Parameters
	[SerializeField] float rotationSpeed = 1.0f;
	[SerializeField] float movementSpeed = 1.0f;
	[SerializeField] float directionRotationSpeed = 1.0f;

	[SerializeField, Header("Bounds")] Vector2 bounds;
	[SerializeField] Vector2 initialBoundsOffset;
	#endregion

	#region Overall variables
	bool inBounds;
	Vector2 currentDirection;

	/// <summary>
	/// Each range is stored as (min, max); e.g. center x 2 with bounds.x 4 gives horizontalBounds
	/// (0, 4).
	/// </summary>
	Vector2 horizontalBounds;
	Vector2 verticalBounds;
	#endregion

	#region Init

	void Awake() {
		tr = transform;

		currentDirection = new Vector2(Random.value - 0.5f, Random.value - 0.5f).normalized;

		Vector2 boundsCenter = (Vector2)transform.position + initialBoundsOffset;
		horizontalBounds = new Vector2(boundsCenter.x - bounds.x * 0.5f, boundsCenter.x + bounds.x * 0.5f);
		verticalBounds = new Vector2(boundsCenter.y - bounds.y * 0.5f, boundsCenter.y + bounds.y * 0.5f);
	}

	#endregion

	#region Update

	void Update() {
		float dt = Time.deltaTime;

		tr.Rotate(0, 0, rotationSpeed * dt, Space.World);

		Vector2 movingDelta = currentDirection * (dt * movementSpeed);
		tr.Translate(movingDelta.x, movingDelta.y, 0, Space.World);

		Vector2 currentPostion = tr.localPosition;
		bool isInBounds = Utility.CheckInBounds(currentPostion, horizontalBounds, verticalBounds);

		if (isInBounds) {
			// The turn is directionRotationSpeed degrees per second, converted to radians for this
			// frame.
			currentDirection = Utility.Rotate(currentDirection, directionRotationSpeed * Mathf.Deg2Rad * dt);
		}
		else if (inBounds) {
			TargetRandomInnerPosition(currentPostion);
		}

		inBounds = isInBounds;
	}

	void TargetRandomInnerPosition(Vector2 currentPosition) {

		currentDirection.x = Utility.RandomFromRange(horizontalBounds) - currentPosition.x;
		currentDirection.y = Utility.RandomFromRange(verticalBounds) - currentPosition.y;
		currentDirection.Normalize();

		// Reversing the sign flips the spin at each exit.
		rotationSpeed = -rotationSpeed;
	}

	#endregion
}
