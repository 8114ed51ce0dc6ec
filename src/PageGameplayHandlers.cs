/*
 * In-game page that shows the score and energy, lists active buff spell effects with their end
 * times, and pauses the game. Init builds a pool of list items from a hidden prefab, subscribes to
 * score, energy and spell-effect events, then draws zero values. Each spell-effect collection maps
 * to at most one list item in buffEffectsItems. The item is taken from the pool on the first
 * update, gets its end time refreshed on later ones, and goes back to the pool when the collection
 * reports that all its effects have finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Velvofen;

#region RequireComponent, DisallowMultipleComponent, AddComponentMenu

[RequireComponent(typeof(NotificationManager))]
[DisallowMultipleComponent]
[AddComponentMenu("Pages/PageGameplayHandlers")]

#endregion

public class PageGameplayHandlers : UIPage
{
    private const int BUFF_EFFECTS_INITIAL_POOL_SIZE = 3;

    [SerializeField]
    [NonNull]
    private Text textScore;

    [SerializeField]
    [NonNull]
    private Text textEnergy;

    [SerializeField]
    [NonNull]
    private Button btnPause;

    [SerializeField]
    [NonNull]
    private SpellEffectListItem buffEffectsPrefab;

    private ObjectPool<SpellEffectListItem> buffEffectsPool;

    private Animator anim;
    private Dictionary<ISpellEffectCollection, SpellEffectListItem> buffEffectsItems = new Dictionary<ISpellEffectCollection, SpellEffectListItem>();
    /// <summary>
    /// Hashed once so that SetTrigger does not hash the name on every energy change.
    /// </summary>
    private int triggerAddEnergyId = Animator.StringToHash("addEnergy");

    public RectTransform ContentTr
    {
        get
        {
            return (RectTransform)content.transform;
        }
    }

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        anim = GetComponent<Animator>();

        buffEffectsPool = new ObjectPool<SpellEffectListItem>("Buff Effects Pool",
                                                              buffEffectsPrefab,
                                                              BUFF_EFFECTS_INITIAL_POOL_SIZE,
                                                              true);
        // The prefab stays in the scene only as a template and as the marker for where list items
        // are parented.
        buffEffectsPrefab.gameObject.SetActive(false);


        EventRelay.OnScoreChanged += OnScoreChanged;
        EventRelay.OnEnergyChanged += OnEnergyChanged;
        EventRelay.OnSpellEffectEndTimeChanged += OnSpellEffectEndTimeChanged;

        // Draws zero values until the first events arrive; the energy call also fires the animator
        // trigger once.
        OnScoreChanged(0, 0d);
        OnEnergyChanged(0, EnergyIncrementSource.ForAlien);
    }

    private void OnScoreChanged(long newScore, double increment)
    {
        textScore.text = newScore.ToString();
    }

    private void OnEnergyChanged(int newEnergy, EnergyIncrementSource source)
    {
        anim.SetTrigger(triggerAddEnergyId);
        textEnergy.text = newEnergy.ToString();
    }

    private void OnSpellEffectEndTimeChanged(ISpellEffectCollection spell, Sprite icon, float endTime, bool allFinished)
    {
        SpellManager sm = GameManager.SpellManager;
        // Pre-correct end time due to DOTween smoothing animation
        if (allFinished == false)
        {
            // Only the two portal collections get their shown end time moved earlier by the portal
            // manager's offset; other collections are shown as reported.
            if (ReferenceEquals(spell, sm.SpellSmartPortalsEffectCollection) || ReferenceEquals(spell, sm.SpellGoldenPortalsEffectCollection))
            {
                endTime -= GameManager.PortalManager.GetPortalsEffectsEndTimeSafeOffset();
            }
        }
        // Keeps the end time at least 0.01 s in the future. Example: an end time of 9.5 reported
        // at Time.time 10 becomes 10.01.
        endTime = Mathf.Max(endTime, Time.time + 0.01f);

        SpellEffectListItem li;
        if (buffEffectsItems.TryGetValue(spell, out li))
        {
            if (allFinished)
            {
                // Finishing returns the item to the pool and drops the key, so a later update for
                // the same collection creates a fresh item.
                buffEffectsPool.PushReparent(li);
                buffEffectsItems.Remove(spell);
            }
            else
            {
                li.UpdateEndTime(endTime);
            }
        }
        else
        {
            if (allFinished == false)
            {
                li = buffEffectsPool.Pop().Reset(icon).UpdateEndTime(endTime);

                // Parented beside the prefab in local space, with its scale reset to one.
                li.transform.SetParent(buffEffectsPrefab.transform.parent, false);
                li.transform.localScale = Vector3.one;

                buffEffectsItems.Add(spell, li);
            }
            else
            {
                Logger.LogErrorFormat(this, "{0}: All spell effects ({1}) finished, while no GUI item was active", name, spell);
            }

        }
    }

#region Android Back Button

    /// <summary>
    /// The Android back key acts exactly like the pause button.
    /// </summary>
    public override void OnAndroidBackButtonPressed()
    {
        OnButtonPausePressed();
    }

#endregion

#region UI Events

    public void OnButtonPausePressed()
    {
        EventRelay.FireOnPointerTopLevelClicked(btnPause.gameObject);
        GameManager.ChangeGameState(GameState.Paused);
    }

#endregion
}
