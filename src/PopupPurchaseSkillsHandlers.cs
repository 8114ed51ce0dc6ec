/*
 * Declares a popup page with inspector references to a toggle and two skill texts. Its buy and
 * play button handlers have empty bodies, so pressing either button does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[AddComponentMenu("Pages/Popups/PopupPurchaseSkills")]
public class PopupPurchaseSkillsHandlers : UIPage
{
    [SerializeField]
    private Toggle toggleFirstSkill;

    [SerializeField]
    private Text textSkillName;

    [SerializeField]
    private Text textSkillDescription;

    public void OnButtonBuyPressed() { }

    public void OnButtonPlayPressed() { }
}
