/*
 * Completes once every animation of each animated character has been watched: 3 characters with 3
 * animations each. Each character and animation pair maps to one bit of watchedAnimationsMask,
 * which is the value saved. Progress is the number of set bits. AssignToSlot restores the mask
 * from the saved Progress and recomputes the count. The played-animation handler counts a pair
 * only the first time it is seen.
 */
using UnityEngine;

public class MissionWatchAllAnimations : Mission
{
	private const int ANIMATED_CHARACTERS = 3;
	private const int ANIMATIONS_PER_CHARACTER = 3;

	private const int TOTAL_ANIMATIONS = ANIMATED_CHARACTERS * ANIMATIONS_PER_CHARACTER;

	private int watchedAnimationsMask;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0.23f, 0.44f, 11f);
		}
	}

	public override MissionType Type
	{
		get
		{
			return MissionType.Persistent;
		}
	}

	public override MissionTrackingType TrackingType
	{
		get
		{
			return MissionTrackingType.Global;
		}
	}

	public override AchievementMissionType AchievementType
	{
		get
		{
			return AchievementMissionType.AbsoluteHidden;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		ProgressMax = TOTAL_ANIMATIONS;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
		if (!IsCompleted)
		{
			watchedAnimationsMask = (int)Progress;
			// Converts the restored mask into a count; a mask with 4 bits set gives Progress 4.
			Progress = Utility.GetHammingWeight(watchedAnimationsMask);

			// A restored mask with all 9 bits already set completes here.
			IsCompleted = Progress >= ProgressMax;
		}
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnCharacterAnimationPlayed += OnCharacterAnimationPlayed;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnCharacterAnimationPlayed -= OnCharacterAnimationPlayed;
		base.StopTracking(type);
	}

	public override void SavePersistent()
	{
		PlayerProfile.SaveLong(PersistentIdStr, watchedAnimationsMask);
	}

	private void OnCharacterAnimationPlayed(int characterIdx, int animationIdx)
	{
		// The bit index is characterIdx * 3 + animationIdx, since multiplication binds tighter
		// than the shift; character 2, animation 1 sets bit 7.
		int flag = 1 << characterIdx * ANIMATIONS_PER_CHARACTER + animationIdx;
		// Replays of an animation already watched are ignored.
		if ((flag & watchedAnimationsMask) == 0)
		{
			watchedAnimationsMask |= flag;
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
		title = "Curiosity";
		description = "Watch all character animations in main menu";
	}

	public override string ToString()
	{
		return Title;
	}
}
