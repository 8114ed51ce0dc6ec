/*
 * A generic base that keeps active effects in a pool. Update expires effects whose end time has
 * passed and fires Finished for each. InterruptAllEffects ends every effect with Interrupted. Both
 * then recompute, which reports the latest end time and the first effect's icon, or a cleared
 * event when no effects remain.
 */
using UnityEngine;

public abstract class SpellEffectCollection<T> : ISpellEffectCollection
	where T: SpellEffect, new()
{
	protected SimpleObjectPool<T> effects = new SimpleObjectPool<T>(4);


	public void Update()
	{
		if (effects.InUse == 0)
			return;

		bool endedAny = false;

		float time = Time.time;
		for (int i = effects.InUse - 1; i > -1; i--)
		{
			if (effects[i].EndTime <= time)
			{
				EventRelay.FireOnSpellEffectChanged(effects[i].SourceSpell, effects[i].IsSkill, SpellState.Finished, null);

				effects.PushAt(i);
				endedAny = true;
			}
		}

		if (endedAny)
			RecalculateTotalEffect();
	}

	public void InterruptAllEffects()
	{
		if (effects.InUse > 0)
		{
			for (int i = effects.InUse - 1; i > -1; i--)
			{
				EventRelay.FireOnSpellEffectChanged(effects[i].SourceSpell, effects[i].IsSkill, SpellState.Interrupted, null);

				effects.PushAt(i);
			}

			RecalculateTotalEffect();
		}
	}

	protected virtual void RecalculateTotalEffect()
	{
		if (effects.InUse == 0)
		{
			EventRelay.FireOnSpellEffectEndTimeChanged(this, null, 0f, true);
		}
		else
		{
			// For end times 12 and 15, the reported end time is 15.
			float endTime = 0;
			for (int i = 0; i < effects.InUse; i++)
				endTime = Mathf.Max(endTime, effects[i].EndTime);

			EventRelay.FireOnSpellEffectEndTimeChanged(this, effects[0].SourceSpell.Icon, endTime, false);
		}
	}
}
