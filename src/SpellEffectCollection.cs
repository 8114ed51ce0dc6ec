/*
 * Takes a pooled effect, sets it to end duration seconds from now, and recomputes the totals.
 */
using UnityEngine;

public abstract class SpellEffectCollection : SpellEffectCollection<SpellEffect>
{
	public void AddEffect(float duration, Spell sourceSpell, bool isSkill)
	{
		var effect = effects.Pop();
		effect.Set(Time.time + duration, sourceSpell, isSkill);

		RecalculateTotalEffect();
	}
}
