/*
 * A positive spell that raises energy gain for a time. Duration and bonus percent grow with the
 * skill level. Its collection sets GameManager.EnergyScale to the largest active points scale, or
 * 1 when none is active.
 */
using System;
using UnityEngine;

public class SpellGoldenPortals : Spell
{
	public override SpellType Type { get { return SpellType.GoldenPortals; } }
	public override bool IsNegativeEffect { get { return false; } }

	public class SpellGoldenPortalsEffect : SpellEffect
	{
		public float PointsScale;
	}
	public class SpellGoldenPortalsEffectCollection : SpellEffectCollection<SpellGoldenPortalsEffect>
	{
		public void AddEffect(float duration, float pointsScale, Spell sourceSpell, bool isSkill)
		{
			var effect = effects.Pop();
			effect.Set(Time.time + duration, sourceSpell, isSkill);
			effect.PointsScale = pointsScale;

			RecalculateTotalEffect();
		}

		protected override void RecalculateTotalEffect()
		{
			base.RecalculateTotalEffect();

			int count = effects.InUse;
			// The scale starts at 1, so values below 1 never lower it, and the scale returns to 1
			// once all effects have ended.
			float max = 1f;
			for (int i = 0; i < count; i++)
			{
				float val = effects[i].PointsScale;
				if (val > max) max = val;
			}

			GameManager.EnergyScale = max;
		}
	}

	[SerializeField] [Header("Upgrades Settings")] private float[] durationIncPerLevel;
    [SerializeField] private float[] pointsPercentIncPerLevel;

    [SerializeField] private float duration = 5f;
    [SerializeField] private float additonalPointsPercent = 100;

    private float[] durationOnLevel;
    private float[] percentOnLevel;

    private void Awake()
    {
        GenerateUpgradeInfos();
    }

    /// <summary>
    /// Builds each per-level array only once. GetSkillUpgradeDescriptions also calls this, so it
    /// works even when Awake has not run.
    /// </summary>
    private void GenerateUpgradeInfos()
    {
        if (durationOnLevel == null)
        {
            durationOnLevel = Utility.GetIncrementingArrayWithBaseValue(duration, durationIncPerLevel);
        }
        if (percentOnLevel == null)
        {
            percentOnLevel = Utility.GetIncrementingArrayWithBaseValue(additonalPointsPercent, pointsPercentIncPerLevel);
        }
    }

    private void OnValidate()
    {
        // Only checks the increment array lengths against MAX_UPGRADES. A wrong length is logged,
        // not corrected.
        if (durationIncPerLevel.Length != MAX_UPGRADES)
        {
            Logger.LogErrorFormat(this, "Incorrect duration upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, durationIncPerLevel.Length);
        }
        if (pointsPercentIncPerLevel.Length != MAX_UPGRADES)
        {
            Logger.LogErrorFormat(this, "Incorrect points upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, pointsPercentIncPerLevel.Length);
        }
    }

    public override void Cast(bool isSkill, int skillLevel = 0)
    {
		// skillLevel ranges 0 to MAX_UPGRADES; a percent of 100 gives a points scale of 2.
		GameManager.SpellManager.SpellGoldenPortalsEffectCollection.AddEffect(durationOnLevel[skillLevel], 1 + percentOnLevel[skillLevel] * 0.01f, this, isSkill);
		
		// The effect is added before base.Cast raises the Started event.
		base.Cast(isSkill, skillLevel);
    }

    protected override void PlayCastSFX()
    {
        GameManager.SpellManager.SharedGoldenPortalsProfile.CastSFX.Play();
    }

    // Array's length is MAX_UPGRADES
    public override void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        GenerateUpgradeInfos();

        descriptions = new string[MAX_UPGRADES];
        upgradedDescriptions = new string[MAX_UPGRADES];

        // The energy factor is (100 + percent) × 0.01; for example, 100 gives 2x and 50 gives
        // 1.5x.
        const string DESC_TEMPLATE_CONCAT = "{0:0.#} sec.{1}Energy: {2:0.#}x";
        baseUpgradeDescription = string.Format(DESC_TEMPLATE_CONCAT,
                durationOnLevel[0], blockSeparator, (100 + percentOnLevel[0]) * 0.01f);

        for (int i = 0; i < MAX_UPGRADES; i++)
        {
            // The thresholds choose the text for each level: both parts when both grow, seconds
            // only when just the duration grows, and energy only otherwise, including when neither
            // grows.
            bool durationIncrement = durationIncPerLevel[i] > 0.01f;
            bool pointsIncrement = pointsPercentIncPerLevel[i] > 0.1f;

            if (durationIncrement && pointsIncrement)
            {
                descriptions[i] = string.Format("+{0:0.#} sec.{1}Energy {2:0.#}x",
                    durationIncPerLevel[i], blockSeparator, (100 + percentOnLevel[i + 1]) * 0.01f);
            }
            else if (durationIncrement)
            {
                descriptions[i] = string.Format("+{0:0.#} second{1}",
                    durationIncPerLevel[i], SEnding(durationIncPerLevel[i]));
            }
            else
            {
                descriptions[i] = string.Format("Energy {0:0.#}x",
                    (100 + percentOnLevel[i + 1]) * 0.01f);
            }

            // The upgraded text always shows both the total duration and the energy factor for
            // level i + 1.
            upgradedDescriptions[i] = string.Format(DESC_TEMPLATE_CONCAT,
                durationOnLevel[i + 1], blockSeparator, (100 + percentOnLevel[i + 1]) * 0.01f);
        }
    }
}
