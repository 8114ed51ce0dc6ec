/*
 * Checks the rules of separate parts, mostly by calling their classes rather than clicking: volume
 * slots, weighted dice, saved scores, delays, the active pool, save-me prices and pot packs,
 * mission skipping, easing tweens, difficulty plateaus, skill upgrades, curve geometry and alien
 * steering. Private fields that a scene would set are reached by name through SceneKit.Get and
 * Set. EmptyField stops spawning and special events so only the aliens a test places move, and
 * Speed reads the velocity scale slot that the difficulty test watches.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31.GoKitLite;
using Steer2D;
using UnityEngine;
using Velvofen;
using Xunit;
using Object = UnityEngine.Object;

public class RulesTests {
    [Fact]
    public void MusicVolumeIsTheProductOfItsSlotsClampedAndResetToFull() {
        Play.Start();
        // The slots multiply: 0.5 × 0.6 gives 0.3, reached by the music within the waited second.
        SharedManager.SetVolumeScaleSlot(1, 0.5f, true);
        SharedManager.SetVolumeScaleSlot(2, 0.6f, true);
        Play.Wait(1);
        Assert.Equal(0.3, Play.Music(), 3);
        SharedManager.SetVolumeScaleSlot(2, 4f, true);      // 0.5 * 4 = 2, clamped to 1
        Play.Wait(1);
        Assert.Equal(1, Play.Music(), 3);
        SharedManager.SetVolumeScaleSlot(1, -1f, true);     // clamped to 0
        Play.Wait(1);
        Assert.Equal(0, Play.Music(), 3);
        SharedManager.ResetVolumeScaleSlots(true);
        Play.Wait(1);
        Assert.Equal(1, Play.Music(), 3);
    }

    [Fact]
    public void DiceRollFallsInTheDeadZoneBelowAHundredPercentNeverOnAZeroChanceAndReportsBadChances() {
        Play.Start(seed: 5);
        // Chances of 50, 0 and 20 percent leave 30 percent where the roll is -1; counts is indexed
        // by roll + 1, so counts[0] holds the -1 results.
        var dice = Dice(50, 0, 20);
        var counts = new int[4];
        Assert.DoesNotContain("validation failed", Play.Printed(() => { for (int i = 0; i < 2000; i++) counts[dice.DiceRoll() + 1]++; }));
        Assert.InRange(counts[0], 500, 700);                // -1: the 30 % dead zone
        // Of 2000 rolls about 1000 should land on the 50 percent, none on the zero chance and
        // about 400 on the 20 percent.
        Assert.InRange(counts[1], 900, 1100);
        Assert.Equal(0, counts[2]);
        Assert.InRange(counts[3], 320, 480);
        // Chances summing to 120 and a negative chance are both reported; the message gives the
        // count and the total.
        Assert.Contains("Probability validation failed. Validating count: 2. Got probability: 120", Play.Printed(() => Dice(80, 40).DiceRoll()));
        Assert.Contains("Probability validation failed", Play.Printed(() => Dice(-10, 50).DiceRoll()));
    }

    [Fact]
    public void ScoreSavesTheLatestAndKeepsTheBestAsRecordWhicheverWayIsBetter() {
        Play.Start();
        var higher = new Score("rules_high");
        // Higher is better: 30 - 10 leaves a temp score of 20, which a saving reset makes both
        // latest and record before clearing it to 0.
        higher.Inc(30);
        higher.Dec(10);
        higher.Reset(true);
        Assert.Equal((20.0, 20.0, 0.0), (higher.Latest, higher.Record, higher.TempScore));
        higher.Inc(15);
        higher.Reset(true);
        // A lower 15 becomes the latest while 20 stays the record.
        Assert.Equal((15.0, 20.0), (higher.Latest, higher.Record));
        higher.Inc(25);
        higher.Reset(false);                                // not saved
        Assert.Equal((15.0, 20.0), (higher.Latest, higher.Record));

        var lower = new Score("rules_low", false);
        // Lower is better: 10 then 12 leaves 10 as the record.
        lower.SetTempScore(10);
        lower.Reset(true);                                  // the first saved score is the record
        lower.SetTempScore(12);
        lower.Reset(true);
        Assert.Equal((12.0, 10.0), (lower.Latest, lower.Record));
        lower.SetTempScore(10);
        // With true the temp score is set only when better: 12 does not replace 10, while 8 does
        // and then becomes the record.
        lower.SetTempScore(12, true);
        Assert.Equal(10, lower.TempScore);
        lower.SetTempScore(8, true);
        lower.Reset(true);
        Assert.Equal(8, lower.Record);
    }

    [Fact]
    public void SimpleDelayRunsInScaledOrUnscaledTimeAndShiftsByWholeDurations() {
        Play.Start();
        var scaled = new SimpleDelay(1f);
        var unscaled = new SimpleDelay(1f, false);
        // At half scale, 1.2 s gives the scaled delay 0.6 s of its 1 s, while the unscaled one is
        // done.
        Time.timeScale = 0.5f;
        Play.Wait(1.2f);
        Assert.True(unscaled.Finished);
        Assert.False(scaled.Finished);
        Assert.Equal(0.6, scaled.T, 1);
        Play.Wait(1.2f);
        Time.timeScale = 1;
        Assert.True(scaled.Finished);
        unscaled.ShiftReset();                              // 2.4 s passed: still one duration behind
        Assert.True(unscaled.Finished);
        // Each ShiftReset takes one whole duration off the time passed: 2.4 to 1.4 stays finished,
        // 1.4 to 0.4 does not.
        unscaled.ShiftReset();
        Assert.False(unscaled.Finished);
        Assert.Equal(0.4, unscaled.TimePassed, 1);
        // Start sets the scaled delay running from zero again.
        scaled.Start();
        Assert.False(scaled.Finished);
    }

    [Fact]
    public void AnActivePoolListsOnlyTheItemsHandedOutSoPushAllReturnsEveryOne() {
        Play.Start();
        var pool = new ActiveObjectPool<Transform>("Pool", new GameObject("Alien").transform, 2);
        var a = pool.Pop();
        var b = pool.Pop();
        var c = pool.Pop();                                 // grows past its capacity
        pool.Push(a);                                       // as EnemyManager.ReturnToPool
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal(2, pool.InUse);
        // Pushing a closes the gap, so b and c fill indices 0 and 1 in order.
        Assert.Equal(new[] { b, c }, new[] { pool[0], pool[1] });
        pool.Push(a);                                       // not handed out: refused
        Assert.Equal(2, pool.InUse);
        // PushAt returns the item at that index, here c, leaving b alone at 0.
        pool.PushAt(1);
        Assert.False(c.gameObject.activeSelf);
        Assert.Same(b, pool[0]);
        var d = pool.Pop();
        var e = pool.Pop();
        Assert.Equal(3, pool.Capacity);                     // reused, not grown
        pool.PushAll();                                     // as EnemyManager.ReturnAllEnemiesToPool
        Assert.Equal(0, pool.InUse);
        // PushAll deactivates each item still handed out and leaves none in use.
        Assert.All(new[] { b, d, e }, t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void SavemePriceRisesWithSavesAndAShortfallOffersTheSmallestPackThatCoversIt() {
        Play.Start();
        StoreFront.Instance.GrantPots(1);
        Play.ToLevel();
        GameManager.SavesCountPots = 2;                     // the third save costs 4
        Assert.True(Play.WaitFor(() => Play.Open<PopupSavemeHandlers>(), 30));
        Play.Frames(30);
        // Prices across these tests: 1 pot for the first save, 4 after two, 25 after nine, 32
        // after eleven, 1015 after 179.
        Assert.Equal("Save for 4 pots", Play.TextIn<PopupSavemeHandlers>("BtnSaveWithPots"));
        Play.Click("BtnSaveWithPots");
        Assert.True(Play.Open<PopupPurchasePotsHandlers>());
        // 1 pot against a price of 4 is 3 short, and the smallest pack covering 3 holds 15.
        Assert.Equal("You need 3 more pots", Play.TextIn<PopupPurchasePotsHandlers>("TextTitle"));
        Assert.Equal("15 pots pack", Play.TextIn<PopupPurchasePotsHandlers>("TextPotTitle"));
        Play.Click("BtnPurchasePotsClose");
        Play.Wait(0.5f);

        // 1 + 9 leaves 10 pots for the next cases.
        StoreFront.Instance.GrantPots(9);
        GameManager.SavesCountPots = 9;                     // costs 25: 15 short, just what the first pack holds
        Play.Click("BtnSaveWithPots");
        Assert.Equal("You need 15 more pots", Play.TextIn<PopupPurchasePotsHandlers>("TextTitle"));
        Assert.Equal("15 pots pack", Play.TextIn<PopupPurchasePotsHandlers>("TextPotTitle"));
        Play.Click("BtnPurchasePotsClose");
        Play.Wait(0.5f);
        GameManager.SavesCountPots = 11;                    // costs 32: 22 short
        Play.Click("BtnSaveWithPots");
        Assert.Equal("You need 22 more pots", Play.TextIn<PopupPurchasePotsHandlers>("TextTitle"));
        Assert.Equal("50 pots pack", Play.TextIn<PopupPurchasePotsHandlers>("TextPotTitle"));
        Play.Click("BtnPurchasePotsClose");
        Play.Wait(0.5f);

        GameManager.SavesCountPots = 179;                   // costs 1015: no pack holds the shortfall
        Play.Click("BtnSaveWithPots");
        Play.Wait(0.3f);
        // With no pack big enough, no purchase popup opens and save-me stays.
        Assert.False(Play.Open<PopupPurchasePotsHandlers>());
        Assert.True(Play.Open<PopupSavemeHandlers>());

        GameManager.SavesCountPots = 9;
        // Exactly the 25 needed: the save spends all of it, counts one more save and resumes play.
        StoreFront.Instance.GrantPots(15);
        Play.Click("BtnSaveWithPots");
        Assert.Equal(0, StoreFront.Instance.PotsAmount);
        Assert.Equal(10, GameManager.SavesCountPots);
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
    }

    [Fact]
    public void ASkippedMissionMovesPastTheNextOtherGroupWithinItsDistanceAndOneGroupCannotSkip() {
        Play.Start();
        // Slot 0 holds the first mission; the full list comes from MissionsOrder's private field.
        var first = Singleton<MissionManager>.Instance[0];
        var missions = SceneKit.Get<Mission[]>(Play.Find<MissionsOrder>(), "missions");
        for (int i = 3; i < 9; i++) SceneKit.Set(missions[i], "groupId", first.GroupId); // the next six share its group
        Assert.True(first.Skip());
        // Mission 9, the first of another group, moves to position 0; mission 0 goes in at
        // position 7 with 7 and 8 after it, and the rest keep their places.
        Assert.Equal("9;1;2;3;4;5;6;0;7;8;10;11;12;13", PlayerProfile.GetString("missions_order", null));
        Assert.Same(missions[9], Singleton<MissionManager>.Instance[0]);
        foreach (var m in missions) SceneKit.Set(m, "groupId", 1);
        // With every mission in one group there is nothing to swap with, so skipping is refused.
        Assert.False(Singleton<MissionManager>.Instance[1].IsSkippable());
        Assert.False(Singleton<MissionManager>.Instance[1].Skip());
        Play.Restart();                                     // the saved order is read back
        // After the restart slot 0 shows the mission at position 0 of the order saved above, not
        // the first of the default order.
        Assert.Equal("Time Collapse Vs Wild Hunt", Singleton<MissionManager>.Instance[0].Title);
    }

    [Fact]
    public void AnEasingRestartStopsTheRunningTweenAndCancelsOnlyARunningOne() {
        Play.Start();
        float last = -1;
        int updates = 0, completes = 0, cancels = 0;
        // A 1 s linear tween whose callbacks count updates, completions and cancels and keep the
        // last value.
        var easing = new EasingInstance((t, v) => { last = v; updates++; }, t => completes++, t => cancels++, 1f,
            new GameObject("Eased").transform, GoEaseType.Linear, true);
        Assert.False(easing.TryStopAnimation(false));       // nothing running: no cancel
        easing.StartAnimation();
        Play.Wait(0.5f);
        easing.StartAnimation();                            // the first tween is stopped and cancelled
        Assert.Equal(1, cancels);
        updates = 0;
        Time.timeScale = 0;                                 // time-scale independent: it still runs
        Play.Frames(30);
        Assert.InRange(updates, 29, 31);                    // one tween drives it
        // 30 frames at 60 per second are half the 1 s tween, so the linear value is near 0.5.
        Assert.InRange(last, 0.45f, 0.55f);
        Play.Wait(1);
        Time.timeScale = 1;
        // Wait(1) runs the rest of the tween to one completion with a final value of 1.
        Assert.Equal((1, 1f), (completes, last));
        Assert.False(easing.TryStopAnimation(true));        // finished: nothing to cancel
        Assert.Equal(1, cancels);
    }

    [Fact]
    public void DifficultyHoldsOnEachPlateauAndAnEventEndRollsBackToThePlateauBefore() {
        Play.Start();
        Play.ToLevel();
        GameManager.UniversalPortals = true;                // every portal takes every alien: the round goes on
        GameManager.SpecialEventManager.gameObject.SetActive(false);
        // three plateaus of 10 s: at 4.4 s (lowest speed), 34.4 s and 64.4 s of the 90 s between them
        SceneKit.Set(SceneKit.Get<object>(Play.Find<DifficultyManager>(), "difficultyCurveParams"), "PlateausCount", 3);
        var speeds = new List<float>();
        // 128 samples half a second apart cover 64 s, through the second plateau at 34.4 s.
        for (int i = 0; i < 128; i++) { speeds.Add(Speed()); Play.Wait(0.5f); }
        var runs = new List<(float speed, int length)>();    // equal speeds in a row; elsewhere a step every 2 s
        foreach (var s in speeds) runs.Add(runs.Count > 0 && runs.Last().speed == s ? (s, runs.Last().length + 1) : (s, 1));
        // Runs at speed 1 are left out because the first plateau sits at the lowest speed; the
        // longest faster run is the second plateau, about 10 s (19 to 25 samples).
        var plateau = runs.Where(r => r.speed > 1).OrderByDescending(r => r.length).First();
        Assert.InRange(plateau.length * 0.5f, 9.5f, 12.5f);
        // The speed rises again after that plateau.
        Assert.True(speeds.Last() > plateau.speed);

        // A Wild Hunt end fired by hand sets the speed back to the plateau passed and holds it
        // there 9 s; fired again while on that plateau, it drops to the one before, the lowest at
        // 1.
        EventRelay.FireOnSpecialEventStateChange(SpecialEventType.WildHunt, SpecialEventState.Finished, 0, 0);
        Assert.Equal(plateau.speed, Speed());               // back to the last plateau passed, held again
        Play.Wait(9);
        Assert.Equal(plateau.speed, Speed());
        EventRelay.FireOnSpecialEventStateChange(SpecialEventType.WildHunt, SpecialEventState.Finished, 0, 0);
        Assert.Equal(1f, Speed());                          // on a plateau: back to the one before it
    }

    [Fact]
    public void AnUpgradeAtTheLastLevelIsRefusedAndTakesNoEnergy() {
        Play.Start();
        StoreFront.Instance.GrantEnergy(100000);
        var skill = StoreFront.Instance.GetSkillItemByType(SpellType.TimeCollapse);
        var upgrade = StoreFront.Instance.SkillsUpgragesData[(int)SpellType.TimeCollapse];
        // Five purchases reach level 5, the last.
        for (int i = 0; i < 5; i++) upgrade.TryPurchase();  // as the shop's buy button
        int energy = StoreFront.Instance.EnergyAmount;
        Assert.Equal(5, skill.GetUpgradeLevel());
        upgrade.TryPurchase();
        // PurchaseUpgrade answers -1 at the top level, and neither the level nor the energy
        // changes.
        Assert.Equal(-1, skill.PurchaseUpgrade());
        Assert.Equal((5, energy), (skill.GetUpgradeLevel(), StoreFront.Instance.EnergyAmount));
        Assert.Null(skill.GetNextUpgradeInfo());
    }

    [Fact]
    public void AWildHuntCurveMeasuresItsLengthAndTellsWhenItsTargetIsPassed() {
        // The line runs from (10,10) to (16,18); 6 samples make five pieces of (1.2,1.6), each 2
        // long, 10 in all.
        var line = new ParametricCurve(t => new Vector2(10 + 6 * t, 10 + 8 * t), 6);
        Assert.Equal(10f, line.Length, 3);                  // five pieces of 2, not of 4 squared
        Vector2 old = new Vector2(10, 10), target = new Vector2(13, 14);
        // Measured along old to target, (3,4): the first point's offset from the target, (1,-0.5),
        // gives 3 - 2 = 1, past it; the second's, (-1,0.5), gives -1, short of it.
        Assert.True(line.CheckHalfSpaceReach(new Vector2(14, 13.5f), target, old));  // beyond the target, off to a side
        Assert.False(line.CheckHalfSpaceReach(new Vector2(12, 14.5f), target, old)); // short of it
    }

    [Fact]
    public void AliensSpawnFacingAlongTheEdgeAndTurnToFaceStraightDown() {
        EmptyField();
        // A range of (0.5,0.5) fixes the spawn angle at 0.5 rad, so its rotation is 90 + 28.65 ≈
        // 118.65 degrees.
        var couple = GameManager.EnemyManager.SpawnEnemyOnAngleRange(EnemyType.Human, new Vector2(0.5f, 0.5f), EnemySpawnPurpose.SpecialEvent);
        Assert.Equal(90 + 0.5f * Mathf.Rad2Deg, couple.transform.localEulerAngles.z, 2); // as a regular spawn: along the tangent
        var body = GameManager.EnemyManager.SpawnEnemy(EnemyType.Human, new Vector2(0, 14), 0, EnemySpawnPurpose.RegularSpawn).GetComponent<Rigidbody2D>();
        Play.Wait(4);
        // Spawned at (0,14) above the centre, after 4 s it faces within 10 degrees of 180,
        // straight down.
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(0, body.rotation)), 170, 180);
    }

    [Fact]
    public void AnAlienDodgesAwayFromTheWayAnotherAlienWalksAndStopsOnItsTarget() {
        EmptyField();
        var alien = GameManager.EnemyManager.SpawnEnemy(EnemyType.Human, new Vector2(0, 10), 0, EnemySpawnPurpose.RegularSpawn);
        // The other alien starts just right of and below the first and walks left, crossing
        // beneath it.
        var other = GameManager.EnemyManager.SpawnEnemy(EnemyType.Human, new Vector2(0.3f, 9), 0, EnemySpawnPurpose.RegularSpawn);
        other.GetComponent<SteeringAgent>().Seek.SetTargetPoint(new Vector2(-20, 9), false); // walks left, below the alien
        Play.Frames(2);
        Vector2 dodge = alien.GetComponent<Avoid>().GetVelocity();
        Assert.True(dodge.y > 0.99f, "dodge " + dodge);     // up, off the other's path, not right into it
        var seek = other.GetComponent<Seek>();
        // A target at its own position leaves Seek with no velocity.
        seek.SetTargetPoint(other.GetComponent<SteeringAgent>().Position, false);
        Assert.Equal(Vector2.zero, seek.GetVelocity());     // on its target: nowhere to go
    }

    #region Helpers
    /// <summary>
    /// The velocity scale slot that moves with difficulty; 1 is the lowest speed seen.
    /// </summary>
    static float Speed() { return SteeringAgent.GlobalVelocityScaleSlot2; }

    /// <summary>A round with no aliens on the field and none to come.</summary>
    static void EmptyField() {
        Play.Start();
        Play.ToLevel();
        // Disabling EnemyManager stops new spawns, turning off special events stops theirs, and
        // the aliens already out go back to the pool.
        GameManager.EnemyManager.enabled = false;
        GameManager.SpecialEventManager.gameObject.SetActive(false);
        GameManager.EnemyManager.ReturnAllEnemiesToPool();
    }

    /// <summary>A distribution with those chances in percent, as a scene sets them.</summary>
    static ProbabilitiesDistribution Dice(params float[] percents) {
        // The chances are written into the private probs field; the constructor gets their number.
        var dice = new ProbabilitiesDistribution(percents.Length);
        SceneKit.Set(dice, "probs", percents);
        return dice;
    }
    #endregion
}
