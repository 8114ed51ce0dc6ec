/*
 * A collectible that flies in from outside the view along a circular arc to a target point,
 * growing its particle head and trail as it moves, and casts its spell when picked up. Reset
 * places it, works out the arc and starts a GoKitLite custom-action tween. OnMovementUpdate then
 * rotates the start offset around the arc center by the eased fraction of the total angle.
 * OnMovementComplete clears the tween id and snaps the buff to its target if it ended outside the
 * world rect. PickUp casts the spell, shows either a pausing info popup or a notification, and
 * hands the buff back to the pool. Awake must run before Reset, because it records the full head
 * and trail sizes and caches the callbacks.
 */
#define DEBUG_IMPORTANT

using System;
using UnityEngine;
using Prime31.GoKitLite;

[DisallowMultipleComponent]
[RequireComponent(typeof(CircleCollider2D))]
public class Buff : MonoBehaviour
{
    /// <summary>
    /// The spawn radius is this scale times half of MapManager.Diagonal; for example, a diagonal of
    /// 20 and a scale of 1.1 give a radius of 11.
    /// </summary>
    [Tooltip("Spawn radius as scale of half screen diagonal")]
    [Range(1.1f, 4f), SerializeField] private float spawnRadiusDiagonalScale = 1.1f;
    [Tooltip("Smoothing of movement trajectory"), SerializeField] private Vector2 smoothingRange = new Vector2(0, 1);
    [SerializeField] private Vector2 movementDurationRange = new Vector2(2, 4);
    [SerializeField] private GoEaseType movementEasing = GoEaseType.SineOut;
    [SerializeField] private ParticleSystem headParticles;
    [SerializeField] private TrailRenderer trail;
    

    private Spell spell;
    private bool showsNotification = true;
    private bool canBePickedWhileMoving = true;
    /// <summary>
    /// -1 means no tween is running; Reset, PickUp and OnMovementComplete all read or clear it.
    /// </summary>
    private int tweenId = -1;

    private Vector2 rotationCenter;
    private float angleRange;
    private Vector2 directionToStart;

    private Vector2 targetPosition;
    private Vector3 targetHeadScale;
    private float targetHeadParticleSize;
    private float targetTailWidth;

    public bool IsDebuff { get { return spell.IsNegativeEffect; } }
    public SpellType SpellType { get { return spell.Type; } }

    private void Awake()
    {
        targetHeadScale = headParticles.transform.localScale;
        targetHeadParticleSize = headParticles.startSize;
        targetTailWidth = trail.startWidth;

        dOnMovementUpdate = OnMovementUpdate;
        dOnMovementComplete = OnMovementComplete;
    }

    /// <summary>
    /// Returns this so that SetShowsNotification and SetCanBePickedWhileMoving can be chained after
    /// it. Calling them before Reset has no effect, because Reset restores both flags to true.
    /// </summary>
    public Buff Reset(Spell spell, Vector2 position, bool fixedSettings = false, float movementDuration = 0f, Vector2 startPosition = default(Vector2))
    {
        // Stops a leftover tween so its callbacks cannot keep driving this object with the new arc
        // data.
        if (tweenId != -1)
        {
            Logger.LogErrorFormat(this, "{0}: Buff reset called while previous tween has not finished", name);
            GoKitLite.instance.stopTween(tweenId);
        }

        this.spell = spell;
        targetPosition = position;

        // Apply random settings if needed
        if (!fixedSettings)
        {
            // Unless fixedSettings is set, the startPosition and movementDuration arguments are
            // ignored and replaced with random values.
            startPosition = Utility.RandomOnCircle(spawnRadiusDiagonalScale * GameManager.MapManager.Diagonal * 0.5f);
            movementDuration = Utility.RandomFromRange(movementDurationRange);
        }

        transform.localPosition = startPosition;

        // Calculating rotation params
        var middle = new Vector2((startPosition.x + position.x) * 0.5f, (startPosition.y + position.y) * 0.5f);
        var fromStart = middle - startPosition;
        var smooth = Utility.RandomFromRange(smoothingRange);

        // A smooth of 0 puts the center on the chord midpoint, giving a half-circle. Moving it
        // further out along a perpendicular gives a larger radius and a shallower arc.
        rotationCenter = middle + Utility.GetRandomPerpendicular(fromStart) * smooth;
        directionToStart = startPosition - rotationCenter;
 
        // This is the signed angle to sweep from the start direction to the target direction
        // around the center. OnMovementUpdate scales it by the eased t.
        angleRange = Utility.AngleSigned(directionToStart, position - rotationCenter);

        // Setup initial values for lerp
        headParticles.transform.localScale = Vector3.zero;
        // The head and trail start at zero size and are scaled back up to the sizes recorded in
        // Awake as t grows.
        headParticles.startSize = 0;
        trail.startWidth = 0;

        // The delegates cached in Awake are reused here, and the returned id is kept so that Reset
        // and PickUp can stop this tween.
        tweenId = GoKitLite.instance
            .customAction(transform, movementDuration, dOnMovementUpdate)
            .setEaseFunction(movementEasing.EaseFunctionForType())
            .setCompletionHandler(dOnMovementComplete)
            .getId();

        showsNotification = true;
        canBePickedWhileMoving = true;
        return this;
    }

    /// <summary> Action set to method to avoid redundant delegate creation. </summary>
    private Action<Transform, float> dOnMovementUpdate;

    private void OnMovementUpdate(Transform transf, float t)
    {
        // Because t goes from 0 to 1, the angle sweeps from 0 to angleRange. At t = 0.5 the buff
        // is halfway around the arc, and the head and trail are at half size.
        float angle = angleRange * t;
        transf.localPosition = rotationCenter + directionToStart.Rotate(angle);

        headParticles.transform.localScale = targetHeadScale * t;
        headParticles.startSize = targetHeadParticleSize * t;
        trail.startWidth = targetTailWidth * t;
    }

    private void OnMovementComplete(Transform transf)
    {
        tweenId = -1;
        
        // This is a fallback for arcs that end outside the world rect: the buff is logged and then
        // placed exactly on its target.
        if (!GameManager.MapManager.WorldRect.Contains(transf.position))
        {
            Logger.LogErrorFormat(this, "Buff {0} finished movement not in visible area. AngleRange: {1}, RotationCenter: {2}, DirectionToStart: {3}",
                name, angleRange, rotationCenter, directionToStart);

            transf.position = targetPosition;
        }
    }

    /// <summary> Action set to method to avoid redundant delegate creation. </summary>
    private Action<Transform> dOnMovementComplete;

    public Buff SetShowsNotification(bool shows)
    {
        showsNotification = shows;
        return this;
    }

    public Buff SetCanBePickedWhileMoving(bool canBe)
    {
        canBePickedWhileMoving = canBe;
        return this;
    }

    public bool PickUp()
    {
        // A buff flagged as not pickable while moving refuses pickup until its tween completes. It
        // returns false and stays in play.
        if (!canBePickedWhileMoving && tweenId != -1)
        {
            return false;
        }

        Logger.LogImportantFormat(this, false, "{0}: Buff picked up. Spell: {1}", name, spell.GetType());

        // Could be pickeed while still moving
        Utility.CheckStopTween(ref tweenId);

        spell.Cast(false);
        if (showsNotification)
        {
            if (GameManager.SpellManager.ShouldShowBuffInfo(SpellType))
            {
                // The type is copied into a local so the popup callback records this pickup's
                // spell, even if the buff has been pooled and reset with another spell by the time
                // the callback runs.
                var lastSpell = SpellType;
                GameManager.GUIManager.PopupInfoHandlers.SetParams(
                    GameManager.SpellManager.GetSpellName(SpellType), spell.BuffDescription,
                    !spell.IsNegativeEffect, spell.Icon, true,
                    dontShow =>
                    {
                        if (dontShow)
                            GameManager.SpellManager.SetDontShowAgainForBuffInfo(lastSpell);
                    });
                // The flag is set before the state changes to Paused, so the popup opens as part
                // of the pause.
                GameManager.GUIManager.OpenInfoPopupOnPause = true;
                GameManager.ChangeGameState(GameState.Paused);
            }
            else
                GameManager.SpellManager.ShowBuffInfoNotification(this);
        }

        // Every successful pickup returns the buff to the pool; a refused pickup returns false
        // before reaching this point.
        GameManager.SpellManager.ReturnBuffToPool(this);
        return true;
    }
}
