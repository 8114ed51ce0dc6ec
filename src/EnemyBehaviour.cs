/*
 * Base component for pooled enemies. Reset revives a pooled enemy with a pop-in scale tween and
 * optional random sounds. ChangeState maps each state to the steering behaviours the agent runs,
 * and PrepareForPooling undoes tweens, effects and renderer changes. The base class offers three
 * ways out of play: a spell collection (Teleporting, a delayed alpha fade, then ReturnToPool), the
 * sacrifice circle (SuckingIn, then a ghost replaces the enemy), or a portal (SuckingIntoPortal,
 * then energy or a portal collapse). The state field gates these routes, and the LogCheck methods
 * report transitions that come in an unexpected order.
 */
using UnityEngine;
using System;
using Steer2D;
using Prime31.GoKitLite;


[DisallowMultipleComponent]
[RequireComponent(typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(SteeringAgent))]
[RequireComponent(typeof(CircleCollider2D))]
public abstract class EnemyBehaviour : MonoBehaviour
{
    /// <summary>
    /// Picked uniformly by TryPlayRandomSound; an empty array means Reset schedules no sound timer
    /// at all.
    /// </summary>
    [Tooltip("Random sounds played with some probability at some interval (set in SharedEnemySettings)\n" +
             "Volume set globally at SharedEnemySettings")]
    [SerializeField]
    private AudioClip[] randomSounds;

    public const float DEFAULT_ROTATION = -90;


    /// <summary>
    /// Shared by all enemies. It is filled from the collider radius of the first enemy to wake and
    /// is not read again while it stays non-zero, so every subclass is taken to use that one
    /// radius.
    /// </summary>
    public static float EnemyRadius = 0;


    /// <summary> Calculated in child classes </summary>
    public abstract EnemyType Type { get; }

    /// <summary>
    /// Squared distance from the parent's origin, which avoids a square root; compare it against a
    /// squared radius.
    /// </summary>
    public float DistanceToCentreSqr { get { return tr.localPosition.sqrMagnitude; } }
    /// <summary>
    /// Polar angle of the local position in radians, in [0, 2π). Atan2 gives (-π, π] and
    /// Mathf.Repeat wraps negative values: a local position of (0, -1) gives -π/2, which becomes
    /// 3π/2.
    /// </summary>
    public float Angle
    {
        get
        {
            Vector3 localPos = tr.localPosition;
            return Mathf.Repeat(Mathf.Atan2(localPos.y, localPos.x), Mathf.PI * 2);
        }
    }

    public Vector2 Position { get { return agent.Position; } }
    public Vector2 OldPosition { get { return agent.OldPosition; } }
    public float OldDistanceSqr { get { return agent.OldDistanceSqr; } }

    public float Radius { get { return collider.radius; } }
    
    
    public bool IsCasting { get; protected set; }

    /// <summary> Enemy spawn purpose </summary>
    public EnemySpawnPurpose SpawnPurpose { get; private set; }
    
    /// <summary> State of an enemy </summary>
    public EnemyState State { get { return state; } }

    /// <summary>
    /// New instances start as Pooled, the only state Reset accepts without logging an error.
    /// </summary>
    protected EnemyState state = EnemyState.Pooled;
    


    /// <summary> Base transform component </summary>
    protected Transform tr;

    protected SpriteRenderer sr;

    protected SteeringAgent agent;

    protected CircleCollider2D collider;


    /// <summary>
    /// ChangeState indexes this array by the integer value of the state for every state that keeps
    /// steering active. Each subclass fills it in Awake and must cover each such state it can
    /// enter.
    /// </summary>
    protected SteeringBehaviors[] steeringBehaviorsByState;

    /// <summary>
    /// Target scale of the pop tween in Reset, which starts each spawn from zero scale.
    /// </summary>
    private Vector3 initialScale;


    /// <summary> Set to true, when object is spawned by sacrifice circle </summary>
    protected bool ignorePortalsAndCircle;


    /// <summary>
    /// Direct children holding sprite renderers. When any exist, the root sprite renderer is hidden
    /// while they are shown.
    /// </summary>
    private GameObject[] childObjects;

    /// <summary>
    /// Pop-in tween id, -1 when none; PrepareForPooling leaves this tween running when the target
    /// state is Teleporting.
    /// </summary>
    private int popTweenId = -1;

    /// <summary> Collect alien with spell parameters (for cached usage) </summary>
    private CollectionWithSpellParams collectionWithSpellParams;

    /// <summary> Id of the GoKit tween, that is responsible for diss appear with spell </summary>
    private int collectTweenId = -1;

    /// <summary> Is enemy sucked in portal, the effect responsible for that </summary>
    private SuckInEffect currentSuckInEffect;

    /// <summary>
    /// Material and colour captured in Awake. The spell fade swaps the material and lowers alpha,
    /// and both OnFinishCollection and Pooled teardown put these back.
    /// </summary>
    private Material defaultMat;

    private Color defaultSrColor;



    // cached delegates ---------------------------------------------------------

    private Action<Transform, float> dOnSpellCollectionUpdate;

    private Action<Transform> dOnFinishCollection;

    private Action<bool, Transform> dOnSuckInComplete;
    
    private Action<bool, Transform> dOnSuckInPortalComplete;


    protected virtual void Awake()
    {
        tr = transform;
        sr = GetComponent<SpriteRenderer>();
        agent = GetComponent<SteeringAgent>();
        collider = GetComponent<CircleCollider2D>();
        // Only the first enemy with a non-zero collider radius sets the shared radius.
        if (EnemyRadius == 0)
        {
            EnemyRadius = GetComponent<CircleCollider2D>().radius;
        }

        // Collected once here; the three renderer-switching methods all toggle this fixed set.
        childObjects = gameObject.GetDirectChildrenWithComponentInChildren<SpriteRenderer>().ToArray();

        // Bound once, so the tweens and suck-in effects reuse the same delegate objects on every
        // collection instead of allocating new ones.
        dOnSpellCollectionUpdate = OnSpellCollectionUpdate;
        dOnFinishCollection = OnFinishCollection;
        dOnSuckInComplete = OnSuckInComplete;
        dOnSuckInPortalComplete = OnSuckInPortalComplete;

        initialScale = tr.localScale;
        defaultMat = sr.sharedMaterial;
        defaultSrColor = sr.color;
    }


    #region Pooling
    private void LogIncorrectStateInResetError()
    {
        Logger.LogErrorFormat(this, "{0}: Incorrect state in Reset(). State: {1}", name, state);
    }

    private void CheckCollectTweenIdInReset()
    {
        // A leftover id means a spell fade was neither finished nor stopped; the id is dropped and
        // reported rather than reused.
        if (collectTweenId != -1)
        {
            collectTweenId = -1;
            Logger.LogErrorFormat(this, "{0}: collectTweenId is expected to have value -1", name);
        }
    }

    private void CheckSuckInEffectInReset()
    {
        if (currentSuckInEffect != null)
        {
            Logger.LogErrorFormat(this, "{0}: currentSuckInEffect is not null in Reset()", name);
            currentSuckInEffect = null;
        }
    }

    /// <summary>
    /// Logs but carries on when the enemy is not Pooled. It re-enables the component and collider,
    /// places the enemy, restores the default renderers, forces the requested state, and starts the
    /// pop tween and sound timer. It returns itself so callers can chain.
    /// </summary>
    public virtual EnemyBehaviour Reset(Vector2 position, float rotation, EnemySpawnPurpose spawnPurpose,
        EnemyState state = EnemyState.Moving)
    {
        if (this.state != EnemyState.Pooled)
        {
            LogIncorrectStateInResetError();
        }

        CheckSuckInEffectInReset();
        CheckCollectTweenIdInReset();

        enabled = true;

        tr.localPosition = position;
        tr.localEulerAngles = new Vector3(0, 0, rotation);
        ignorePortalsAndCircle = false;
        EnableDefaultRenderer();
        IsCasting = false;
        SpawnPurpose = spawnPurpose;
        // Seek is optional on the agent; when present, its target is reset to the origin so no
        // target from the previous life is kept.
        if (agent.Seek != null)
        {
            agent.Seek.SetTargetPoint(Vector2.zero, false);
        }
        // hardReset applies the steering set for the state even when it already equals the
        // request.
        ChangeState(state, true);

        SharedEnemySettings settings = GameManager.EnemyManager.SharedEnemySettings;

        // animate pop
        tr.localScale = Vector3.zero;
        // The scale tween grows the enemy from zero to the Awake scale over PopDuration.
        popTweenId = GoKitLite.instance.scaleTo(tr, settings.PopDuration, initialScale)
            .setEaseFunction(GoKitHelpers.EaseFunctionForType(settings.PopEasingType)).getId();

        // generate sounds
        if (randomSounds.Length > 0)
        {
            // The first delay and the repeat interval are each drawn once from the range, e.g. 2.7
            // s, then every 3.4 s with the default (2, 4); CancelInvoke in PrepareForPooling stops
            // it.
            InvokeRepeating("TryPlayRandomSound", Utility.RandomFromRange(settings.RandomSoundIntervalRange),
                Utility.RandomFromRange(settings.RandomSoundIntervalRange));
        }

        collider.enabled = true;

        return this;
    }

    /// <summary>
    /// Idle lasts duration seconds, and FinishIdle then returns the enemy to Moving; pooling before
    /// then cancels it through CancelInvoke.
    /// </summary>
    public void StartIdle(float duration)
    {
        ChangeState(EnemyState.Idle);
        Invoke("FinishIdle", duration);
    }

    private void FinishIdle()
    {
        ChangeState(EnemyState.Moving);
    }

    private void TryPlayRandomSound()
    {
        int clipsCount = randomSounds.Length; 

        SharedEnemySettings settings = GameManager.EnemyManager.SharedEnemySettings;

        // Each tick plays a clip only with RandomSoundProbability chance, so 0.15 at a 3 s
        // interval averages one sound about every 20 s.
        if (clipsCount > 0 && UnityEngine.Random.value < settings.RandomSoundProbability)
        {
            SoundKit.instance.playOneShot(randomSounds[UnityEngine.Random.Range(0, clipsCount)], settings.RandomSoundVolume);
        }
    }

    /// <summary>
    /// Only the leaving states are checked: re-entering Pooled, Teleporting or a sucking state is
    /// reported, while repeated Moving or Idle requests are harmless.
    /// </summary>
    private void LogCheckDoublePooling(EnemyState newState)
    {
        if (state == newState)
        {
            if (newState == EnemyState.Pooled || newState == EnemyState.Teleporting ||
                newState == EnemyState.SuckingIn || newState == EnemyState.SuckingIntoPortal)
            {
                Logger.LogErrorFormat(this, "{0}: ChangeState to {1} state while it already is in this state (this may mean double pooling)", name, newState);
            }
        }
    }

    /// <summary>
    /// This check and the next two encode the allowed exits: Teleporting may only go to Pooled,
    /// SuckingIn to Teleporting (a spell cuts in) or Pooled, and SuckingIntoPortal only to Pooled.
    /// </summary>
    private void LogCheckAfterTeleportingState(EnemyState newState)
    {
        if (state == EnemyState.Teleporting && newState != EnemyState.Pooled)
        {
            Logger.LogErrorFormat(this, "{0}: After Teleporting state transmitted to state {1}. Expected only Pooled state", name, newState);
        }
    }

    private void LogCheckAfterSuckInState(EnemyState newState)
    {
        if (state == EnemyState.SuckingIn && newState != EnemyState.Teleporting && newState != EnemyState.Pooled)
        {
            Logger.LogErrorFormat(this, "{0}: After SuckingIn state trasmitted to state {1}. Expected only Teleporting or Pooled states", name, newState);
        }
    }

    private void LogCheckAfterSuckIntoPortalState(EnemyState newState)
    {
        if (state == EnemyState.SuckingIntoPortal && newState != EnemyState.Pooled)
        {
            Logger.LogErrorFormat(this, "{0}: After SuckingIntoPortal state trasmitted to state {1}. Expected only Pooled states", name, newState);
        }
    }

    /// <param name="hardReset"> Is reset performed, i.e. state is updated regardless of it equality to currenct state </param>
    protected void ChangeState(EnemyState newState, bool hardReset = false)
    {
        LogCheckDoublePooling(newState);
        LogCheckAfterTeleportingState(newState);
        LogCheckAfterSuckInState(newState);
        LogCheckAfterSuckIntoPortalState(newState);

        // The checks above only log, so the transition still happens. Without hardReset, a request
        // for the current state stops here.
        if (!hardReset && state == newState)
        {
            return;
        }

        state = newState;

        // The leaving states switch every steering behaviour off; other states look up their set
        // in steeringBehaviorsByState.
        if (newState == EnemyState.Teleporting || newState == EnemyState.Pooled ||
            newState == EnemyState.SuckingIn || newState == EnemyState.SuckingIntoPortal)
        {
            agent.ChangeEnabledBehaviors(SteeringBehaviors.None);
        }
        else
        {
            agent.ChangeEnabledBehaviors(steeringBehaviorsByState[(int)newState]);
        }
    }


    /// <summary>
    /// Also does the partial teardown when an enemy starts to leave. CancelInvoke stops the idle
    /// and sound timers. Full Pooled teardown stops the spell tween, restores the sprite and
    /// cancels any suck-in effect. The collider goes off for Pooled and Teleporting but stays on
    /// while sucking in.
    /// </summary>
    public virtual void PrepareForPooling(EnemyState targetState = EnemyState.Pooled)
    {
        CancelInvoke();
        ChangeState(targetState);

        if (targetState != EnemyState.Teleporting)
        {
            Utility.CheckStopTween(ref popTweenId);
        }

        if (targetState == EnemyState.Pooled)
        {
            Utility.CheckStopTween(ref collectTweenId);
            // A spell fade cut short would leave the vanish material and faded colour behind.
            sr.sharedMaterial = defaultMat;
            sr.color = defaultSrColor;

            TryStopSuckInEffect();
        }

        if (targetState == EnemyState.Pooled || targetState == EnemyState.Teleporting)
        {
            collider.enabled = false;
        }
    }
    #endregion


    #region Common methods

    /// <summary> Called, when enemy is spawned in sacrifice circle </summary>
    public void SetIgnorePortalsAndCircle()
    {
        ignorePortalsAndCircle = true;
    }

    #endregion


    #region Other collect methods

    /// <summary>
    /// Carried from CollectWithSpell to OnFinishCollection across the fade; Clear resets it to None
    /// with no energy.
    /// </summary>
    public struct CollectionWithSpellParams
    {
        public EnemyPoolingReason PoolingReason;

        public bool AddsEnergy;


        public CollectionWithSpellParams(EnemyPoolingReason poolingReason, bool addEnergy)
        {
            PoolingReason = poolingReason;
            AddsEnergy = addEnergy;
        }


        public void Clear()
        {
            PoolingReason = EnemyPoolingReason.None;
            AddsEnergy = false;
        }
    }
    
    
    /// <returns> Is real collection performed </returns>
    public bool CollectWithSpell(CollectionWithSpellParams collectionWithSpellParams)
    {
        // ghosts can't be collected with spells
        if (state == EnemyState.Teleporting || state == EnemyState.SuckingIntoPortal || Type == EnemyType.Ghost)
        {
            // Enemies already teleporting or entering a portal are refused, and so are ghosts in
            // any state; SuckingIn is not refused.
            return false;
        }

        if (state == EnemyState.Pooled)
        {
            Logger.LogErrorFormat(this, "Started collecting enemy {0} with spell while it already is pooled", name);
            return false;
        }

        // A SuckingIn enemy gets here: its suck-in effect is cancelled, so the spell collects it
        // instead of a ghost replacing it.
        TryStopSuckInEffect();
        // Teleporting turns steering off and disables the collider but keeps the pop tween.
        PrepareForPooling(EnemyState.Teleporting);

        // Shows only the root sprite, the one whose material and colour the fade changes.
        SwitchDetailedRenderer(false);
        this.collectionWithSpellParams = collectionWithSpellParams;

        SharedEnemySettings settings = GameManager.EnemyManager.SharedEnemySettings;

        // Swaps to the vanish material; OnFinishCollection (or pooling) restores the material and
        // colour captured in Awake.
        sr.sharedMaterial = settings.VanishMaterial;

        // After CollectWithSpellFadeDelay, alpha fades over CollectWithSpellFadeTime; the
        // completion handler then pools the enemy with the stored reason.
        collectTweenId = GoKitLite.instance.customAction(tr, settings.CollectWithSpellFadeTime, dOnSpellCollectionUpdate)
            .setDelay(settings.CollectWithSpellFadeDelay)
            .setCompletionHandler(dOnFinishCollection)
            .setEaseFunction(GoKitHelpers.EaseFunctionForType(settings.CollectWithSpellEaseType)).getId();

        // A disabled component makes both collision handlers return early for the rest of the
        // fade.
        enabled = false;

        return true;
    }


    private void OnSpellCollectionUpdate(Transform transf, float t)
    {
        // t runs from 0 to 1 and alpha is 1 - t on the Awake colour, so t = 0.25 gives alpha 0.75
        // whatever the current alpha is.
        Color tmpColor = defaultSrColor; // created copy, as source can be modified
        tmpColor.a = 1 - t;
        sr.color = tmpColor;
    }

    private void OnFinishCollection(Transform transf)
    {
        // Cleared first because the tween is over, so the next Reset finds no pending fade.
        collectTweenId = -1;

        if (collectionWithSpellParams.AddsEnergy)
        {
            GameManager.AddEnergy();
        }

        // The reason is read and the params are cleared before pooling, so no reason or energy
        // flag carries into the next collection.
        EnemyPoolingReason reason = collectionWithSpellParams.PoolingReason;
        collectionWithSpellParams.Clear();
        ReturnToPool(reason);

        sr.sharedMaterial = defaultMat;
        sr.color = defaultSrColor;
    }

    #endregion


    #region Sucking methods

    private void TryStopSuckInEffect()
    {
        // stop previous suck in effect, if exist
        if (currentSuckInEffect != null)
        {
            currentSuckInEffect.Cancel();
            currentSuckInEffect = null;
        }
    }

    /// <summary>
    /// true shows the child sprites and hides the root; false does the reverse. Without children,
    /// only the root toggles.
    /// </summary>
    private void SwitchDetailedRenderer(bool useDetailed)
    {
        if (childObjects != null && childObjects.Length > 0)
        {
            Utility.SetGameObjectsActive(childObjects, useDetailed);
        }
        sr.enabled = !useDetailed;
    }

    private void DisableAllRenderers()
    {
        sr.enabled = false;
        if (childObjects != null && childObjects.Length > 0)
        {
            Utility.SetGameObjectsActive(childObjects, false);
        }
    }

    /// <summary>
    /// Prefers the detailed children when any exist; otherwise it shows the root sprite.
    /// </summary>
    private void EnableDefaultRenderer()
    {
        if (childObjects != null && childObjects.Length > 0)
        {
            Utility.SetGameObjectsActive(childObjects, true);
            sr.enabled = false;
        }
        else
        {
            sr.enabled = true;
        }
    }

    protected void ReturnToPool(EnemyPoolingReason reason)
    {
        GameManager.EnemyManager.ReturnToPool(this, reason);
    }

    /// <summary>
    /// Circle route end: a ghost carrying this enemy's Type appears at the agent's position and
    /// rotation, then this enemy is pooled. The portal arguments are not used here.
    /// </summary>
    private void OnSuckInComplete(bool portalCollectionSuccessful, Transform targetPortal)
    {
        currentSuckInEffect = null;

        GameManager.EnemyManager.SpawnGhost(agent.Position, agent.Body.rotation, Type);

        ReturnToPool(EnemyPoolingReason.TransformedIntoGhost);
    }

    private void OnSuckInPortalComplete(bool portalCollectionSuccessful, Transform targetPortal)
    {
        currentSuckInEffect = null;

        // A matching portal pools the enemy as Destroyed and adds energy; a mismatch pools it as
        // SuckedIntoEnergyAlert and collapses that portal.
        ReturnToPool(portalCollectionSuccessful ? EnemyPoolingReason.Destroyed : EnemyPoolingReason.SuckedIntoEnergyAlert);
        if (portalCollectionSuccessful)
        {
            GameManager.AddEnergy();
        }
        else
        {
            targetPortal.GetComponent<PortalBehaviour>().Collapse();
        }
    }

    private void SpawnSuckInEffect(Transform targetPortal, bool portalCollectionSuccessful)
    {
        // A null portal means the sacrifice circle. The renderers are hidden and the component is
        // disabled. The effect is stored so that a spell or pooling can cancel it.
        PrepareForPooling(targetPortal == null ? EnemyState.SuckingIn : EnemyState.SuckingIntoPortal);

        DisableAllRenderers();
        enabled = false;

        currentSuckInEffect = GameManager.EnemyManager.GetSuckInEffect().Reset(tr, sr,
            targetPortal == null ? dOnSuckInComplete : dOnSuckInPortalComplete, targetPortal, portalCollectionSuccessful);
    }
    #endregion


    #region Collisions processing methods

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (!enabled)
        {
            return;
        }

        // Reaching a leaving state here means the component stayed enabled; the error is logged
        // and the contact is ignored.
        if (state == EnemyState.Pooled || state == EnemyState.Teleporting ||
            state == EnemyState.SuckingIn || state == EnemyState.SuckingIntoPortal)
        {
            Logger.LogErrorFormat(this, "OnCollisionEnter2D called for {0} while component is supposed to be inactive. State: {1}",
                name, state);
            return;
        }

        // this means, that object is spawned from circle
        if (ignorePortalsAndCircle)
        {
            return;
        }

        // Only the sacrifice circle layer starts a suck-in from a collision; other contacts do
        // nothing here.
        if (collision.gameObject.layer == GameManager.LayerSacrificeCircle)
        {
            GameManager.EnemyManager.SharedEnemySettings.SuckIntoBlackHoleSFX.Play();
            SpawnSuckInEffect(null, false);
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        if (!enabled)
        {
            return;
        }

        if (state == EnemyState.Pooled || state == EnemyState.Teleporting ||
            state == EnemyState.SuckingIn || state == EnemyState.SuckingIntoPortal)
        {
            Logger.LogErrorFormat(this, "OnTriggerEnter2D called for {0} while component is supposed to be inactive. State: {1}",
                name, state);
            return;
        }

        if (ignorePortalsAndCircle)
        {
            return;
        }

        PortalBehaviour portal = collider.GetComponent<PortalBehaviour>();
        if (portal != null)
        {
            // Matching types, or universal portals, count as success. A Human entering a Human
            // portal succeeds, and a Human entering a Demon portal fails unless UniversalPortals
            // is set. The sound played depends on the outcome.
            var portalCollectionSuccessful = GameManager.UniversalPortals || portal.EnemyType == Type;
            (portalCollectionSuccessful ? GameManager.EnemyManager.SharedEnemySettings.CollectedWithPortalSFX
                : GameManager.EnemyManager.SharedEnemySettings.SuckIntoBlackHoleSFX).Play();
            SpawnSuckInEffect(portal.transform, portalCollectionSuccessful);
        }
    }
    #endregion


    /// <summary>
    /// One set of tuning values that every enemy reads through GameManager.EnemyManager.
    /// </summary>
    [Serializable]
    public class SharedEnemySettings
    {
        [HeaderAttribute("Materials")]
        [NonNull]
        public Material VanishMaterial;


        [HeaderAttribute("Sound settings")]
        public SoundClip CollectedWithPortalSFX;

        public SoundClip SuckIntoBlackHoleSFX;


        [HeaderAttribute("Collect with spell settings")]
        public float CollectWithSpellFadeTime = 1;

        public float CollectWithSpellFadeDelay = 2;

        public GoEaseType CollectWithSpellEaseType = GoEaseType.SineOut;


        [HeaderAttribute("Appear animation settings")]
        public float PopDuration = 1;

        public GoEaseType PopEasingType = GoEaseType.ElasticOut;


        /// <summary>
        /// x and y are the lower and upper bounds, in seconds, of both the first delay and the
        /// repeat interval.
        /// </summary>
        [Tooltip("When alien is spawned, it will start dice rolling with interval randomly selected from this range")]
        [HeaderAttribute("Random sounds settings")]
        public Vector2 RandomSoundIntervalRange = new Vector2(2, 4);

        [Range(0, 1)]
        public float RandomSoundProbability = 0.15f;

        public float RandomSoundVolume = 1;
    }
}
