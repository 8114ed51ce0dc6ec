/*
 * Sets up the scene's UI when it loads, then opens popups in response to game state changes. Awake
 * briefly turns on every page so their own Awake and OnEnable run and their handler components can
 * be found. It caches those handlers and registers the popups under the gameplay page. It also
 * sets up audio and back-button handling, then turns all pages off again. Start shows the loading
 * page and closes it one frame later into the gameplay page. WorldPositionToCanvas converts a
 * world point into centered canvas coordinates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Velvofen;

[DisallowMultipleComponent]
[AddComponentMenu("Managers/GUIManager")]
public class GUIManager : MonoBehaviour {
    #region Interface properties

    public PageGameplayHandlers PageGameplayHandlers { get; private set; }

    public PageLoadingHandlers PageLoadingHandlers { get; private set; }

    public PopupPurchaseSkillsHandlers PopupPurchaseSkillsHandlers { get; private set; }

    public PopupGameoverHandlers PopupGameoverHandlers { get; private set; }

    public PopupSavemeHandlers PopupSavemeHandlers { get; private set; }

    public PopupPauseHandlers PopupPauseHandlers { get; private set; }

    public PopupChooseRewardHandlers PopupChooseRewardHandlers { get; private set; }

    public PopupConfirmPurchaseHandlers PopupConfirmPurchaseHandlers { get; private set; }

    public PopupErrorHandlers PopupErrorHandlers { get; private set; }

    public PopupInfoHandlers PopupInfoHandlers { get; private set; }

    public PopupPurchasePotsHandlers PopupPurchasePotsHandlers { get; private set; }

    /// <summary>
    /// Blocker page shown over the UI. It is registered in Awake as one of the gameplay page's
    /// child popups.
    /// </summary>
    public UIPage PopupPurchaseUIBlocker { get { return popupPurchaseUIBlocker; } }

    public NotificationManager DefaultNotificationManager { get; private set; }
    #endregion

    #region Exposed fields

    [Header("Canvases")]

    [NonNull, SerializeField]
    private Canvas canvasMain;

    [NonNull, Header("Pages"), SerializeField]
    private UIPage popupPurchaseUIBlocker;

    [Header("Music settings"), NonNull, SerializeField]
    private AudioClip backgroundMusic;

    [SerializeField]
    private float backgroundMusicVolumeScale = 1f;

    /// <summary>
    /// Volume scale applied when popup (Pause and Gameover) is opened
    /// </summary>
    [TooltipAttribute("Volume scale applied when popup (Pause and Gameover) is opened"), SerializeField]
    private float popupsVolumeScale = 0.7f;

    #endregion

    #region Data

    /// <summary>
    /// Slot index for a SharedManager volume scale. Background music uses slot 0 in Awake.
    /// </summary>
    public const int POPUPS_VOLUME_SCALE_SLOT = 2;
    /// <summary>
    /// One-shot flag: OnGameStateChanged clears it on every state change, so it only affects the
    /// next Paused state.
    /// </summary>
    public bool OpenInfoPopupOnPause { get; set; }

    #endregion

    #region Interface methods

    public float PopupsVolumeScale { get { return popupsVolumeScale; } }
    public float BackgroundMusicVolumeScale { get { return backgroundMusicVolumeScale; } }
    #endregion

    #region Message processing

    private void Awake()
    {
        if (FindObjectsOfType<GUIManager>().Length > 1)
            Logger.LogError("Multiple GUI managers found in scene", this);
        OpenInfoPopupOnPause = false;
        var pages = UIPage.GetAllPages(true);
        // need to enable and disable pages to let all awakes and onenables works properly
        UIPage.SetPagesActive(pages, true);
        // These lookups must run while the pages are active, because FindObjectOfType does not
        // return inactive objects.
        PageGameplayHandlers = FindObjectOfType<PageGameplayHandlers>();
        PageLoadingHandlers = FindObjectOfType<PageLoadingHandlers>();
        PopupPurchaseSkillsHandlers = FindObjectOfType<PopupPurchaseSkillsHandlers>();
        PopupGameoverHandlers = FindObjectOfType<PopupGameoverHandlers>();
        PopupSavemeHandlers = FindObjectOfType<PopupSavemeHandlers>();
        PopupPauseHandlers = FindObjectOfType<PopupPauseHandlers>();
        PopupChooseRewardHandlers = FindObjectOfType<PopupChooseRewardHandlers>();
        PopupConfirmPurchaseHandlers = FindObjectOfType<PopupConfirmPurchaseHandlers>();
        PopupErrorHandlers = FindObjectOfType<PopupErrorHandlers>();
        PopupInfoHandlers = FindObjectOfType<PopupInfoHandlers>();
        PopupPurchasePotsHandlers = FindObjectOfType<PopupPurchasePotsHandlers>();
        // The notification manager is taken from the gameplay page's own GameObject.
        DefaultNotificationManager = PageGameplayHandlers.GetComponent<NotificationManager>();

        // The gameplay page becomes the parent window of every popup, including the purchase
        // blocker.
        PageGameplayHandlers.Init(PageType.Window,
                               new UIPage[]{PopupPurchaseSkillsHandlers,
                                            PopupGameoverHandlers, 
                                            PopupSavemeHandlers, 
                                            PopupPauseHandlers,
                                            PopupChooseRewardHandlers,
                                            PopupConfirmPurchaseHandlers,
                                            PopupErrorHandlers,
                                            PopupInfoHandlers,
                                            PopupPurchasePotsHandlers,
                                            popupPurchaseUIBlocker
                               }
        );
        // The loading page is a window with no child pages.
        PageLoadingHandlers.Init(PageType.Window, new UIPage[0]);

        // attach sound management for buttons
        Singleton<SharedManager>.Instance.AttachButtonsSounds();

        // Init static audio settings for pages
        SharedManager.SetVolumeScaleSlot(0, backgroundMusicVolumeScale, true);
        SharedManager.SetBackgroundMusic(backgroundMusic, true, true);

        // Initialize manager for priority dependend back buttons
        var backButtonMngr = new GameObject("BackButtonManager");
        // Back buttons are handled for the main canvas only.
        backButtonMngr.AddComponent<BackButtonManager>().Init(new Canvas[]{ canvasMain});

        // close all pages
        UIPage.SetPagesActive(pages, false);

        // From here on, game state changes open the matching popup over the gameplay page.
        EventRelay.OnGamestateChanged += OnGameStateChanged;
    }

    private void Start() {
        // The loading page opens without triggering a load. It only covers the first frame.
        PageLoadingHandlers.SetDoNotLoadOnOpen(true);
        PageLoadingHandlers.Open(null, true);
        StartCoroutine(GetLoadingPageCloseRoutine());
    }

    private IEnumerator GetLoadingPageCloseRoutine() {
        // Waits one frame, then turns music on and hands control from the loading page to the
        // gameplay page.
        yield return null;
        SharedManager.ToggleMusic(true);
        PageLoadingHandlers.Close(PageGameplayHandlers, false);
    }

    private void OnGameStateChanged(GameState newGameState) {
        switch (newGameState) {
            case GameState.Gameover:
                PopupGameoverHandlers.Open(PageGameplayHandlers, false);
                break;
            case GameState.Saveme:
                PopupSavemeHandlers.Open(PageGameplayHandlers, false);
                break;
            case GameState.Paused:
                // When a caller has set OpenInfoPopupOnPause, a pause shows the info popup instead
                // of the pause popup.
                if (OpenInfoPopupOnPause)
                    PopupInfoHandlers.Open(PageGameplayHandlers, false);
                else
                    PopupPauseHandlers.Open(PageGameplayHandlers, false);
                break;
        }

        // Reset for every state, including states that open nothing.
        OpenInfoPopupOnPause = false;
    }
    #endregion

    #region Utilities

    /// <summary>
    /// Offsets keep the point inside a margin given as a fraction of the viewport, and the depth
    /// component is dropped. Example: viewport (1.2, 0.5), offsets (0.1, 0.1), canvas 800x600. x is
    /// clamped to 0.9, giving 0.9*800-400 = 320; y gives 0.5*600-300 = 0.
    /// </summary>
    public Vector2 WorldPositionToCanvas(Vector3 worldPosition, Vector2 offsets, Canvas canvas) {
        Vector2 position = Camera.main.WorldToViewportPoint(worldPosition);
        Vector2 sizeOfCanvas = canvas.transform.GetComponent<RectTransform>().sizeDelta;

        position.x = Mathf.Clamp(position.x, offsets.x, 1f - offsets.x);
        position.y = Mathf.Clamp(position.y, offsets.y, 1f - offsets.y);

        position.x = position.x * sizeOfCanvas.x - sizeOfCanvas.x * 0.5f;
        position.y = position.y * sizeOfCanvas.y - sizeOfCanvas.y * 0.5f;
        return position;
    }
    #endregion
}
