/*
 * A cast adds a timed time-scale value to SpellManager's shared collection, with a duration taken
 * from a per-level table built from the base duration and increments. The nested collection
 * applies the aggregated value in two places: it writes it to the global steering velocity scale
 * slot 1, and it uses it as the audio pitch scale, floored at the shared profile's minimum pitch.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Steer2D;
using DG.Tweening;


public class SpellSlowMotion : Spell
{
#region inspector impl
    /// <summary>
    /// Seconds added per upgrade; OnValidate expects MAX_UPGRADES entries.
    /// </summary>
    [SerializeField] private float[] durationIncPerLevel;
    #endregion

    #region shared profile
    [Serializable]
    public class SharedSlowMotionProfile : SharedSpellProfile
    {
        /// <summary>
        /// Lower bound for the audio pitch, so a strong slowdown cannot drop the pitch below it.
        /// </summary>
        [Range(0.1f, 1)]
        [SerializeField] private float minPitchScale = 0.5f;

        public float MinPitchScale { get { return minPitchScale; } }
    }
    #endregion

    [SerializeField] private float duration = 5;
    /// <summary>
    /// The value handed to the collection on each cast; 0.5 halves agent velocity while active.
    /// </summary>
    [SerializeField] private float timeScale = 0.5f;
    private float[] durationOnLevel;

    public override SpellType Type
    {
        get { return SpellType.SlowMotion; }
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
        // skillLevel indexes durationOnLevel, so it must lie within that table.
        GameManager.SpellManager.SpellSlowMotionEffectCollection.AddEffect(
                durationOnLevel[skillLevel], timeScale, this, isSkill);

        base.Cast(isSkill, skillLevel);
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedSlowMotionProfile.CastSFX.Play();
	}

    public override void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        GenerateUpgradeInfos();
        // The shared Spell helper builds the texts from the increments and the per-level table.
        GetSkillUpgradeDurationDescriptions(out descriptions, out upgradedDescriptions, out baseUpgradeDescription, blockSeparator, durationIncPerLevel, durationOnLevel, "+{0:0.#} second{1}", "{0:0.#} second{1}");
    }

    public class SpellSlowMotionEffectCollection : SpellEffectCollectionFloat
    {
        public SpellSlowMotionEffectCollection(AggregationType type, float noEffectValue) : base(type, noEffectValue) { }

        protected override void ApplyTotalEffect(float value)
        {
            SteeringAgent.GlobalVelocityScaleSlot1 = value;
            SpellSlowMotion.SharedSlowMotionProfile sProfile = GameManager.SpellManager.SharedSlowMotionProfile;
            // Example: with a minimum of 0.5, a value of 0.3 sets the pitch to 0.5 and a value of
            // 0.8 sets it to 0.8.
            SharedManager.SetPitchScaleSlot(0, Mathf.Max(sProfile.MinPitchScale, value), true);
        }
    }
}
