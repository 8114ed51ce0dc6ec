/*
 * Drives whole sessions through Play to check several things: the missions on the pause popup, the
 * rewards and skips that replace them, the score and achievement reports made at game over or
 * sign-in, promo offers and sharing. Each test starts on a fresh temporary data folder unless it
 * passes Play.Data back in, so saved profile keys survive into the new start. The mission checks
 * find slots by their title text and read the profile keys currentMissionIdx<slot>,
 * nextMissionIdx, missionState<slot> and missions_order, whose slot indices are positions in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Velvofen;
using Xunit;
using Object = UnityEngine.Object;

public class MetaTests {
    [Fact]
    public void AMissionCompletedInPlayIsRewardedAndReplacedByTheNext() {
        Play.Start();
        StoreFront.Instance.GrantPots(100); // pots for the revives
        Play.ToLevel();
        Play.Wait(2);
        Play.Click("BtnPause");
        var slot = Slot("Score");
        // The Score mission counts to 500, so the slot shows what the running score still lacks;
        // with a score of 120 it would read "380 to go".
        Assert.Equal((500 - PlayerProfile.DefaultScoreLong) + " to go", Play.TextIn(slot, "TextProgress"));
        Assert.Equal("REWARD: 100 ENERGY or 1 POTS", Play.TextIn(slot, "TextReward"));
        Play.Click("BtnResume");

        // Each frame for up to 150 s, a collapse that opens save-me is paid with a pot, so the
        // round runs on until the completion notice appears.
        Assert.True(Play.WaitFor(() => {
            if (Play.Open<PopupSavemeHandlers>()) Play.Click("BtnSaveWithPots");
            return Shows("Mission \"Score\" completed");
        }, 150));
        // The completed state is saved under slot 0's key at once, before any reward is claimed.
        Assert.True(PlayerProfile.GetBool("missionState0", false));

        Play.Click("BtnPause");
        Assert.Equal("Completed", Play.TextIn(Slot("Score"), "TextProgress"));
        // The stored energy and the running round's energy are both captured, since the energy
        // reward must reach each of them.
        int energy = StoreFront.Instance.EnergyAmount, runEnergy = GameManager.Energy;
        Play.ClickIn(Slot("Score"), "BtnGetReward");
        var choose = Play.Find<PopupChooseRewardHandlers>();
        Assert.True(choose.IsOpened);
        Assert.Equal("100 ENERGY", Play.TextIn(choose, "TextEnergyAmount"));
        Assert.Equal("1 POTS", Play.TextIn(choose, "TextPotsAmount"));
        Assert.Equal("Choose your reward!", Play.TextIn(choose, "TextTitle"));
        Play.Click("BtnRewardEnergy");
        Assert.Equal(energy + 100, StoreFront.Instance.EnergyAmount);
        Assert.Equal(runEnergy + 100, GameManager.Energy);
        // the next mission of the order takes the slot
        Assert.NotNull(Slot("Buff pickup"));
        // Slot 0 drew order position 3 and the counter moved on to 4, so the three slots began on
        // positions 0, 1 and 2; the completed flag is cleared for the new mission.
        Assert.Equal(3, PlayerProfile.GetInt("currentMissionIdx0", -1));
        Assert.Equal(4, PlayerProfile.GetInt("nextMissionIdx", -1));
        Assert.False(PlayerProfile.GetBool("missionState0", true));
    }

    [Fact]
    public void SkippingByVideoMovesTheMissionLaterAndCancellingKeepsIt() {
        Play.Start();
        Play.ToLevel();
        Play.Click("BtnPause");
        Play.ClickIn(Slot("Score"), "BtnSkipMission");
        Assert.True(Play.Open<PopupConfirmPurchaseHandlers>());
        // Cancelling the confirmation leaves the mission in its slot, which is why the same slot
        // can be clicked again below.
        Play.Click("BtnConfirmCancel");
        Assert.NotNull(Slot("Score"));

        Play.ClickIn(Slot("Score"), "BtnSkipMission");
        Assert.Contains("mission will appear later", Play.TextIn(Play.Find<PopupConfirmPurchaseHandlers>(), "TextTitle"));
        Play.Click("BtnConfirmOk");
        // The success title is read 1.5 s after confirming and the popup is expected gone 2 s
        // later.
        Play.Wait(1.5f);
        Assert.Equal("MISSION SKIPPED!", Play.Text("TextTitleSuccess"));
        Play.Wait(2);
        Assert.False(Play.Open<PopupConfirmPurchaseHandlers>());
        // the first mission of another group from the next unused index takes its place; Score comes back later
        Assert.Null(Slot("Score"));
        Assert.NotNull(Slot("Buff pickup"));
        // Mission 3 comes forward to position 0, missions 4 to 7 move up one place each and Score
        // (mission 0) lands at position 7; slot 0 keeps position 0, which now holds Buff pickup.
        Assert.Equal("3;1;2;4;5;6;7;0;8;9;10;11;12;13", PlayerProfile.GetString("missions_order", null));
        Assert.Equal(0, PlayerProfile.GetInt("currentMissionIdx0", -1));
    }

    [Fact]
    public void ThePotsRewardGrantsPotsAndWithNoMissionLeftTheSlotEmpties() {
        Play.Start();
        // a profile that has drawn every mission: the last three, the one giving pots completed
        PlayerProfile.SaveInt("nextMissionIdx", 14);
        for (int i = 0; i < MissionManager.CURRENT_MISSIONS_COUNT; i++) PlayerProfile.SaveInt("currentMissionIdx" + i, 13 - i);
        PlayerProfile.SaveBool("missionState1", true);
        Play.ToLevel();
        Play.Click("BtnPause");
        var first = Slot("Personal Portal master");
        Assert.False(Play.Child(Slot("Curiosity"), "BtnSkipMission").activeSelf); // nothing later to swap with
        int pots = StoreFront.Instance.PotsAmount, energy = StoreFront.Instance.EnergyAmount;
        Play.ClickIn(first, "BtnGetReward");
        Play.Click("BtnRewardPots");
        Assert.Equal(pots + 1, StoreFront.Instance.PotsAmount);
        Assert.Equal(energy, StoreFront.Instance.EnergyAmount);
        // Slot only finds active slots, so the reference is taken before the reward; once claimed
        // with nothing left to draw, the slot is hidden and its index saved as -1.
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(-1, PlayerProfile.GetInt("currentMissionIdx1", 0));
        // The no-missions text stays hidden because the other two slots still hold missions.
        Assert.False(Play.Child(Play.Find<PopupPauseHandlers>(), "TextNoMissions").activeSelf);
    }

    [Fact]
    public void GameOverReportsTheScoreAndTheAchievementsAndTheButtonsShowThem() {
        // The progress keys are written between the two starts on the same data folder, so the
        // second start reads them as earlier progress.
        Play.Start(12);
        EngineHost.Quit();
        PlayerProfile.SaveLong("mission_prog_1073741823", 1050); // Iron Man's score and Storehouse's energy from earlier games
        PlayerProfile.SaveLong("mission_prog_1073741824", 120);
        Play.Start(12, Play.Data);
        Play.ToLevel();                                     // reports the whole steps, keeps the rest
        // Whole steps are reported and the remainder kept: 1050 saved becomes 5 steps with 50
        // left, so each step here takes 200; the energy mission shows 20 of the saved 120.
        Assert.Equal(5, GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement("achievement_IronMan").CurrentSteps);
        Assert.Equal(50, PlayerProfile.GetLong("mission_prog_1073741823"));
        Assert.Equal(20, Object.FindObjectsOfType<MissionEnergy>().First(m => m.ProgressMax == 50000).Progress);
        int ghosts = 0;
        // Subscribed before the round so every ghost spawned in it is counted; the ghost
        // achievement must report the same count.
        EventRelay.OnEnemySpawned += type => { if (type == EnemyType.Ghost) ghosts++; };
        ToGameover();
        long score = PlayerProfile.DefaultScoreLatestLong;
        Assert.True(score > 0 && ghosts > 0);
        // At game over the latest score is both the board's best for the local user and the value
        // saved under the published-score key.
        Assert.Equal(score, BestOnBoard());
        Assert.Equal(score.ToString(), PlayerProfile.GetString("leaderB_pub_leaderboard_score", null));
        Assert.Equal(ghosts, GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement("achievement_NeedMoreGhosts").CurrentSteps);

        Play.Click("BtnGameoverMenu");
        Play.Wait(3);
        // Each button's report goes to the console, which Printed captures for the check.
        Assert.Contains("leaderboard_score: " + score, Play.Printed(() => Play.Click("BtnLeaderboards")));
        Assert.Contains("achievement_NeedMoreGhosts: locked, 0%, " + ghosts + " steps", Play.Printed(() => Play.Click("BtnAchievements")));
    }

    [Fact]
    public void ARecordKeptLocallyIsPostedAtSignInAndALowerScoreLeavesIt() {
        Play.Start();
        // Saved only under the local key, not the published one, so the restart has to post it to
        // the board.
        PlayerProfile.SaveString("leaderB_leaderboard_score", "9000"); // a record the board has not had yet
        Play.Restart();
        // After the restart the board and the published key both hold 9000.
        Assert.Equal(9000, BestOnBoard());
        Assert.Equal("9000", PlayerProfile.GetString("leaderB_pub_leaderboard_score", null));
        Play.ToLevel();
        ToGameover();
        // This round ends below 9000, so it is no record, and neither the best shown nor the board
        // changes.
        Assert.False(GameManager.IsLastScoreRecord);
        Assert.Contains("9000", Play.Text("TextBestScoreValue"));
        Assert.Equal(9000, BestOnBoard());
    }

    [Fact]
    public void PushIsSetUpAndAPromoOfferGrantsEnergyAndPotsAndAlertsOnlyWithATitleAndMessage() {
        // Printed wraps the whole start to capture what the push setup prints during boot.
        string boot = Play.Printed(() => Play.Start());
        Assert.Contains("[Batch] push set up", boot);
        Assert.Contains("[Batch] registered for remote notifications", boot);
        int energy = StoreFront.Instance.EnergyAmount, pots = StoreFront.Instance.PotsAmount;
        // An offer with both a title and a message grants its ENERGY and POTS and raises an alert,
        // answered below.
        Assert.Contains("offer delivered", Play.Printed(() => Play.Run("offer ENERGY=500 POTS=3 GEMS=7 reward_title=Gift reward_message=For you")));
        Assert.Equal(energy + 500, StoreFront.Instance.EnergyAmount);
        Assert.Equal(pots + 3, StoreFront.Instance.PotsAmount);
        // The visible energy label follows the store.
        Assert.Equal((energy + 500).ToString(), Play.Text("TextEnergy"));
        Assert.NotNull(PlayerProfile.GetString("PROMO_REWARD_DATE", null));
        // Answer returns true because an alert was waiting to be answered.
        Assert.True(NPBinding.Answer("Ok"));

        Play.Run("offer POTS=1 reward_title=Gift");
        // A title without a message still grants the pot, bringing pots to pots + 4, but raises no
        // alert.
        Assert.Equal(pots + 4, StoreFront.Instance.PotsAmount);
        Assert.False(NPBinding.Answer("Ok"));
    }

    [Fact]
    public void SharingShowsTheFacebookErrorAndTheUniversalShareGivesInputBack() {
        Play.Start();
        Play.ToLevel();
        ToGameover();
        // With no service to share through, the error popup opens.
        Play.Click("BtnShareFacebook");
        Assert.True(Play.Open<PopupErrorHandlers>());
        Assert.Equal("Facebook service is not found!", Play.Text("TextError"));
        Play.Click("BtnErrorClose");
        Play.Wait(1);

        var share = Play.Child(Play.Find<PopupGameoverHandlers>(), "BtnShareUniversal");
        // EngineHost.Click is called directly rather than Play.Click, which would step a frame, so
        // global input can be seen disabled right after the share and back on one frame later.
        string printed = Play.Printed(() => Assert.True(EngineHost.Click(share)));
        // The share text carries the round's latest score.
        Assert.Contains("I just scored " + PlayerProfile.DefaultScoreLatestLong + " in ", printed);
        Assert.False(InputManager.GetGlobalInputEnabled());
        Play.Frames(1);
        Assert.True(InputManager.GetGlobalInputEnabled());
        Play.Click("BtnGameoverMenu");
        Play.Wait(3);
        Assert.True(Play.Open<PageMainHandlers>());
    }

    #region Helpers
    /// <summary>
    /// Closes save-me at the first collapse within 30 s and expects the game-over popup one second
    /// later.
    /// </summary>
    static void ToGameover() {
        Assert.True(Play.WaitFor(() => Play.Open<PopupSavemeHandlers>(), 30));
        Play.Click("BtnSavemeClose");
        Play.Wait(1);
        Assert.True(Play.Open<PopupGameoverHandlers>());
    }

    /// <summary>The local user's best score on the Score board, as the sign-in stand-in answers it.</summary>
    static long BestOnBoard() {
        var board = Social.CreateLeaderboard();
        board.id = "leaderboard_score";
        // The value is read as soon as LoadScores returns; no frame is stepped between them.
        board.LoadScores(ok => Assert.True(ok));
        return board.localUserScore.value;
    }

    static bool Shows(string part) {
        // FindObjectsOfType skips inactive objects, so only text currently shown can match.
        return Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(part));
    }

    /// <summary>The active mission slot showing that title (null when none does).</summary>
    static MissionSlot Slot(string title) {
        // Hidden slots are not found, so a slot emptied of its mission gives null.
        return Object.FindObjectsOfType<MissionSlot>().FirstOrDefault(s => Play.TextIn(s, "TextTitle") == title);
    }
    #endregion
}
