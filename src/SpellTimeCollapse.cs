/*
 * Launches an expanding wave taken from a pool of SpellTimeCollapseWave objects. Cast picks the
 * expansion duration by skill level and a start delay, which is optionally shortened per level. It
 * then resets a pooled wave with this spell's single waveParams instance. Awake prepares those
 * params: the collision mask, the easing function and references to the spell and its transform.
 * The shared profile owns the wave pool, the collision sound and the maximum radius derived from
 * the map diagonal.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Prime31.GoKitLite;

public class SpellTimeCollapse : Spell
{
#region inspector impl
    [Header("Time settings")]
    [SerializeField] private float expansionTime = 3;
    /// <summary>
    /// Seconds taken off castTime per skill level, applied only when decreaseCastTime is set.
    /// </summary>
    [SerializeField] private float castTimeDescreasePerLevel = 0.25f;

    [Header("Upgrade settings")]
    [SerializeField] private bool decreaseCastTime;
    [SerializeField] private float[] expansionTimeIncreasePerLevel;

    [SerializeField] private SpellTimeCollapseWaveParams waveParams;
    /// <summary>
    /// Passed to the wave as the delay before its expansion starts.
    /// </summary>
    [SerializeField] private float castTime;
    #endregion

    #region shared profile
    [Serializable]
    public class SharedTimeCollapseProfile : SharedSpellProfile
    {
        /// <summary>
        /// Initial pool size handed to ObjectPool.
        /// </summary>
        const int WAVES_POOL_SIZE = 5;

        [SerializeField] private SoundClip enemyCollisionSFX;
        [SerializeField] private SpellTimeCollapseWave wavePrefab;
        [SerializeField] private float safeRadiusOffset = 1.5f;

        public SoundClip EnemyCollisionSFX { get { return enemyCollisionSFX; } }
        /// <summary>
        /// Half the map diagonal plus the offset; for example, a diagonal of 20 and an offset of
        /// 1.5 give 11.5.
        /// </summary>
        public float MaxEfectRadius { get { return GameManager.MapManager.Diagonal * 0.5f + safeRadiusOffset; } }
        public float SafeRadiusOffset { get { return safeRadiusOffset; } }

        private ObjectPool<SpellTimeCollapseWave> wavesPool;

        public void Init()
        {
            // Must run before GetWave or PushWave, which use the pool it creates.
            wavesPool = new ObjectPool<SpellTimeCollapseWave>("Time Collapse Waves", wavePrefab, WAVES_POOL_SIZE, hideUntouched: true);
        }

        public SpellTimeCollapseWave GetWave()
        {
            return wavesPool.Pop();
        }

        public void PushWave(SpellTimeCollapseWave wave)
        {
            wavesPool.Push(wave);
        }
    }
    #endregion

    #region wave params
    [Serializable]
    public class SpellTimeCollapseWaveParams
    {
        [SerializeField] GoEaseType radiusExpansionEasing;
        
        public bool HasEffectOnGhosts = true;
        public bool HasEffectOnHouses;
        public bool AddsEnergy;
        /// <summary>
        /// The non-serialized fields below are filled at runtime by Init rather than from the
        /// inspector.
        /// </summary>
        [NonSerialized] public Spell Spell;
        [NonSerialized] public int CollisionMask;
        /// <summary>
        /// Shared overlap buffer; OverlapCircleNonAlloc stores at most 256 hits per query.
        /// </summary>
        [NonSerialized] public Collider2D[] collidersCache = new Collider2D[256];
        [NonSerialized] public Transform ParentTransform;
        [NonSerialized] public Func<float, float, float> ExpansionEasingFunc;

        /// <summary>
        /// The same instance is passed to every wave this spell launches. The mask always includes
        /// enemies and adds ghosts and houses according to the flags.
        /// </summary>
        public void Init(Spell spell, Transform parentTransform)
        {
            Spell = spell;
            ParentTransform = parentTransform;
            ExpansionEasingFunc = GoKitHelpers.EaseFunctionForType(radiusExpansionEasing);
            CollisionMask = GameManager.MaskEnemies;
            if (HasEffectOnGhosts)
            {
                CollisionMask |= GameManager.MaskGhosts;
            }
            if (HasEffectOnHouses)
            {
                CollisionMask |= GameManager.MaskHouses;
            }
        }
    }
    #endregion

    private float[] expansionTimeOnLevel;

    public override SpellType Type
	{
        get { return SpellType.TimeCollapse; }
    }
	
	public override bool IsNegativeEffect
	{
		get { return false; }
	}

    private void Awake()
    {
        // Runs in Awake so the params are ready before any Cast.
        waveParams.Init(this, transform);
        GenerateUpgradeInfos();
    }

    private void GenerateUpgradeInfos()
    {
        if (expansionTimeOnLevel == null)
        {
            expansionTimeOnLevel = Utility.GetIncrementingArrayWithBaseValue(expansionTime, expansionTimeIncreasePerLevel);
        }
    }

    private void OnValidate()
    {
        if(expansionTimeIncreasePerLevel.Length != MAX_UPGRADES)
        {
            Logger.LogErrorFormat(this, "Incorrect duration upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, expansionTimeIncreasePerLevel.Length);
        }
    }

    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        float expansionDuration = expansionTimeOnLevel[skillLevel];
        float cTime = castTime;
        if (decreaseCastTime)
        {
            // Example: a castTime of 1, a decrease of 0.25 and level 2 give a delay of 0.5.
            cTime -= skillLevel * castTimeDescreasePerLevel;
        }
        GameManager.SpellManager.SharedTimeCollapseProfile.GetWave().Reset(waveParams, isSkill,
            cTime, expansionDuration);

        base.Cast(isSkill, skillLevel);
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedTimeCollapseProfile.CastSFX.Play();
	}

    public override void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        GenerateUpgradeInfos();
        GetSkillUpgradeDurationDescriptions(out descriptions, out upgradedDescriptions, out baseUpgradeDescription, blockSeparator, expansionTimeIncreasePerLevel, expansionTimeOnLevel, "+{0:0.#} second{1}", "{0:0.#} second{1}");
    }
}
