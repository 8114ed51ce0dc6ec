// The Menu scene, built in code from the game's classes: what a scene file would hold.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velvofen;
using static SceneKit;

/// <summary>
/// Builds the Menu scene in code: an early-init object and the skill set first, then the camera,
/// the event system, the menu manager with two canvases, and every page and popup. All pages are
/// created before any is wired; BuildMain, BuildPreGame and BuildShop fill the three larger pages,
/// and the popups are wired inline. Fields are written by name with Set, buttons get their handlers
/// as they are made, and a last pass runs FillBlanks over the manager, both canvases and the skills
/// root. The shop's four item kinds are prefabs built by Item.
/// </summary>
public static class MenuScene {
    public static void Build() {
        // EarlyInitHelper first, with the five skills active (StoreFront reads them in its Awake)
        Comp<EarlyInitHelper>("EarlyInitHelper");
        // With no parent the skills sit at the scene root; the same Transform goes to BuildPreGame
        // as allSkillsParent and is filled in the last pass.
        var skills = Skills.Build(null);

        var cam = Comp<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.orthographic = true;
        // Size 10 shows 20 world units of height, whereas the Level camera's size is set by
        // MapManager.
        cam.orthographicSize = 10;
        cam.transform.position = new Vector3(0, 0, -10);
        Comp<EventSystem>("EventSystem");

        var manager = Comp<MainMenuManager>("MainMenuManager");
        var canvasMain = Comp<Canvas>("CanvasMain", null, true);
        var canvasAbout = Comp<Canvas>("CanvasAbout", null, true);
        Set(manager, "canvasMain", canvasMain);
        Set(manager, "canvasAbout", canvasAbout);
        var root = canvasMain.transform;

        // pages first (windows, then popups above them), wired below once all exist
        var main = Page<PageMainHandlers>("PageMain", root);
        var preGame = Page<PagePreGameHandlers>("PagePreGame", root);
        var shop = Page<PageShopHandlers>("PageShop", root);
        var getEnergy = Page<PopupGetEnergyHandlers>("PopupGetEnergy", root);
        var settings = Page<PopupSettingsHandlers>("PopupSettings", root);
        var wantNoAds = Page<PopupWantNoAdsHandlers>("PopupWantNoAds", root);
        var error = Page<PopupErrorHandlers>("PopupError", root);
        Page<PageLoadingHandlers>("PageLoading", root);
        // The loading-blank page and the purchase blocker are plain UIPages referenced only by the
        // manager.
        Set(manager, "pageLoadingBlankHandlers", Page<UIPage>("PageLoadingBlank", root));
        Set(manager, "popupPurchaseUIBlocker", Page<UIPage>("PopupPurchaseUIBlocker", root));
        // The two about pages live on canvasAbout, apart from the main pages.
        var about = Page<PageAboutHandlers>("PageAbout", canvasAbout.transform);
        var aboutDetailed = Page<PageAboutDetailedHandlers>("PageAboutDetailed", canvasAbout.transform);

        // BuildMain takes the settings popup because the main page's music toggle reports to it.
        BuildMain(main, settings);
        BuildPreGame(preGame, skills);
        BuildShop(shop);

        var t = getEnergy.transform;
        Set(getEnergy, "textTitle", Text("TextTitle", t, "Watch a video and get {0} energy"));
        Set(getEnergy, "textEnergyAdded", Text("TextEnergyAdded", t, "Energy added!"));
        Set(getEnergy, "textError", Text("TextError", t, "Sorry, no video available :("));
        Set(getEnergy, "btnWatch", Button("BtnWatch", t, getEnergy.OnButtonWatchPressed));
        // The alien's Animator has a one-second EnergyAdded state with the second name
        // energyAdded, and is stored under the field name animAlient.
        var alien = Comp<Animator>("Alien", t, true);
        Controller(alien, State("Idle", null, 0f), State("EnergyAdded", "energyAdded", 1f));
        Set(getEnergy, "animAlient", alien);
        Set(getEnergy, "frameRaycastBlocker", Comp<Selectable>("Frame", t, true));
        Button("BtnGetEnergyClose", t, getEnergy.OnButtonClosePressed);

        t = settings.transform;
        Set(settings, "toggleMusic", MusicToggle("ToggleMusicSettings", t, settings));
        Button("BtnSettingsClose", t, settings.OnButtonClosePressed);
        Button("BtnAbout", t, settings.OnButtonAboutPressed);
        Button("BtnRate", t, settings.OnButtonRatePressed);
        Button("BtnTwitter", t, settings.OnButtonTwitterPressed);
        Button("BtnFacebook", t, settings.OnButtonFacebookPressed);
        // BtnNoAds is wired to no settings handler; it opens the no-ads popup, passing the
        // settings popup to Open.
        Button("BtnNoAds", t, () => wantNoAds.Open(settings));

        Button("BtnEnableAds", wantNoAds.transform, wantNoAds.OnButtonEnableAdsPressed);
        Button("BtnDisableAds", wantNoAds.transform, wantNoAds.OnButtonDisableAdsPressed);

        Set(error, "textError", Text("TextError", error.transform));
        Button("BtnErrorClose", error.transform, error.OnButtonClosePressed);

        t = about.transform;
        var coreInfo = Text("TextCoreInfo", t);
        coreInfo.fontSize = 30;
        Set(about, "textCoreInfo", coreInfo);
        Button("BtnUsedAssets", t, about.OnButtonUsedAssetsPressed);
        Button("BtnLibraries", t, about.OnButtonLibrariesPressed);
        Button("BtnPrivacyPolicy", t, about.OnButtonPrivacyPolicyPressed);
        Button("BtnAboutBack", t, about.OnButtonBackPressed);

        t = aboutDetailed.transform;
        Set(aboutDetailed, "textTitle", Text("TextTitle", t));
        Set(aboutDetailed, "textContent", Text("TextContent", t));
        Button("BtnAboutDetailedBack", t, aboutDetailed.OnButtonBackPressed);

        // EarlyInitHelper, the camera and the EventSystem are left out; only these four roots go
        // through this last FillBlanks pass.
        foreach (var go in new[] { manager.gameObject, canvasMain.gameObject, canvasAbout.gameObject, skills.gameObject })
            FillBlanks(go);
    }

    /// <summary>A SimpleToggle (on a Button) whose change goes to the settings popup's music handler.</summary>
    static SimpleToggle MusicToggle(string name, Transform parent, PopupSettingsHandlers settings) {
        // Both the main page's toggle and the settings popup's toggle are built here, so either
        // one calls settings.OnToggleMutePressed.
        var toggle = Button(name, parent).gameObject.AddComponent<SimpleToggle>();
        Wire(Get<SimpleToggle.ToggleEvent>(toggle, "onValueChanged"), settings.OnToggleMutePressed);
        return toggle;
    }

    static void BuildMain(PageMainHandlers main, PopupSettingsHandlers settings) {
        var t = main.transform;
        Set(main, "textEnergyValue", Text("TextEnergy", t, "0"));
        Set(main, "btnGetEnergy", Button("BtnGetEnergy", t, main.OnButtonGetEnergyPressed));
        Set(main, "btnPlay", Button("BtnPlay", t, main.OnButtonPlayPressed));
        var playTutorial = Button("BtnPlayTutorial", t, main.OnButtonPlayTutorialPressed);
        Set(main, "btnPlayTutorial", playTutorial);
        var shopButton = Button("BtnShop", t, main.OnButtonShopPressed);
        var leftBottom = UI("LeftBottomButtons", t);
        Set(main, "leftBottomButtonsGroup", leftBottom.GetComponent<RectTransform>());
        Button("BtnSettings", leftBottom.transform, main.OnButtonSettingsPressed);
        Button("BtnLeaderboards", leftBottom.transform, main.OnButtonLeaderboardsPressed);
        Button("BtnAchievements", leftBottom.transform, main.OnButtonAchievementsPressed);
        Set(main, "musicToggle", MusicToggle("ToggleMusic", t, settings));
        // The shop and tutorial buttons are the objects listed for the page to disable.
        Set(main, "objectsToDisable", new[] { shopButton.gameObject, playTutorial.gameObject });

        // the three menu aliens, tapped for animations (Curiosity mission)
        var aliens = Comp<CanvasGroup>("Aliens", t, true);
        Set(main, "aliensCanvas", aliens);
        // i runs from 0 to 2, naming Alien1 to Alien3 and setting characterIdx 0 to 2.
        for (int i = 0; i < 3; i++) {
            var anim = Comp<Animator>("Alien" + (i + 1), aliens.transform, true);
            // The second names anim1 to anim3 are the same strings as triggersIdsStrings below,
            // which ties each alien handler to its Animator's states.
            Controller(anim, State("Idle", null, 0f), State("Anim1", "anim1", 1f), State("Anim2", "anim2", 1f), State("Anim3", "anim3", 1f));
            anim.gameObject.AddComponent<Image>();
            var alien = anim.gameObject.AddComponent<UIAlienHandler>();
            Set(alien, "triggersIdsStrings", new[] { "anim1", "anim2", "anim3" });
            Set(alien, "characterIdx", i);
            Set(alien, "useForAnimationsAchievement", true);
        }
    }

    static void BuildPreGame(PagePreGameHandlers page, Transform skills) {
        var t = page.transform;
        Set(page, "allSkillsParent", skills);
        Set(page, "textDescription", Text("TextDescription", t, "Choose up to two skills for the game"));

        var group = Comp<ToggleGroup>("SelectedSkills", t, true);
        Set(page, "selectedSkillsParentGO", group);
        // Two slots in one ToggleGroup; only the first starts on, so the group begins with a
        // single selection.
        for (int i = 0; i < 2; i++) {
            // the slot's icon is a child (Clear hides it), then the name label, then the clear button
            var slot = UI("Slot" + (i + 1), group.transform);
            var toggle = slot.AddComponent<Toggle>();
            toggle.targetGraphic = Image("Icon", slot.transform);
            Text("TextName", slot.transform, "Empty");
            Button("BtnClearSlot" + (i + 1), slot.transform);
            toggle.isOn = i == 0;
            toggle.group = group;
            // Both slots report changes to the same page handler.
            Wire(toggle.onValueChanged, page.OnToggleSkillValueChanged);
            slot.AddComponent<SkillSlot>();
        }

        var rows = UI("Skills", t).transform;
        // Only the Skill1 row is built, and the page receives its RectTransform as skill1.
        var row = UI("Skill1", rows).AddComponent<SkillInfo>();
        Set(page, "skill1", row.GetComponent<RectTransform>());
        Set(row, "textTitle", Text("TextTitle", row.transform));
        Set(row, "textCharges", Text("TextCharges", row.transform));
        Set(row, "btnBuy", Button("BtnBuySkill", row.transform, page.OnButtonBuySkillPressed));
        Set(row, "btnSelect", Button("BtnSelectSkill", row.transform));
        var icon = Image("Icon", row.transform);
        Set(row, "imgSkill", icon);
        icon.gameObject.AddComponent<UIItemDragger>();

        Button("BtnPreGameBack", t, page.OnButtonBackPressed);
        Button("BtnPreGamePlay", t, page.OnButtonPlayPressed);
    }

    static void BuildShop(PageShopHandlers shop) {
        var t = shop.transform;
        Set(shop, "textEnergyAmount", Text("TextEnergyAmount", t));
        Set(shop, "textLifePotsAmount", Text("TextLifePotsAmount", t));
        Button("BtnShopBack", t, shop.OnButtonBackPressed);
        Button("BtnShopPlay", t, shop.OnButtonPlayPressed);

        // tab toggles in TabId order, each with an Animator for its on/off states
        var group = Comp<ToggleGroup>("TabToggles", t, true);
        Set(shop, "tabTogglesGroup", group);
        foreach (var name in new[] { "TabEnergy", "TabPots", "TabSkills", "TabUpgrades" }) {
            var toggle = Toggle(name, group.transform);
            toggle.gameObject.AddComponent<Animator>();
            // Every tab starts off, so this build selects no tab.
            toggle.isOn = false;
            toggle.group = group;
            // foreach gives each pass its own toggle variable, so every listener passes its own
            // tab to OnTabToggleValueChanged and ignores the bool.
            toggle.onValueChanged.AddListener(on => shop.OnTabToggleValueChanged(toggle));
        }

        // one tab page holding a ShopCategory; the page clones it for the other three tabs
        var tabs = UI("Tabs", t).transform;
        Set(shop, "tabsParent", tabs);
        var tab = Comp<UIPage>("Tab", tabs, true);
        var category = Comp<ShopCategory>("Category", tab.transform, true);
        var scroll = Comp<ScrollRect>("Scroll", category.transform, true);
        var items = UI("Items", scroll.transform).GetComponent<RectTransform>();
        Set(category, "itemsScrollRect", scroll);
        Set(category, "itemsGroup", items);
        Set(category, "textGroupTitle", Text("TextGroupTitle", UI("Header", items).transform));

        // Only SkillUpgradeItem is built with upgrade levels and a Max label.
        Set(shop, "manaPacksItemPrefab", Item("ManaPackItem", false));
        Set(shop, "lifePotsItemPrefab", Item("LifePotsItem", false));
        Set(shop, "skillsItemPrefab", Item("SkillItem", false));
        Set(shop, "skillsUpgradesItemPrefab", Item("SkillUpgradeItem", true));
    }

    /// <summary>A shop item template (a prefab asset): title, price, description, icon, buy button; amount or upgrade levels.</summary>
    static ShopItem Item(string name, bool upgrades) {
        // Each call builds a separate prefab through Prefab's factory and returns its ShopItem
        // component.
        return Prefab(null, () => {
            var item = Comp<ShopItem>(name, null, true);
            var t = item.transform;
            Set(item, "title", Text("TextTitle", t));
            Set(item, "price", Text("TextPrice", t));
            Set(item, "priceIcon", Image("PriceIcon", t));
            Set(item, "description", Text("TextDescription", t));
            Set(item, "icon", Image("Icon", t));
            // The buy button calls the item's own OnBtnBuy.
            Set(item, "buyButton", Button("BtnBuy", t, item.OnBtnBuy));
            // every item holds the amount format (the first item set up captures it for all); only skills show it
            var amount = Text("TextCurrentAmount", t, "x{0}");
            amount.gameObject.SetActive(name == "SkillItem");
            Set(item, "currentAmount", amount);
            if (upgrades) {
                var levels = Comp<HorizontalLayoutGroup>("UpgradeLevels", t, true);
                // Five images, Level1 to Level5, laid out in a horizontal row.
                for (int i = 0; i < 5; i++) Image("Level" + (i + 1), levels.transform);
                Set(item, "upgradeLevels", levels);
                Set(item, "maxUpgradeLabel", Text("TextMax", t, "Max"));
            }
            return item.gameObject;
        }).GetComponent<ShopItem>();
    }
}
