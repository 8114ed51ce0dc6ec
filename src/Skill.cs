/*
 * Ties a Spell on the same object to a SkillButton and spends charges held by the matching
 * StoreFront skill item. BindToButton must run first: it looks up the spell and item, registers
 * Activate as the click handler and fills the icon and the charges label. Spells that do not
 * implement ITargetedSpell are instant and use up a charge at once. Targeted spells subscribe to
 * OnCastStateChange and use up a charge only when the cast ends without being canceled. Each
 * charged use lengthens the next cooldown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Velvofen;

[RequireComponent(typeof(Spell))]
public class Skill : MonoBehaviour
{
    public const int MAX_SKILLS = 2;

    [SerializeField] private int manaCost = 1;
    [SerializeField, TextArea] private string description = string.Empty;

    [SerializeField] private float cooldown = 5;
    [SerializeField] private float cooldownIncrement = 1;
    [SerializeField] private float cooldownMax = 20;

    private Spell spell;
    private SkillButton button;
    private Text textChargesCount;
    private VirtualSkillItem skillItem;

    private int usageCount = 0;
    private bool instantCast;

    public int ChargesCount { get { return skillItem.GetAmount(); } }
    public int UpgradeLevel { get { return skillItem.GetUpgradeLevel(); } }
    public string Description { get { return description; } }
    /// <summary>
    /// Looks up the Spell lazily so Sprite and SpellType work before BindToButton, for example when
    /// sorting.
    /// </summary>
    public Sprite Sprite { get { return spell != null ? spell.Icon : (spell = GetComponent<Spell>()).Icon; } }
    public SpellType SpellType { get { return spell != null ? spell.Type : (spell = GetComponent<Spell>()).Type; } }


    /// <summary> Action set to method to avoid redundant delegate creation. </summary>
    private Action<bool> dOnCastFinish;

    public void BindToButton(SkillButton button)
    {
        spell = GetComponent<Spell>();
        skillItem = Singleton<StoreFront>.Instance.GetSkillItemByType(SpellType);

        var targetedSpell = spell as ITargetedSpell;
        instantCast = targetedSpell == null;

        if (!instantCast)
        {
            targetedSpell.SkillButton = button;
            dOnCastFinish = OnCastFinish;
        }

        this.button = button;
        button.AddOnClickCallback(Activate);
        button.Icon = Sprite;

        // The first Text under the button, inactive ones included, is taken as the charges label.
        textChargesCount = button.GetComponentsInChildren<Text>(true)[0];
        RefreshChargesCountText();
    }

    public void SetEnabled(bool on)
    {
        button.ShouldInteract = on;
    }

    private void RefreshChargesCountText()
    {
        if (textChargesCount != null)
        {
            textChargesCount.text = skillItem.GetAmount().ToString();
        }
    }

    private void Activate()
    {
        // While a targeted spell is being aimed, clicks on other targeted skills are ignored, but
        // instant skills still cast.
        bool inTargetedMode = GameManager.SpellManager.SpellIsTargeted && !instantCast;
        EventRelay.FireOnPointerTopLevelClicked(button.gameObject);

        if (!inTargetedMode && button.Interactable && ChargesCount > 0)
        {
            spell.Cast(true, UpgradeLevel);
            // A targeted cast subscribes once per activation. OnCastFinish unsubscribes whether or
            // not the cast was canceled.
            if (instantCast)
            {
                CheckChargesFinished();
            }
            else
            {
                ((ITargetedSpell)spell).OnCastStateChange += dOnCastFinish;
            }
        }
    }

    /// <summary>
    /// Discard returns the remaining charges. At 0 the button is disabled and no cooldown starts.
    /// </summary>
    private void CheckChargesFinished()
    {
        // Charges count one less
        if (skillItem.Discard(1) <= 0)
        {
            // No more charges left - disabling the button
            button.ShouldInteract = false;
        }
        else
        {
            // With cooldown 5, increment 1 and max 20, the cooldown is 5 on the first use, 8 on
            // the fourth, and capped at 20 from the sixteenth use on.
            float cooldownTime = Mathf.Min(cooldown + cooldownIncrement * usageCount, cooldownMax);
            if (cooldownTime > 0.001f)
                button.StartCooldown(cooldownTime);
        }

        // The use count grows even on the use that takes the last charge.
        usageCount++;
        RefreshChargesCountText();
    }

    private void OnCastFinish(bool canceled)
    {
        if (!canceled)
        {
            CheckChargesFinished();
        }

        ((ITargetedSpell)spell).OnCastStateChange -= dOnCastFinish;
    }

    public static Skill[] GetSkillsSorted(Transform parent)
    {
        Skill[] result = parent.GetComponentsInChildren<Skill>(true);
        SortSkills(result);
        return result;
    }
    public static void SortSkills(Skill[] skills)
    {
        Array.Sort(skills, dSkillsComparerBySpellType);
    }

    /// <summary> Action set to method to avoid redundant delegate creation. </summary>
    private static Comparison<Skill> dSkillsComparerBySpellType = SkillsComparerBySpellType;
    /// <summary>
    /// Orders skills in ascending SpellType enum order.
    /// </summary>
    private static int SkillsComparerBySpellType(Skill skill1, Skill skill2)
    {
        return skill1.SpellType.CompareTo(skill2.SpellType);
    }
}
