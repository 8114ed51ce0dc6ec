/*
 * Runs the spells of gameplay. Awake picks the player's saved skills and calls Init, which creates
 * the six effect collections, shared profiles, skill buttons, buff pools and event subscriptions.
 * On each gameplay frame, Update advances every effect collection and, outside the tutorial,
 * spawns random buffs on a timer; pointer clicks pick up the buff under the cursor. Spell effect
 * events feed skill usage stats, the pickup count and a per-type count of active debuffs. Spell
 * display names and the set of suppressed buff-info types are static caches, built once and shared
 * by every later instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Velvofen;

[AddComponentMenu("Managers/SpellManager")]
[DisallowMultipleComponent]
public class SpellManager : MonoBehaviour {


    /// <summary>
    /// Prefix joined with a SpellType name to form the PlayerProfile key; a true value means that
    /// buff's info notification is not shown again.
    /// </summary>
    private const string BUFF_PICKED_ONCE_KEY = "buff_was_picked_";

    /// <summary>
    /// Also sets the length of buffsSpells and the loop bound in InitBuffs, giving one slot per
    /// buff spell type.
    /// </summary>
    private const int INITIAL_BUFFS_POOL_SIZE = 6; // buffs max count + 3
    private const int BUFF_INFO_NOTIFICATIONS_POOL_SIZE = 3;  // despawn while max not reached




    #region Inspector pone

    #region Buff pool
    [SerializeField, NonNull, Header("Buffs settings")]
    private Buff buffPrefab; // prefab from AssetBundle
    [SerializeField, NonNull]
    private BuffInfoNotification buffInfoNotificationPrefab; // prefab from AssetBundle
    [SerializeField, NonNull]
    private Transform buffsSpellsParent; // spells attached to this
    private ObjectPool<Buff> buffsPool;
    private ObjectPool<BuffInfoNotification> buffInfoNotificationsPool;
    private Spell[] buffsSpells;
    /// <summary>
    /// Static: it is loaded from PlayerProfile only while null, so later instances reuse the
    /// in-memory set.
    /// </summary>
    private static HashSet<SpellType> dontShowBuffInfo;
    private Dictionary<SpellType, Spell> buffSpellsByType;
    #endregion
    #region Buff spawn settings
    [SerializeField]
    private LayerMask buffNotSpawnMask = -1;
    [SerializeField]
    private int maxBuffs = 3; // max spawned at one time
    [SerializeField, Space(5)]
    private Vector2 buffSpawnIntervalRange = new Vector2(8f, 30f); // interval between successful spawns
    [SerializeField]
    private Vector2 buffSpawnRadiusRange = new Vector2(3.5f, 7.5f); // radius spawns can occur
    /// <summary>
    /// Entry order must match the buffsSpells indices in InitBuffs, because Update uses the rolled
    /// index directly.
    /// </summary>
    [SerializeField, ProbabilitiesDistribution(new string[6] { "+ Slow Motion", "+ Smart Portals", "+ Time Collapse",
        "- Уменьшение ширины портала", "- Инерция портала", "- Colorblind" })]
    private ProbabilitiesDistribution buffSpawnProbabilities = new ProbabilitiesDistribution(6);
    private SimpleDelay buffSpawnDelay;
    /// <summary>
    /// Radius of the buff prefab's CircleCollider2D, used as the clearance around a spawn point.
    /// </summary>
    private float buffRadius;
    #endregion
    #region Sounds
    [SerializeField, Header("Buffs sounds settings")]
    private SoundClip buffPickUpSound;
    [SerializeField]
    private SoundClip debuffPickUpSound;
    #endregion
    #region Skills
    [SerializeField, Header("Skills settings")]
    [NonNull]
    private SkillButton skillsFirstButton; // prefab
    [SerializeField, NonNull]
    private Transform skillsParent; // child skill objects are relocated to skillsFirstButton parent
    [SerializeField, NonNull, Tooltip("Text switcher to show text how to use skill/buff when it is used/picked up for the first time (for example for Personal Portal)")]
    private TextSwitcher firstUseMessageTextSwitcher;
    #endregion



    #region Shared
    [SerializeField, Header("Shared Spells settings")]
    private SpellColorblind.SharedColorblindProfile sharedColorblindProfile;
    [SerializeField]
    private Spell.SharedSpellProfile sharedGoldenPortalsProfile;
    [SerializeField]
    private Spell.SharedSpellProfile sharedPortalInertiaProfile;
    [SerializeField]
    private Spell.SharedSpellProfile sharedPortalScaleProfile;
    [SerializeField]
    private Spell.SharedSpellProfile sharedSmartPortalsProfile;
    [SerializeField]
    private SpellSlowMotion.SharedSlowMotionProfile sharedSlowMotionProfile;
    [SerializeField]
    private SpellTimeCollapse.SharedTimeCollapseProfile sharedTimeCollapseProfile;
    [SerializeField]
    private SpellPersonalPortal.SharedPersonalPortalProfile sharedPersonalPortalProfile; // also consists of skill profile
    #endregion
    #endregion

    #region Data

    // Active debuffs count, used by smart portals spell
    private Dictionary<SpellType, int> activeDebuffs = new Dictionary<SpellType, int>();

    private bool skillsEnabled = true;
    private Skill[] skills;
    /// <summary>
    /// Readable names indexed by (int)SpellType, filled in the first Init and kept for later
    /// instances.
    /// </summary>
    private static string[] spellNames;

    // All effect colelctions
    #region Buffs
    public SpellSlowMotion.SpellSlowMotionEffectCollection SpellSlowMotionEffectCollection { get; private set; }
    public SpellGoldenPortals.SpellGoldenPortalsEffectCollection SpellGoldenPortalsEffectCollection { get; private set; }
    public SpellSmartPortals.SpellSmartPortalsEffectCollection SpellSmartPortalsEffectCollection { get; private set; }
    #endregion
    #region Debuffs
    public SpellPortalScale.SpellPortalScaleEffectCollection SpellPortalScaleEffectCollection { get; private set; }
    public SpellPortalInertia.SpellPortalInertiaEffectCollection SpellPortalInertiaEffectCollection { get; private set; }
    public SpellColorblind.SpellColorblindEffectCollection SpellColorblindEffectCollection { get; private set; }
    #endregion

    /// <summary>
    /// Holds all six collections; Update steps them each frame and InterruptAllSpellEffects stops
    /// them.
    /// </summary>
    private ISpellEffectCollection[] spellsEffects;
    #endregion

    #region Properties
    // from manual spawn
    public bool SpellIsTargeted { get; set; }

    /// <summary>
    /// For gameplay ending
    /// </summary>
    public int TotalSkillsUsed { get; private set; }

    /// <summary>
    /// For gameplay ending
    /// </summary>
    public int TotalBuffsPickedUp { get; private set; }

    /// <summary>
    /// For gameplay ending, x = usedCount, y = firstUsedGameTime, z = lastUsedGameTime
    /// </summary>
    public Vector3[] SkillsUsageStats { get; private set; }

    public TextSwitcher FirstUseMessageTextSwitcher {
        get { return firstUseMessageTextSwitcher; }
    }

    public SpellColorblind.SharedColorblindProfile SharedColorblindProfile {
        get { return sharedColorblindProfile; }
    }

    public Spell.SharedSpellProfile SharedGoldenPortalsProfile {
        get { return sharedGoldenPortalsProfile; }
    }

    public Spell.SharedSpellProfile SharedPortalInertiaProfile {
        get { return sharedPortalInertiaProfile; }
    }

    public Spell.SharedSpellProfile SharedPortalScaleProfile {
        get { return sharedPortalScaleProfile; }
    }

    public Spell.SharedSpellProfile SharedSmartPortalsProfile {
        get { return sharedSmartPortalsProfile; }
    }

    public SpellSlowMotion.SharedSlowMotionProfile SharedSlowMotionProfile {
        get { return sharedSlowMotionProfile; }
    }

    public SpellTimeCollapse.SharedTimeCollapseProfile SharedTimeCollapseProfile {
        get { return sharedTimeCollapseProfile; }
    }

    public SpellPersonalPortal.SharedPersonalPortalProfile SharedPersonalPortalProfile {
        get { return sharedPersonalPortalProfile; }
    }
    #endregion

    #region Methods
    private void Awake() {
        firstUseMessageTextSwitcher.SetPopupSFX(Singleton<SharedManager>.Instance.DefaultNotificationSFX);
        // One entry per skill type, indexed by (int)spell.Type in OnSpellEffectChanged.
        SkillsUsageStats = new Vector3[StoreAssets.SKILLS_COUNT];

        Skill[] skillsTotal = Skill.GetSkillsSorted(skillsParent);
        int[] selectedSkills = PlayerProfile.SelectedSkills; // null when there were no progress
        // No saved selection, or a level started in tutorial mode, gives an empty skill list,
        // which hides the skill button.
        if (selectedSkills == null || PlayerProfile.LevelStartedInTutorialMode) {
            Init(new Skill[0]);
        } else {
            List<Skill> availableSkills = new List<Skill>(Skill.MAX_SKILLS);
            // modify selection list (portal, negative)
            for (int i = 0; i < selectedSkills.Length; i++) {
                // Entries are indices into skillsTotal and -1 marks an empty slot: a selection of
                // {2, -1, 0} yields the skills at indices 2 and 0, in that order.
                if (selectedSkills[i] > -1) {
                    availableSkills.Add(skillsTotal[selectedSkills[i]]);
                }
            }
            Init(availableSkills.ToArray());
        }
    }

    public void Init(Skill[] availableSkills) {
        // All collections are recreated on every Init, so effects from an earlier call are not
        // kept.
        SpellSlowMotionEffectCollection = new SpellSlowMotion.SpellSlowMotionEffectCollection(AggregationType.Min, 1f);
        SpellGoldenPortalsEffectCollection = new SpellGoldenPortals.SpellGoldenPortalsEffectCollection();
        SpellSmartPortalsEffectCollection = new SpellSmartPortals.SpellSmartPortalsEffectCollection();

        SpellPortalScaleEffectCollection = new SpellPortalScale.SpellPortalScaleEffectCollection(AggregationType.Min, 1f);
        SpellPortalInertiaEffectCollection = new SpellPortalInertia.SpellPortalInertiaEffectCollection(AggregationType.Max, 0f); // available only zero or infinity
        SpellColorblindEffectCollection = new SpellColorblind.SpellColorblindEffectCollection();

        spellsEffects = new ISpellEffectCollection[] {
            SpellSlowMotionEffectCollection,
            SpellGoldenPortalsEffectCollection,
            SpellSmartPortalsEffectCollection,
            SpellPortalScaleEffectCollection,
            SpellPortalInertiaEffectCollection,
            SpellColorblindEffectCollection
        };

        // cache spell names
        if (spellNames == null) {
            string[] namesSrc = System.Enum.GetNames(typeof(SpellType));
            spellNames = new string[namesSrc.Length];
            // Inserts a space at three zero-width boundaries: before a capital that starts a word
            // after a run of capitals, before any capital preceded by a non-capital, and between a
            // letter and a non-letter. For example, "PortalScale2" becomes "Portal Scale 2" and
            // "ABCWord" becomes "ABC Word". No space is added at the start.
            System.Text.RegularExpressions.Regex splitter = new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
            for (int i = 0; i < namesSrc.Length; i++) {
                spellNames[i] = splitter.Replace(namesSrc[i], " ");
            }
        }

        InitSharedProfiles();
        InitSkills(availableSkills);
        InitBuffs();

        EventRelay.OnPointerClicked += OnPointerClicked;

        EventRelay.OnSpellEffectChanged += OnSpellEffectChanged;
    }

    private void InitSharedProfiles() {
        sharedTimeCollapseProfile.Init();
        sharedPersonalPortalProfile.Init();
    }

    /// <summary>
    /// The scene button serves the first skill and each further skill gets a clone under the same
    /// parent. With three skills, two clones are bound to skills 1 and 2, then the original is
    /// bound to skill 0.
    /// </summary>
    private void InitSkills(Skill[] availableSkills) {
        int availableSkillsCount = availableSkills.Length;
        skills = availableSkills;

        if (availableSkillsCount == 0) {
            skillsFirstButton.gameObject.SetActive(false); // empty list is possible
            return;
        }

        // skip first item
        for (int i = 1; i < availableSkillsCount; i++) {
            SkillButton button = Instantiate(skillsFirstButton);
            button.transform.SetParent(skillsFirstButton.transform.parent, false); // skip stretched fix - do it in editor
            button.Init();

            availableSkills[i].BindToButton(button);
        }
        skillsFirstButton.Init();
        availableSkills[0].BindToButton(skillsFirstButton); // init SkillButton the last
    }

    private void InitBuffs() {
        buffRadius = buffPrefab.GetComponent<CircleCollider2D>().radius;
        buffsPool = new ObjectPool<Buff>("Buffs Pool", buffPrefab, INITIAL_BUFFS_POOL_SIZE, true);
        buffInfoNotificationsPool = new ObjectPool<BuffInfoNotification>("Buff Info Notification Pool",
                                        buffInfoNotificationPrefab, BUFF_INFO_NOTIFICATIONS_POOL_SIZE, false);

        // order IS important: Check SpellManager.buffSpawnProbabilities(Editor)
        buffsSpells = new Spell[INITIAL_BUFFS_POOL_SIZE];
        // Index i here is the spell that Update spawns when DiceRoll returns i.
        buffsSpells[0] = buffsSpellsParent.GetComponent<SpellSlowMotion>();
        buffsSpells[1] = buffsSpellsParent.GetComponent<SpellSmartPortals>();
        buffsSpells[2] = buffsSpellsParent.GetComponent<SpellTimeCollapse>();
        buffsSpells[3] = buffsSpellsParent.GetComponent<SpellPortalScale>();
        buffsSpells[4] = buffsSpellsParent.GetComponent<SpellPortalInertia>();
        buffsSpells[5] = buffsSpellsParent.GetComponent<SpellColorblind>();
        buffSpellsByType = new Dictionary<SpellType, Spell>(INITIAL_BUFFS_POOL_SIZE);
        for (int i = 0; i < INITIAL_BUFFS_POOL_SIZE; i++)
        {
            Spell spell = buffsSpells[i];
            if (spell == null)
            {
                Logger.LogErrorFormat(this, "{0}: Buff spell with id <color=red>{1}</color> is not found on buff spells parent object", name, i);
            }
            // Keyed by each spell's own Type; Dictionary.Add throws if two components report the
            // same Type.
            buffSpellsByType.Add(spell.Type, spell);
        }

        // Only the first instance reads PlayerProfile; a missing key reads as false, so that
        // buff's info is shown.
        if (dontShowBuffInfo == null) {
            dontShowBuffInfo = new HashSet<SpellType>();
            for (int i = 0; i < INITIAL_BUFFS_POOL_SIZE; i++) {
                if (PlayerProfile.GetBool(BUFF_PICKED_ONCE_KEY + buffsSpells[i].Type, false)) {
                    dontShowBuffInfo.Add(buffsSpells[i].Type);
                }
            }
        }

        // The first interval is drawn from buffSpawnIntervalRange, as every later one is in
        // Update.
        buffSpawnDelay = new SimpleDelay(Utility.RandomFromRange(buffSpawnIntervalRange), true, false);
        buffSpawnProbabilities.Init();
    }

    public void ShowBuffInfoNotification(Buff buff) {
        // The notification is placed at the buff's world position under the gameplay content,
        // labelled with the cached readable name and marked as a debuff or a buff.
        buffInfoNotificationsPool.Pop().Reset(GameManager.GUIManager.PageGameplayHandlers.ContentTr, buff.transform.position,
                                              GetSpellName(buff.SpellType), buff.IsDebuff);
    }

    public void ReturnBuffInfoNotificationToPool(BuffInfoNotification item) {
        buffInfoNotificationsPool.PushReparent(item);
    }

    public void ReturnBuffToPool(Buff buff) {
        buffsPool.Push(buff);
    }

    /// <summary>
    /// info is "don't show again", not "info was shown"
    /// </summary>
    public void SetDontShowAgainForBuffInfo(SpellType type) {
        // HashSet.Add returns false for a type already present, so the profile is written only
        // once per type.
        if (dontShowBuffInfo.Add(type)) {
            PlayerProfile.SaveBool(BUFF_PICKED_ONCE_KEY + type, true);
        }
    }

    /// <summary>
    /// Stays true until SetDontShowAgainForBuffInfo, or a saved flag, adds the type.
    /// </summary>
    public bool ShouldShowBuffInfo(SpellType type) {
        return !dontShowBuffInfo.Contains(type);
    }

    public Buff SpawnBuffAtFixedPosition(SpellType type, Vector2 startPosition, Vector2 targetPosition, float movementDuration) {
        Spell spell;
        if (buffSpellsByType.TryGetValue(type, out spell)) {
            // Passes true with the caller's duration and start position, where Update passes
            // false, zero and a default start. An unknown type logs an error and returns null.
            return buffsPool.Pop().Reset(spell, targetPosition, true, movementDuration, startPosition);
        }
        else {
            Logger.LogErrorFormat(this, "{0}: Buff spell {1} for manual spawn is not found in dictionary", name, type);
            return null;
        }
    }

    public string GetSpellName(SpellType type) {
        // Assumes SpellType values run from 0 without gaps, since Enum.GetNames lists names in
        // value order.
        return spellNames[(int)type];
    }

    /// <summary>
    /// Called from WorldManager.OnLevelEnd()
    /// </summary>
    public void InterruptAllSpellEffects() {
        for (int i = 0, sCount = spellsEffects.Length; i < sCount; ++i) {
            spellsEffects[i].InterruptAllEffects();
        }
    }

    private void OnPointerClicked(PointerEventData ped) {
        // Clicks are ignored when no buff is out, while a spell is being targeted, or outside
        // gameplay.
        if (buffsPool.InUse == 0 || SpellIsTargeted || GameManager.GameState != GameState.Gameplay) {
            return;
        }

        // The main camera converts the click to world space, and only colliders on the buffs layer
        // mask can be hit.
        Collider2D hitCollider = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(ped.position), GameManager.MaskBuffs);
        if (hitCollider != null) {
            Buff buff = hitCollider.GetComponent<Buff>();
            // The sound plays only when PickUp reports success, using the debuff clip or the buff
            // clip.
            if (buff.PickUp()) { // tutorial check is inside
                if (buff.IsDebuff) {
                    debuffPickUpSound.Play();
                }
                else {
                    buffPickUpSound.Play();
                }
            }
        }
    }

    private void Update() {
        if (GameManager.GameState != GameState.Gameplay) {
            return;
        }

        // Spells update
        for (int i = 0, sCount = spellsEffects.Length; i < sCount; ++i) {
            // Effects advance only in gameplay, so they are held while the game is in any other
            // state.
            spellsEffects[i].Update();
        }

        if (!GameManager.TutorialManager.IsRunning) { // no buffs spawn while tutorial
            // A finished delay is not restarted while maxBuffs buffs are out. With maxBuffs 3 and
            // three buffs in use, the next spawn happens on the first frame after one returns to
            // the pool.
            if (buffSpawnDelay.Finished && buffsPool.InUse < maxBuffs) {
                int rolledIndex = buffSpawnProbabilities.DiceRoll();
                // -1 means no buff was rolled; the delay is still restarted, so the next attempt
                // waits a full interval.
                if (rolledIndex != -1) {
                    Vector2 randomPoint = Utility.RandomOnDonut(buffSpawnRadiusRange);
                    // Resamples points in the ring given by buffSpawnRadiusRange until no collider
                    // on buffNotSpawnMask lies within buffRadius.
                    while (Physics2D.OverlapCircle(randomPoint, buffRadius, buffNotSpawnMask.value) != null) {
                        randomPoint = Utility.RandomOnDonut(buffSpawnRadiusRange);
                    }

                    buffsPool.Pop().Reset(buffsSpells[rolledIndex], randomPoint, false, 0f, default(Vector2));
                }
                buffSpawnDelay.Duration = Utility.RandomFromRange(buffSpawnIntervalRange);
                buffSpawnDelay.Start();
            }
        }
    }

    private void OnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData) {
        // A started skill updates the usage stats; a started buff raises the pickup count and, if
        // it is a debuff, the active debuff count.
        if (state == SpellState.Started) {
            if (isSkill) {
                TotalSkillsUsed++;
                Vector3 skilUsageData = SkillsUsageStats[(int)spell.Type];
                skilUsageData.x += 1f;
                // y is set only while it is still zero, which keeps the first use time, and z
                // always takes the latest Time.time. Uses at 10 and 25 seconds give (2, 10, 25).
                if (skilUsageData.y == 0f) {
                    skilUsageData.y = Time.time;
                }
                skilUsageData.z = Time.time;
                SkillsUsageStats[(int)spell.Type] = skilUsageData;
            }
            else {
                TotalBuffsPickedUp++;

                // debuffs for smart portals mechanic (Separated, cause portalscale and portal inertia inherits from one script)
                if (spell.IsNegativeEffect) {
                    AddActiveDebuffsCount(spell.Type, 1);
                }
            }
        }
        else if (!isSkill && spell.IsNegativeEffect) { // remove from buffCounts on Finished
            // Any non-started state of a non-skill debuff lowers its count: two active debuffs of
            // one type give 2, and one finishing leaves 1.
            AddActiveDebuffsCount(spell.Type, -1);
        }
    }

    /// <summary>
    /// A missing type is added with delta as its count, even when delta is negative after the error
    /// is logged.
    /// </summary>
    private void AddActiveDebuffsCount(SpellType type, int delta) {
        if (activeDebuffs.ContainsKey(type)) {
            activeDebuffs[type] += delta;
        }
        else {
            if (delta < 0) {
                Logger.LogError("Negative debuff count delta, while no record in dictionary", this);
            }
            activeDebuffs.Add(type, delta);
        }
    }

    /// <summary>
    /// Returns the first type with a positive count in dictionary enumeration order, or null when
    /// no debuff is active.
    /// </summary>
    public SpellType? GetRandomActiveDebuff() {
        foreach (KeyValuePair<SpellType, int> kvp in activeDebuffs) {
            if (kvp.Value > 0) {
                return kvp.Key;
            }
        }
        return null;
    }

    private void SetSkillsEnabled(bool on) {
        // Returns early when the state is unchanged, so skills are toggled only on a real change.
        if (skillsEnabled == on) {
            return;
        }

        skillsEnabled = on;
        for (int i = 0, len = skills.Length; i < len; ++i) {
            skills[i].SetEnabled(on);
        }
    }
    #endregion
}
