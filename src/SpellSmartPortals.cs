/*
 * A cast adds a valueless timed effect to SpellManager's shared collection, with its duration
 * picked by skill level. Whenever the collection recalculates, it sets
 * GameManager.UniversalPortals to whether any effect is still in use.
 */
using UnityEngine;
using Holoville.HOTween;
using DG.Tweening;

public class SpellSmartPortals : Spell
{
    /// <summary>
    /// Seconds added per upgrade; OnValidate expects MAX_UPGRADES entries.
    /// </summary>
    [SerializeField] private float[] durationIncPerLevel;
    [SerializeField] private float duration = 5;

    private float[] durationOnLevel;

    public override SpellType Type
    {
        get { return SpellType.SmartPortals; }
    }
	
	public override bool IsNegativeEffect
	{
		get { return false; }
	}

    private void Awake()
    {
        GenerateUpgradeInfos();
    }

    private void GenerateUpgradeInfos()
    {
        // Built once, whether Awake or GetSkillUpgradeDescriptions runs first.
        if (durationOnLevel == null)
        {
            durationOnLevel = Utility.GetIncrementingArrayWithBaseValue(duration, durationIncPerLevel);
        }
    }

    private void OnValidate()
    {
        if (durationIncPerLevel.Length != MAX_UPGRADES)
        {
            Logger.LogErrorFormat(this, "Incorrect duration upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, durationIncPerLevel.Length);
        }
    }

    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        // No value is passed; only the presence of active effects matters to this collection.
        GameManager.SpellManager.SpellSmartPortalsEffectCollection.AddEffect(durationOnLevel[skillLevel], this, isSkill);

        base.Cast(isSkill, skillLevel);
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedSmartPortalsProfile.CastSFX.Play();
	}

    public override void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        GenerateUpgradeInfos();
        GetSkillUpgradeDurationDescriptions(out descriptions, out upgradedDescriptions, out baseUpgradeDescription, blockSeparator, durationIncPerLevel, durationOnLevel, "+{0:0.#} second{1}", "{0:0.#} second{1}");
    }

    public class SpellSmartPortalsEffectCollection : SpellEffectCollection
    {
        public SpellSmartPortalsEffectCollection() : base() { }

        protected override void RecalculateTotalEffect()
        {
            base.RecalculateTotalEffect();
            // Runs after the base recalculation so InUse reflects the current set; overlapping
            // casts keep the flag true until the count reaches zero.
            GameManager.UniversalPortals = effects.InUse > 0;
        }
    }
}
