/*
 * Rotates the portals circle by the angle a drag sweeps around the circle's centre. A drag can
 * only start a rotation inside a ring-shaped band around the circle's radius, and Init must run
 * first to set that band. Once a rotation has started, it keeps going outside the band until the
 * drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PortalsRadialInputModule : PortalsInputModuleBase
{
    [SerializeField]
    private float speed = 1;

    [Tooltip("Inner input radius offset (from portals circle radius)")]
    [SerializeField]
    private float innerRadiusOffset = 2;

    [Tooltip("Outer input radius offset (from portals circle radius)")]
    [SerializeField]
    private float outerRadiusOffset = 20;

    /// <summary>
    /// Squared inner (x) and outer (y) band radii, set by Init.
    /// </summary>
    private Vector2 inputSqrRadiusRange;

    public override void Init(float radius, PortalManager manager)
    {
        base.Init(radius, manager);

        float rInner = radius - innerRadiusOffset;
        float rOuter = radius + outerRadiusOffset;
        // Squares are stored; with radius 10 the band is (10 − 2)² = 64 to (10 + 20)² = 900.
        inputSqrRadiusRange = new Vector2(rInner * rInner, rOuter * rOuter);
    }

    protected override void OnPointerDragged(PointerEventData eventData)
    {
        if (GameManager.GameState != GameState.Gameplay)
            return;

        Vector2 currentPos = Camera.main.ScreenToWorldPoint(eventData.position);

        // The band test only applies until a rotation starts, so a drag that leaves the band still
        // turns the circle.
        if (!wasRotatingCircle && !Utility.PointInDonut(currentPos, transform.localPosition, inputSqrRadiusRange))
            return;

        wasRotatingCircle = true;

        // The previous pointer position is rebuilt by subtracting this frame's delta.
        Vector2 prevPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

        // Both are taken around the ring's centre, as in the band test.
        Vector2 center = transform.localPosition;
        // The signed angle is treated as radians, converted to degrees and scaled by speed.
        float deltaAngle = Utility.AngleSigned(prevPos - center, currentPos - center) * Mathf.Rad2Deg * speed;

        ApplyRotation(deltaAngle);
    }

    protected override void OnPointerDradEnded(PointerEventData eventData)
    {
        wasRotatingCircle = false;
    }
}
