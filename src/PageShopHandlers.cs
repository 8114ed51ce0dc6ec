/*
 * Runs the shop page, which has four tabs and live energy and pot counters. The tabs are energy
 * (mana) packs, life pots, skills and skill upgrades, and each is a child page holding a
 * ShopCategory filled from StoreFront data. Init clones the single tab page found under tabsParent
 * into four. The tab toggles pick among them by sibling index, so the toggle order has to follow
 * TabId. currentTab is shared state: Open shows that tab, Close resets it to Energy, and
 * SetOneTimeInitialTab lets another page choose the tab for the next Open only. The counters
 * follow StoreFront's static change events, subscribed in Init and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Velvofen;

[AddComponentMenu("Pages/PageShopHandlers")]
[DisallowMultipleComponent]
public class PageShopHandlers : UIPage
{
    /// <summary>
    /// The enum values double as indexes into childPopupPages and tabToggles. A toggle's sibling
    /// index is also cast back to TabId.
    /// </summary>
    public enum TabId
    {
        Energy,
        Pots,
        Skills,
        SkillsUpgrades
    }

    /// <summary>
    /// The tab that currentTab is reset to on every Close.
    /// </summary>
    const TabId INITIAL_TAB = TabId.Energy;

    [Header("Tabs Settings")]
    [SerializeField]
    [NonNull]
    private ToggleGroup tabTogglesGroup;
    [NonNull]
    [SerializeField]
    private Transform tabsParent;
    [NonNull]
    [SerializeField]
    private Text textEnergyAmount;
    [NonNull]
    [SerializeField]
    private Text textLifePotsAmount;

    [SerializeField]
    [NonNull]
    [Header("Shop items prefabs")]
    private ShopItem manaPacksItemPrefab;
    [SerializeField]
    [NonNull]
    private ShopItem lifePotsItemPrefab;
    [SerializeField]
    [NonNull]
    private ShopItem skillsItemPrefab;
    [NonNull]
    [SerializeField]
    private ShopItem skillsUpgradesItemPrefab;

    private ShopCategory energyCategory;
    private ShopCategory lifePotsCategory;
    private ShopCategory skillsCategory;
    private ShopCategory skillsUpgradesCategory;
    private Toggle[] tabToggles;
    private TabId currentTab;
    /// <summary>
    /// True only while Open resets the toggles, so the tab animators jump straight to their state
    /// instead of crossfading.
    /// </summary>
    private bool useImmidiateToggleTransition;

    [SerializeField]
    private float tabToggleTransitionTime = 0.1f;
    
    [SerializeField]
    [Header("Energy and pots formatting")]
    private int minDigitsCountEnergy = 6;
    [SerializeField]
    private int minDigitsCountPots = 4;
    [SerializeField]
    private Color32 zeroDigitsColor = new Color(0.16f, 0.37f, 0.95f);

    [Header("Items offsets")]
    [SerializeField]
    private float itemsOffset = 2f;
    
    /// <summary>
    /// Animator state hashes, computed once for all instances and crossfaded to in
    /// OnTabToggleValueChanged.
    /// </summary>
    static int stateToggleOn = Animator.StringToHash("TabToggleOn");
    static int stateToggleOff = Animator.StringToHash("TabToggleOff");

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        // After the base Init, childPopupPages is replaced with a new four-element array,
        // discarding any pages passed in.
        base.Init(pageType, pageChildPopupPages);

        // Infrastructure init
        childPopupPages = new UIPage[4];
        // The one authored tab page becomes Energy, and three clones are parented beside it. Every
        // tab therefore starts from the same layout, and only the data given below tells them
        // apart.
        var firstChildPage = childPopupPages[0] = tabsParent.GetComponentInChildren<UIPage>(true);
        for (int i = 1; i < childPopupPages.Length; i++)
        {
            childPopupPages[i] = Instantiate(firstChildPage);
            childPopupPages[i].transform.SetParent(firstChildPage.transform.parent, false);
        }
        for (int i = 0; i < childPopupPages.Length; i++)
        {
            // Each tab is initialised as a Tab page and hidden; Open later shows only the current
            // one.
            childPopupPages[i].Init(PageType.Tab);
            childPopupPages[i].gameObject.SetActive(false);
        }

        tabToggles = Utility.GetComponentsInDirectChildren<Toggle>(tabTogglesGroup.gameObject);

        // Each category is looked up through the TabId cast, so index 2 is the skills tab.
        energyCategory = childPopupPages[(int)TabId.Energy].GetComponentInChildren<ShopCategory>(true);
        lifePotsCategory = childPopupPages[(int)TabId.Pots].GetComponentInChildren<ShopCategory>(true);
        skillsCategory = childPopupPages[(int)TabId.Skills].GetComponentInChildren<ShopCategory>(true);
        skillsUpgradesCategory = childPopupPages[(int)TabId.SkillsUpgrades].GetComponentInChildren<ShopCategory>(true);

        manaPacksItemPrefab.gameObject.SetActive(true);
        lifePotsItemPrefab.gameObject.SetActive(true);
        skillsItemPrefab.gameObject.SetActive(true);
        skillsUpgradesItemPrefab.gameObject.SetActive(true);
        energyCategory.Init(Singleton<StoreFront>.Instance.EnergyPacksData, manaPacksItemPrefab, itemsOffset,
            0f, "Mana Packs");
        lifePotsCategory.Init(Singleton<StoreFront>.Instance.PotsPacksData, lifePotsItemPrefab, itemsOffset,
            0f, "Life Pots Packs");
        skillsCategory.Init(Singleton<StoreFront>.Instance.SkillsData, skillsItemPrefab, itemsOffset,
            0f, "Skills");
        skillsUpgradesCategory.Init(Singleton<StoreFront>.Instance.SkillsUpgragesData, skillsUpgradesItemPrefab, itemsOffset,
            0f, "Skills Upgrades");

        // The counters are filled once from the current StoreFront amounts with a delta of 0
        // before the page starts listening for changes.
        OnShopEnergyAmountChanged(Singleton<StoreFront>.Instance.EnergyAmount, 0);
        OnLifePotsAmountChanged(Singleton<StoreFront>.Instance.PotsAmount, 0);

        // These events are static, so removing the handlers in OnDestroy is what detaches a
        // destroyed page.
        StoreFront.OnEnergyAmountChanged += OnShopEnergyAmountChanged;
        StoreFront.OnPotsAmountChanged += OnLifePotsAmountChanged;
    }

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        EventRelay.FireOnStatShopPageOpened();
        // Opens the current tab at once. This may be a tab chosen through SetOneTimeInitialTab
        // rather than Energy.
        childPopupPages[(int)currentTab].Open(null, true);
        base.Open(previousPage, immidiate);
        // Turning every toggle off and then the current one on fires OnTabToggleValueChanged, and
        // this flag makes those crossfades take 0 seconds. The toggle switched on matches
        // currentTab, so SetActiveTab is not called again.
        useImmidiateToggleTransition = true;
        tabTogglesGroup.SetAllTogglesOff();
        tabToggles[(int)currentTab].isOn = true;
        useImmidiateToggleTransition = false;
    }

    public override void Close(UIPage nextPage, bool immidiate = false)
    {
        childPopupPages[(int)currentTab].Close(null);
        // Resetting here makes a tab set through SetOneTimeInitialTab apply to one opening only.
        currentTab = INITIAL_TAB;
        base.Close(nextPage, immidiate);
    }

    public void SetOneTimeInitialTab(TabId tab)
    {
        currentTab = tab;
    }

    private void SetActiveTab(TabId tab)
    {
        // currentTab must still name the open tab at this point, so that tab is the one closed
        // before the new one opens.
        childPopupPages[(int)currentTab].Close(null, false);
        currentTab = tab;
        childPopupPages[(int)currentTab].Open(null, false);
    }

    private void OnDestroy()
    {
        StoreFront.OnEnergyAmountChanged -= OnShopEnergyAmountChanged;
        StoreFront.OnPotsAmountChanged -= OnLifePotsAmountChanged;
    }

    private void OnShopEnergyAmountChanged(int amount, int deltaAmount)
    {
        textEnergyAmount.text = SharedManager.FormatScoreOrEnergy(amount, zeroDigitsColor, minDigitsCountEnergy);
    }

    private void OnLifePotsAmountChanged(int amount, int deltaAmount)
    {
        textLifePotsAmount.text = SharedManager.FormatScoreOrEnergy(amount, zeroDigitsColor, minDigitsCountPots);
    }

    #region Interface impl

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonBackPressed();
    }

    #endregion

    #region Interface for UI

    public void OnButtonBackPressed()
    {
        Close(MainMenuManager.Instance.PageMainHandlers);
    }

    public void OnButtonPlayPressed()
    {
        // Flags the pre-game page as reached from the shop before switching to it.
        MainMenuManager.Instance.PagePreGameHandlers.NavigatedFromShop = true;
        Close(MainMenuManager.Instance.PagePreGameHandlers);
    }

    public void OnTabToggleValueChanged(Toggle toggle)
    {
        // Toggles crossfade both on and off, but only a toggle turning on changes the tab. For
        // example, the third toggle (sibling index 2) selects TabId.Skills.
        toggle.GetComponent<Animator>().CrossFade(toggle.isOn ? stateToggleOn : stateToggleOff,
            useImmidiateToggleTransition ? 0f : tabToggleTransitionTime);

        if (toggle.isOn)
        {
            var newTab = (TabId)toggle.transform.GetSiblingIndex();
            if (newTab != currentTab)
            {
                SetActiveTab(newTab);
            }
        }
    }

    #endregion
}
