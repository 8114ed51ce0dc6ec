/*
 * Sets up the main menu scene: it initializes the profile, briefly activates every UI page so
 * their handlers can be found and initialized, then deactivates them and starts the background
 * music. Start opens a loading page, and a coroutine closes it one frame later into the shop or
 * main page. Two static flags carry over between loads: firstLoaded picks the blank loading page
 * on the first launch, and launchInShopMode, set by SetLaunchInShopMode before a load, opens the
 * shop once.
 */
using UnityEngine;
using System.Collections;
using Velvofen;

public class MainMenuManager : MonoBehaviour
{
    [Header("Canvases")]
    [NonNull][SerializeField]
    private Canvas canvasAbout, canvasMain;

    [Header("UI Pages")]
    [NonNull][SerializeField]
    private UIPage pageLoadingBlankHandlers, popupPurchaseUIBlocker;

    [Header("Music settings")]
    [NonNull][SerializeField]
    private AudioClip backgroundMusic;
    [SerializeField]
    private float backgroundMusicVolumeScale = 1;

    public PageMainHandlers PageMainHandlers { get; private set; }
    public PagePreGameHandlers PagePreGameHandlers { get; private set; }
    public PageShopHandlers PageShopHandlers { get; private set; }
    public PageLoadingHandlers PageLoadingHandlers { get; private set; }
    public PageAboutHandlers PageAboutHandlers { get; private set; }
    public PageAboutDetailedHandlers PageAboutDetailedHandlers { get; private set; }

    public PopupGetEnergyHandlers PopupGetEnergyHandlers { get; private set; }
    public PopupErrorHandlers PopupErrorHandlers { get; private set; }
    public UIPage PopupPurchaseUIBlocker => popupPurchaseUIBlocker;
    public PopupSettingsHandlers PopupSettingsHandlers { get; private set; }

    public float BackgroundMusicVolumeScale => backgroundMusicVolumeScale;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static MainMenuManager Instance { get; private set; }
    
    /// <summary>
    /// Static, so the value outlives scene loads within the process.
    /// </summary>
    private static bool firstLoaded = true;
    private static bool launchInShopMode;

    void Awake()
    {
        // Only logs; the newer manager still overwrites Instance.
        if (!Utility.IsRealNull(Instance))
            Logger.LogError("Multiple main menu managers found in scene", this);

        Prime31.GoKitLite.GoKitLite.instance.stopAllTweens(false);
        PlayerProfile.Init();

        // Time.timeScale persists across scenes, so it is reset here to run menu tweens and
        // coroutines at normal speed.
        Time.timeScale = 1;
        Instance = this;

        var pages = UIPage.GetAllPages(true);

        // FindObjectOfType skips inactive objects, so the pages stay active until the lookups and
        // Init calls below are done.
        UIPage.SetPagesActive(pages, true);

        InputManager.SetMultitouchEnabled(false);

        PageMainHandlers = FindObjectOfType<PageMainHandlers>();
        PagePreGameHandlers = FindObjectOfType<PagePreGameHandlers>();
        PageShopHandlers = FindObjectOfType<PageShopHandlers>();
        PageLoadingHandlers = FindObjectOfType<PageLoadingHandlers>();
        PageAboutHandlers = FindObjectOfType<PageAboutHandlers>();
        PageAboutDetailedHandlers = FindObjectOfType<PageAboutDetailedHandlers>();

        PopupGetEnergyHandlers = FindObjectOfType<PopupGetEnergyHandlers>();
        PopupSettingsHandlers = FindObjectOfType<PopupSettingsHandlers>();
        PopupErrorHandlers = FindObjectOfType<PopupErrorHandlers>();

        PageMainHandlers.Init(PageType.Window, PopupGetEnergyHandlers, PopupSettingsHandlers);
        PagePreGameHandlers.Init(PageType.Window);
        PageShopHandlers.Init(PageType.Window, PopupErrorHandlers);
        PageLoadingHandlers.Init(PageType.Window);
        PageAboutHandlers.Init(PageType.Window);
        PageAboutDetailedHandlers.Init(PageType.Window);
        pageLoadingBlankHandlers.Init(PageType.Window);
        popupPurchaseUIBlocker.Init(PageType.Popup);

        Singleton<SharedManager>.Instance.AttachButtonsSounds();

        // Created in code on each menu load.
        new GameObject("BackButtonManager").AddComponent<BackButtonManager>().Init(canvasAbout, canvasMain);
        UIPage.SetPagesActive(pages, false);

        SharedManager.SetVolumeScaleSlot(0, backgroundMusicVolumeScale, true);
        SharedManager.SetBackgroundMusic(backgroundMusic, true, true);
        SharedManager.ToggleMusic(true);
    }
	void Start ()
    {
        if (firstLoaded)
            pageLoadingBlankHandlers.Open(null, true);
        else
        {
            // Later loads reuse the loading page without starting a load.
            PageLoadingHandlers.SetDoNotLoadOnOpen(true);
            PageLoadingHandlers.Open(null, true);
        }

        StartCoroutine(GetLoadingPageCloseRoutine());
	}
    void OnDestroy()
    {
        Instance = null;
    }

    IEnumerator GetLoadingPageCloseRoutine()
    {
        // Waits one frame so every Start has run before the loading page closes.
        yield return null;

        if (!firstLoaded)
            PlayerProfile.RateManager.TryPromptIfStrictAndSoft();

        UIPage loadingPage = firstLoaded ? pageLoadingBlankHandlers : PageLoadingHandlers;

        // Closes the loading page into the shop when requested, otherwise into the main page.
        loadingPage.Close(launchInShopMode ? (UIPage)PageShopHandlers : PageMainHandlers, false);

        // Both flags clear, so later loads use the normal loading page and the main page.
        firstLoaded = false;
        launchInShopMode = false;
    }
    /// <summary>
    /// One-shot: the next menu load consumes it.
    /// </summary>
    public static void SetLaunchInShopMode()
    {
        launchInShopMode = true;
    }
}
