/*
 * Counts finished special-event waves of the selected types and completes after wavesCount of
 * them. The goal is copied into ProgressMax on slot assignment. The state-change event is
 * subscribed only while the mission is incomplete. Each finished wave whose type bit is set in
 * eventTypes adds one to Progress.
 */
using UnityEngine;

public class MissionWaves : Mission
{
	[Header("Specific")]
	[SerializeField]
	private SpecialEventTypeFlags eventTypes = SpecialEventTypeFlags.Any;
	[SerializeField]
	private int wavesCount = 3;
	[SerializeField]
	[MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
	private MissionType type = MissionType.During1Session;

	public override Color MarkerColor
	{
		get
		{
			return Color.red;
		}
	}

	public override MissionType Type
	{
		get
		{
			return type;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		ProgressMax = wavesCount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnSpecialEventStateChange += OnSpecialEventStateChange;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnSpecialEventStateChange -= OnSpecialEventStateChange;
		base.StopTracking(type);
	}

	public Mission InitForAchievement(int wavesCount, MissionType type, SpecialEventTypeFlags eventTypes)
	{
		this.wavesCount = wavesCount;
		this.type = type;
		this.eventTypes = eventTypes;
		return this;
	}

	private void OnSpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time, float maxTime)
	{
		// The event type is tested as a bit: a type value of 2 maps to flag 1 << 2 = 4. Only the
		// Finished state counts, so other state changes of the same wave add nothing.
		if ((eventTypes & (SpecialEventTypeFlags)(1 << (int)eventType)) != SpecialEventTypeFlags.None && state == SpecialEventState.Finished)
		{
			if (++Progress >= ProgressMax)
			{
				MarkAsCompleted();
			}
			else
			{
				RefreshProgress();
			}
		}
	}

	private void Reset()
	{
		title = "Waves";
		description = "Handle X waves of Y special event";
	}

	public override string ToString()
	{
		// Shows All when eventTypes equals Any, and otherwise the flags' own text.
		return string.Format("{0}, event: {1}, count: {2}, type: {3}", Title, eventTypes == SpecialEventTypeFlags.Any ? "All" : eventTypes.ToString(), wavesCount, type);
	}
}
