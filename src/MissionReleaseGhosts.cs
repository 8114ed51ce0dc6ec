/*
 * Counts ghost spawns and completes after targetGhostsCount of them. The goal is copied into
 * ProgressMax when the mission is assigned to a slot. The spawn event is subscribed only while the
 * mission is incomplete. Each ghost spawn adds one to Progress, refreshing the display until the
 * goal is reached.
 */
using UnityEngine;

public class MissionReleaseGhosts : Mission
{
	[SerializeField]
	[MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
	private MissionType type;

	[Header("Specific")]
	[SerializeField]
	private int targetGhostsCount = 20;

	public override Color MarkerColor
	{
		get
		{
			return Color.grey;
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
		// Assigned before the base call so the goal is in place when the base method runs.
		ProgressMax = targetGhostsCount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnEnemySpawned += OnEnemySpawned;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnEnemySpawned -= OnEnemySpawned;
		base.StopTracking(type);
	}

	public Mission InitForAchievement(int targetGhostsCount, MissionType type)
	{
		this.targetGhostsCount = targetGhostsCount;
		this.type = type;
		return this;
	}

	private void OnEnemySpawned(EnemyType type)
	{
		if (type == EnemyType.Ghost)
		{
			// The pre-increment compares the new count, so with a goal of 20 the 20th ghost
			// completes the mission.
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
		title = "Release ghosts";
		description = "Release X ghosts";
	}

	public override string ToString()
	{
		return string.Format("{0}, count: {1}, type: {2}", Title, targetGhostsCount, type);
	}

}
