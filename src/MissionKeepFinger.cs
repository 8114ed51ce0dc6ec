/*
 * Completes when a pointer is held down during gameplay for at least duration seconds.
 * OnPointerDown records the start time. The hold is judged when the pointer is released during
 * gameplay, or on any game state change, so leaving gameplay while still holding also ends and
 * judges the hold.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MissionKeepFinger : Mission
{
	private float holdingStartTimeStamp;
	/// <summary>
	/// True between a pointer-down during gameplay and the next check; it prevents judging a
	/// release that had no recorded start.
	/// </summary>
	private bool holding;

	[Header("Specific")]
	[SerializeField]
	private float duration = 30f;

	public override Color MarkerColor
	{
		get
		{
			return Color.cyan;
		}
	}

	public override MissionType Type
	{
		get
		{
			return MissionType.OneEvent;
		}
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			holding = false;
			EventRelay.OnPointerDown += OnPointerDown;
			EventRelay.OnPointerUp += OnPointerUp;
			EventRelay.OnGamestateChanged += OnGamestateChanged;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnPointerDown -= OnPointerDown;
		EventRelay.OnPointerUp -= OnPointerUp;
		EventRelay.OnGamestateChanged -= OnGamestateChanged;
		base.StopTracking(type);
	}

	public Mission InitForAchievement(float duration)
	{
		this.duration = duration;
		return this;
	}

	private void OnPointerDown(PointerEventData eventData)
	{
		if (GameManager.GameState == GameState.Gameplay)
		{
			holding = true;
			holdingStartTimeStamp = Time.time;
		}
	}

	private void OnPointerUp(PointerEventData eventData)
	{
		if (GameManager.GameState == GameState.Gameplay)
		{
			CheckCompletion();
		}
	}

	private void OnGamestateChanged(GameState newGameState)
	{
		CheckCompletion();
	}

	private void CheckCompletion()
	{
		if (holding)
		{
			// Cleared first so each hold is judged once. With duration 30, a hold from time 10 to
			// 41 completes, while one released at 39 does not.
			holding = false;

			if (Time.time - holdingStartTimeStamp >= duration)
			{
				MarkAsCompleted();
			}
		}
	}

	private void Reset()
	{
		title = "Keep Finger";
		description = "Keep finger on screen for X seconds";
	}

	public override string ToString()
	{
		return string.Format("{0}, duration: {1}", Title, duration);
	}
}
