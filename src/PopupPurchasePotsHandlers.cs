/*
 * Prompts the player to buy extra pots for one shop item. SetSettings must run before the popup is
 * shown: it formats the title with the number of pots required, shows the item's icon, title and
 * price, and stores a close callback. Buy delegates to the item's TryPurchase. On close, the
 * stored callback fires once and the item reference is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
[AddComponentMenu("Pages/Popups/PopupPurchasePotsHandlers")]
public class PopupPurchasePotsHandlers : UIPage
{
    [SerializeField]
    [NonNull]
    private Text textPopupTitle;

    [NonNull]
    [SerializeField]
    [Header("Buy Button Settings")]
    private Image imgPotIcon;

    [SerializeField][NonNull]
    private Text textPotTitle;

    [SerializeField][NonNull]
    private Text textPotPrice;

    /// <summary>
    /// The format is static, so the first instance's designed title text is captured once and
    /// shared by every instance.
    /// </summary>
    private static string titleFormat;

    private Action onCloseCallback;

    private ShopItemData item;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        // The capture happens once because SetSettings overwrites textPopupTitle.text with the
        // formatted result.
        if (titleFormat == null)
        {
            titleFormat = textPopupTitle.text;
        }
    }

    protected override void OnClosedActions()
    {
        if (onCloseCallback != null)
        {
            onCloseCallback();
            onCloseCallback = null;
            // The item is cleared only when a callback was set, so without a callback the last
            // item stays referenced.
            item = null;
        }
    }

    public void SetSettings
    (
        int extraPotsRequired,
        ShopItemData item,
        Action onCloseCallback
    )
    {
        // For example, extraPotsRequired 3 replaces {0} in the captured format with "3".
        textPopupTitle.text = string.Format(titleFormat, extraPotsRequired);
        this.item = item;
        item.Icon.ApplyToImage(imgPotIcon);
        textPotTitle.text = item.Title;
        textPotPrice.text = item.PriceString;
        this.onCloseCallback = onCloseCallback;
    }

    public void OnButtonBuyPressed()
    {
        // This relies on SetSettings having stored an item since the last close.
        item.TryPurchase();
    }

    public void OnButtonClosePressed()
    {
        Close();
    }
}
