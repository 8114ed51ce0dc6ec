/*
 * Owns the pooled enemies, houses and two effect types, and runs timed regular spawning on a
 * circle of spawnRadius around the origin. The four enemy pools sit in an array indexed by
 * EnemyType. Houses use a separate pool that exists only after SetMaxHousesCount has run. Update
 * spawns each time spawnTimeDelay finishes, using the interval set through
 * SetSpawnTimeAndUnitSpeed. Other spawn methods are called on demand, and all of them go through
 * SpawnEnemy or SpawnHouse, both of which fire EnemySpawned. ReturnToPool and the ReturnAll
 * methods hand objects back to their pools.
 */
using System.Collections.Generic;
using UnityEngine;
using Steer2D;

[DisallowMultipleComponent]
[AddComponentMenu("Managers/EnemyManager")]
public class EnemyManager : MonoBehaviour
{
    private const int INITIAL_POOL_SIZE = 20;
    private const int INITIAL_GHOST_POOL_SIZE = 15;
    private const int INITIAL_SUCK_IN_EFFECT_POOL_SIZE = 10;
    private const int INITIAL_RESURRECTION_TARGET_EFFECT_POOL_SIZE = 10;

    [Header("Enemy prefabs")]
    [SerializeField][NonNull] private HumanBehaviour humanPrefab;
    [SerializeField][NonNull] private DemonBehaviour demonPrefab;
    [SerializeField][NonNull] private AngelBehaviour angelPrefab;
    [SerializeField][NonNull] private GhostBehaviour ghostPrefab;
    [SerializeField][NonNull] private HouseBehaviour housePrefab;

    [SerializeField][Header("Shared enemy settings")] 
    private EnemyBehaviour.SharedEnemySettings sharedEnemySettings;


    [SerializeField] [NonNull] private SuckInEffect suckInEffectPrefab;
    [SerializeField] [NonNull] private ResurrectionTargetEffect resurrectionTargetEffectPrefab;

    // only active enemies are stored in pools
    private ActiveObjectPool<EnemyBehaviour>[] enemyPools;
    private ActiveObjectPool<HouseBehaviour> housePool;
    private ObjectPool<SuckInEffect> suckInEffectsPool;
	private ObjectPool<ResurrectionTargetEffect> resurrectionTargetsPool;

	/// <summary>
	/// Raised by OnEnemySpawned for each ghost spawn. Nothing in this class lowers it, including
	/// ReturnAllEnemiesToPool.
	/// </summary>
	public int GhostsDuringGameplay { get; private set; }
	/// <summary>
	/// Raised on every SpawnEnemy call, lowered by ReturnToPool and zeroed by
	/// ReturnAllEnemiesToPool. Houses are not counted.
	/// </summary>
	public int EnemiesCount { get; private set; }
	/// <summary>
	/// SpawnHouse and ReturnHouseToPool leave this unchanged. This class only zeroes it, in
	/// ReturnAllHousesToPool.
	/// </summary>
	public int ActiveHouses { get; set; }

	/// <summary>
	/// While this is positive, each regular spawn becomes an angel and lowers it by one.
	/// </summary>
	public int ForceSpawnAngelsCount { get; set; }
	/// <summary>
	/// Returns 0 before Awake has built the pools.
	/// </summary>
	public int ActiveGhostsCount { get { return enemyPools == null ? 0 : enemyPools[(int)EnemyType.Ghost].InUse; } }

    // spawn settings
    [SerializeField] [Header("Spawn settings")] private float spawnRadius = 4.0f;

    /// <summary>
    /// Created in Start with firstSpawnDelay as its first duration. After that, each restart in
    /// Update takes its duration from spawnTime.
    /// </summary>
    private SimpleDelay spawnTimeDelay;
    [SerializeField] private float spawnTime = 1.2f;

    [SerializeField] private float firstSpawnDelay = 2f;

    public EnemyBehaviour.SharedEnemySettings SharedEnemySettings { get { return sharedEnemySettings; } }

    #region Init Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Duplicates are only logged. Each instance still builds its own pools.
        if (FindObjectsOfType<EnemyManager>().Length > 1)
        {
            Logger.LogError("Multiple Enemy managers found in scene", this);
        }

        // The array has one slot for each of the four pooled enemy types. Any type whose value is
        // 4 or more has no pool here, and ReturnToPool checks for that.
        enemyPools = new ActiveObjectPool<EnemyBehaviour>[4];
        enemyPools[(int) EnemyType.Human] = new ActiveObjectPool<EnemyBehaviour>("Human Pool", humanPrefab, INITIAL_POOL_SIZE, true);
        enemyPools[(int) EnemyType.Demon] = new ActiveObjectPool<EnemyBehaviour>("Demon Pool", demonPrefab, INITIAL_POOL_SIZE, true);
        enemyPools[(int)EnemyType.Angel] = new ActiveObjectPool<EnemyBehaviour>("Angel Pool", angelPrefab, INITIAL_POOL_SIZE, true);
        enemyPools[(int)EnemyType.Ghost] = new ActiveObjectPool<EnemyBehaviour>("Ghost Pool", ghostPrefab, INITIAL_GHOST_POOL_SIZE, true);

        suckInEffectsPool = new ObjectPool<SuckInEffect>("SuckIn Effects", suckInEffectPrefab, INITIAL_SUCK_IN_EFFECT_POOL_SIZE, true);
        resurrectionTargetsPool = new ObjectPool<ResurrectionTargetEffect>("ResurrectionTargets Effects"
																			, resurrectionTargetEffectPrefab
																			, INITIAL_RESURRECTION_TARGET_EFFECT_POOL_SIZE, true);

        EventRelay.OnEnemySpawned += OnEnemySpawned;
    }

    public void SetMaxHousesCount(int count)
    {
        // count is the initial pool size. SpawnHouse, ReturnHouseToPool and ReturnAllEnemiesToPool
        // all use housePool, so this must run before any of them.
        housePool = new ActiveObjectPool<HouseBehaviour>("House Pool", housePrefab, count, true);
    }
    

    void Start()
    {
        spawnTimeDelay = new SimpleDelay(firstSpawnDelay);
    }

    #endregion

    #region Update Methods

    private void Update()
    {
        // The delay restarts after every completion, even when Spawn returns early during a pause,
        // so spawning resumes on the next tick after the pause ends. A new spawnTime takes effect
        // only from the next restart.
        if (spawnTimeDelay.Finished)
        {
            Spawn();
            spawnTimeDelay.Duration = spawnTime;
            spawnTimeDelay.Start();
        }
    }

    private bool IsRegularSpawnPaused()
    {
        // A special event or a running tutorial suspends regular spawning. The on-demand spawn
        // methods below do not check this.
        return GameManager.SpecialEventManager.RegularSpawnShouldBePaused || GameManager.TutorialManager.IsRunning;
    }

    private void Spawn()
    {
        if (IsRegularSpawnPaused())
            return;
        
        if (GameManager.GameState != GameState.Gameplay)
            return;

        SpawnPoint spawnPoint = GetRandomSpawnPoint();

		// Forced angels replace the random type but keep the random position and rotation.
		if (ForceSpawnAngelsCount > 0) {
			spawnPoint.EnemyType = EnemyType.Angel;
			ForceSpawnAngelsCount--;
		}

		SpawnEnemy(spawnPoint, EnemySpawnPurpose.RegularSpawn);
    }

    private EnemyType GetRandomNonGhostEnemy()
    {
        // Random.Range with ints excludes the upper bound and gives 0, 1 or 2. This relies on
        // Ghost having index 3, the last pool.
        return (EnemyType)Random.Range(0, enemyPools.Length - 1);
    }

	/// <summary>
	/// Picks a point on the spawn circle. With the default radius of 4, angle 0 gives position (4,
	/// 0) and rotation 90, and angle π/2 gives (0, 4) and rotation 180.
	/// </summary>
	public SpawnPoint GetRandomSpawnPoint(EnemyType enemyType) {
		float randomAngle = Random.Range(0.0f, 2.0f * Mathf.PI);
		Vector2 position = new Vector2(Mathf.Cos(randomAngle) * spawnRadius, Mathf.Sin(randomAngle) * spawnRadius);
		return new SpawnPoint(enemyType, position, 90.0f + randomAngle * Mathf.Rad2Deg);
	}

	public void SetSpawnTimeAndUnitSpeed(float spawnInterval, float unitSpeed) {
		spawnTime = spawnInterval;
		// The speed is stored in a static on SteeringAgent rather than on each enemy.
		SteeringAgent.GlobalVelocityScaleSlot2 = unitSpeed;
	}
    #endregion


    #region Effects
    public SuckInEffect GetSuckInEffect()
    {
        return suckInEffectsPool.Pop();
    }

    public void ReturnSuckInEffect(SuckInEffect effect, bool reparent = true)
    {
        if (reparent)
        {
            suckInEffectsPool.PushReparent(effect);
        }
        else
        {
            suckInEffectsPool.Push(effect);
        }
    }

    public ResurrectionTargetEffect GetRessurectionTargetEffect()
    {
        return resurrectionTargetsPool.Pop();
    }

    public void ReturnResurrectionEffect(ResurrectionTargetEffect effect, bool reparent = true)
    {
        if (reparent)
        {
            resurrectionTargetsPool.PushReparent(effect);
        }
        else
        {
            resurrectionTargetsPool.Push(effect);
        }
    }
    #endregion

    #region Enemy Methods

    public SpawnPoint GetRandomSpawnPoint()
    {
        return GetRandomSpawnPoint(GetRandomNonGhostEnemy());
    }

    public AngelBehaviour GetRandomAngel()
    {
        ActiveObjectPool<EnemyBehaviour> pool = enemyPools[(int)EnemyType.Angel];
        if (pool.InUse == 0)
        {
            return null;
        }
        // Active items sit at indices 0 to InUse − 1, and the int Random.Range excludes InUse, so
        // any active angel can be chosen.
        return (AngelBehaviour) pool[Random.Range(0, pool.InUse)];
    }

    public AngelBehaviour GetRandomNonCastingNonTeleportingAngel()
    {
        ActiveObjectPool<EnemyBehaviour> pool = enemyPools[(int)EnemyType.Angel];
        int inUseCount = pool.InUse;
        if (inUseCount == 0)
        {
            return null;
        }
        AngelBehaviour angel;
        // Scans from a random index to the end, then wraps from 0 up to that index, so every
        // active angel is tested once. It returns the first one eligible for resurrection after
        // the random start, or null if none qualify.
        int randomIndex = Random.Range(0, inUseCount);
        for (int i = randomIndex; i < inUseCount; i++)
        {
            angel = (AngelBehaviour)pool[i];
            if (angel.IsEligibleForRessurection())
            {
                return angel;
            }
        }
        for (int i = 0; i < randomIndex; i++)
		{
			angel = (AngelBehaviour)pool[i];
			if (angel.IsEligibleForRessurection())
			{
				return angel;
			}
		}
        return null;
    }

	public EnemyBehaviour SpawnEnemy(EnemyType enemyType, Vector2 position, float rotation, 
		EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving, EnemyType ghostType = EnemyType.Ghost)
    {
		// Counted before the pop, so ghosts are included in EnemiesCount.
		EnemiesCount++;

        EnemyBehaviour enemy;
        if (enemyType == EnemyType.Ghost)
        {
            // Ghosts pass ghostType to ResetGhost. For every other type, ghostType is ignored.
            var ghost = (GhostBehaviour)enemyPools[(int) enemyType].Pop();
            enemy = ghost.ResetGhost(position, rotation, spawnPurpose, ghostType, state);
        }
        else
        {
            enemy = enemyPools[(int)enemyType].Pop().Reset(position, rotation, spawnPurpose, state);
        }

        // Fired with the requested type. This manager's own OnEnemySpawned listens to it to count
        // ghosts.
        EventRelay.FireOnEnemySpawned(enemyType);
        return enemy;
    }

	public EnemyBehaviour SpawnEnemy(SpawnPoint spawnPoint, EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving
        , EnemyType ghostType = EnemyType.Ghost)
	{
		return SpawnEnemy(spawnPoint.EnemyType, spawnPoint.Position, spawnPoint.Rotation, spawnPurpose, state, ghostType);
	}

	public EnemyBehaviour SpawnEnemyOnAngleRange(EnemyType enemyType, Vector2 angleRange, EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving) {
		// angleRange is in radians, because Cos and Sin below use the value directly.
		float angle = Utility.RandomFromRange(angleRange);
		// As in GetRandomSpawnPoint: the angle in degrees plus 90, facing along the tangent.
		float rotation = 90.0f + angle * Mathf.Rad2Deg;
		var position = new Vector2(spawnRadius * Mathf.Cos(angle), spawnRadius * Mathf.Sin(angle));
		return SpawnEnemy(enemyType, position, rotation, spawnPurpose, state);
	}

    public EnemyBehaviour SpawnRandomNonGhostEnemy(Vector2 position, float rotation, EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving)
    {
        return SpawnEnemy(GetRandomNonGhostEnemy(), position, rotation, spawnPurpose, state);
    }

    public GhostBehaviour SpawnGhost(Vector2 position, float rotation, EnemyType type)
    {
        // type becomes the ghostType passed to ResetGhost. The ghost spawns as a regular spawn in
        // the Moving state.
        return (GhostBehaviour)SpawnEnemy(EnemyType.Ghost, position, rotation , EnemySpawnPurpose.RegularSpawn, EnemyState.Moving, type);
    }

    public HouseBehaviour SpawnHouse(Vector2 position, float rotation)
    {
		// Fires EnemySpawned with House but changes neither EnemiesCount nor ActiveHouses.
		HouseBehaviour house = housePool.Pop();
		EventRelay.FireOnEnemySpawned(EnemyType.House);
		return house.Reset(position, rotation);
	}

	/// <summary>
	/// Spawns count enemies evenly spaced on a circle of the given radius around the origin, all
	/// with rotation −90, and appends them to spawnedDemons without clearing it. Example: count 4
	/// and radius 2 give (2, 0), (0, 2), (−2, 0) and (0, −2). Because of the cast, enemyType must
	/// produce a DemonBehaviour. A count of 0 spawns nothing.
	/// </summary>
	public void SpawnDemonsInCircle(EnemyType enemyType, float radius, int count, List<DemonBehaviour> spawnedDemons
		, EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving) {

		float twoPi = 2 * Mathf.PI;
		Vector2 position = Vector2.zero;

		for (int i = 0; i < count; i++)
		{
			float ratio = (float)i / count;
			float radians = twoPi * ratio;

			position.x = Mathf.Cos(radians) * radius;
			position.y = Mathf.Sin(radians) * radius;

			spawnedDemons.Add((DemonBehaviour)SpawnEnemy(enemyType, position, -90, spawnPurpose, state));
		}
	}

	private void LogEnemyTypeOutOfRange(string name)
    {
        Logger.LogErrorFormat(this, "Tried to return to pool enemy {0} which type is not pooled"
            , name);
    }

    private void LogTriedReturningEnemyToPoolWithNoActiveItems(string name)
    {
        Logger.LogErrorFormat(this, "Tried to return enemy {0} to pool but pool had no active items", name);
    }

    public void ReturnToPool(EnemyBehaviour enemy, EnemyPoolingReason reason)
    {
        // The pool is chosen from the enemy's own Type.
        int poolIdx = (int) enemy.Type;
        // Types with no pool are logged and left untouched, and EnemiesCount is not lowered.
        if (poolIdx >= enemyPools.Length)
        {
            LogEnemyTypeOutOfRange(enemy.name);
            return;
        }
        
        // An empty pool is only logged, and the return still goes ahead.
        if (enemyPools[poolIdx].InUse < 1)
        {
            LogTriedReturningEnemyToPoolWithNoActiveItems(enemy.name);
        }

        EnemiesCount--;
        // The enemy is prepared and the pooling event fires before Push.
        enemy.PrepareForPooling(EnemyState.Pooled);
        EventRelay.FireOnEnemyPreparedForPooling(enemy, reason);
        enemyPools[poolIdx].Push(enemy);
    }

    public void ReturnAllEnemiesToPool()
    {
        int poolsLength = enemyPools.Length;
        for (int i = 0; i < poolsLength; i++)
        {
            ActiveObjectPool<EnemyBehaviour> pool = enemyPools[i];
            // Each active enemy is prepared and reported with reason Destroyed, then PushAll
            // returns the whole pool in one call.
            for (int j = 0; j < pool.InUse; j++)
            {
                EnemyBehaviour enemy = pool[j];
                enemy.PrepareForPooling(EnemyState.Pooled);
                EventRelay.FireOnEnemyPreparedForPooling(enemy, EnemyPoolingReason.Destroyed);
            }
            pool.PushAll();
        }

        ReturnAllHousesToPool();
        EnemiesCount = 0;
		ForceSpawnAngelsCount = 0;
    }

    public void ReturnHouseToPool(HouseBehaviour house)
    {
        // Only logged. The house is pooled anyway.
        if (housePool.InUse < 1)
        {
            Logger.LogError("Trying to pool house while they are not supposed to be in use", this);
        }
        house.PrepareForPooling();
        housePool.Push(house);
    }

    public void ReturnAllHousesToPool()
    {
        int inUseCount = housePool.InUse;
        for (int i = 0; i < inUseCount; i++)
        {
            housePool[i].PrepareForPooling();
        }
        housePool.PushAll();
        ActiveHouses = 0;
    }

	private void OnEnemySpawned(EnemyType type) {
		if (type == EnemyType.Ghost) {
			GhostsDuringGameplay++;
		}
	}
    #endregion
}
