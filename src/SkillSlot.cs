/*
 * One toggle slot on the pre-game page that holds a skill and receives skill rows dropped onto it.
 * Init records the slot index and finds the toggle, the first child Text and the first child
 * Button, saving the empty sprite and text that Clear restores. Set and Clear update the icon, the
 * name and SkillIdx, where -1 means empty. Push is the drop entry point: it accepts objects under
 * a SkillInfo and raises OnSkillDraggedToSlot, leaving the choice to the page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
[RequireComponent(typeof(Toggle))]
public class SkillSlot : MonoBehaviour, IDragReceiver
{
    private Toggle toggle;
    private Text textName;
    private Sprite emptySprite;
    private string emptyText;

    [SerializeField]
    [Tooltip("When no skill selected to slot, the icon GameObject will be disabled")]
    private bool disableIconImageOnClear = true;

    public event System.Action<SkillSlot, SkillInfo> OnSkillDraggedToSlot; 

    public Button ClearButton { get; private set; }
    public bool IsOn { get { return toggle.isOn; } }
    public int Idx { get; private set; }
    /// <summary>
    /// -1 when the slot is empty; set to -1 by Init and Clear.
    /// </summary>
    public int SkillIdx { get; private set; }

    private void OnDestroy()
    {
        // Drops every subscriber when the slot is destroyed.
        OnSkillDraggedToSlot = null;
    }

    public void Init(int idx)
    {
        Idx = idx;
        SkillIdx = -1;
        toggle = GetComponent<Toggle>();
        textName = GetComponentInChildren<Text>();
        ClearButton = GetComponentInChildren<Button>();
        // Captured before any Set so that Clear can restore it when the icon is not being hidden.
        emptySprite = toggle.image.sprite;
        emptyText = textName.text;
    }

    public void Set(Sprite icon, string text, int skillIdx)
    {
        // Reactivates an icon that Clear may have hidden.
        toggle.image.gameObject.SetActive(true);
        toggle.image.sprite = icon;
        textName.text = text;
        SkillIdx = skillIdx;
    }

    public void Clear()
    {
        if (disableIconImageOnClear)
        {
            toggle.image.gameObject.SetActive(false);
        }
        else
        {
            toggle.image.sprite = emptySprite;
        }
        textName.text = emptyText;
        SkillIdx = -1;
    }

    public bool Push(GameObject go)
    {
        // The search goes upward from the dropped object, so a child of a skill row counts as that
        // row.
        SkillInfo skillInfo = go.GetComponentInParent<SkillInfo>();
        if (skillInfo == null)
        {
            return false;
        }
        if (OnSkillDraggedToSlot != null)
        {
            OnSkillDraggedToSlot.Invoke(this, skillInfo);
        }
        // Returns true for any object under a SkillInfo, even when nobody is subscribed.
        return true;
    }
}
