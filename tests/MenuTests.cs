/*
 * End-to-end tests that drive the game's menus through the Play helper, which clicks objects by
 * name, advances game time with Wait and restarts the game, after which the tests expect stored
 * progress and settings to be back. Each test begins with Play.Start and then checks results
 * through the game's singletons (StoreFront, PlayerProfile, AdsProvider), PlayerPrefs keys and
 * on-screen texts. Native dialogs come from the NPBinding stub and stay open until
 * NPBinding.Answer presses a button; it returns false when no dialog is open or the newest lacks
 * that label, so a false answer shows that no prompt appeared. The helpers above the tests hold
 * the shared steps: finding shop items in screen order, buying, reaching a paused round and going
 * back to the menu.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Velvofen;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests {
    /// <summary>The i-th item of the open shop tab.</summary>
    static ShopItem Item(int i) {
        // FindObjectsOfType promises no order, so items are sorted by their index under their
        // parent to match the on-screen list; ElementAt throws when fewer than i + 1 active items
        // exist.
        return Object.FindObjectsOfType<ShopItem>().OrderBy(s => s.transform.GetSiblingIndex()).ElementAt(i);
    }

    /// <summary>Whether an active object of that name sits under c.</summary>
    static bool Shown(Component c, string name) {
        // GetComponentsInChildren includes c's own transform, so c's own name also counts as
        // shown.
        return c.GetComponentsInChildren<Transform>().Any(t => t.name == name);
    }

    /// <summary>Clicks the buy button of the i-th item of the open shop tab.</summary>
    static void Buy(int i) {
        Play.ClickIn(Item(i), "BtnBuy");
    }

    static int Level(SpellType type) { return StoreFront.Instance.GetSkillItemByType(type).GetUpgradeLevel(); }

    /// <summary>
    /// The 0.3 s wait lets the page change finish before the caller asserts which page is open.
    /// </summary>
    static void Escape() { Play.Run("key escape"); Play.Wait(0.3f); }

    /// <summary>From the main menu through the pre-game page (taking that skill, if any) into a round, paused at once.</summary>
    static void ToPause(int skill = -1) {
        Play.Click("BtnPlay");
        Play.Wait(0.3f);
        // Picks the SkillInfo whose Idx equals the skill, not the i-th on screen; First throws
        // when none has it.
        if (skill >= 0) Play.ClickIn(Object.FindObjectsOfType<SkillInfo>().First(s => s.Idx == skill), "BtnSelectSkill");
        Play.Click("BtnPreGamePlay");
        Play.Wait(0.8f);
        Assert.True(Play.Open<PageGameplayHandlers>());
        Play.Click("BtnPause");
    }

    /// <summary>From the main menu into a round, then pause and quit to the main menu.</summary>
    static void RoundTrip() {
        ToPause();
        Play.Click("BtnPauseMenu");
        Play.Wait(0.8f);
        Assert.True(Play.Open<PageMainHandlers>());
    }

    /// <summary>Lets the rate manager's loopback ping answer (a real one, on another thread) within its 5 s of game time.</summary>
    static void Online() {
        // Sleep gives the ping's thread real time between polls; the flag is read by its field
        // name, so renaming that field breaks this helper.
        Play.WaitFor(() => { Thread.Sleep(20); return SceneKit.Get<bool>(PlayerProfile.RateManager, "lastConnectionStatusOk"); }, 4);
        Play.Wait(0.5f);
    }

    [Fact]
    public void ShopBuysSkillChargesAndUpgradesWithEnergyAndRefusesWithoutEnough() {
        Play.Start();
        // 1300 covers a 200 Slow Motion charge and its 1000 first upgrade, leaving 100, too little
        // for either refused buy below.
        StoreFront.Instance.GrantEnergy(1300);
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        // The label starts with a colour tag, so only its end is compared.
        Assert.EndsWith("</color>1300", Play.Text("TextEnergyAmount"));

        Play.Click("TabSkills");
        Play.Wait(0.3f);
        Assert.Equal("Slow Motion", Play.TextIn(Item(0), "TextTitle"));
        Assert.Equal("200", Play.TextIn(Item(0), "TextPrice"));
        Buy(0);
        Assert.Equal("x1", Play.TextIn(Item(0), "TextCurrentAmount"));
        Assert.EndsWith("</color>1100", Play.Text("TextEnergyAmount"));

        Play.Click("TabUpgrades");
        Play.Wait(0.3f);
        Assert.Equal("1000", Play.TextIn(Item(0), "TextPrice"));
        string before = Play.TextIn(Item(0), "TextDescription");
        Buy(0);
        Assert.Equal(1, Level(SpellType.SlowMotion));
        // After level 1 the same item shows its next level's price.
        Assert.Equal("2500", Play.TextIn(Item(0), "TextPrice"));
        Assert.NotEqual(before, Play.TextIn(Item(0), "TextDescription"));
        Assert.Equal(100, StoreFront.Instance.EnergyAmount);

        // refused: 100 energy buys neither a 1000 upgrade nor a 350 charge
        Buy(1);
        Assert.Equal(0, Level(SpellType.TimeCollapse));
        Play.Click("TabSkills");
        Play.Wait(0.3f);
        Buy(4);
        Assert.Equal("x0", Play.TextIn(Item(4), "TextCurrentAmount"));
        Assert.EndsWith("</color>100", Play.Text("TextEnergyAmount"));

        Play.Click("BtnShopBack");
        Play.Wait(0.3f);
        Assert.Equal("100", Play.Text("TextEnergy"));
    }

    [Fact]
    public void AnUpgradeBoughtToTheLastLevelShowsMaxAndHidesItsPrice() {
        Play.Start();
        // These are the five level prices in order; buying all five must leave exactly 0, which is
        // checked below.
        StoreFront.Instance.GrantEnergy(1000 + 2500 + 5000 + 10000 + 12000);
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        Play.Click("TabUpgrades");
        Play.Wait(0.3f);
        for (int i = 0; i < 5; i++) Buy(2);
        // Fetched after the loop so the checks see the item as it is after the last purchase.
        var item = Item(2);
        Assert.Equal(5, Level(SpellType.PersonalPortal));
        Assert.Equal(0, StoreFront.Instance.EnergyAmount);
        Assert.True(Shown(item, "TextMax"));
        Assert.False(Shown(item, "TextPrice"));
        Assert.False(Shown(item, "BtnBuy"));
        Assert.EndsWith("</color>Max", Play.TextIn(item, "TextDescription"));
        // The neighbouring item is still buyable, so the max state belongs to the maxed item
        // alone.
        Assert.True(Shown(Item(1), "BtnBuy"));
    }

    [Fact]
    public void TheShopOpensOnTheSkillsTabOnceFromThePreGamePage() {
        Play.Start();
        Play.Click("BtnPlay");
        Play.Wait(0.3f);
        Play.Click("BtnBuySkill");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PageShopHandlers>());
        Assert.Equal("Skills", Play.Text("TextGroupTitle"));
        Play.Click("BtnShopPlay");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PagePreGameHandlers>());
        Play.Click("BtnPreGameBack");
        Play.Wait(0.3f);
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        // Opened later from the main menu, the shop is back on its first tab, so the Skills tab
        // chosen from the pre-game page was used just once.
        Assert.Equal("Mana Packs", Play.Text("TextGroupTitle"));
    }

    [Fact]
    public void ARealMoneyPackAnsweredUnpaidShowsTheErrorAndGrantsNothing() {
        Play.Start();
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        Assert.Equal("$0.01", Play.TextIn(Item(0), "TextPrice"));
        // The blocker is checked right after the click and again after 0.3 s, when it must have
        // closed.
        Assert.True(EngineHost.Click(Play.Child(Item(0), "BtnBuy")));
        Assert.True(MainMenuManager.Instance.PopupPurchaseUIBlocker.IsOpened);
        Play.Wait(0.3f);
        Assert.False(MainMenuManager.Instance.PopupPurchaseUIBlocker.IsOpened);
        // The unpaid purchase leaves an error dialog with an Ok button; answering it grants no
        // energy.
        Assert.True(NPBinding.Answer("Ok"));
        Assert.Equal(0, StoreFront.Instance.EnergyAmount);

        // paid at the store, but the receipt fails validation: still nothing granted
        UnityPurchasing.TestDeliverPaidPurchase(string.Format(StoreAssets.LIFE_POT_PACK_PRODUCT_ID_TEMPLATE, 1));
        Assert.True(NPBinding.Answer("Ok"));
        Assert.Equal(0, StoreFront.Instance.PotsAmount);
    }

    [Fact]
    public void BootOpensTheMainMenuWhereAVideoGetsEnergy() {
        Play.Start();
        Assert.True(Play.Open<PageMainHandlers>());
        Play.Click("BtnGetEnergy");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PopupGetEnergyHandlers>());
        Assert.Equal("Watch a video and get 500 energy", Play.Text("TextTitle"));
        Play.Click("BtnWatch");
        Play.Wait(0.3f);
        // Input stays off while the video plays and is checked on again once the energy is added.
        Assert.False(InputManager.GetGlobalInputEnabled());
        Assert.Equal("0", Play.Text("TextEnergy"));
        Play.Wait(1);
        Assert.Equal("500", Play.Text("TextEnergy"));
        Assert.Equal("Energy added!", Play.Text("TextEnergyAdded"));
        Assert.True(InputManager.GetGlobalInputEnabled());
        // The popup closes by itself 2.5 s after the reward.
        Play.Wait(2.5f);
        Assert.False(Play.Open<PopupGetEnergyHandlers>());

        // a second video grants its own 500 once
        Play.Click("BtnGetEnergy");
        Play.Wait(0.3f);
        Play.Click("BtnWatch");
        // 500 + 500 = 1000: the first video's reward is not granted a second time.
        Play.Wait(2);
        Assert.Equal("1000", Play.Text("TextEnergy"));
    }

    [Fact]
    public void SettingsMusicToggleIsKeptAcrossRestarts() {
        Play.Start();
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        // The profile flag changes at once; the music only reads 0 after the 1 s wait.
        Play.Click("ToggleMusicSettings");
        Assert.False(PlayerProfile.BackgroundMusicOn);
        Play.Wait(1);
        Assert.Equal(0f, Play.Music());
        Play.Restart();
        // The main page has its own ToggleMusic, separate from the settings popup's
        // ToggleMusicSettings; after the restart both must show the stored value.
        var toggle = Object.FindObjectsOfType<SimpleToggle>().First(t => t.name == "ToggleMusic");
        Assert.False(toggle.IsOn);
        Assert.Equal(0f, Play.Music());
        Play.Click("ToggleMusic");
        Assert.True(toggle.IsOn);
        Play.Wait(1);
        Assert.Equal(1f, Play.Music());
        Play.Restart();
        Assert.True(PlayerProfile.BackgroundMusicOn);
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        Assert.True(Object.FindObjectsOfType<SimpleToggle>().First(t => t.name == "ToggleMusicSettings").IsOn);
    }

    [Fact]
    public void SettingsOpenTheAboutAndUsedAssetsPages() {
        Play.Start();
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        Play.Click("BtnAbout");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PageAboutHandlers>());
        Assert.StartsWith("<size=42>", Play.Text("TextCoreInfo"));
        Assert.Contains("Version " + Application.version, Play.Text("TextCoreInfo"));
        // This button opens a native dialog, closed here with Cancel.
        Play.Click("BtnLibraries");
        Assert.True(NPBinding.Answer("Cancel"));
        Play.Click("BtnUsedAssets");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PageAboutDetailedHandlers>());
        Assert.Equal("USED ASSETS", Play.Text("TextTitle"));
        // The page shows the text asset's whole content, unchanged.
        Assert.Equal(Resources.Load<TextAsset>("About/UsedAssets").text, Play.Text("TextContent"));
        Play.Click("BtnAboutDetailedBack");
        Play.Wait(0.3f);
        Play.Click("BtnAboutBack");
        Play.Wait(0.3f);
        Assert.True(Play.Open<PageMainHandlers>());
    }

    [Fact]
    public void BackKeyOnEachPageAndTheExitDialog() {
        Play.Start();
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        // On the settings popup, back closes the popup rather than leaving the page under it.
        Escape();
        Assert.False(Play.Open<PopupSettingsHandlers>());
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        Escape();
        Assert.True(Play.Open<PageMainHandlers>());
        Play.Click("BtnPlay");
        Play.Wait(0.3f);
        Escape();
        Assert.True(Play.Open<PageMainHandlers>());
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        Play.Click("BtnAbout");
        Play.Wait(0.3f);
        Play.Click("BtnUsedAssets");
        Play.Wait(0.3f);
        Escape();
        Assert.True(Play.Open<PageAboutHandlers>());
        Escape();
        Assert.True(Play.Open<PageMainHandlers>());

        // the main page asks before leaving; a second press while asked adds no second dialog
        Escape();
        Escape();
        Assert.True(NPBinding.Answer("No"));
        // False here shows that the second press added no dialog.
        Assert.False(NPBinding.Answer("No"));
        Escape();
        Assert.Contains("[Analytics] Exit {gameplays=", Play.Printed(() => Assert.True(NPBinding.Answer("Yes")))); // the app went to the background
        // Brings the app back after Yes sent it to the background, so the round below can run.
        Play.Run("foreground");

        // in a round: back on the pause popup resumes, back in play pauses
        ToPause();
        Escape();
        Assert.False(Play.Open<PopupPauseHandlers>());
        // Back on the pause popup resumes play rather than going to the menu.
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        Escape();
        Assert.True(Play.Open<PopupPauseHandlers>());
    }

    [Fact]
    public void VideoAdsSettingIsStoredAndRead() {
        Play.Start();
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        Play.Click("BtnNoAds");
        Play.Wait(0.3f);
        Play.Click("BtnDisableAds");
        Play.Wait(0.3f);
        Assert.False(Play.Open<PopupWantNoAdsHandlers>());
        Assert.False(AdsProvider.Instance.AdsEnabled);
        // FindObjectsOfType returns only active objects, so a hidden button counts as absent.
        Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.name == "BtnGetEnergy");
        Play.Restart();
        Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.name == "BtnGetEnergy");
        ToPause();
        // In a round with ads off the skip-mission button is not shown either.
        Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.name == "BtnSkipMission");
        Play.Click("BtnPauseMenu");
        Play.Wait(0.8f);
        Play.Click("BtnSettings");
        Play.Wait(0.3f);
        Play.Click("BtnNoAds");
        Play.Wait(0.3f);
        Play.Click("BtnEnableAds");
        Assert.True(AdsProvider.Instance.AdsEnabled);
        // Turning ads back on shows the energy button again without a restart.
        Assert.Contains(Object.FindObjectsOfType<Button>(), b => b.name == "BtnGetEnergy");
    }

    [Fact]
    public void TheRatePromptIsShownWhenDueAndEachAnswerIsStored() {
        Play.Start();
        // Set before the restart so the rate manager starts from 14 rounds played.
        PlayerPrefs.SetInt("rate_gameplaysCount", 14);
        Play.Restart();
        Online();
        RoundTrip(); // the 15th round makes it due, asked on the return to the menu
        Assert.True(NPBinding.Answer("Remind me later"));
        var remind = new DateTime(long.Parse(PlayerPrefs.GetString("rate_nextRemind", "0")));
        // The date is stored as ticks in a string; 29.9 to 30 hours leaves room for the time the
        // test itself takes.
        Assert.InRange((remind - DateTime.Now).TotalHours, 29.9, 30);
        RoundTrip();
        // The reminder is 30 hours away, so the next return to the menu asks nothing.
        Assert.False(NPBinding.Answer("Remind me later"));

        // the settings button asks at any time
        Play.Click("BtnSettings");
        Play.Click("BtnRate");
        Assert.Contains("the store page of", Play.Printed(() => Assert.True(NPBinding.Answer("Yes, rate it!"))));
        // Rating stores the current app version.
        Assert.Equal(Application.version, PlayerPrefs.GetString("rate_lastRateBundleVersion", null));
        Play.Click("BtnRate");
        Assert.True(NPBinding.Answer("Don't ask again"));
        Assert.Equal(1, PlayerPrefs.GetInt("rate_dontRemind", 0));
    }

    [Fact]
    public void TheRatePromptWaitsFor15RoundsOrTwoDaysAndStopsWhenRefused() {
        Play.Start();
        // 13 plus this round gives 14, one short of the 15th round that made the prompt due in the
        // previous test, so no dialog appears.
        PlayerPrefs.SetInt("rate_gameplaysCount", 13);
        Play.Restart();
        Online();
        RoundTrip();
        Assert.False(NPBinding.Answer("Don't ask again"));
        // Stored as ticks in a string like the other rate dates, 2.1 days before now.
        PlayerPrefs.SetString("rate_firstLaunch", DateTime.Now.AddDays(-2.1).Ticks.ToString());
        Play.Restart();
        Online();
        RoundTrip();
        Assert.True(NPBinding.Answer("Don't ask again"));
        RoundTrip();
        // After Don't ask again, a further round asks nothing.
        Assert.False(NPBinding.Answer("Don't ask again"));
    }

    /// <summary>
    /// Titles of the current missions in slot order, compared as arrays.
    /// </summary>
    static string[] Missions() { return Enumerable.Range(0, MissionManager.CURRENT_MISSIONS_COUNT).Select(i => MissionManager.Instance[i].Title).ToArray(); }

    [Fact]
    public void ProgressIsKeptAcrossARestart() {
        Play.Start();
        StoreFront.Instance.GrantEnergy(1300);
        StoreFront.Instance.GrantPots(3);
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        Play.Click("TabSkills");
        Play.Wait(0.2f);
        Buy(0);
        Play.Click("TabUpgrades");
        Play.Wait(0.2f);
        Buy(0);
        Play.Click("BtnShopBack");
        Play.Wait(0.3f);
        // Takes skill 0 into the round, using the Slow Motion charge just bought.
        ToPause(0);
        var before = Missions();
        Play.Click("BtnSkipMission");
        Play.Click("BtnConfirmOk");
        Play.Wait(2);
        var missions = Missions();
        Assert.NotEqual(before, missions);
        Play.Click("BtnPauseMenu");
        Play.Wait(0.8f);
        // Energy is read after the round rather than computed, so the check after restart does not
        // rest on what the round and the skip cost or earned.
        int energy = StoreFront.Instance.EnergyAmount;
        long best = PlayerProfile.DefaultScoreRecordLong;
        // A positive record shows the round saved a score before the restart.
        Assert.True(best > 0);

        Play.Restart();
        Assert.Equal(energy.ToString(), Play.Text("TextEnergy"));
        Assert.Equal(3, StoreFront.Instance.PotsAmount);
        Assert.Equal(best, PlayerProfile.DefaultScoreRecordLong);
        Assert.Equal(missions, Missions());
        Assert.Equal(1, Level(SpellType.SlowMotion));
        Play.Click("BtnShop");
        Play.Wait(0.3f);
        Play.Click("TabSkills");
        Play.Wait(0.2f);
        Assert.Equal("x1", Play.TextIn(Item(0), "TextCurrentAmount"));
        Play.Click("BtnShopPlay");
        Play.Wait(0.3f);
        // The charge bought before the restart is still offered in the first skill slot.
        Assert.Equal("Slow Motion", Play.TextIn(Object.FindObjectsOfType<SkillSlot>().First(s => s.name == "Slot1"), "TextName"));
    }

    [Fact]
    public void TappingTheThreeMenuAliensUnlocksCuriosityAndOneAlienAloneDoesNot() {
        Play.Start();
        var curiosity = "achievement_Curiosity";
        for (int i = 0; i < 30; i++) Play.Run("click Alien1");
        // One frame lets the taps be processed before the achievement is read.
        Play.Frames(1);
        Assert.False(GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(curiosity).IsUnlocked); // one alien's three are not all nine
        for (int i = 0; i < 30; i++) {
            Play.Run("click Alien2");
            Play.Run("click Alien3");
        }
        Play.Frames(1);
        Assert.True(GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(curiosity).IsUnlocked);
    }
}
