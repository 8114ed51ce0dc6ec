/*
 * Completes when a portal inertia effect ends without any ghost spawning while it was active.
 * effectsCount tracks how many inertia effects are active at once. ghostsCount counts ghost spawns
 * seen while effectsCount is above zero. Both counters are reset whenever tracking starts or
 * stops.
 */
using UnityEngine;

public class MissionInertia : Mission
{
	private int effectsCount;
	private int ghostsCount;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0.66f, 0.52f, 0.22f);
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
			ResetCounters();
			EventRelay.OnEnemySpawned += OnEnemySpawned;
			EventRelay.OnSpellEffectChanged += OnSpellEffectChanged;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		ResetCounters();
		EventRelay.OnEnemySpawned -= OnEnemySpawned;
		EventRelay.OnSpellEffectChanged -= OnSpellEffectChanged;
		base.StopTracking(type);
	}

	private void ResetCounters()
	{
		effectsCount = 0;
		ghostsCount = 0;
	}

	private void OnEnemySpawned(EnemyType type)
	{
		// Ghosts count only while at least one inertia effect is active.
		if (type == EnemyType.Ghost && effectsCount > 0)
		{
			ghostsCount++;
		}
	}

	private void OnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData)
	{
		if (spell.Type != SpellType.PortalInertia)
		{
			return;
		}

		if (state == SpellState.Activated)
		{
			effectsCount++;
		}
		else
		{
			// Any state other than Activated is treated as an effect ending.
			effectsCount--;
		}
		if (effectsCount == 0)
		{
			// When the last effect ends, an interrupted end or any ghost fails this attempt, and
			// the ghost count is cleared so the next effect starts fresh.
			if (ghostsCount == 0 && state != SpellState.Interrupted)
			{
				MarkAsCompleted();
			}
			else
			{
				ghostsCount = 0;
			}
		}
	}

	private void Reset()
	{
		title = "Agile portal master";
		description = "Avoid ghosts spawning during portal inertia";
	}

	public override string ToString()
	{
		return Title;
	}
}
