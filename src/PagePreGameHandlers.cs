/*
 * Lets the player choose up to two skills before a level, then saves the choice and opens the
 * loading page. Init sorts the skills under allSkillsParent and clones the skill1 row so there is
 * one SkillInfo row per skill. It also wires each SkillSlot's drag event and clear button, then
 * restores the profile's preferred skills. A skill reaches a slot either by clicking its row,
 * which fills whichever slot toggle is on, or by dragging the row onto a slot. Both paths go
 * through SelectSkillToSlot, which keeps one skill from sitting in both slots. Charges are
 * reloaded from StoreFront on every Open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

[AddComponentMenu("Pages/PagePreGameHandlers")]
[DisallowMultipleComponent]
public class PagePreGameHandlers : UIPage
{
    [SerializeField]
    [NonNull]
    private Transform allSkillsParent;
    [SerializeField]
    [NonNull]
    private ToggleGroup selectedSkillsParentGO;
    [NonNull]
    [SerializeField]
    private RectTransform skill1;
    [NonNull]
    [SerializeField]
    private Text textDescription;

    /// <summary>
    /// Found under the toggle group in hierarchy order, and the array position becomes each slot's
    /// Idx. The code reads slots 0 and 1 directly, so at least two must exist.
    /// </summary>
    private SkillSlot[] skillSlots;
    /// <summary>
    /// Slot that a clicked skill goes into. It stays 0 until OnToggleSkillValueChanged sets it from
    /// slot 0's toggle.
    /// </summary>
    private int activeSkillSlot;
    private Skill[] skills;
    private SkillInfo[] skillsInfo;
    /// <summary>
    /// Label text as authored in the scene, captured in Init and shown when there is no preferred
    /// first skill.
    /// </summary>
    private string defaultDescriptionText;

    public bool NavigatedFromShop { get; set; }

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        // A skill's position in this sorted array is the skill index shared by rows, slots,
        // StoreFront.SkillsData and the player profile.
        skills = Skill.GetSkillsSorted(allSkillsParent);
        defaultDescriptionText = textDescription.text;

        skillSlots = selectedSkillsParentGO.GetComponentsInChildren<SkillSlot>(true);
        for (var i = 0; i < skillSlots.Length; i++)
        {
            skillSlots[i].Init(i);
            skillSlots[i].OnSkillDraggedToSlot += OnSkillDraggedToSlot;
            BindClearButton(skillSlots[i].ClearButton, i);
        }

        var skillsCount = skills.Length;
        skillsInfo = new SkillInfo[skillsCount];
        // Starts at 1 because skill1 itself is the row for skill 0. Each clone is parented beside
        // it without keeping its world position. With 3 skills, two clones are made, giving rows
        // skill1, clone, clone.
        for (var i = 1; i < skillsCount; i++)
        {
            var skill = Instantiate(skill1);
            skill.SetParent(skill1.parent, false);
            skillsInfo[i] = skill.GetComponent<SkillInfo>();
        }
        skillsInfo[0] = skill1.GetComponent<SkillInfo>();

        // Rows start with 0 charges here; the real counts arrive from RefreshSkillsCharges when
        // the page opens.
        for (var i = 0; i < skillsCount; i++)
        {
            InitSkillButton(i);
        }

        // Both slots are emptied first so that SelectSkillToSlot sees SkillIdx -1 in the other
        // slot while the preferences are restored.
        ClearSkillSlot(0);
        ClearSkillSlot(1);

        // -1 means no stored preference. Only the first preferred skill sets the description.
        if (PlayerProfile.PreferredSkill1 != -1)
        {
            SelectSkillToSlot(PlayerProfile.PreferredSkill1, 0);
            textDescription.text = skills[PlayerProfile.PreferredSkill1].Description;
        }
        else
        {
            textDescription.text = defaultDescriptionText;
        }
        if (PlayerProfile.PreferredSkill2 != -1)
        {
            SelectSkillToSlot(PlayerProfile.PreferredSkill2, 1);
        }

        base.Init(pageType, pageChildPopupPages);
    }

    public override void Open(UIPage previousPage, bool immidiate)
    {
        // Runs before the base Open so that charges bought in the shop show when the player
        // returns here.
        RefreshSkillsCharges();
        base.Open(previousPage, immidiate);
    }

    #region Interface impls

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonBackPressed();
    }

    #endregion

    #region Control methods

    private void BindClearButton(Button button, int slotIdx)
    {
        // slotIdx is a parameter, so each lambda captures its own copy. Capturing the shared
        // for-loop variable would make every clear button use the final index.
        button.onClick.AddListener(() => OnButtonClearSlotPressed(slotIdx));
    }

    private void InitSkillButton(int skillIdx)
    {
        var skillInfo = skillsInfo[skillIdx];
        var skill = skills[skillIdx];
        // The title is taken from StoreFront.SkillsData at the same index, so the sorted skill
        // order has to match that data's order.
        skillInfo.Init(skillIdx, Singleton<StoreFront>.Instance.SkillsData[skillIdx].Title, skill.Sprite,
            () => OnButtonSkillClicked(skillIdx), 0);
        // Starting a drag shows the skill's description, found through the dragger's parent
        // SkillInfo rather than the captured index.
        skillInfo.GetComponentInChildren<UIItemDragger>(true).OnDragStarted += (UIItemDragger dragger) => 
        {
            textDescription.text = skills[dragger.GetComponentInParent<SkillInfo>().Idx].Description;
        };
    }

    private void RefreshSkillsCharges()
    {
        var skillsCount = skills.Length;
        for (var i = 0; i < skillsCount; i++)
        {
            skillsInfo[i].SetCharges(Singleton<StoreFront>.Instance.SkillsData[i].Amount);
        }
    }

    private void ClearSkillSlot(int slotIdx)
    {
        skillSlots[slotIdx].Clear();
    }

    private void SelectSkillToSlot(int skillIdx, int slotIdx)
    {
        // Maps slot 0 to 1 and slot 1 to 0. If skill 3 sits in slot 1 and is chosen for slot 0,
        // slot 1 is cleared first, so the skill moves instead of being duplicated.
        var notSlotIdx = (slotIdx + 1) % 2;
        if (skillIdx == skillSlots[notSlotIdx].SkillIdx)
        {
            ClearSkillSlot(notSlotIdx);
        }

        var skill = skills[skillIdx];
        // The slot shows the skill object's name, not the StoreFront title used on the rows.
        skillSlots[slotIdx].Set(skill.Sprite, skill.name, skillIdx);
    }

    #endregion

    #region Interface for UI

    private void OnButtonSkillClicked(int idx)
    {
        textDescription.text = skills[idx].Description;

        // A skill with zero charges still shows its description but is not put into a slot.
        if (skillsInfo[idx].Charges > 0)
        {
            SelectSkillToSlot(idx, activeSkillSlot);
        }
    }

    private void OnButtonClearSlotPressed(int slotIdx)
    {
        ClearSkillSlot(slotIdx);
    }

    private void OnSkillDraggedToSlot(SkillSlot slot, SkillInfo skillInfo)
    {
        // SkillInfo.SetCharges disables dragging at zero charges, so a zero-charge drag is logged
        // and ignored.
        if (skillInfo.Charges < 1)
        {
            Logger.LogError("Skill is not expected to be dragged while 0 charges", this);
            return;
        }

        SelectSkillToSlot(skillInfo.Idx, slot.Idx);
    }

    public void OnButtonBackPressed()
    {
        NavigatedFromShop = false;
        Close(MainMenuManager.Instance.PageMainHandlers, false);
    }

    public void OnToggleSkillValueChanged()
    {
        // Slot 1 becomes active whenever slot 0's toggle is off.
        activeSkillSlot = skillSlots[0].IsOn ? 0 : 1;

        var currentSkillIdx = skillSlots[activeSkillSlot].SkillIdx;
        // An empty active slot leaves the current description in place.
        if (currentSkillIdx != -1)
        {
            textDescription.text = skills[currentSkillIdx].Description;
        }
    }

    public void OnButtonBuySkillPressed()
    {
        var shopPage = MainMenuManager.Instance.PageShopHandlers;
        shopPage.SetOneTimeInitialTab(PageShopHandlers.TabId.Skills);
        Close(shopPage, false);
    }

    public void OnButtonPlayPressed()
    {
        // An empty slot is passed on as -1.
        PlayerProfile.SetSelectedSkills(skillSlots[0].SkillIdx, skillSlots[1].SkillIdx);

        MainMenuManager.Instance.PageLoadingHandlers.SetSceneToLoadType(SceneType.Level, false);
        MainMenuManager.Instance.PageLoadingHandlers.Open(this, false);
    }

    #endregion
}
