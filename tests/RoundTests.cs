/*
 * Plays rounds through Play's input to check several things: scoring, collecting aliens in
 * portals, ghosts, the save-me choices (pots, video, closing), game over with its saved scores and
 * energy, pause, going to the background and queued notifications. NextAlien picks the nearest
 * walking alien and TurnTo drags the ring until a chosen portal faces it. ToSaveme and the WaitFor
 * loops bound each wait in game seconds, so a round that never collapses fails instead of hanging.
 * Energy is checked in the store and in the round, since the store already holds the round's
 * energy after pause, game over and background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Velvofen;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests {
    [Fact]
    public void ARoundScoresCollectsInTheMatchingPortalAndAGhostFreezesTheScore() {
        Play.Start();
        Play.ToLevel();
        Assert.Single(Object.FindObjectsOfType<PortalBehaviour>().Select(p => Math.Round(p.transform.localPosition.magnitude, 4)).Distinct()); // one ring
        var alien = NextAlien();
        Assert.True(long.Parse(Play.TextIn<PageGameplayHandlers>("TextScore")) > 0);
        // Offset 0 turns the alien's own portal to face it, so it walks in and is collected.
        TurnTo(alien, 0f);
        Assert.True(Play.WaitFor(() => GameManager.Energy > 0, 8), "not collected: " + GameManager.GameState);
        // One collected alien gives 10 energy.
        Assert.Equal("10", Play.TextIn<PageGameplayHandlers>("TextEnergy"));
        alien = NextAlien();
        TurnTo(alien, Mathf.PI / 3); // the gap after its portal faces it: it reaches the centre circle
        GameManager.UniversalPortals = true; // no other alien collapses a portal meanwhile
        Assert.True(Play.WaitFor(() => GameManager.EnemyManager.ActiveGhostsCount > 0, 8), "no ghost: " + GameManager.GameState);
        // With a ghost out the score label is the same a second later, while the state stays
        // Gameplay.
        var frozen = Play.TextIn<PageGameplayHandlers>("TextScore");
        Play.Wait(1);
        Assert.Equal(frozen, Play.TextIn<PageGameplayHandlers>("TextScore"));
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
    }

    [Fact]
    public void ASecondGameManagerIsDestroyedAndLeavesTheRoundRunning() {
        Play.Start();
        Play.ToLevel();
        // A second GameManager added mid-round is gone after one frame, and the first keeps its
        // state and goes on scoring.
        new GameObject("GameManager").AddComponent<GameManager>();
        Play.Frames(1);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        var score = Play.TextIn<PageGameplayHandlers>("TextScore");
        Play.Wait(1);
        Assert.NotEqual(score, Play.TextIn<PageGameplayHandlers>("TextScore"));
    }

    [Fact]
    public void PotsReviveFromSaveme() {
        Play.Start();
        StoreFront.Instance.GrantPots(3);
        ToSaveme();
        // With 3 pots granted the first save costs 1, leaving 2 after the click.
        Assert.Equal("3", Play.TextIn<PopupSavemeHandlers>("TextPotsCount"));
        Assert.Equal("Save for 1 pots", Play.TextIn<PopupSavemeHandlers>("BtnSaveWithPots"));
        Play.Click("BtnSaveWithPots");
        Play.Wait(0.5f);
        Assert.False(Play.Open<PopupSavemeHandlers>());
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        Assert.Equal(2, StoreFront.Instance.PotsAmount);
        // The revive returns every alien to the pool and slows time, which is back to normal scale
        // after 3 s.
        Assert.DoesNotContain(Object.FindObjectsOfType<EnemyBehaviour>(), e => e.State != EnemyState.Pooled);
        Play.Wait(3); // time eases back
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TooFewPotsOfferAPackWhileTheCountdownWaitsThenTheCountdownEndsInGameOver() {
        Play.Start();
        Play.ToLevel();
        // Waits for the collapse itself rather than save-me, to show that pausing is ignored
        // during it.
        Assert.True(Play.WaitFor(() => GameManager.GameState == GameState.PortalDestruction, 30), "no collapse");
        Play.Click("BtnPause"); // a collapsing portal leads only to save-me or game over
        Assert.Equal(GameState.PortalDestruction, GameManager.GameState);
        Assert.False(Play.Open<PopupPauseHandlers>());
        ToSaveme(false);
        // With no pots the save opens the purchase popup; save-me stays open under it, its
        // countdown held for the 7 s the purchase popup is open.
        Play.Click("BtnSaveWithPots");
        Assert.True(Play.Open<PopupPurchasePotsHandlers>());
        Play.Wait(7);
        Assert.True(Play.Open<PopupSavemeHandlers>());
        Play.Click("BtnPurchasePotsClose");
        Play.Wait(1);
        // After the purchase popup closes, save-me is still open with the save button usable, and
        // the countdown then runs out into game over within 5 s.
        Assert.True(Play.Open<PopupSavemeHandlers>());
        Assert.True(Button<PopupSavemeHandlers>("BtnSaveWithPots").interactable);
        Play.Wait(5);
        Assert.True(Play.Open<PopupGameoverHandlers>());
        Assert.Equal(GameState.Gameover, GameManager.GameState);
        // The click command prints when its target is disabled, which Printed captures.
        Assert.Contains("BtnDoubleEnergy is disabled", Play.Printed(() => Play.Run("click BtnDoubleEnergy"))); // no energy this round: nothing to double
        Assert.Equal("NO\nSIGNAL", Play.TextIn<PopupGameoverHandlers>("BtnDoubleEnergy"));
    }

    [Fact]
    public void AVideoRevivesOnceARunAndCloseLeadsToGameOver() {
        Play.Start();
        ToSaveme();
        Play.Click("BtnWatchVideo");
        Play.Wait(3);
        Assert.False(Play.Open<PopupSavemeHandlers>());
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        // The video revive leaves the pots price at 1 but cannot be used twice in one run; closing
        // save-me then ends the round.
        Assert.True(Play.WaitFor(() => GameManager.GameState == GameState.Saveme, 30), "no second collapse");
        Assert.False(Button<PopupSavemeHandlers>("BtnWatchVideo").interactable);
        Assert.Equal("Save for 1 pots", Play.TextIn<PopupSavemeHandlers>("BtnSaveWithPots"));
        Play.Click("BtnSavemeClose");
        Play.Wait(1);
        Assert.True(Play.Open<PopupGameoverHandlers>());
    }

    [Fact]
    public void GameOverShowsAndSavesScoreAndEnergyAndAVideoDoublesTheEnergy() {
        Play.Start();
        int stored = StoreFront.Instance.EnergyAmount;
        Play.ToLevel();
        // Turning the first alien's portal to face it collects one alien worth 10 before the round
        // collapses.
        TurnTo(NextAlien(), 0f);
        ToSaveme(false);
        long score = PlayerProfile.DefaultScoreLong;
        Play.Click("BtnSavemeClose");
        Play.Wait(1);
        Assert.True(Play.Open<PopupGameoverHandlers>());
        // Number strips rich-text tags so the shown score compares with the saved one; a first
        // game shows the new-record text.
        Assert.Equal(score, Number(Play.TextIn<PopupGameoverHandlers>("TextScore")));
        Assert.Contains(Object.FindObjectOfType<PopupGameoverHandlers>().GetComponentsInChildren<Text>(), t => t.name == "TextNewRecord");
        Assert.Equal(10, Number(Play.TextIn<PopupGameoverHandlers>("TextEnergy")));
        Assert.Equal(stored + 10, StoreFront.Instance.EnergyAmount);
        // Scores are stored as doubles under keys named after the score; on a first game latest
        // and record are equal.
        Assert.Equal(score, (long)PlayerProfile.GetDouble("KEY_LATEST_SCORE_score_default", 0));
        Assert.Equal(score, (long)PlayerProfile.GetDouble("KEY_RECORD_SCORE_score_default", 0));
        Assert.Equal(10, PlayerProfile.GetDouble("KEY_LATEST_SCORE_score_energy", 0));
        // Doubling needs a confirmation; 3 s later the round's energy reads 20 and the store gains
        // only the other 10, for stored + 20 in all.
        Play.Click("BtnDoubleEnergy");
        Play.Click("BtnConfirmOk");
        Play.Wait(3);
        Assert.Equal(20, Number(Play.TextIn<PopupGameoverHandlers>("TextEnergy")));
        Assert.Equal(stored + 20, StoreFront.Instance.EnergyAmount);
        Assert.Equal(20, PlayerProfile.GetDouble("KEY_LATEST_SCORE_score_energy", 0));
    }

    [Fact]
    public void GameOverShowsTheBestScoreRestartsTheRoundAndItsShopButtonOpensTheShopInTheMenu() {
        Play.Start(12); // the second round ends lower than the first
        ToSaveme();
        Play.Click("BtnSavemeClose");
        Play.Wait(1);
        // The first round's latest score becomes the best to compare against.
        long best = PlayerProfile.DefaultScoreLatestLong;
        Play.Click("BtnRestart");
        Play.Wait(3);
        Assert.True(Play.Open<PageGameplayHandlers>());
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        // Checked right after the restart, while the new round's score is still below the best.
        Assert.True(PlayerProfile.DefaultScoreLong < best);
        ToSaveme(false);
        Play.Click("BtnSavemeClose");
        Play.Wait(1);
        Assert.True(PlayerProfile.DefaultScoreLatestLong < best);
        Assert.Equal(best, Number(Play.TextIn<PopupGameoverHandlers>("TextBestScoreValue")));
        // Ending lower shows the earlier best and no new-record text.
        Assert.DoesNotContain(Object.FindObjectOfType<PopupGameoverHandlers>().GetComponentsInChildren<Text>(), t => t.name == "TextNewRecord");
        Play.Click("BtnGameoverShop");
        Play.Wait(3);
        Assert.True(Play.Open<PageShopHandlers>());
    }

    [Fact]
    public void PauseStopsTheRoundAndKeepsTheEnergyResumeGoesOnAndMenuLeavesWithoutGrantingTwice() {
        Play.Start();
        int stored = StoreFront.Instance.EnergyAmount;
        Play.ToLevel();
        TurnTo(NextAlien(), 0f);
        Assert.True(Play.WaitFor(() => GameManager.Energy > 0, 8));
        Play.Click("BtnPause");
        Assert.True(Play.Open<PopupPauseHandlers>());
        // The collected 10 is already in the store while the pause popup is open.
        Assert.Equal(stored + 10, StoreFront.Instance.EnergyAmount);
        long score = PlayerProfile.DefaultScoreLong;
        Play.Wait(2);
        // Paused time stands still: scale 0 and an unchanged score after 2 s.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(score, PlayerProfile.DefaultScoreLong);
        float ring = GameManager.PortalManager.transform.eulerAngles.z;
        // A drag while paused leaves the ring's angle as it was.
        Play.Run("drag 100 200 400 200 10");
        Assert.Equal(ring, GameManager.PortalManager.transform.eulerAngles.z);
        bool music = PlayerProfile.BackgroundMusicOn;
        Play.Click("ToggleVolume");
        Assert.Equal(!music, PlayerProfile.BackgroundMusicOn);
        // The music flag is saved in PlayerPrefs as 0 or 1.
        Assert.Equal(music ? 0 : 1, PlayerPrefs.GetInt("musicOn", -1));
        Play.Click("BtnResume");
        Play.Wait(1);
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        Assert.True(PlayerProfile.DefaultScoreLong > score);
        Play.Click("BtnPause");
        Play.Click("BtnPauseMenu");
        Play.Wait(3);
        Assert.True(Play.Open<PageMainHandlers>());
        // Leaving by the menu shows stored + 10, not stored + 20, so the energy put in the store
        // at pause is not granted again.
        Assert.Equal((stored + 10).ToString(), Play.Text("TextEnergy"));
    }

    [Fact]
    public void GoingToTheBackgroundSavesTheRunsEnergyForAnAppKilledThere() {
        Play.Start();
        int stored = StoreFront.Instance.EnergyAmount;
        Play.ToLevel();
        TurnTo(NextAlien(), 0f);
        Assert.True(Play.WaitFor(() => GameManager.Energy > 0, 8));
        // Going to the background alone must put the collected 10 in the store, since no quit
        // follows.
        Play.Run("background");
        Play.Start(1, Play.Data); // killed in the background: no quit, started again on the same data
        Assert.Equal((stored + 10).ToString(), Play.Text("TextEnergy"));
    }

    [Fact]
    public void NotificationsQueueAndFadeOneAfterAnother() {
        Play.Start();
        Play.ToLevel();
        GameManager.UniversalPortals = true; // no collapse stops the time
        var notifications = GameManager.GUIManager.DefaultNotificationManager;
        foreach (var text in new[] { "A", "B", "C" }) notifications.PushNotification(text);
        var order = new List<string>();
        int most = 0;
        // Over 600 frames, samples the notifications shown (alpha above 0, text set); order keeps
        // each text the first time it appears and most the largest number shown at once.
        for (int i = 0; i < 600; i++) {
            var shown = Object.FindObjectsOfType<NotificationItem>().Select(n => n.GetComponent<Text>()).Where(t => t.color.a > 0 && t.text.Length > 0).ToList();
            order.AddRange(shown.Select(t => t.text).Where(t => !order.Contains(t)));
            most = Math.Max(most, shown.Count);
            // 30 frames in, only the first is shown while the others wait in the queue.
            if (i == 30) Assert.Equal(new[] { "A" }, shown.Select(t => t.text));
            Play.Frames(1);
        }
        Assert.Equal(new[] { "A", "B", "C" }, order);
        // At most two show together, and none are left once the loop ends.
        Assert.Equal(2, most);
        Assert.Empty(Object.FindObjectsOfType<NotificationItem>());
    }

    /// <summary>
    /// Passing false reuses a round already running; it waits up to 30 s for the Saveme state and
    /// 30 more frames for its popup to open.
    /// </summary>
    static void ToSaveme(bool start = true) {
        if (start) Play.ToLevel();
        Assert.True(Play.WaitFor(() => GameManager.GameState == GameState.Saveme, 30), "no collapse");
        Play.Frames(30);
        Assert.True(Play.Open<PopupSavemeHandlers>());
    }

    /// <summary>
    /// Strips rich-text tags before parsing: "&lt;b&gt;20&lt;/b&gt;" gives 20.
    /// </summary>
    static long Number(string text) { return long.Parse(Regex.Replace(text, "<[^>]+>", "")); }

    /// <summary>Waits for a new alien walking in and returns the nearest one.</summary>
    static EnemyBehaviour NextAlien() {
        EnemyBehaviour alien = null;
        // Only non-ghost aliens still walking and more than 5 units from the centre (squared
        // distance above 25) qualify, so one about to arrive is not picked; the lambda stores the
        // pick in alien.
        Assert.True(Play.WaitFor(() => (alien = Object.FindObjectsOfType<EnemyBehaviour>()
            .Where(e => e.Type != EnemyType.Ghost && e.State == EnemyState.Moving && e.DistanceToCentreSqr > 25)
            .OrderBy(e => e.DistanceToCentreSqr).FirstOrDefault()) != null, 10), "no alien");
        return alien;
    }

    /// <summary>Drags right along the bottom of the screen (960 px a turn) until the alien's portal, turned on by offset,
    /// faces it; a still drag after it lets the smoothed ring catch up with the finger.</summary>
    static void TurnTo(EnemyBehaviour alien, float offset) {
        // The angle from the portal (plus offset) to the alien, wrapped to 0..2π and turned to
        // degrees; an alien 90° past its portal gives 90.
        float turn = Mathf.Repeat(alien.Angle - GameManager.PortalManager.GetPortalAngle(alien.Type) - offset, Mathf.PI * 2) * Mathf.Rad2Deg;
        // At 0.375° per pixel a full turn is 960 px; 90° becomes 240 px, ending the drag at x 340.
        float end = 100 + turn / 0.375f;
        // Invariant formatting keeps a decimal point in the command whatever the current culture.
        Play.Run(FormattableString.Invariant($"drag 100 200 {end:0.0} 200 30"));
        Play.Run(FormattableString.Invariant($"drag {end:0.0} 200 {end:0.0} 200 8"));
    }

    static Button Button<T>(string name) where T : UIPage {
        // Includes inactive buttons so a button's state can be read even when hidden.
        return Object.FindObjectOfType<T>().GetComponentsInChildren<Button>(true).First(b => b.name == name);
    }
}
