using UnityEngine;
using Steer2D;


/// <summary>
/// Angels walk to the centre like humans; during the Angel Rush a chosen angel stops, casts for
/// resurrectCastDuration while a target marker shows the spot, then a random unit appears there
/// and idles for a moment.
/// </summary>
[AddComponentMenu("Enemies/Angel")]
[RequireComponent(typeof(Seek), typeof(Avoid))]
public class AngelBehaviour : EnemyBehaviour
{
    public struct ResurrectionParams
    {
        public Vector2 Position;

        /// <summary> Rotation of the resurrected unit in degrees </summary>
        public float Rotation;

        /// <summary> Seconds the resurrected unit stands still </summary>
        public float IdleTime;


        public ResurrectionParams(Vector2 position, float rotation, float idleTime)
        {
            Position = position;
            Rotation = rotation;
            IdleTime = idleTime;
        }
    }


    [SerializeField]
    private float resurrectCastDuration = 2;


    private ResurrectionParams resurrectionParams;

    private ResurrectionTargetEffect targetEffect;



    #region Initialization and reset methods

    public override EnemyType Type { get { return EnemyType.Angel; } }


    protected override void Awake()
    {
        base.Awake();

        // The angel stands still while casting; Idle is covered for a resurrected angel.
        steeringBehaviorsByState = new SteeringBehaviors[(int)EnemyState.Idle + 1];
        steeringBehaviorsByState[(int)EnemyState.Pooled] = SteeringBehaviors.None;
        steeringBehaviorsByState[(int)EnemyState.Moving] = SteeringBehaviors.Seek | SteeringBehaviors.Avoid;
        steeringBehaviorsByState[(int)EnemyState.PerformingSpecialAction] = SteeringBehaviors.None;
        steeringBehaviorsByState[(int)EnemyState.Idle] = SteeringBehaviors.None;
    }

    /// <summary>
    /// Pooling cancels a running cast (CancelInvoke in the base) and takes the marker back, but
    /// IsCasting stays set until Reset, so pooling listeners still see a casting angel.
    /// </summary>
    public override void PrepareForPooling(EnemyState targetState = EnemyState.Pooled)
    {
        base.PrepareForPooling(targetState);

        ReturnTargetEffect();
    }
    #endregion


    #region Resurrection methods

    public bool IsEligibleForRessurection()
    {
        return !IsCasting && state == EnemyState.Moving;
    }

    public void StartResurrectCast(ResurrectionParams resurrectionParams)
    {
        this.resurrectionParams = resurrectionParams;
        IsCasting = true;
        ChangeState(EnemyState.PerformingSpecialAction);

        targetEffect = GameManager.EnemyManager.GetRessurectionTargetEffect().Reset(resurrectionParams.Position);

        Invoke("FinishResurrectCast", resurrectCastDuration);
    }

    private void FinishResurrectCast()
    {
        ReturnTargetEffect();
        IsCasting = false;
        ChangeState(EnemyState.Moving);

        // A regular spawn, so a resurrected human is not force-pooled like Baby Boom humans.
        GameManager.EnemyManager.SpawnRandomNonGhostEnemy(resurrectionParams.Position, resurrectionParams.Rotation,
            EnemySpawnPurpose.RegularSpawn).StartIdle(resurrectionParams.IdleTime);
    }

    private void ReturnTargetEffect()
    {
        if (targetEffect != null)
        {
            GameManager.EnemyManager.ReturnResurrectionEffect(targetEffect);
            targetEffect = null;
        }
    }
    #endregion
}
