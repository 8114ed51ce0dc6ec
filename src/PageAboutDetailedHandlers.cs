/*
 * Page that shows a caller-supplied title and body, with both the back button and the Android back
 * key returning to the about page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAboutDetailedHandlers : UIPage
{
    [SerializeField]
    [NonNull]
    private Text textTitle;

    [SerializeField]
    [NonNull]
    private Text textContent;

    /// <summary>
    /// The parameters shadow the fields, hence the this qualifier.
    /// </summary>
    public void SetContents(string textTitle, string textContent)
    {
        this.textTitle.text = textTitle;
        this.textContent.text = textContent;
    }

#region Android Back Button

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonBackPressed();
    }

#endregion

#region UI Events

    public void OnButtonBackPressed()
    {
        Close(MainMenuManager.Instance.PageAboutHandlers, false);
    }

#endregion
}
