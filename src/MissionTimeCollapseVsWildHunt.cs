/*
 * Completes when a Wild Hunt special event finishes after at least one of its demons was removed
 * by Time Collapse, with no later event demon removed another way. demonsCount is shared by the
 * two handlers: pooling events raise or reset it. The special event handler reads it when the Wild
 * Hunt changes state and then clears it.
 */
using UnityEngine;

public class MissionTimeCollapseVsWildHunt : Mission
{
	private int demonsCount;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0.91f, 0.66f, 0.91f);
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
			EventRelay.OnEnemyPreparedForPooling += OnEnemyPreparedForPooling;
			EventRelay.OnSpecialEventStateChange += OnSpecialEventStateChange;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnEnemyPreparedForPooling -= OnEnemyPreparedForPooling;
		EventRelay.OnSpecialEventStateChange -= OnSpecialEventStateChange;
		base.StopTracking(type);
	}

	private void OnEnemyPreparedForPooling(EnemyBehaviour enemy, EnemyPoolingReason reason)
	{
		// Only demons spawned for a special event count.
		if (enemy.Type == EnemyType.Demon && enemy.SpawnPurpose == EnemySpawnPurpose.SpecialEvent)
		{
			if ((reason & EnemyPoolingReason.WithTimeCollapse) != 0)
			{
				demonsCount++;
			}
			else
			{
				// A demon removed any other way cancels the count built up so far.
				demonsCount = 0;
			}
		}
	}

	private void OnSpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time, float maxTime)
	{
		if (eventType != SpecialEventType.WildHunt)
		{
			return;
		}

		if (state == SpecialEventState.Finished && demonsCount > 0)
		{
			MarkAsCompleted();
		}
		// Cleared on every Wild Hunt state change, so a count never carries from one hunt into the
		// next.
		demonsCount = 0;
	}

	private void Reset()
	{
		title = "Time Collapse Vs Wild Hunt";
		description = "Destroy Wild Hunt with Time Collapse";
	}

	public override string ToString()
	{
		return title;
	}
}
