/*
 * Ghost enemy that wanders and then fades out. ResetGhost sets the sprite for the given type,
 * plays the spawn sound and schedules a delayed fade tween. It then runs the base Reset in Moving,
 * where the agent only wanders. When the fade completes, the vanish sound plays and the ghost
 * returns to the pool as GhostVanish.
 */
using System;

using UnityEngine;

using Steer2D;
using Prime31.GoKitLite;



[AddComponentMenu("Enemies/Ghost")]
public class GhostBehaviour : EnemyBehaviour
{
    [HeaderAttribute("Sprites")]
	[NonNull]
	[SerializeField]
    private Sprite angelSprite;

    [SerializeField]
    [NonNull]
    private Sprite demonSprite;

    [NonNull]
    [SerializeField]
    private Sprite humanSprite;


    [SerializeField]
    [HeaderAttribute("Sound Settings")]
    private SoundClip spawnSFX;

    [SerializeField]
    private SoundClip vanishSFX;



    /// <summary>
    /// With the defaults, the ghost wanders for 4 s, fades for 0.4 s and is pooled 4.4 s after
    /// ResetGhost.
    /// </summary>
    [SerializeField]
    private float vanishTime = 0.4f;

    [SerializeField]
    private float wanderTime = 4;


    [SerializeField]
    private GoEaseType vanishEasing = GoEaseType.SineOut;

    
    
    private int tweenId = -1;


    // cached delegates ---------------------------------------------------------

    private Action<Transform, float> onVanishUpdate
    {
        get
        {
            // Created on first use and kept, so later spawns reuse the same delegate.
            if (_onVanishUpdate == null)
            {
                _onVanishUpdate = (transf, t) => { SetAlpha(1 - t); };
            }
            return _onVanishUpdate;
        }
    }
        
    private Action<Transform> onVanishComplete
    {
        get
        {
            if (_onVanishComplete == null)
            {
                _onVanishComplete = (transf) =>
                {
                    // Cleared first because the tween has finished.
                    tweenId = -1;
                    vanishSFX.Play();
                    ReturnToPool(EnemyPoolingReason.GhostVanish);
                };
            }
            return _onVanishComplete;
        }
    }

    private Action<Transform, float> _onVanishUpdate;

    private Action<Transform> _onVanishComplete;

    
    
    #region Initialization and reset methods

    public override EnemyType Type { get { return EnemyType.Ghost; } }

    public EnemyType GhostType { get; private set; }


    protected override void Awake()
    {
        base.Awake();

        // Indexed by state value; Moving wanders, and the other filled slots steer nothing.
        steeringBehaviorsByState = new SteeringBehaviors[3];
        steeringBehaviorsByState[(int)EnemyState.Pooled] = SteeringBehaviors.None;
        steeringBehaviorsByState[(int)EnemyState.Moving] = SteeringBehaviors.Wander;
        steeringBehaviorsByState[(int)EnemyState.PerformingSpecialAction] = SteeringBehaviors.None;
    }

    public EnemyBehaviour ResetGhost(Vector2 position, float rotation, EnemySpawnPurpose spawnPurpose,
        EnemyType ghostType, EnemyState state = EnemyState.Moving)
    {
        // Started before base.Reset, which leaves it running; PrepareForPooling stops it.
        tweenId = GoKitLite.instance.customAction(tr, vanishTime, onVanishUpdate)
            .setDelay(wanderTime)
            .setCompletionHandler(onVanishComplete)
            .getId();

        SetAlpha(1);
        SetType(ghostType);
        spawnSFX.Play();

        // Calls the base Reset directly, past the override below, which only logs.
        return base.Reset(position, rotation, spawnPurpose, EnemyState.Moving);
    }

    /// <summary>
    /// Blocks the plain entry point, so every ghost gets a type and a vanish tween through
    /// ResetGhost.
    /// </summary>
    public override EnemyBehaviour Reset(Vector2 position, float rotation, EnemySpawnPurpose spawnPurpose, EnemyState state = EnemyState.Moving)
    {
        Logger.LogErrorFormat(this, "{0}: Method Reset() called, while only ResetGhost() is allowed for ghosts", name);
        return this;
    }

    /// <summary>
    /// Angel, Demon and Human select sprites; any other value is logged and the previous sprite
    /// stays.
    /// </summary>
    private void SetType(EnemyType type)
    {
        GhostType = type;
        switch (type)
        {
            case EnemyType.Angel:
                sr.sprite = angelSprite;
                break;
            case EnemyType.Demon:
                sr.sprite = demonSprite;
                break;
            case EnemyType.Human:
                sr.sprite = humanSprite;
                break;
            default:
                Logger.LogErrorFormat(this, "{0}: Unexpected EnemyType passed as ghost type: {1}", name, type);
                break;
        }
    }

    public override void PrepareForPooling(EnemyState targetState = EnemyState.Pooled)
    {
        base.PrepareForPooling(targetState);

        Utility.CheckStopTween(ref tweenId, false);
    }
    #endregion


    #region FadeRoutine routine methods

    private void SetAlpha(float value)
    {
        // Keeps RGB and changes alpha only.
        Color tmpColor = sr.color;
        tmpColor.a = value;
        sr.color = tmpColor;
    }

    #endregion


    #region Collision processing methods

    /// <summary>
    /// Replaces the base handler entirely, so ghosts never react to the sacrifice circle; any
    /// contact just picks a new wander offset.
    /// </summary>
    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        agent.Wander.GenerateNextOffset();
    }
    #endregion
}
