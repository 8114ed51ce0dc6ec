/*
 * One skill row in the pre-game list, showing a skill's title, icon and charge count and passing
 * its select button to a callback. SetCharges keeps the stored charges, the drag handle's enabled
 * state and the count colour in step. Init must run first because it finds the dragger that
 * SetCharges uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SkillInfo : MonoBehaviour
{
    [Header("UI elements references")]
    [NonNull]
    [SerializeField]
    private Text textTitle;
    [NonNull]
    [SerializeField]
    private Text textCharges;
    [NonNull]
    [SerializeField]
    private Button btnBuy;
    [NonNull]
    [SerializeField]
    private Button btnSelect;
    [NonNull]
    [SerializeField]
    private Image imgSkill;

    [Header("Colors")]
    [SerializeField]
    private Color defaultColor = Color.white;
    [SerializeField]
    private Color zeroChargesColor = Color.red;

    private UIItemDragger dragger;
    private int charges;

    public int Idx { get; private set; }
    public int Charges
    {
        get { return charges; }
    }

    public SkillInfo Init(int idx, string title, Sprite icon, UnityAction selectCallback, int charges)
    {
        // AddListener adds to the existing listeners, so each Init call registers one more
        // callback.
        btnSelect.onClick.AddListener(selectCallback);
        imgSkill.sprite = icon;
        textTitle.text = title;
        Idx = idx;
        dragger = GetComponentInChildren<UIItemDragger>(true);
        SetCharges(charges);
        return this;
    }

    public void SetCharges(int value)
    {
        charges = value;
        // Dragging is allowed only above zero. For example, 0 disables the dragger and shows red
        // text, while 3 enables it with the default colour.
        dragger.enabled = value > 0;
        textCharges.text = value.ToString();
        textCharges.color = value > 0 ? defaultColor : zeroChargesColor;
    }
}
