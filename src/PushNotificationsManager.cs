/*
 * Starts the Batch plugin once and grants rewards when Batch redeems an offer automatically. Init
 * creates a plugin object that survives scene loads and subscribes the redeem handler. It then
 * sets up push, starts the plugin and registers for remote notifications, in that order. The
 * handler grants each known resource through StoreFront, saves when the reward was granted and may
 * show an alert.
 */
#define DEBUG_IMPORTANT

using System;
using Batch;
using UnityEngine;


public class PushNotificationsManager : Singleton<PushNotificationsManager>
{
    private const string REWARD_DATE_KEY = "PROMO_REWARD_DATE";

    private BatchPlugin plugin;

    #region Initialization
    protected override void Init()
    {
        // A repeated Init returns here, so the plugin object and the event subscription are never
        // created twice.
        if (plugin != null)
            return;

        plugin = new GameObject("BatchPlugin").AddComponent<BatchPlugin>();
        DontDestroyOnLoad(plugin.gameObject);

        Config config = new Config();
        config.IOSAPIKey = "YOUR_BATCH_IOS_API_KEY";
        config.AndroidAPIKey = "YOUR_BATCH_ANDROID_API_KEY";

        // The handler is subscribed before StartPlugin is called.
        plugin.Unlock.RedeemAutomaticOffer += BatchRedeemAutomaticOffer;

        plugin.Push.GCMSenderID = "YOUR_GCM_SENDER_ID";
        plugin.Push.Setup();

        plugin.StartPlugin(config);
        plugin.Push.RegisterForRemoteNotifications();
    }
    #endregion

    #region Redeem
    private void BatchRedeemAutomaticOffer(Offer offer)
    {
        Logger.LogImportant(false, "Starting Batch Redeem...", this);

        foreach (Resource resource in offer.Resources)
        {
            // Only the ENERGY and POTS references grant anything; any other resource in the offer
            // is skipped.
            if (resource.Reference == "ENERGY")
                Singleton<StoreFront>.Instance.GrantEnergy(resource.Quantity);
            else if (resource.Reference == "POTS")
                Singleton<StoreFront>.Instance.GrantPots(resource.Quantity);
        }

        // The time is saved as DateTime ticks in local time.
        PlayerProfile.SaveString(REWARD_DATE_KEY, DateTime.Now.Ticks.ToString());

        string alertTitle;
        string alertBody;
        // The alert is shown only when the offer carries both a title and a message.
        if (offer.AdditionalParameters.TryGetValue("reward_title", out alertTitle) &&
            offer.AdditionalParameters.TryGetValue("reward_message", out alertBody))
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton(alertTitle,
                                                         alertBody,
                                                         "Ok",
                                                         null);
        }

        Logger.LogImportant(false, "Finished Batch Redeem", this);
    }
    #endregion
}
