/*
 * Completes when a single personal portal effect collects at least targetAmount units. The check
 * runs each time a personal portal spell reports a state other than Activated. It reads the unit
 * count from the effect object passed as custom data, so units from separate portals are never
 * summed.
 */
using UnityEngine;

public class MissionPersonalPortalCollectCount : Mission
{
	[Header("Specific")]
	[SerializeField]
	private int targetAmount = 3;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0f, 0.5f, 1f);
		}
	}

	public override MissionType Type
	{
		get
		{
			return MissionType.OneEvent;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		// ProgressMax takes the target before the base call runs.
		ProgressMax = targetAmount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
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
		EventRelay.OnSpellEffectChanged -= OnSpellEffectChanged;
		base.StopTracking(type);
	}

	public Mission InitForAchievement(int targetAmount)
	{
		this.targetAmount = targetAmount;

		return this;
	}

	private void OnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData)
	{
		if (spell.Type == SpellType.PersonalPortal && state != SpellState.Activated)
		{
			// customData is cast directly, so for personal portal events it must hold a
			// PersonalPortalEffect; an object of another type makes the cast throw.
			PersonalPortalEffect effect = (PersonalPortalEffect)customData;

			if (effect.UnitsCollected >= targetAmount)
			{
				MarkAsCompleted();
			}
		}
	}

	private void Reset()
	{
		title = "Personal Portal master";
		description = "Collect X units with Personal Portal";
	}

	public override string ToString()
	{
		return string.Format("{0}, count: {1}", Title, targetAmount);
	}
}
