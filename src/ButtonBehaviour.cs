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

    public SoundClip PressedSound { get { return pressedSound; } set { pressedSound = value; } }
    public SoundClip ReleasedSound { get { return releasedSound; } set { releasedSound = value; } }
    public SoundClip PressedSoundDisabled { get { return pressedSoundDisabled; } set { pressedSoundDisabled = value; } }
    public SoundClip ReleasedSoundDisabled { get { return releasedSoundDisabled; } set { releasedSoundDisabled = value; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        Play(IsInteractable() ? pressedSound : pressedSoundDisabled);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Play(IsInteractable() ? releasedSound : releasedSoundDisabled);
    }

    private bool IsInteractable()
    {
        Selectable selectable = GetComponent<Selectable>();
        return selectable == null || selectable.interactable;
    }

    private static void Play(SoundClip sound)
    {
        if (sound != null)
        {
            sound.Play();
        }
    }
}
