/*
 * Acts as the single gameplay-scene hub: it finds the other scene managers, caches layer indices
 * and masks, tracks energy and save counts, and drives the game state machine. Awake registers the
 * instance, initializes the player profile, sets the Gameplay state and subscribes to mission
 * events, and OnDestroy undoes this for the live instance only. Every static accessor reads
 * through _instance, so callers need Awake to have run first; Initialized reports whether it has.
 * Losing a portal moves the state from Gameplay to PortalDestruction, then Saveme, then possibly
 * Gameover, where HandleGameOver pushes records, resets scores and flushes unsaved energy to the
 * store.
 */
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("Managers/GameManager")]
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private bool _showDebugSkillsPopup;
    /// <summary>
    /// Dereferences _instance, so it can be read only while a GameManager is alive.
    /// </summary>
    public static bool _ShowDebugSkillsPopup => _instance._showDebugSkillsPopup;

    /// <summary>
    /// Set by the first Awake and cleared by that instance's OnDestroy; each static member reads
    /// through it.
    /// </summary>
    private static GameManager _instance;

    private EnemyManager enemyManager;
    private SpecialEventManager specialEventManager;
    private InputManager inputManager;
    private MapManager mapManager;
    private SpellManager spellManager;
    private PortalManager portalManager;
    private GUIManager guiManager;
    private TimeScaleManager timeScaleManager;
    private TutorialSystem.TutorialManager tutorialManager;

    [SerializeField]
    private float scorePerSecond = 10;
    [SerializeField]
    private int energyPerUnit = 10;

    /// <summary>
    /// Multiplier for energyPerUnit in AddEnergy; for example, 10 units at scale 1.5 round to 15.
    /// </summary>
    private float energyScale = 1;
    private int energy;
    private int energyForAliens;
    private bool isLastScoreRecord;
    private int savesCountPots;
    private int savesCountVideo;
    /// <summary>
    /// The part of energy already granted to the store; FlushEnergyPersistent grants only energy
    /// minus this value.
    /// </summary>
    private int energySavedPersistently;
    private bool universalPortals;
    private GameState gameState;

    /// <summary>
    /// Set on the first incorrect portal, so game-over statistics report the event and debuff
    /// active when the run was lost, and cleared again on returning to Gameplay.
    /// </summary>
    private bool gameOverStatsCached;
    private SpecialEventType? lastSpecialEvent;
    private SpellType? lastActiveDebuff;

    public static bool Initialized => _instance != null;

    public static EnemyManager EnemyManager => _instance.enemyManager;
    public static SpecialEventManager SpecialEventManager => _instance.specialEventManager;
    public static InputManager InputManager => _instance.inputManager;
    public static MapManager MapManager => _instance.mapManager;
    public static SpellManager SpellManager => _instance.spellManager;
    public static PortalManager PortalManager => _instance.portalManager;
    public static GUIManager GUIManager => _instance.guiManager;
    public static TutorialSystem.TutorialManager TutorialManager => _instance.tutorialManager;

    public static int LayerGhosts { get; private set; }
    public static int LayerSacrificeCircle { get; private set; }
    public static int LayerIgnoreRaycast { get; private set; }

    public static int MaskBuffs { get; private set; }
    public static int MaskEnemies { get; private set; }
    public static int MaskGhosts { get; private set; }
    public static int MaskHouses { get; private set; }

    public static float EnergyScale
    {
        get { return _instance.energyScale; }
        set { _instance.energyScale = value; }
    }

    public static bool IsLastScoreRecord => _instance.isLastScoreRecord;
    public static int Energy
    {
        get { return _instance.energy; }
        private set { _instance.energy = value; }
    }

    public static int EnergyForAliens
    {
        get { return _instance.energyForAliens; }
        private set { _instance.energyForAliens = value; }
    }

    /// <summary>
    /// For example, energy 50 with 30 already saved gives 20.
    /// </summary>
    public static int EnergyNotSaved => _instance.energy - _instance.energySavedPersistently;

    public static bool UniversalPortals
    {
        set { _instance.universalPortals = value; }
        get { return _instance.universalPortals; }
    }

    public static int SavesCountPots
    {
        set { _instance.savesCountPots = value; }
        get { return _instance.savesCountPots; }
    }

    public static int SavesCountVideo
    {
        set { _instance.savesCountVideo = value; }
        get { return _instance.savesCountVideo; }
    }

    public static int TotalSavesCount => _instance.savesCountPots + _instance.savesCountVideo;

    public static GameState GameState => _instance.gameState;

    /// <summary>
    /// While any ghost is active, score and AddEnergy stop accruing.
    /// </summary>
    public static bool ScoreFrozen => EnemyManager.ActiveGhostsCount > 0;
    
    void Awake()
    {
        // Unity's overloaded == is also true for a destroyed object, so the inner check logs a
        // stale reference that was never cleared before it is overwritten.
        if (_instance == null)
        {
            if (!Utility.IsRealNull(_instance))
                Logger.LogError("GameManager is destroyed but it's static reference not cleared", this);
            _instance = this;
        }
        else
        {
            // Destroy removes only this component, and the return skips all setup so the live
            // instance keeps its managers and listeners.
            Logger.LogError("Multiple Game managers found in scene", this);
            Destroy(this);
            return;
        }

        Prime31.GoKitLite.GoKitLite.instance.stopAllTweens(false);
        PlayerProfile.Init();
        PlayerProfile.RateManager.ReportGameplay();

        // FindObjectOfType returns null when a manager is absent, and the matching static accessor
        // then returns null.
        enemyManager = FindObjectOfType<EnemyManager>();
        specialEventManager = FindObjectOfType<SpecialEventManager>();
        inputManager = FindObjectOfType<InputManager>();
        mapManager = FindObjectOfType<MapManager>();
        spellManager = FindObjectOfType<SpellManager>();
        portalManager = FindObjectOfType<PortalManager>();
        guiManager = FindObjectOfType<GUIManager>();
        timeScaleManager = FindObjectOfType<TimeScaleManager>();
        tutorialManager = FindObjectOfType<TutorialSystem.TutorialManager>();

        // NameToLayer gives a layer index (-1 if unknown), while GetMask below gives a bit mask
        // such as 1 << index.
        LayerGhosts = LayerMask.NameToLayer("Ghost");
        LayerSacrificeCircle = LayerMask.NameToLayer("SacrificeCircle");
        LayerIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

        MaskBuffs = LayerMask.GetMask("Buffs");
        MaskEnemies = LayerMask.GetMask("Enemy");
        MaskGhosts = LayerMask.GetMask("Ghost");
        MaskHouses = LayerMask.GetMask("House");

        // The default state is None, not Gameplay, so this call always runs and restores time,
        // input and multitouch.
        ChangeGameState(GameState.Gameplay);

        // Subscribed only by the live instance; OnDestroy removes the handler.
        EventRelay.OnMissionStateChanged += OnMissionStateChanged;
        EventRelay.FireOnGameplaySceneLoadStateChanged(true);
    }
    void OnDestroy()
    {
        // A duplicate destroyed in Awake leaves the live manager and its listeners alone.
        if (_instance != this)
            return;
        EventRelay.ResetEvents();
        EventRelay.OnMissionStateChanged -= OnMissionStateChanged;
        EventRelay.FireOnGameplaySceneLoadStateChanged(false);
        // Clearing this makes Initialized false and lets the next scene's GameManager register in
        // Awake.
        _instance = null;
    }

    void Update()
    {
        // Score accrues per frame; at 10 per second and 60 fps that is about 0.167 a frame, and
        // TryAddScore may still refuse it.
        if (gameState == GameState.Gameplay)
            TryAddScore(scorePerSecond * Time.deltaTime);
    }

    public static void ChangeGameState(GameState newGameState)
    {
        // Repeating the current state is ignored, so no duplicate state event fires.
        if (_instance.gameState == newGameState)
            return;
        // During the collapse only Saveme or Gameover may follow; Pause or Gameplay requests are
        // dropped.
        if (_instance.gameState == GameState.PortalDestruction &&
            newGameState != GameState.Saveme &&
            newGameState != GameState.Gameover)
            return;
        // Resuming from Paused is exempt because ghosts may legitimately be active then.
        if (newGameState == GameState.Gameplay && _instance.gameState != GameState.Paused && ScoreFrozen)
            Logger.LogError("Score frozen. Ghosts count: " + EnemyManager.ActiveGhostsCount, _instance);

        Logger.LogImportantFormat(_instance, false, "GameState transition: {0}->{1}", _instance.gameState, newGameState);
        Logger.SetKeyValue("GameState", newGameState.ToString());

        _instance.gameState = newGameState;

        // PortalDestruction has no case, so game time keeps running during the collapse.
        switch (newGameState)
        {
            case GameState.Paused:
                _instance.timeScaleManager.PauseGameTime();
                break;

            case GameState.Gameplay:
                // Lets the next loss cache fresh statistics.
                _instance.gameOverStatsCached = false;
                _instance.timeScaleManager.RestoreTime(false);
                break;

            case GameState.Gameover:
                _instance.spellManager.InterruptAllSpellEffects();
                _instance.timeScaleManager.PauseGameTime();

                HandleGameOver(true);
                break;

            case GameState.Saveme:
                _instance.spellManager.InterruptAllSpellEffects();
                _instance.timeScaleManager.PauseGameTime();
                break;
        }

        // The first call goes through the instance property; the second is the InputManager type's
        // static method. Both enable input only in Gameplay, so every other state blocks it.
        InputManager.SetInputEnabled(newGameState == GameState.Gameplay);
        global::InputManager.SetMultitouchEnabled(newGameState == GameState.Gameplay);
        EventRelay.FireOnGamestateChanged(_instance.gameState);
    }

    /// <summary>
    /// Saves scores and energy as a game over does, but sends no game-over statistics.
    /// </summary>
    public static void PrepareForExitToMenu()
    {
        Logger.LogImportant(false, "Transition to menu scene", _instance);
        _instance.spellManager.InterruptAllSpellEffects();
        HandleGameOver(false);
    }

    /// <summary>
    /// The first call wins until a Gameplay transition clears the flag.
    /// </summary>
    private void TryCacheGameOverStats()
    {
        if (gameOverStatsCached)
            return;

        lastSpecialEvent = SpecialEventManager.GetActiveEvent();
        lastActiveDebuff = SpellManager.GetRandomActiveDebuff();
        gameOverStatsCached = true;
    }

    private static void HandleGameOverStatistics()
    {
        EventRelay.FireOnStatGameOver(
            Utility.RoundToInt(PlayerProfile.DefaultScore.Latest),
            Utility.RoundToInt(PlayerProfile.EnergyScore.Latest),
            _instance.lastSpecialEvent,
            _instance.lastActiveDebuff,
            SpellManager.SkillsUsageStats,
            TotalSavesCount,
            SpellManager.TotalSkillsUsed,
            Time.timeSinceLevelLoad,
            EnemyManager.GhostsDuringGameplay,
            SpellManager.TotalBuffsPickedUp);
    }

    private static void HandleGameOver(bool gameOver)
    {
        // The record check runs before the score resets below.
        _instance.isLastScoreRecord = PlayerProfile.DefaultScoreLong > PlayerProfile.DefaultScoreRecordLong;

        if (_instance.isLastScoreRecord)
            Singleton<AchievementsManager>.Instance.GetLeaderboard(AchievementsManager.LeaderboardName.Score).PushScore(PlayerProfile.DefaultScoreLong, true);

        PlayerProfile.DefaultScore.Reset(true);

        // The session's energy is handed to EnergyScore before that score resets.
        PlayerProfile.EnergyScore.SetTempScore(Energy);
        PlayerProfile.EnergyScore.Reset(true);

        FlushEnergyPersistent(false);
        Singleton<AchievementsManager>.Instance.TryReportAchievements();

        if (gameOver)
            HandleGameOverStatistics();
    }
    /// <summary>
    /// Returns false and changes nothing while the score is frozen or the tutorial runs.
    /// </summary>
    private static bool TryAddScore(double amount)
    {
        if (ScoreFrozen || TutorialManager.IsRunning)
            return false;

        PlayerProfile.DefaultScore.Inc(amount);
        EventRelay.FireOnScoreChanged(PlayerProfile.DefaultScoreLong, amount);
        return true;
    }
    /// <summary>
    /// Grants energy minus energySavedPersistently and marks everything as saved; for example,
    /// energy 120 with 100 saved grants 20, and a second call returns 0. With
    /// externalPersistentSave true the amount is still marked saved but not granted here, and a
    /// result of zero or less grants nothing.
    /// </summary>
    public static int FlushEnergyPersistent(bool externalPersistentSave)
    {
        var energyToSave = _instance.energy - _instance.energySavedPersistently;
        _instance.energySavedPersistently = _instance.energy;

        if (energyToSave > 0 && !externalPersistentSave)
            Singleton<StoreFront>.Instance.GrantEnergy(energyToSave);

        return energyToSave;
    }
    /// <summary>
    /// Adding to energySavedPersistently as well means FlushEnergyPersistent never grants this
    /// amount.
    /// </summary>
    private void AddEnergyToDisplay(int amount, EnergyIncrementSource source)
    {
        energy += amount;
        energySavedPersistently += amount;
        if (source == EnergyIncrementSource.ForAlien)
            EnergyForAliens += amount;

        EventRelay.FireOnEnergyChanged(energy, source);
    }

    /// <summary>
    /// Unlike AddEnergyImmidiately, this is blocked by frozen score and stays unflushed until game
    /// over, pause, quit or an immediate add.
    /// </summary>
    public static void AddEnergy()
    {
        if (ScoreFrozen)
            return;

        var amount = Utility.RoundToInt(_instance.energyPerUnit * EnergyScale);

        Energy += amount;
        EnergyForAliens += amount;

        EventRelay.FireOnEnergyChanged(Energy, EnergyIncrementSource.ForAlien);
    }

    /// <summary>
    /// Flushes at once, so this amount and anything else pending go to the store now.
    /// </summary>
    public static void AddEnergyImmidiately(int amount, EnergyIncrementSource source)
    {
        Energy += amount;
        if (source == EnergyIncrementSource.ForAlien)
            EnergyForAliens += amount;

        EventRelay.FireOnEnergyChanged(Energy, source);
        FlushEnergyPersistent(false);
    }

    /// <summary>
    /// Called twice per loss: first with collapseAnimFinished false, which moves Gameplay to
    /// PortalDestruction, then with true, which moves PortalDestruction to Saveme; any other
    /// combination only caches statistics.
    /// </summary>
    public static void OnEnemyEnterIncorrectPortal(PortalBehaviour destroyedPortal, bool collapseAnimFinished)
    {
        _instance.TryCacheGameOverStats();

        if (!collapseAnimFinished && GameState == GameState.Gameplay)
            ChangeGameState(GameState.PortalDestruction);
        else if (collapseAnimFinished && GameState == GameState.PortalDestruction)
            ChangeGameState(GameState.Saveme);
    }

    private void OnMissionStateChanged(Mission mission, int slotIdx, MissionState state)
    {
        if (state == MissionState.RewardTaken && mission.IsRewardTakenWithEnergy)
            AddEnergyToDisplay(mission.EnergyReward, EnergyIncrementSource.ForMission);
    }

    /// <summary>
    /// Flushes when the app goes to the background, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
            FlushEnergyPersistent(false);
    }

    void OnApplicationQuit()
    {
        FlushEnergyPersistent(false);
    }
}
