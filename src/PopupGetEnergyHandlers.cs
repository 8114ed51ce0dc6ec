/*
 * Runs the get-energy popup: the player watches a rewarded video and receives ENERGY_AMOUNT
 * energy. Open resets it to the Show mode with the alien anchored bottom-right. A successful
 * ShowVideo subscribes OnAdStateChange. When the rewarded video closes, the handler unsubscribes,
 * grants the energy, switches to the Close mode and plays the alien animation centred. Any mode
 * other than Show schedules OnButtonClosePressed after autoCloseDelay, so the popup closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGetEnergyHandlers : UIPage
{
    private enum DisplayMode
    {
        Show,
        Close,
        Error
    }

    private const int ENERGY_AMOUNT = 500;

    [SerializeField][NonNull]
    private Text textTitle;

    [SerializeField][NonNull]
    private Text textEnergyAdded;

    [SerializeField][NonNull]
    private Text textError;

    [SerializeField][NonNull]
    private Button btnWatch;

    [NonNull]
    [SerializeField]
    private Animator animAlient;

    [SerializeField][NonNull]
    private Selectable frameRaycastBlocker;

    [SerializeField]
    private float autoCloseDelay = 2f;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);
        // The {0} placeholder in the designed title is replaced with 500. Since the text is
        // overwritten, a later Init finds no placeholder and leaves the title unchanged.
        textTitle.text = string.Format(textTitle.text, ENERGY_AMOUNT);
    }

    private static int alienTriggerId = Animator.StringToHash("energyAdded");
    private static int alienIdleStateId = Animator.StringToHash("Base Layer.Idle");

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        SetAliensPosition(false);
        SetDisplayMode(DisplayMode.Show);
        base.Open(previousPage, immidiate);
    }

    private void SetDisplayMode(DisplayMode mode)
    {
        textTitle.gameObject.SetActive(mode == DisplayMode.Show);
        btnWatch.gameObject.SetActive(mode == DisplayMode.Show);
        textEnergyAdded.gameObject.SetActive(mode == DisplayMode.Close);
        textError.gameObject.SetActive(mode == DisplayMode.Error);
        // The raycast blocker is enabled only in Show mode, so input reaches the content beneath
        // the frame during the result and error states.
        frameRaycastBlocker.enabled = mode == DisplayMode.Show;

        if (mode != DisplayMode.Show)
        {
            // Invoke finds the method by its string name, so renaming OnButtonClosePressed breaks
            // the auto-close without any compile error.
            Invoke("OnButtonClosePressed", autoCloseDelay);
        }
    }

    private void OnAdStateChange(AdType adType, AdState adState)
    {
        if (adType != AdType.REWARDED_VIDEO)
        {
            return;
        }

        if (adState == AdState.Closed)
        {
            AdsHelper.PrepareGameForAds(false);
            // The handler unsubscribes itself on the first Closed event, so each successful Watch
            // press grants energy once.
            EventRelay.OnAdStateChange -= OnAdStateChange;
            Singleton<StoreFront>.Instance.GrantEnergy(ENERGY_AMOUNT);

            SetDisplayMode(DisplayMode.Close);
            SetAliensPosition(true);
            animAlient.SetTrigger(alienTriggerId);
        }
    }

    private void SetAliensPosition(bool center)
    {
        RectTransform alient = (RectTransform)animAlient.transform;
        // Pivot and anchors are moved together to bottom-right (1,0) or bottom-centre (0.5,0);
        // anchoredPosition x is set to the same 1 or 0.5 and y is kept.
        Vector2 pivotAndAnchor = new Vector2(center ? 0.5f : 1f, 0f);
        alient.pivot = alient.anchorMax = alient.anchorMin = pivotAndAnchor;
        alient.anchoredPosition = new Vector2(center ? 0.5f : 1f, alient.anchoredPosition.y);
    }

    #region UI


    public void OnButtonWatchPressed()
    {
        bool result = Singleton<AdsProvider>.Instance.ShowVideo("get_energy");

        if (result)
        {
            AdsHelper.PrepareGameForAds(true);
            EventRelay.OnAdStateChange += OnAdStateChange;
        }
        else
        {
            SetDisplayMode(DisplayMode.Error);
        }
    }

    public void OnButtonClosePressed()
    {
        animAlient.CrossFade(alienIdleStateId, 0f);
        // CancelInvoke stops a pending auto-close, so a manual close does not trigger a second
        // Close later.
        CancelInvoke();
        Close();
    }


    #endregion UI
}
