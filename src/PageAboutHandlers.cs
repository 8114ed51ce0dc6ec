/*
 * About page that fills its info text from a bundled text resource, opens the detailed page with a
 * second resource, and asks for confirmation before opening the libraries or privacy pages in the
 * browser. Both resource texts are loaded once and kept in static fields for later openings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAboutHandlers : UIPage
{
    private const string PRIVACY_POLICY_URL = "http://game-site.example/portals/privacy.html";
    private const string LIBRARIES_URL = "http://textuploader.com/dscow";

    [SerializeField]
    [NonNull]
    private Text textCoreInfo;

    [SerializeField]
    private float titleUpscale = 1.4f;

    private static string coreInfoString,
                          usedAssetsString;

    private static string[] dialogButtons = new string[2] { "Cancel", "Ok" };

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        // The resource text is a format string: {0} gets the font size scaled by titleUpscale and
        // truncated to an int, and {1} gets the application version. Example: font size 30 with
        // upscale 1.4 gives 42. Because the field is static, later openings reuse the size from
        // the first one.
        if (coreInfoString == null) coreInfoString = string.Format(Resources.Load<TextAsset>("About/CoreInfo").text, (int)(textCoreInfo.fontSize * titleUpscale), Application.version);
        textCoreInfo.text = coreInfoString;

        base.Open(previousPage, immidiate);
    }

    void OpenDialog(string title, string url)
    {
        NPBinding.UI.ShowAlertDialogWithMultipleButtons("View online",
                                                        string.Format("Do you want to view {0} in browser ?", title),
                                                        dialogButtons,
                                                        (result) =>
        {
            // Only the second button, Ok, opens the link; Cancel or any other result does nothing.
            if (result == dialogButtons[1]) Application.OpenURL(url);
        });
    }

#region Android Back Button

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonBackPressed();
    }

#endregion

#region UI Events

    public void OnButtonUsedAssetsPressed()
    {
        // Loaded on the first press, then reused.
        if (usedAssetsString == null) usedAssetsString = Resources.Load<TextAsset>("About/UsedAssets").text;

        PageAboutDetailedHandlers pad = MainMenuManager.Instance.PageAboutDetailedHandlers;
        pad.SetContents("USED ASSETS", usedAssetsString);

        Close(pad, false);
    }

    public void OnButtonLibrariesPressed()
    {
        OpenDialog("Used Libraries",
                   LIBRARIES_URL);
    }

    public void OnButtonPrivacyPolicyPressed()
    {
        OpenDialog("Privacy Policy",
                   PRIVACY_POLICY_URL);
    }

    public void OnButtonBackPressed()
    {
        Close(MainMenuManager.Instance.PageMainHandlers, false);
    }

#endregion
}
