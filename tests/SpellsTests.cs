// Spells: buffs and debuffs, skills, special events, tutorial, orientation change.
using System;
using System.Collections.Generic;
using System.Linq;
using Steer2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts its own session with Play.Start and drives the game only through Play commands,
/// clicks and taps, then checks the results through the managers' public state; the static helpers
/// at the end are shared by all tests.
/// </summary>
public class SpellsTests {
    [Fact]
    public void ABuffSpawnsATapPicksItUpAndTheFirstPickupShowsTheInfoPopup() {
        Play.Start();
        Play.ToLevel();
        Quiet();
        Buff buff = null;
        // The lambda assigns the found buff to the local, so the instance is still at hand after
        // the wait; the assert fails if none appears within 40.
        Assert.True(Play.WaitFor(() => (buff = Play.Find<Buff>()) != null, 40));
        Play.Wait(4); // it has landed
        // The type is kept for the popup title, the profile key and the second pickup after the
        // restart.
        var type = buff.SpellType;
        TapWorld(buff.transform.position);
        Assert.True(Play.Open<PopupInfoHandlers>());
        Assert.Equal(GameState.Paused, GameManager.GameState);
        Assert.Equal(GameManager.SpellManager.GetSpellName(type), Play.Text("TextTitle"));
        // The toggle is ticked before OK, so the flag at the end is saved and the later pickup of
        // this type skips the popup.
        Play.Click("ToggleDontShow");
        Play.Click("BtnInfoOk");
        Assert.False(Play.Open<PopupInfoHandlers>());
        Assert.Equal(GameState.Gameplay, GameManager.GameState);
        Assert.False(buff.gameObject.activeSelf);
        // The key is the prefix plus the enum name, e.g. "buff_was_picked_SlowMotion"; the default
        // false means a missing key fails the test.
        Assert.True(PlayerProfile.GetBool("buff_was_picked_" + type, false));

        // after a restart the next pickup of that type shows only the floating notification
        Play.Restart();
        // The restart loads a fresh level, so Quiet is applied again before the second pickup.
        Play.ToLevel();
        Quiet();
        Pick(type, expectPopup: false);
        Assert.NotEmpty(Object.FindObjectsOfType<BuffInfoNotification>());
    }

    [Fact]
    public void EachOfTheSixEffectsTakesHoldAndEnds() {
        Play.Start();
        Play.ToLevel();
        var music = SoundKit.instance.backgroundSound.audioSource;
        var grey = Camera.main.GetComponent<UberPostProcess>();
        // The first portal's x scale is the baseline for PortalScale: with a width of 2 the effect
        // must bring it to 1.4, within 0.01.
        var portal = Object.FindObjectsOfType<PortalBehaviour>()[0].transform;
        float width = portal.localScale.x;
        // At least two aliens must be on the field before Quiet; since no more are spawned
        // afterwards, the wave can sweep exactly the two counted at the end.
        Assert.True(Play.WaitFor(() => GameManager.EnemyManager.EnemiesCount >= 2, 20));
        Quiet();
        int swept = 0;
        // The reason is a flag mask, so only poolings whose mask includes the WithTimeCollapse bit
        // are counted.
        EventRelay.OnEnemyPreparedForPooling += (e, reason) => { if ((reason & EnemyPoolingReason.WithTimeCollapse) != 0) swept++; };

        // The popup is expected because this profile has not picked a TimeCollapse buff before.
        Pick(SpellType.TimeCollapse, expectPopup: true);
        Play.Wait(8);
        Assert.Equal(2, swept);                             // the wave swept the field

        // Each Effect call checks its condition 3 after pickup and its reverse 9 after, once the 5
        // s duration has passed.
        Effect(SpellType.SlowMotion, () => SteeringAgent.GlobalVelocityScaleSlot1 == 0.5f, () => SteeringAgent.GlobalVelocityScaleSlot1 == 1f);
        Effect(SpellType.SmartPortals, () => GameManager.UniversalPortals, () => !GameManager.UniversalPortals);
        Effect(SpellType.PortalScale, () => Mathf.Abs(portal.localScale.x - width * 0.7f) < 0.01f, () => Mathf.Abs(portal.localScale.x - width) < 0.01f);
        Effect(SpellType.PortalInertia, () => GameManager.PortalManager.CurrentlyUnderInertiaEffect, () => !GameManager.PortalManager.CurrentlyUnderInertiaEffect);
        Effect(SpellType.Colorblind, () => grey.LerpFactor == 1f && Mathf.Approximately(music.volume, 0.7f),
            () => grey.LerpFactor == 0f && music.volume == 1f); // the music comes back when Colorblind ends
        // Every Effect call closed its popup with OK alone, so no "don't show" flag was saved for
        // SlowMotion.
        Pick(SpellType.SlowMotion, expectPopup: true);      // "don't show again" left unticked: the popup comes again
    }

    [Fact]
    public void AnAlienPooledMidwayThroughTheWavesFadeComesBackWithItsOwnLook() {
        Play.Start();
        Play.ToLevel();
        Assert.True(Play.WaitFor(() => GameManager.EnemyManager.EnemiesCount >= 1, 20));
        Quiet();
        // A moving alien is chosen, and its shared material and color are recorded before the wave
        // touches it.
        var sr = Object.FindObjectsOfType<EnemyBehaviour>().First(e => e.State == EnemyState.Moving).GetComponent<SpriteRenderer>();
        var (material, color) = (sr.sharedMaterial, sr.color);
        Pick(SpellType.TimeCollapse, expectPopup: true);
        // An alpha below 1 shows the fade has begun, so the pooling below happens midway through
        // it.
        Assert.True(Play.WaitFor(() => sr.color.a < 1f, 5), "no fade");
        GameManager.EnemyManager.ReturnAllEnemiesToPool(); // as a save-me does
        // Assert.Same checks reference identity: the alien must get back the very material object
        // it had, and its exact color.
        Assert.Same(material, sr.sharedMaterial);
        Assert.Equal(color, sr.color);
    }

    [Fact]
    public void SkillsPickedByTapAndDragAreCastInARoundSpendingChargesWithACooldown() {
        Play.Start();
        // Two charges of each of the four skills are granted, so each can be cast twice.
        foreach (SpellType t in new[] { SpellType.SlowMotion, SpellType.TimeCollapse, SpellType.SmartPortals, SpellType.GoldenPortals })
            StoreFront.Instance.GetSkillItemByType(t).Grant(2); // as bought in the shop
        Play.Click("BtnPlay");
        Play.Wait(1);
        Assert.True(Play.Open<PagePreGameHandlers>());
        // Row 0 is Slow Motion and row 1 is Time Collapse, as the slot names checked next show.
        Play.ClickIn(Row(0), "BtnSelectSkill");             // tap: into the active (first) slot
        DragRowTo(1, "Slot2");                              // drag: into the second slot
        Assert.Equal(new[] { "Slow Motion", "Time Collapse" }, SlotNames());
        Play.Click("BtnPreGamePlay");
        Play.Wait(3);
        Quiet();
        var buttons = SkillButtons();
        Assert.Equal(2, buttons.Length);
        // The button label shows the remaining charges, here the 2 granted.
        Assert.Equal("2", Label(buttons[0]));

        // One cast drops the charges from 2 to 1, both on the label and in the store item.
        Cast(buttons[0]);
        Assert.Equal(0.5f, SteeringAgent.GlobalVelocityScaleSlot1);
        Assert.Equal("1", Label(buttons[0]));
        Assert.Equal(1, StoreFront.Instance.GetSkillItemByType(SpellType.SlowMotion).GetAmount());
        Assert.False(buttons[0].interactable);              // cooling down (5 s)
        // Waiting 6 s outlasts the 5 s cooldown.
        Play.Wait(6);
        Assert.True(buttons[0].interactable);
        Cast(buttons[1]);
        Assert.NotNull(Play.Find<SpellTimeCollapseWave>());
        Cast(buttons[0]);                                   // the last charge: the button stays off
        // This wait is longer than the cooldown, so the button stays off because of the zero
        // charges alone.
        Play.Wait(8);
        Assert.False(buttons[0].interactable);
        Assert.Equal("0", Label(buttons[0]));

        // the next round, from the pause menu: Smart and Golden Portals (slot switched by its toggle)
        Play.Click("BtnPause");
        Play.Click("BtnPauseMenu");
        Play.Wait(4);
        Play.Click("BtnPlay");
        Play.Wait(1);
        Assert.Equal(new[] { "Slow Motion", "Time Collapse" }, SlotNames()); // the saved choice
        // Row 3 goes into the active first slot; clicking Slot2 makes the second slot active for
        // row 4.
        Play.ClickIn(Row(3), "BtnSelectSkill");
        Play.Click("Slot2");
        Play.ClickIn(Row(4), "BtnSelectSkill");
        Assert.Equal(new[] { "Smart Portals", "Golden Portals" }, SlotNames());
        Play.Click("BtnPreGamePlay");
        Play.Wait(3);
        buttons = SkillButtons();
        Cast(buttons[0]);
        Cast(buttons[1]);
        Assert.True(GameManager.UniversalPortals);
        // Golden Portals shows up as an energy scale of 2.
        Assert.Equal(2f, GameManager.EnergyScale);
    }

    [Fact]
    public void PersonalPortalOpensWhereTappedAndACancelSpendsNothing() {
        Play.Start();
        // One charge each: Personal Portal goes into the first slot, and Slow Motion into the
        // second after Slot2 is selected.
        StoreFront.Instance.GetSkillItemByType(SpellType.PersonalPortal).Grant(1);
        StoreFront.Instance.GetSkillItemByType(SpellType.SlowMotion).Grant(1);
        Play.Click("BtnPlay");
        Play.Wait(1);
        Play.ClickIn(Row(2), "BtnSelectSkill");
        Play.Click("Slot2");
        Play.ClickIn(Row(0), "BtnSelectSkill");
        Play.Click("BtnPreGamePlay");
        Play.Wait(3);
        Quiet();
        var buttons = SkillButtons();
        Cast(buttons[0]);
        // The first cast of a targeted skill only starts aiming and shows this hint; nothing is
        // spent yet.
        Assert.Equal("Tap anywhere to launch effect", Play.Text("TextFirstUse"));
        Cast(buttons[1]);                                   // a tap on another button cancels the aim; an instant skill still casts
        Assert.False(GameManager.SpellManager.SpellIsTargeted);
        Assert.Equal(0.5f, SteeringAgent.GlobalVelocityScaleSlot1);
        // The label still reads 1, so the cancelled aim used up no charge.
        Assert.Equal("1", Label(buttons[0]));
        Cast(buttons[0]);
        TapWorld(new Vector2(3, -2));
        var portal = Play.Find<PersonalPortalEffect>();
        Assert.NotNull(portal);
        // The portal must appear at the tapped world point, within 0.01.
        Assert.True(Vector2.Distance(new Vector2(3, -2), portal.transform.position) < 0.01f);
        Assert.Equal("0", Label(buttons[0]));
        // The default 1 makes a missing key fail; only a stored 0 passes, marking the first launch
        // as done.
        Assert.Equal(0, PlayerPrefs.GetInt("spell_personal_portal_first_time_use", 1));
    }

    [Fact]
    public void PreGameRefusesASkillWithoutChargesAndKeepsOneSkillInOneSlot() {
        Play.Start();
        StoreFront.Instance.GetSkillItemByType(SpellType.TimeCollapse).Grant(1);
        Play.Click("BtnPlay");
        Play.Wait(1);
        // Only Time Collapse has charges, so a tap on Slow Motion shows its description but does
        // not slot it.
        Play.ClickIn(Row(0), "BtnSelectSkill");             // no charges: described, not slotted
        Assert.Equal(new[] { "Empty", "Empty" }, SlotNames());
        Assert.Equal(Object.FindObjectsOfType<Skill>().First(k => k.SpellType == SpellType.SlowMotion).Description, Play.Text("TextDescription"));
        // Dragging a skill without charges is refused as well.
        DragRowTo(0, "Slot1");
        Assert.Equal(new[] { "Empty", "Empty" }, SlotNames());
        // Time Collapse goes into the active first slot; dragging the same row to Slot2 then moves
        // it rather than copying it.
        Play.ClickIn(Row(1), "BtnSelectSkill");
        DragRowTo(1, "Slot2");                              // the same skill moves, the first slot empties
        Assert.Equal(new[] { "Empty", "Time Collapse" }, SlotNames());
        Play.ClickIn(Slot("Slot2"), "BtnClearSlot2");
        Assert.Equal(new[] { "Empty", "Empty" }, SlotNames());
        Play.Click("BtnPreGamePlay");
        Play.Wait(3);
        // With both slots empty, the round shows no skill buttons.
        Assert.Empty(SkillButtons());
    }

    [Theory]
    [InlineData(SpecialEventType.AngelRush)]
    [InlineData(SpecialEventType.WildHunt)]
    [InlineData(SpecialEventType.BabyBoom)]
    public void ASpecialEventIsAnnouncedRunsItsCourseAndFinishes(SpecialEventType type) {
        Play.Start();
        Play.ToLevel();
        GameManager.UniversalPortals = true; // every portal takes every alien: the round lasts through the event
        // The manager's eventProbabilities object is read by field name, and its fields are then
        // set the same way.
        var probabilities = SceneKit.Get<object>(GameManager.SpecialEventManager, "eventProbabilities");
        var probs = new float[3];
        // The enum value is the index, so the chosen event gets 100 and the other two keep 0.
        probs[(int)type] = 100;
        SceneKit.Set(probabilities, "probs", probs); // the scene's chances: this event only
        SceneKit.Set(probabilities, "distribution", null);
        var states = new List<SpecialEventState>();
        // Only state changes for the event under test are recorded, in the order they arrive.
        EventRelay.OnSpecialEventStateChange += (t, state, time, max) => { if (t == type) states.Add(state); };
        int most = 0;
        bool announced = false, strayed = false;
        var marks = new List<Vector3>();                    // where resurrection markers stood
        var idleAt = new Dictionary<EnemyBehaviour, Vector3>(); // the idling units, at the spot where each came back
        var counts = new HashSet<int>();
        // At most 1200 polls of 6 frames each, so at most 7200 frames, ending early once Finished
        // is recorded.
        for (int i = 0; i < 1200 && !states.Contains(SpecialEventState.Finished); i++) {
            Play.Frames(6);
            // Using |= keeps the flag true once the announcement text has shown up in any poll.
            announced |= Object.FindObjectsOfType<Text>().Any(t => t.text.Contains("will start soon"));
            // Marker positions build up over the whole run, so a unit that idles after its marker
            // is gone still finds a match.
            marks.AddRange(Object.FindObjectsOfType<ResurrectionTargetEffect>().Select(r => r.transform.position));
            var idle = Object.FindObjectsOfType<EnemyBehaviour>().Where(e => e.State == EnemyState.Idle).ToList();
            // Units that stopped idling are forgotten, so a unit that idles again later gets a new
            // start spot.
            foreach (var e in idleAt.Keys.Except(idle).ToList()) idleAt.Remove(e);
            foreach (var e in idle) {
                if (!idleAt.ContainsKey(e)) idleAt[e] = e.transform.position;
                // A unit strays if it moves more than 0.01 from where its idling began, or if that
                // spot lies more than 0.01 from every recorded marker.
                strayed |= Vector3.Distance(e.transform.position, idleAt[e]) > 0.01f || !marks.Any(m => Vector3.Distance(m, idleAt[e]) < 0.01f);
            }
            // The measure for each event: idling units for AngelRush, demons performing their
            // special action for WildHunt, active houses for BabyBoom.
            int n = type == SpecialEventType.AngelRush ? idleAt.Count
                : type == SpecialEventType.WildHunt ? Object.FindObjectsOfType<DemonBehaviour>().Count(d => d.State == EnemyState.PerformingSpecialAction)
                : GameManager.EnemyManager.ActiveHouses;
            most = Math.Max(most, n);
            counts.Add(n);
        }
        // Only the first three recorded states are compared, and they must come in this order.
        Assert.Equal(new[] { SpecialEventState.Preparing, SpecialEventState.Started, SpecialEventState.Finished }, states.Take(3));
        Assert.True(announced);
        // A peak above zero shows the event produced something the loop could see.
        Assert.True(most > 0);
        Assert.False(strayed, "a unit idled away from a resurrection marker or walked while idling");
        // The set of observed demon counts must contain 5, 3 and 1; other values may appear too.
        if (type == SpecialEventType.WildHunt) Assert.Superset(new HashSet<int> { 5, 3, 1 }, counts); // demons break out at each shrink
    }

    [Fact]
    public void TheTutorialRunsFromTheFirstLaunchToItsCompletion() {
        // The fixed seed and the unfinished tutorial flag start the session on the tutorial's
        // first launch.
        Play.Start(seed: 13, tutorialDone: false);
        Play.Click("BtnPlay");
        Play.Wait(3);
        Assert.True(GameManager.TutorialManager.IsRunning);
        for (int i = 0; i < 6; i++) { Play.Run("drag 400 300 1360 300 240"); Play.Wait(1); } // host/example.txt
        Continue();                                         // after the missed alien's ghost
        Buff star = null;
        Assert.True(Play.WaitFor(() => (star = Play.Find<Buff>()) != null, 40));
        Play.Wait(5);                                       // it has landed
        TapWorld(star.transform.position);
        Continue();
        Play.Wait(3);
        Assert.False(GameManager.TutorialManager.IsRunning);
        // The completion count must be 1 both in the running manager and in the saved profile.
        Assert.Equal(1, TutorialSystem.TutorialManager.CompletionCount);
        Assert.Equal(1, PlayerProfile.GetInt("key_tutorialCompletionCount", 0));
    }

    [Fact]
    public void ATutorialLeftMidwayReportsDroppedWhenTheAppCloses() {
        Play.Start(tutorialDone: false);
        Play.Click("BtnPlay");
        Play.Wait(3);
        // Play.Printed captures the output of the quit command, which must report the tutorial as
        // dropped.
        Assert.Contains("Tutorial {state=Dropped", Play.Printed(() => Play.Run("quit")));
    }

    [Fact]
    public void TurningThePhoneToPortraitTurnsTheViewAndTheDragAxisAndBack() {
        Play.Start();
        Play.ToLevel();
        Quiet();
        // The landscape camera size is stored, because turning back must restore it exactly.
        float landscapeSize = Camera.main.orthographicSize;
        var page = Play.Find<PageGameplayHandlers>();
        var moved = (RectTransform)page.GetComponentInChildren<AlternativeOrientationPosition>(true).transform;
        var resized = (RectTransform)page.GetComponentInChildren<AlternativeOrientationSize>(true).transform;
        var text = page.GetComponentInChildren<OrientationDependentText>(true).GetComponent<Text>();
        var grid = page.GetComponentInChildren<GridLayoutGroup>(true);
        var fitter = page.GetComponentInChildren<AspectRatioFitter>(true);
        // One tuple holds the five orientation-dependent layout values, so a whole orientation is
        // compared in a single assert.
        Func<(Vector2, Vector2, int, int, float)> layout = () => (moved.anchoredPosition, resized.offsetMax, text.fontSize, grid.constraintCount, fitter.aspectRatio);
        var landscape = layout();
        Play.Run("screen 1080 1920");
        // One frame lets the game react to the new screen size.
        Play.Frames(1);
        Assert.Equal(-90f, GameManager.MapManager.Rotation);
        Assert.Equal(15f, Camera.main.orthographicSize);
        // The fitter's ratio must be inverted: a landscape ratio of 2 must become 0.5 in portrait.
        Assert.Equal((new Vector2(-100, -220), new Vector2(0, 220), 26, 2, 1f / landscape.Item5), layout());
        float angle = GameManager.PortalManager.transform.eulerAngles.z;
        // The drag keeps x at 540 and moves y from 300 to 1300, along the portrait screen's
        // height.
        Play.Run("drag 540 300 540 1300 60");               // in portrait a drag along the screen height turns the ring
        Assert.NotEqual(angle, GameManager.PortalManager.transform.eulerAngles.z);
        Play.Run("screen 1920 1080");
        Play.Frames(1);
        Assert.Equal(0f, GameManager.MapManager.Rotation);
        Assert.Equal(landscapeSize, Camera.main.orthographicSize);
        Assert.Equal(0f, Camera.main.transform.eulerAngles.z);
        // Back in landscape, every layout value must equal the snapshot taken before the turn.
        Assert.Equal(landscape, layout());
    }

    static void Continue() {
        // The button is looked up once and then polled for up to 40 until it becomes interactable,
        // before the click.
        var button = Object.FindObjectsOfType<Button>().First(b => b.name == "BtnContinue");
        Play.WaitFor(() => button.interactable, 40);
        Play.Click("BtnContinue");
    }

    /// <summary>
    /// First throws if no row has that index.
    /// </summary>
    static SkillInfo Row(int idx) { return Object.FindObjectsOfType<SkillInfo>().First(r => r.Idx == idx); }

    static void DragRowTo(int idx, string slot) {
        // The icon number is 1-based, so row 0 is sent as "drag Icon 1 to Slot1"; "dropped" is
        // printed for refused drops too, so the slots must still be checked.
        Assert.Contains("dropped", Play.Printed(() => Play.Run("drag Icon " + (idx + 1) + " to " + slot)));
    }

    static SkillSlot Slot(string name) { return Object.FindObjectsOfType<SkillSlot>().First(s => s.name == name); }

    static string[] SlotNames() {
        // Ordering by Idx puts the first slot first; each name comes from the slot's first child
        // Text, which reads "Empty" for an empty slot.
        return Object.FindObjectsOfType<SkillSlot>().OrderBy(s => s.Idx).Select(s => s.GetComponentInChildren<Text>().text).ToArray();
    }

    static Button[] SkillButtons() {
        // Sorting by sibling index makes buttons[0] the first slot's button.
        return Object.FindObjectsOfType<Velvofen.SkillButton>().Select(b => b.GetComponent<Button>())
            .OrderBy(b => b.transform.GetSiblingIndex()).ToArray();
    }

    /// <summary>
    /// The first child Text, inactive ones included, holds the charge count.
    /// </summary>
    static string Label(Button b) { return b.GetComponentsInChildren<Text>(true)[0].text; }

    static void Cast(Button b) {
        EngineHost.Click(b.gameObject);
        // One frame lets the cast take hold before the caller checks it.
        Play.Frames(1);
    }

    /// <summary>Picks a buff of that type up: its effect holds a moment later and is gone once its 5 s have passed.</summary>
    static void Effect(SpellType type, Func<bool> on, Func<bool> off) {
        // Pick with true also closes the info popup, so the effect runs with the game unpaused.
        Pick(type, true);
        Play.Wait(3);
        Assert.True(on(), type + " has no effect");
        Play.Wait(6);
        Assert.True(off(), type + " did not end");
    }

    /// <summary>A buff of that type flies in to a fixed point and is tapped; the info popup (if any) is closed.</summary>
    static void Pick(SpellType type, bool expectPopup) {
        // The buff is sent from (-14, 4) to this target, and the tap lands on the target itself.
        var target = new Vector2(-6, 4);
        var buff = GameManager.SpellManager.SpawnBuffAtFixedPosition(type, new Vector2(-14, 4), target, 0.5f);
        // The tap follows even if the wait times out; the assert below then reports a buff that
        // was not picked up.
        Play.WaitFor(() => Vector2.Distance(buff.transform.position, target) <= 0.1f, 5);
        TapWorld(target);
        Assert.False(buff.gameObject.activeSelf, "not picked up");
        Assert.Equal(expectPopup, Play.Open<PopupInfoHandlers>());
        if (expectPopup) Play.Click("BtnInfoOk");
    }

    /// <summary>No more aliens and no special events: the round lasts while the spells are tried.</summary>
    static void Quiet() {
        // The enemy manager component is disabled, while the special event manager's whole game
        // object is deactivated.
        GameManager.EnemyManager.enabled = false;
        GameManager.SpecialEventManager.gameObject.SetActive(false);
    }

    /// <summary>A tap on the gameplay panel at the screen point of that world point.</summary>
    static void TapWorld(Vector3 world) {
        // Viewport coordinates run from 0 to 1, so on a 1920 by 1080 screen the viewport point
        // (0.25, 0.5) becomes "tap 480 540".
        var v = Camera.main.WorldToViewportPoint(world);
        // Invariant formatting writes the coordinates with a dot as the decimal separator,
        // whatever the culture.
        Play.Run(FormattableString.Invariant($"tap {v.x * Screen.width} {v.y * Screen.height}"));
    }
}
