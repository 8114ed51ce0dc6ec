/*
 * Reusable records of one spell effect: its end time, the spell that caused it, and whether it
 * came from a skill.
 */
using UnityEngine;

public class SpellEffect
{
	public float EndTime;
	public Spell SourceSpell;
	public bool IsSkill;

	public void Set(float endTime, Spell sourceSpell, bool isSkill)
	{
		EndTime = endTime;
		SourceSpell = sourceSpell;
		IsSkill = isSkill;
	}
}

public class SpellEffectFloat : SpellEffect
{
	public float Value;
}
