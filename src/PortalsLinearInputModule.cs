/*
 * Turns pointer drags into rotation of the portals circle by converting the drag delta into an
 * angle and passing it to ApplyRotation. Only the larger axis of each drag step counts, and the
 * screen half where the pointer sits sets the sign. Drags are ignored outside gameplay.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PortalsLinearInputModule : PortalsInputModuleBase
{
    [Tooltip("When dragged full screen width, the circle will rotate this amount of full circles")]
    [SerializeField]
    private float horizontalCirclesPerScreen = 2;

    [Tooltip("When dragged full screen height, the circle will rotate this amount of full circles")]
    [SerializeField]
    private float verticalCirclesPerScreen = 1.3f;

    protected override void OnPointerDragged(PointerEventData eventData)
    {
        if (GameManager.GameState != GameState.Gameplay)
            return;

        wasRotatingCircle = true;

        Vector2 delta = eventData.delta;
        float horizontalScalingValue = horizontalCirclesPerScreen;
        float verticalScalingValue = verticalCirclesPerScreen;

        // In portrait the two factors swap, so each setting follows the long or short side of the
        // screen rather than a fixed axis.
        if (ScreenOrientationChecker.CurrentScreenOrientation == SimpleScreenOrientation.Portrait)
        {
            horizontalScalingValue = verticalCirclesPerScreen;
            verticalScalingValue = horizontalCirclesPerScreen;
        }

        float deltaAngleRad;

        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            // A full screen-width drag gives horizontalScalingValue turns: in landscape, dragging
            // a quarter of the width gives 0.25 × 2π × 2 = π rad, or 180°. The same drag turns the
            // opposite way in the top half than in the bottom half.
            deltaAngleRad = delta.x / Screen.width * Mathf.PI * 2 * horizontalScalingValue;
            if (eventData.position.y > Screen.height * 0.5f)
                deltaAngleRad = -deltaAngleRad;
        }
        else
        {
            // The y delta is negated, and the sign flips again on the right half.
            deltaAngleRad = -delta.y / Screen.height * Mathf.PI * 2 * verticalScalingValue;
            if (eventData.position.x > Screen.width * 0.5f)
                deltaAngleRad = -deltaAngleRad;
        }

        ApplyRotation(deltaAngleRad * Mathf.Rad2Deg);
    }

    protected override void OnPointerDradEnded(PointerEventData eventData)
    {
        wasRotatingCircle = false;
    }
}
