/*
 * Plays a random animation trigger on a character when it is clicked, and provides private sound
 * methods grouped for designers. Awake hashes the trigger names and groups the three sound arrays
 * so that PlayRandomSound can pick a set by id 0 to 2. When useForAnimationsAchievement is set,
 * each click also reports the character index and the chosen trigger index through EventRelay.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public class UIAlienHandler : MonoBehaviour, IPointerClickHandler
{
    [Header("Animation settings")]
    [SerializeField]
    private string[] triggersIdsStrings;
    [Header("Sounds settings")]
    [SerializeField]
    private AudioClip[] soundSet1, soundSet2, soundSet3;
    [Header("Achievement settings")]
    [SerializeField]
    private bool useForAnimationsAchievement;
    [SerializeField]
    private int characterIdx;
    [SerializeField]
    private float volumeScale = 1f;

    private Animator anim;
    private AudioClip[][] soundSets;
    private int[] triggersIds;

    private void Awake()
    {
        anim = GetComponent<Animator>();

        // Set id 0 is soundSet1, 1 is soundSet2 and 2 is soundSet3.
        soundSets = new[] { soundSet1, soundSet2, soundSet3 };
        triggersIds = new int[triggersIdsStrings.Length];
        for (var i = 0; i < triggersIdsStrings.Length; i++)
        {
            triggersIds[i] = Animator.StringToHash(triggersIdsStrings[i]);
        }
    }

    #region Interface impl

    public void OnPointerClick(PointerEventData e)
    {
        var triggerCount = triggersIds.Length;
        if (triggerCount > 0)
        {
            // The integer Range excludes its upper bound, so 3 triggers give an index of 0, 1 or
            // 2.
            var triggerIdx = UnityEngine.Random.Range(0, triggerCount);
            anim.SetTrigger(triggersIds[triggerIdx]);
            if (useForAnimationsAchievement)
            {
                EventRelay.FireOnCharacterAnimationPlayed(characterIdx, triggerIdx);
            }
        }
    }

    #endregion

    #region Interface for designers

    private void PlayRandomSound(int setId)
    {
        var soundSet = soundSets[setId];
        var count = soundSet.Length;
        // An empty set plays nothing, while the PlaySoundForAnim methods below index their arrays
        // without a check.
        if (count > 0)
        {
            SoundKit.instance.playOneShot(soundSet[UnityEngine.Random.Range(0, count)], volumeScale);
        }
    }

    private void PlaySoundForAnim1(int soundId)
    {
        SoundKit.instance.playOneShot(soundSet1[soundId], volumeScale);
    }

    private void PlaySoundForAnim2(int soundId)
    {
        SoundKit.instance.playOneShot(soundSet2[soundId], volumeScale);
    }

    private void PlaySoundForAnim3(int soundId)
    {
        SoundKit.instance.playOneShot(soundSet3[soundId], volumeScale);
    }

    #endregion
}
