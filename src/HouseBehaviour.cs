/*
 * House that spawns humans. Reset places it invisible and not built, and counts it in
 * EnemyManager.ActiveHouses. Build shows it, plays its appear animation and starts calling Spawn
 * every spawnInterval. Each Spawn places a Human between the house and the origin. After
 * spawnCapacity spawns, the house plays its vanish animation and leaves the active count 0.7 s
 * later. PrepareForPooling decrements the count only while active is still set.
 */
using UnityEngine;

[AddComponentMenu("Enemies/House")]
[DisallowMultipleComponent]
[RequireComponent(typeof(SpriteRenderer), typeof(BoxCollider2D))]
public class HouseBehaviour : MonoBehaviour
{
    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private int spawnCapacity = 5;

    [SerializeField]
    private float spawnInterval = 2;
    
    [SerializeField]
    [HeaderAttribute("Sounds Settings")]
    private SoundClip houseSpawnSFX;

    [SerializeField]
    private SoundClip unitSpawnSFX;


    /// <summary>
    /// The first house to wake fills the statics below; later houses see a non-null delay and skip,
    /// so every house is sized like the first.
    /// </summary>
    private static WaitForSeconds spawnIntervalDelay;
        

    private Transform tr;

    private SpriteRenderer sr;

    private Animator anim;

    private int spawnedCount;

    private bool active;

    private Vector3 defaultScale;
    private static int triggerAppearId = Animator.StringToHash("OnAppear");
    private static int triggerSpawnId = Animator.StringToHash("OnSpawn");
    private static int triggerVanishId = Animator.StringToHash("OnVanish");
    private static int stateIdleId = Animator.StringToHash("Base Layer.HouseIdle");


    #region Properties

    public static Vector2 Size { get; private set; }

    public Transform SpawnPoint { get { return spawnPoint; } }

    /// <summary> Is building completely finished (returns false in the process of building) </summary>
    public bool IsBuilt { get; private set; }
    #endregion


    #region Unity initialization and update methods

    private void Awake()
    {
        tr = transform;
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();

        defaultScale = tr.localScale;

        // this values are same for all houses
        if (spawnIntervalDelay == null)
        {
            spawnIntervalDelay = new WaitForSeconds(spawnInterval);

            // Collider size scaled by the transform, giving the world footprint that Spawn uses
            // for its offset.
            Size = Vector2.Scale(GetComponent<BoxCollider2D>().size, tr.localScale);
        }
    }

    private void LateUpdate()
    {
        // Runs each frame after animation: z is pinned to DEFAULT_ROTATION and x and y swap, so
        // euler (10, 20, 30) becomes (20, 10, -90).
        Vector3 localRotation = tr.localRotation.eulerAngles;
        localRotation.z = EnemyBehaviour.DEFAULT_ROTATION;

        float oldX = localRotation.x;
        localRotation.x = localRotation.y;
        localRotation.y = oldX;

        tr.localRotation = Quaternion.Euler(localRotation);
    }
    #endregion


    #region Pooling methods

    public HouseBehaviour Reset(Vector2 position, float rotation)
    {
        tr.localPosition = position;

        spawnedCount = 0;

        // Starts fully transparent and not built; Build later makes it visible.
        SetVisibility(0);
        IsBuilt = false;

        active = true;
        GameManager.EnemyManager.ActiveHouses++;

        return this;
    }
    
    /// <summary> Called to start building the house </summary>
    public void Build()
    {
        IsBuilt = true;

        SetVisibility(1);

        anim.SetTrigger(triggerAppearId);

        houseSpawnSFX.Play();

        InvokeRepeating("Spawn", spawnInterval, spawnInterval);
    }
    
    public void PrepareForPooling()
    {
        CancelInvoke();
        
        tr.localScale = defaultScale;
        // A zero-length CrossFade snaps the animator back to idle, so a reused house starts fresh.
        anim.CrossFade(stateIdleId, 0);

        // previously active, count-down enemies
        if (active)
        {
            GameManager.EnemyManager.ActiveHouses--;
            active = false;
        }
    }

    private void SetVisibility(float alpha)
    {
        Color spriteColor = sr.color;
        spriteColor.a = alpha;
        sr.color = spriteColor;
    }
    #endregion


    #region Other methods

    private void Spawn()
    {
        Vector2 pos = tr.localPosition;
        // Offset toward the origin by 1.2 house widths: a house at (10, 0) with Size.x 2 spawns at
        // (7.6, 0).
        GameManager.EnemyManager.SpawnEnemy(EnemyType.Human, pos - pos.normalized * Size.x * 1.2f, 0, 
            EnemySpawnPurpose.SpecialEvent);
        unitSpawnSFX.Play();
        anim.SetTrigger(triggerSpawnId);

        // The pre-increment counts this spawn, so with capacity 5 the fifth call ends spawning.
        if (++spawnedCount >= spawnCapacity)
        {
            CancelInvoke();

            // Cleared here so that a later PrepareForPooling skips its own decrement.
            active = false;

            anim.SetTrigger(triggerVanishId);

            Invoke("OnVanishComplete", 0.7f);
        }
    }

    private void OnVanishComplete()
    {
        GameManager.EnemyManager.ActiveHouses--;
    }
    #endregion
}
