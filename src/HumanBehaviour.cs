/*
 * Human enemy that seeks the origin while avoiding others and can be paired with a partner to
 * build a house. While PerformingSpecialAction, collisions track whether each of the pair has
 * reached the target house; when the second arrives, the house is built and both humans are
 * pooled. Pooling a paired human returns an unbuilt house to the pool and sends the partner back
 * to normal movement. Humans spawned for a special event are force-pooled after 25 s.
 */
using UnityEngine;
using Steer2D;


[AddComponentMenu("Enemies/Human")]
[RequireComponent(typeof(Seek), typeof(Avoid))]
public class HumanBehaviour : EnemyBehaviour
{
    private HumanBehaviour buildingPartner;

    private HouseBehaviour targetHouse;
    private float _spawnTime;



    #region Initialization and reset methods

    public override EnemyType Type { get { return EnemyType.Human; } }

    public bool ReachedHouse { get; private set; }


    protected override void Awake()
    {
        base.Awake();

        ReachedHouse = false;

        // Sized up to Idle so StartIdle can index it; the Idle slot is not assigned and keeps the
        // enum's default value.
        steeringBehaviorsByState = new SteeringBehaviors[(int)EnemyState.Idle + 1];
        steeringBehaviorsByState[(int)EnemyState.Pooled] = SteeringBehaviors.Avoid;
        steeringBehaviorsByState[(int)EnemyState.Moving] = SteeringBehaviors.Seek | SteeringBehaviors.Avoid;
        steeringBehaviorsByState[(int)EnemyState.PerformingSpecialAction] = SteeringBehaviors.Seek | SteeringBehaviors.Avoid;
    }

    public override EnemyBehaviour Reset(Vector2 position, float rotation, EnemySpawnPurpose spawnPurpose, EnemyState state)
    {
        if (spawnPurpose == EnemySpawnPurpose.SpecialEvent)
        {
            _spawnTime = Time.time;
            // Pooling earlier cancels this through the CancelInvoke in the base PrepareForPooling.
            Invoke("OnTimeOut", 25f);
        }

        return base.Reset(position, rotation, spawnPurpose, state);
    }

    private void OnTimeOut()
    {
        Logger.LogError("Force removed human to pool. Time: " + (Time.time - _spawnTime), this);
        ReturnToPool(EnemyPoolingReason.Destroyed);
    }

    public void SetTargetHouse(HouseBehaviour house, HumanBehaviour buildingPartner)
    {
        targetHouse = house;
        this.buildingPartner = buildingPartner;
        ReachedHouse = false;
        // Uses the house's world position as the seek point.
        agent.Seek.SetTargetPoint(house.transform.position, false);
    }

    public override void PrepareForPooling(EnemyState targetState = EnemyState.Pooled)
    {
        base.PrepareForPooling(targetState);

        if (targetHouse != null)
        {
            // Only an unbuilt house goes back to the pool; a built house keeps spawning on its
            // own.
            if (!targetHouse.IsBuilt)
            {
                GameManager.EnemyManager.ReturnHouseToPool(targetHouse);
            }
            targetHouse = null;

            // The partner's CancelBuilding clears its own links, so the partner never calls back
            // into this human.
            buildingPartner.CancelBuilding();
        }

        buildingPartner = null;
    }

    private void CancelBuilding()
    {
        targetHouse = null;
        buildingPartner = null;

        // Forced, so Seek and Avoid are reapplied even if the partner was already Moving.
        ChangeState(EnemyState.Moving, true);
        agent.Seek.SetTargetPoint(Vector2.zero, false);
    }
    #endregion


    #region Collision processing methods

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        if (!enabled)
        {
            return;
        }

        if (state == EnemyState.PerformingSpecialAction)
        {
            if (targetHouse == null || buildingPartner == null)
            {
                Logger.LogErrorFormat(this, "{0}: Target house or building partner is not set for human during Baby Boom. Ignoring collision", name);
                return;
            }

            // if collided with target house or with target house partner, which has already been collided (sometimes it takes
            // one human much longer to build house due to crowdedness => then second human should become free and also try to reach the house)
            if (collision.gameObject == targetHouse.gameObject ||
                (collision.gameObject == buildingPartner.gameObject && buildingPartner.ReachedHouse))
            {
                // The first of the pair to arrive only marks itself; the second arrival, by the
                // house or by an arrived partner, triggers the build.
                ReachedHouse = true;

                // reached partner and reached the house => notify the house that it is time to build
                if (buildingPartner.ReachedHouse)
                {
                    targetHouse.Build();

                    // Build has set IsBuilt, so a later PrepareForPooling on either human leaves
                    // the house alone.
                    buildingPartner.ReturnToPool(EnemyPoolingReason.HouseBuilt);
                    ReturnToPool(EnemyPoolingReason.HouseBuilt);
                }
            }
        }
        else if (state != EnemyState.Pooled)
        {
            // Pooled humans ignore contacts; otherwise the base handler covers the sacrifice
            // circle.
            base.OnCollisionEnter2D(collision);
        }
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        // Portals are ignored during the building trip, so a paired human cannot be pulled into
        // one.
        if (state != EnemyState.PerformingSpecialAction)
        {
            base.OnTriggerEnter2D(collider);
        }
    }
    #endregion
}
