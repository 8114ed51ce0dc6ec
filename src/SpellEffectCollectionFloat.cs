/*
 * A collection whose effects each carry a float. On every recalculation the floats are combined by
 * the chosen aggregation, starting from noEffectValue, and passed to ApplyTotalEffect before the
 * base class reports the end time.
 */
using UnityEngine;

public abstract class SpellEffectCollectionFloat : SpellEffectCollection<SpellEffectFloat>
{
	private AggregationType type;
	private float noEffectValue;


	public SpellEffectCollectionFloat(AggregationType type, float noEffectValue)
	{
		this.type = type;
		this.noEffectValue = noEffectValue;
	}

	public void AddEffect(float duration, float value, Spell sourceSpell, bool isSkill)
	{
		var effect = effects.Pop();
		effect.Set(Time.time + duration, sourceSpell, isSkill);
		effect.Value = value;

		RecalculateTotalEffect();
	}

	protected abstract void ApplyTotalEffect(float value);

	private float AggregateMin()
	{
		int count = effects.InUse;
		// The seed takes part in the result: with noEffectValue 1 and values 0.5 and 0.8, Min
		// gives 0.5 but Max gives 1. With no effects, every mode returns noEffectValue.
		float min = noEffectValue;
		for (int i = 0; i < count; i++)
			min = Mathf.Min(min, effects[i].Value);

		return min;
	}

	private float AggregateMax()
	{
		int count = effects.InUse;
		float max = noEffectValue;
		for (int i = 0; i < count; i++)
			max = Mathf.Max(max, effects[i].Value);

		return max;
	}

	private float AggregateSum()
	{
		int count = effects.InUse;
		// With seed 0, values 2 and 3 sum to 5; with seed 1, the product of 0.5 and 0.5 is 0.25.
		float sum = noEffectValue;
		for (int i = 0; i < count; i++)
			sum += effects[i].Value;

		return sum;
	}

	private float AggregateProduct()
	{
		int count = effects.InUse;
		float mul = noEffectValue;
		for (int i = 0; i < count; i++)
			mul *= effects[i].Value;

		return mul;
	}

	protected override void RecalculateTotalEffect()
	{
		// Any type other than Max, Min or Product is summed.
		ApplyTotalEffect(
			type == AggregationType.Max ? AggregateMax()
			: type == AggregationType.Min ? AggregateMin()
			: type == AggregationType.Product ? AggregateProduct()
			: /* Sum */ AggregateSum());

		base.RecalculateTotalEffect();
	}
}
