/*
 * Receives EventSystem pointer callbacks on a full-screen UI Image and forwards them to EventRelay
 * only while input is enabled. GameManager toggles this per game state, and the static helpers
 * switch the scene's EventSystem and Unity's multitouch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("Managers/InputManager")]
[RequireComponent(typeof(CanvasRenderer), typeof(Image))]
[DisallowMultipleComponent]
public class InputManager : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{
    /// <summary>
    /// True only for drags that began while input was enabled, so the end event fires only for
    /// those.
    /// </summary>
    private bool dragging;

    private bool inputEnabled = true;
    public bool InputEnabled { get { return inputEnabled; } }

    void Awake()
    {
        if (FindObjectsOfType<InputManager>().Length > 1)
            Logger.LogError("Multiple Input managers found in scene", this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (InputEnabled)
            EventRelay.FireOnPointerDragged(eventData);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (InputEnabled)
            dragging = true;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (InputEnabled && dragging)
            EventRelay.FireOnPointerDradEnded(eventData);
        // Cleared even while disabled, so a later drag starts clean.
        dragging = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (InputEnabled)
            EventRelay.FireOnPointerDown(eventData);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (InputEnabled)
            EventRelay.FireOnPointerUp(eventData);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (InputEnabled)
            EventRelay.FireOnPointerClicked(eventData);
    }

    /// <summary>
    /// True when go is this manager's own GameObject.
    /// </summary>
    public bool IsBottomLevelPanel(GameObject go)
    {
        return this.gameObject == go;
    }

    /// <summary>
    /// Disabling in mid-drag fires the end event with null data, so listeners must accept null.
    /// </summary>
    public void SetInputEnabled(bool on)
    {
        if (inputEnabled && !on && dragging)
        {
            dragging = false;
            EventRelay.FireOnPointerDradEnded(null);
        }

        if (inputEnabled != on)
            inputEnabled = on;
    }

    /// <summary>
    /// Searches the scene on every call; with no EventSystem, Set does nothing and Get returns
    /// false.
    /// </summary>
    public static void SetGlobalInputEnabled(bool on)
    {
        EventSystem eventSystem = FindObjectOfType<EventSystem>();
        if (eventSystem != null)
            eventSystem.enabled = on;
    }

    public static bool GetGlobalInputEnabled()
    {
        EventSystem eventSystem = FindObjectOfType<EventSystem>();
        return eventSystem != null && eventSystem.enabled;
    }

    public static void SetMultitouchEnabled(bool on)
    {
        Input.multiTouchEnabled = on;
        Logger.SetKeyValue("Multitouch", on);
    }
}
