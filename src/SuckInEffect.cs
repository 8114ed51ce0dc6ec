using System;
using UnityEngine;
using Prime31.GoKitLite;


/// <summary>
/// Pooled copy of an enemy's sprite that is pulled into a portal (or into the centre circle when
/// no portal is given); calls onComplete once at the end and goes back to the pool.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SuckInEffect : MonoBehaviour
{
    [SerializeField]
    private float duration = 0.5f;

    [SerializeField]
    private GoEaseType easing = GoEaseType.SineIn;

    [SerializeField, Tooltip("Degrees the sprite turns while it is pulled in")]
    private float spinAngle = 360;


    private Transform tr;

    private SpriteRenderer sr;

    private int tweenId = -1;

    private Action<bool, Transform> onComplete;

    private Transform targetPortal;

    private bool portalCollectionSuccessful;

    private Vector3 startPosition;

    private Vector3 startScale;

    private float startAngle;


    // cached delegates ---------------------------------------------------------

    private Action<Transform, float> dOnSuckInUpdate;

    private Action<Transform> dOnSuckInComplete;


    private void Awake()
    {
        tr = transform;
        sr = GetComponent<SpriteRenderer>();

        dOnSuckInUpdate = OnSuckInUpdate;
        dOnSuckInComplete = OnSuckInComplete;
    }

    /// <param name="targetPortal"> Null means the enemy is sucked into the centre circle </param>
    public SuckInEffect Reset(Transform enemyTr, SpriteRenderer enemySr, Action<bool, Transform> onComplete,
        Transform targetPortal, bool portalCollectionSuccessful)
    {
        this.onComplete = onComplete;
        this.targetPortal = targetPortal;
        this.portalCollectionSuccessful = portalCollectionSuccessful;

        sr.sprite = enemySr.sprite;
        sr.color = enemySr.color;

        startPosition = enemyTr.position;
        startScale = enemyTr.localScale;
        startAngle = enemyTr.localEulerAngles.z;

        tr.position = startPosition;
        tr.localScale = startScale;
        tr.localEulerAngles = new Vector3(0, 0, startAngle);

        tweenId = GoKitLite.instance.customAction(tr, duration, dOnSuckInUpdate)
            .setEaseFunction(GoKitHelpers.EaseFunctionForType(easing))
            .setCompletionHandler(dOnSuckInComplete).getId();

        return this;
    }

    /// <summary> Stops the effect without calling onComplete and returns it to the pool </summary>
    public void Cancel()
    {
        Utility.CheckStopTween(ref tweenId, false);
        onComplete = null;
        targetPortal = null;

        GameManager.EnemyManager.ReturnSuckInEffect(this);
    }

    private void OnSuckInUpdate(Transform transf, float t)
    {
        // The portal turns with the ring, so its position is read every frame.
        Vector3 target = targetPortal != null ? targetPortal.position : Vector3.zero;
        target.z = startPosition.z;

        tr.position = Vector3.LerpUnclamped(startPosition, target, t);
        tr.localScale = Vector3.LerpUnclamped(startScale, Vector3.zero, t);
        tr.localEulerAngles = new Vector3(0, 0, startAngle + spinAngle * t);
    }

    private void OnSuckInComplete(Transform transf)
    {
        tweenId = -1;

        // Fields are cleared before the call, as the callback pools the enemy
        Action<bool, Transform> callback = onComplete;
        Transform portal = targetPortal;
        onComplete = null;
        targetPortal = null;

        callback(portalCollectionSuccessful, portal);

        GameManager.EnemyManager.ReturnSuckInEffect(this);
    }
}
