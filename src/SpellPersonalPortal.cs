/*
 * Implements a targeted spell whose Cast only arms it: it subscribes to pointer events, flags
 * SpellManager as targeting and can show a first-use hint. The real cast happens on the next world
 * click. That click takes an effect from the shared pool and places it at the clicked point, with
 * radius and duration looked up by the stored skill level, then finishes the cast and runs
 * base.Cast. A top-level click instead finishes the cast as canceled. The per-level tables are
 * built lazily from the inspector base values and increments. The first-use flag lives in
 * PlayerPrefs and is cleared only by a completed cast.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Holoville.HOTween;
using Prime31.GoKitLite;
using DG.Tweening;
using Velvofen;

public class SpellPersonalPortal : Spell, ITargetedSpell
{
#region spell callbacks and properties
    /// <summary>
    /// Raised from FinishCast with true when the cast was canceled and false when an effect was
    /// placed.
    /// </summary>
    public event Action<bool> OnCastStateChange;

    /// <summary>
    /// When this is non-null, the placed effect and base.Cast are both treated as a skill, whatever
    /// isSkill was passed to Cast.
    /// </summary>
    public SkillButton SkillButton { get; set; }

    public override SpellType Type
    {
        get { return SpellType.PersonalPortal; }
    }
    
    public override bool IsNegativeEffect
    {
        get { return false; }
    }
#endregion

#region inspector impl
    /// <summary>
    /// A missing key reads as 1, meaning the hint is still due; 0 is written after the first
    /// completed cast.
    /// </summary>
    private const string FIRST_TIME_USE_KEY = "spell_personal_portal_first_time_use";

    /// <summary>
    /// Each entry is the percent added to effectRadius by one upgrade; OnValidate expects
    /// MAX_UPGRADES entries.
    /// </summary>
    [Tooltip("In percent (to avoid rounding errors when displaying upgrade values)")]
    [Header("Upgrade Settings")]
    [SerializeField] private float[] radiusPercentAddPerLevel;
    /// <summary>
    /// Seconds added to effectDuration by each upgrade; OnValidate expects MAX_UPGRADES entries.
    /// </summary>
    [SerializeField] private float[] durationIncPerLevel;
	
	[SerializeField] private float effectDuration = 2;
	[SerializeField] private float effectRadius = 1.2f;
	[SerializeField] private bool addEnergy = true;
    [SerializeField] private bool useableOnGhosts = true;
	[Multiline][SerializeField] private string firstUseDescription = "Tap anywhere to launch effect";
#endregion

#region Shared Profile
    [Serializable]
    public class SharedPersonalPortalProfile : SharedSpellProfile
    {
        [SerializeField] private SoundClip enemyCollisionSFX;
        [SerializeField] private PersonalPortalEffect effectPrefab;

        public SoundClip EnemyCollisionSFX { get { return enemyCollisionSFX; } }

        /// <summary>
        /// Created in Init, so Init must run before GetEffect or ReturnEffect are used.
        /// </summary>
        private ObjectPool<PersonalPortalEffect> effectsPool;

        public void Init()
        {
            effectsPool = new ObjectPool<PersonalPortalEffect>("PersonalPortalCircles", effectPrefab, poolCapacityInc: 5, hideUntouched: true);
        }

        public PersonalPortalEffect GetEffect()
        {
            return effectsPool.Pop();
        }

        public void ReturnEffect(PersonalPortalEffect effect)
        {
            effectsPool.Push(effect);
        }
    }
#endregion

    /// <summary>
    /// Kept in fields so the same delegate instances are added in Cast and removed in FinishCast.
    /// </summary>
    private EventRelay.PointerClicked dOnPointerClicked;
    private EventRelay.PointerTopLevelClicked dOnPointerTopLevelClicked;
    /// <summary>
    /// Index into the per-level tables between Cast and the click; FinishCast resets it to 0.
    /// </summary>
    private int lastSkillLevel;
    private float[] radiusPercentOnLevel;
    private float[] durationOnLevel;
    private Collider2D[] collidersCache = new Collider2D[20];
    private bool firstTimeUse;

    private void Awake()
    {
        firstTimeUse = PlayerPrefs.GetInt(FIRST_TIME_USE_KEY, 1) == 1;
        GenerateUpgradeInfos();
    }

    private void GenerateUpgradeInfos()
    {
        // The null checks make the tables build once, whether Awake or GetSkillUpgradeDescriptions
        // runs first.
        if (durationOnLevel == null)
        {
            durationOnLevel = Utility.GetIncrementingArrayWithBaseValue(effectDuration, durationIncPerLevel);
        }
        if (radiusPercentOnLevel == null)
        {
            // A base of 100 makes each entry a percent of effectRadius; index 0 is the unupgraded
            // level and index i+1 the level after upgrade i, as the description code reads them.
            radiusPercentOnLevel = Utility.GetIncrementingArrayWithBaseValue(100, radiusPercentAddPerLevel);
        }
    }

    private void OnValidate()
    {
        // Editor-time check only; a wrong length is logged and nothing else.
        if(radiusPercentAddPerLevel.Length != MAX_UPGRADES)
        {
            Logger.LogErrorFormat(this, "Incorrect radius upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, radiusPercentAddPerLevel.Length);
        }
        if(durationIncPerLevel.Length != MAX_UPGRADES)
        {           
            Logger.LogErrorFormat(this, "Incorrect duration upgrades count. Expected: {0}, got: {1}", MAX_UPGRADES, durationIncPerLevel.Length);
        }
    }

    /// <summary>
    /// base.Cast is not called here; it is deferred to OnPointerClicked, so nothing is applied
    /// until the player taps.
    /// </summary>
    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        if (dOnPointerClicked == null)
        {
            dOnPointerClicked = OnPointerClicked;
            dOnPointerTopLevelClicked = OnPointerTopLevelClicked;
        }
        EventRelay.OnPointerClicked += dOnPointerClicked;
        EventRelay.OnPointerTopLevelClicked += dOnPointerTopLevelClicked;

        lastSkillLevel = skillLevel;
        // Stays true until FinishCast runs, on either a placement or a cancel.
        GameManager.SpellManager.SpellIsTargeted = true;

        if (firstTimeUse)
        {
            TextSwitcher tSwitcher = GameManager.SpellManager.FirstUseMessageTextSwitcher;
            tSwitcher.gameObject.SetActive(true);
            // The text is cleared first so the smooth switch does not start from a previous
            // message.
            tSwitcher.SetTextImmidiate(string.Empty);
            tSwitcher.SetTextSmooth(firstUseDescription, 0, true);
        }
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedPersonalPortalProfile.CastSFX.Play();
	}

    private void OnPointerClicked(PointerEventData ped)
    {
        int mask = GameManager.MaskEnemies;
        if (useableOnGhosts)
        {
            // Ghost colliders are added to the mask only when useableOnGhosts is set.
            mask |= GameManager.MaskGhosts;
        }

        // ScreenToWorldPoint returns a Vector3; assigning it to a Vector2 drops z.
        Vector2 pos = Camera.main.ScreenToWorldPoint(ped.position);
        // Example: an effectRadius of 1.2 and a level entry of 150 percent give 1.2 * 150 * 0.01 =
        // 1.8.
        float radius = effectRadius * radiusPercentOnLevel[lastSkillLevel] * 0.01f;
        float duration = durationOnLevel[lastSkillLevel];

        GameManager.SpellManager.SharedPersonalPortalProfile.GetEffect().Reset(this, SkillButton != null, pos, duration, radius, mask, addEnergy);

        // Unsubscribes and resets the level before the base cast, so a second click cannot place
        // another zone; the level is kept for the base cast.
        int skillLevel = lastSkillLevel;
        FinishCast(false);
        // isSkill comes from SkillButton here, not from the value originally passed to Cast.
        base.Cast(SkillButton != null, skillLevel);
    }

    private void OnPointerTopLevelClicked(GameObject clickedObject)
    {
        // A cancel keeps the first-use flag set, so the hint is shown again on the next cast.
        FinishCast(true);       
    }

    private void FinishCast(bool canceled)
    {
        if(OnCastStateChange != null)
        {
            OnCastStateChange(canceled);
        }

        GameManager.SpellManager.SpellIsTargeted = false;
        lastSkillLevel = 0;
        EventRelay.OnPointerClicked -= dOnPointerClicked;
        EventRelay.OnPointerTopLevelClicked -= dOnPointerTopLevelClicked;

        // The hint fades on both outcomes, but only a completed placement clears the flag and
        // persists it.
        if (firstTimeUse)
        {
            GameManager.SpellManager.FirstUseMessageTextSwitcher.FadeOut();
            if (!canceled)
            {
                firstTimeUse = false;
                PlayerPrefs.SetInt(FIRST_TIME_USE_KEY, 0);
            }
        }
    }

    private void OnDestroy()
    {
        // Drops every subscriber so the destroyed spell no longer holds references to them.
        OnCastStateChange = null;
    }

    /// <summary>
    /// The base text describes level 0. For each upgrade i, descriptions[i] states what changed and
    /// upgradedDescriptions[i] gives the full values at level i+1.
    /// </summary>
    public override void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        GenerateUpgradeInfos();

        string baseFormat = "{0:0.#} sec.{1}Radius: {2:0.#}x";
        descriptions = new string[MAX_UPGRADES];
        upgradedDescriptions = new string[MAX_UPGRADES];
        baseUpgradeDescription = string.Format(baseFormat, durationOnLevel[0], blockSeparator, radiusPercentOnLevel[0] * 0.01f);
        for (int i = 0; i < MAX_UPGRADES; i++)
        {
            // Small thresholds (0.01 s, 0.1 percent) make near-zero increments count as no change.
            bool durationChanged = durationIncPerLevel[i] > 0.01f;
            bool radiusChanged = radiusPercentAddPerLevel[i] > 0.1f;

            if (durationChanged && radiusChanged)
            {
                // Example: an increment of 1 and a level i+1 radius of 150 percent give "+1 sec.",
                // then the separator, then "Radius 1.5x".
                descriptions[i] = string.Format("+{0:0.#} sec.{1}Radius {2:0.#}x",
                                                durationIncPerLevel[i], blockSeparator, radiusPercentOnLevel[i + 1] * 0.01f);
            }
            else if (durationChanged)
            {
                descriptions[i] = string.Format("+{0:0.#} second{1}",
                                                durationIncPerLevel[i], SEnding(durationIncPerLevel[i]));
            }
            else //means radiusChanged
            {
                descriptions[i] = string.Format("Radius {0:0.#}x", radiusPercentOnLevel[i + 1] * 0.01f);
            }
            upgradedDescriptions[i] = string.Format(baseFormat, durationOnLevel[i + 1], blockSeparator, 
                                                    radiusPercentOnLevel[i + 1] * 0.01f);
        }
    }
}
