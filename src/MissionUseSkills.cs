/*
 * Completes when skills are used: any one skill when singleSkill is set, otherwise five distinct
 * ones. Distinct skills are tracked as bits in usedSkillsMask. Spell.AddSpellToMask reports
 * whether a new bit was added, and only then does Progress grow. In Persistent mode the saved
 * value is the mask itself, so AssignToSlot turns it back into a count of set bits.
 */
using UnityEngine;

public class MissionUseSkills : Mission
{
	[SerializeField]
	private bool singleSkill;

	[MissionType(MissionType.During1Session, MissionType.Persistent, MissionType.OneEvent)]
	[SerializeField]
	private MissionType type = MissionType.During1Session;

	/// <summary>
	/// One bit per skill type used; SavePersistent writes this mask instead of Progress.
	/// </summary>
	private int usedSkillsMask;

	public override Color MarkerColor
	{
		get
		{
			return Color.green;
		}
	}

	public override MissionType Type
	{
		get
		{
			return type;
		}
	}

	public override AchievementMissionType AchievementType
	{
		get
		{
			return AchievementMissionType.Absolute;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		// The goal is five distinct skills, or one when singleSkill is set.
		ProgressMax = singleSkill ? 1 : 5;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
		if (!IsCompleted && type == MissionType.Persistent)
		{
			// The restored value is the mask; for example, mask 0b10110 has a Hamming weight of 3,
			// meaning three skills used.
			usedSkillsMask = (int)Progress;
			Progress = Utility.GetHammingWeight(usedSkillsMask);
			if (isAchievement)
			{
				// For achievements, the restored count decides completion directly.
				IsCompleted = Progress >= ProgressMax;
			}
		}
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnSpellEffectChanged += OnSpellEffectChanged;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		if (this.type == MissionType.During1Gameplay && !IsCompleted)
		{
			usedSkillsMask = 0;
		}
		EventRelay.OnSpellEffectChanged -= OnSpellEffectChanged;

		base.StopTracking(type);
	}

	public override void SavePersistent()
	{
		PlayerProfile.SaveLong(PersistentIdStr, usedSkillsMask);
	}

	public Mission InitForAchievement(MissionType type, bool singleSkill)
	{
		this.type = type;
		this.singleSkill = singleSkill;
		return this;
	}

	private void OnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData)
	{
		if (isSkill && state == SpellState.Activated)
		{
			if (singleSkill)
			{
				// Any activated skill completes the single-skill variant without touching the
				// mask.
				MarkAsCompleted();
			}
			else
			{
				if (Spell.AddSpellToMask(spell.Type, ref usedSkillsMask))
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
		}
	}

	private void Reset()
	{
		title = "Use all skills";
		description = "Use all skills during 1 game";
	}

	public override string ToString()
	{
		return string.Format("{0}, type: {1}", Title, type);
	}
}
