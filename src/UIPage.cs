using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every page and popup, and used bare for plain pages. Init sets the type and the child
/// popups; Open and Close show and hide the page with the ScreenFader settings SharedManager holds
/// for its type. Declares no Awake, OnEnable, OnDisable or OnDestroy: subclasses declare their own
/// private ones.
/// </summary>
public class UIPage : MonoBehaviour
{
    /// <summary>
    /// Root of the page's content.
    /// </summary>
    [SerializeField]
    protected RectTransform content;

    /// <summary>
    /// Popups shown over this page; Init runs Init(PageType.Popup) on each.
    /// </summary>
    protected UIPage[] childPopupPages;

    /// <summary>
    /// Runs each time an Open completes: after the fade-in, or before Open returns when
    /// immidiate. Read when it runs.
    /// </summary>
    protected Action dOnOpened;

    /// <summary>
    /// Gets the shown fraction on every fade tick: 0 to 1 while opening, 1 to 0 while closing; an
    /// immediate transition sends the end value once.
    /// </summary>
    protected Action<float> dOnFadeTick;

    public PageType Type { get; private set; }

    /// <summary>
    /// True from the start of Open, false from the start of Close.
    /// </summary>
    public bool IsOpened { get; private set; }

    private ScreenFader fader;
    private Action dOnOpenFinished;
    private Action dOnCloseFinished;
    private UIPage closeNextPage;
    private bool closeImmidiate;

    private ScreenFader Fader
    {
        get
        {
            if (fader == null)
            {
                fader = new ScreenFader(gameObject, OnFadeTick);
                dOnOpenFinished = OnOpenFinished;
                dOnCloseFinished = OnCloseFinished;
            }

            return fader;
        }
    }

    /// <summary>
    /// Every page of the active scene, in hierarchy order; with includeInactive also those that are
    /// switched off.
    /// </summary>
    public static UIPage[] GetAllPages(bool includeInactive)
    {
        var pages = new List<UIPage>();
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int i = 0; i < roots.Length; i++)
        {
            pages.AddRange(roots[i].GetComponentsInChildren<UIPage>(includeInactive));
        }

        return pages.ToArray();
    }

    /// <summary>
    /// Only switches the objects on or off; nothing is opened or closed.
    /// </summary>
    public static void SetPagesActive(UIPage[] pages, bool active)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Neither opens nor hides the page. Null children are skipped.
    /// </summary>
    public virtual void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        Type = pageType;
        childPopupPages = pageChildPopupPages;

        for (int i = 0; i < pageChildPopupPages.Length; i++)
        {
            if (pageChildPopupPages[i] != null)
            {
                pageChildPopupPages[i].Init(PageType.Popup);
            }
        }
    }

    /// <summary>
    /// The object is active when this returns. A running fade-out is stopped, so that Close never
    /// completes, and the fade-in starts from where it got to.
    /// </summary>
    public virtual void Open(UIPage previousPage, bool immidiate = false)
    {
        IsOpened = true;

        bool wasHidden = !gameObject.activeSelf;
        gameObject.SetActive(true);

        Fader.FadeIn(SharedManager.GetSettingsForFaderByType(Type), wasHidden, immidiate, dOnOpenFinished);
    }

    /// <summary>
    /// After the fade-out the object is switched off, OnClosedActions runs, and then nextPage, if
    /// any, opens with this page as its previous one. A running fade-in is stopped, so dOnOpened
    /// does not run for it.
    /// </summary>
    public virtual void Close(UIPage nextPage = null, bool immidiate = false)
    {
        IsOpened = false;

        closeNextPage = nextPage;
        closeImmidiate = immidiate;

        Fader.FadeOut(SharedManager.GetSettingsForFaderByType(Type), immidiate, dOnCloseFinished);
    }

    /// <summary>
    /// Runs once after each completed Close, before the next page opens.
    /// </summary>
    protected virtual void OnClosedActions()
    {
    }

    /// <summary>
    /// Does nothing by default, so the press stops at this page.
    /// </summary>
    public virtual void OnAndroidBackButtonPressed()
    {
    }

    private void OnFadeTick(float t)
    {
        if (dOnFadeTick != null)
        {
            dOnFadeTick(t);
        }
    }

    private void OnOpenFinished()
    {
        if (dOnOpened != null)
        {
            dOnOpened();
        }
    }

    private void OnCloseFinished()
    {
        gameObject.SetActive(false);
        OnClosedActions();

        UIPage nextPage = closeNextPage;
        closeNextPage = null;
        if (nextPage != null)
        {
            nextPage.Open(this, closeImmidiate);
        }
    }
}
