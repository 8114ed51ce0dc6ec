/*
 * Tracks score toward targetScore. In During1Gameplay mode it uses the latest score of one game;
 * in During1Session and Persistent modes it sums score increments over several games.
 * scoreProgress holds the fractional running value, and Progress gets its truncated whole part
 * after every change. AssignToSlot seeds scoreProgress from the Progress left by the base call and
 * checks completion at once, so a restored total that already meets the goal completes.
 */
using UnityEngine;

public class MissionScore : Mission
{
	[Tooltip("If not During1Gameplay - score is counted accumulative during session or persistently")]
	[SerializeField]
	[MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
	private MissionType type;

	/// <summary>
	/// Kept as a double so fractional increments add up before truncation; for example, three
	/// increments of 0.5 make Progress 1.
	/// </summary>
	private double scoreProgress;

	[Header("Specific")]
	[SerializeField]
	private long targetScore = 500L;

	public override Color MarkerColor
	{
		get
		{
			return Color.yellow;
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
		ProgressMax = targetScore;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);

		if (!IsCompleted)
		{
			scoreProgress = Progress;
			CheckCompleted();
		}
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnScoreChanged += OnScoreChanged;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnScoreChanged -= OnScoreChanged;
		// Per-game progress is dropped when tracking stops before completion.
		if (this.type == MissionType.During1Gameplay && !IsCompleted)
		{
			scoreProgress = 0.0;
		}
		base.StopTracking(type);
	}

	public override void ClearProgressPersistent(long amount)
	{
		scoreProgress -= amount;
		// Clamped at zero, so clearing more than was earned never leaves a negative total.
		if (scoreProgress < 0.0)
		{
				scoreProgress = 0.0;
		}

		// The base call takes the amount off Progress again, leaving the reduced running total.
		Progress = (long)scoreProgress + amount;
		base.ClearProgressPersistent(amount);
	}

	public Mission InitForAchievement(long targetScore, MissionType type)
	{
		this.targetScore = targetScore;
		this.type = type;

		return this;
	}

	private void CheckCompleted()
	{
		// Compares against targetScore rather than ProgressMax; AssignToSlot sets both to the same
		// value.
		if (Progress >= targetScore)
		{
			MarkAsCompleted();
		}
		else
		{
			RefreshProgress();
		}
	}

	private void OnScoreChanged(long newScore, double increment)
	{
		if (type == MissionType.During1Session || type == MissionType.Persistent)
		{
			scoreProgress += increment;
		}
		else
		{
			// In per-game mode the current score replaces the progress instead of adding to it.
			scoreProgress = newScore;
		}
		Progress = (long)scoreProgress;

		CheckCompleted();
	}

	private void Reset()
	{
		title = "Score";
		description = "Get X score during 1 game";
	}

	public override string ToString()
	{
		return string.Format("{0}, score: {1}, type: {2}", Title, targetScore, type);
	}

}
