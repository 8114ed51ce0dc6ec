using UnityEngine;
using Steer2D;


/// <summary>
/// Regular demons walk to the centre like humans; during the Wild Hunt they circle on a curve,
/// dash in to narrower circles and break through to the portals one by one.
/// </summary>
[AddComponentMenu("Enemies/Demon")]
[RequireComponent(typeof(Seek), typeof(Avoid), typeof(Dash))]
[RequireComponent(typeof(FollowParametricCurve))]
public class DemonBehaviour : EnemyBehaviour
{
    #region Initialization methods

    public override EnemyType Type { get { return EnemyType.Demon; } }


    protected override void Awake()
    {
        base.Awake();

        // Idle is covered too, as a resurrected demon idles for a while.
        steeringBehaviorsByState = new SteeringBehaviors[(int)EnemyState.Idle + 1];
        steeringBehaviorsByState[(int)EnemyState.Pooled] = SteeringBehaviors.None;
        steeringBehaviorsByState[(int)EnemyState.Moving] = SteeringBehaviors.Seek | SteeringBehaviors.Avoid;
        steeringBehaviorsByState[(int)EnemyState.PerformingSpecialAction] = SteeringBehaviors.FollowParametricCurve;
        steeringBehaviorsByState[(int)EnemyState.Idle] = SteeringBehaviors.None;
    }
    #endregion


    #region Wild Hunt methods

    /// <summary> Runs along the curve from initialT (the curve is cyclic, so any t is valid) </summary>
    public void SetFollowCurve(ParametricCurve curve, float initialT)
    {
        agent.ChangeEnabledBehaviors(SteeringBehaviors.FollowParametricCurve);
        agent.FollowParametricCurve.SetCurve(curve, initialT);
    }

    /// <summary> Leaves the curve and dashes straight to targetPoint on the circle of circleRadius </summary>
    public void NarrowCircle(Vector2 targetPoint, float circleRadius)
    {
        agent.Dash.SetTargetPoint(targetPoint, false);
        agent.ChangeEnabledBehaviors(SteeringBehaviors.Dash);
    }

    /// <summary> Is the demon within precision of the point given to NarrowCircle </summary>
    public bool IsNearTarget(float precision)
    {
        return agent.Dash.IsNearTarget(precision);
    }

    /// <summary> Stands still; the state stays PerformingSpecialAction, so the next curve picks it up </summary>
    public void Idle()
    {
        agent.ChangeEnabledBehaviors(SteeringBehaviors.None);
    }

    /// <summary> Leaves the formation and heads for the portals like a regular demon </summary>
    public void BreakThrough()
    {
        agent.Seek.SetTargetPoint(Vector2.zero, false);
        ChangeState(EnemyState.Moving);
    }
    #endregion
}
