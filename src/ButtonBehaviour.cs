using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button sounds: a sound on pointer down and one on pointer up, the Disabled ones while the
/// Selectable on this object is not interactable. A missing clip plays nothing.
/// </summary>
public class ButtonBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private SoundClip pressedSound;
    [SerializeField]
    private SoundClip releasedSound;
    [SerializeField]
    private SoundClip pressedSoundDisabled;
    [SerializeField]
    private SoundClip releasedSoundDisabled;

    public SoundClip PressedSound { set { pressedSound = value; } }
    public SoundClip ReleasedSound { set { releasedSound = value; } }
    public SoundClip PressedSoundDisabled { set { pressedSoundDisabled = value; } }
    public SoundClip ReleasedSoundDisabled { set { releasedSoundDisabled = value; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        (IsInteractable() ? pressedSound : pressedSoundDisabled).Play();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        (IsInteractable() ? releasedSound : releasedSoundDisabled).Play();
    }

    private bool IsInteractable()
    {
        return GetComponent<Selectable>().interactable;
    }
}
