// The Level scene, built in code from the game's classes: what a scene file would hold.
using System;
using System.Collections.Generic;
using Prime31.GoKitLite;
using Steer2D;
using TutorialSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velvofen;
using static SceneKit;

/// <summary>
/// Builds the Level scene in code as a list of root GameObjects, each carrying one of the game's
/// managers, with their fields written by name through Set and read through Get. Build creates the
/// roots in wake order and hands the enemy prefabs, the portal ring, the spell manager and the
/// canvas pages to helpers. BuildPages returns a Gui whose pieces the spell manager, tutorial and
/// GUIManager then reference, so it must run before them. Nested serializable params are read only
/// after FillBlanks runs on their object, a final pass fills every root, and sprites are blank
/// textures at 10 pixels per unit.
/// </summary>
public static class LevelScene {
    /// <summary>
    /// Each kind of alien and its portal share one tint: humans red, demons blue, angels green, as
    /// the Enemy and Portal calls below pair them.
    /// </summary>
    static readonly Color Red = new Color(1f, 0.25f, 0.25f), Green = new Color(0.5f, 1f, 0f), Blue = new Color(0f, 0.5f, 1f);

    /// <summary>Objects in the order their Awake must run: managers first, GUIManager last.</summary>
    public static void Build() {
        // Collects every top-level object so the last loop can run FillBlanks over each one;
        // objects parented under another, such as the input panel and the pages, are not added
        // here.
        var roots = new List<GameObject>();

        var timeScale = Comp<TimeScaleManager>("TimeScaleManager");
        // The time scale returns to normal over 3 seconds, eased with a sine-out curve.
        Set(timeScale, "timeRestoreDuration", 3f);
        Set(timeScale, "timeRestoreEasing", GoEaseType.SineOut);
        roots.Add(timeScale.gameObject);

        var game = Comp<GameManager>("GameManager");
        Set(game, "scorePerSecond", 10f);
        Set(game, "energyPerUnit", 10);
        roots.Add(game.gameObject);

        // the main camera (orthographic, its size set by MapManager) carries the post-process pass
        var cam = Comp<Camera>("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        cam.tag = "MainCamera";
        cam.orthographic = true;
        // At z = -10 the camera sits in front of the sprites, which are placed at z = 0.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.gameObject.AddComponent<UberPostProcess>();
        roots.Add(cam.gameObject);
        roots.Add(Comp<MapManager>("MapManager").gameObject);

        roots.Add(BuildEnemyManager().gameObject);

        var events = Comp<SpecialEventManager>("SpecialEventManager");
        FillBlanks(events.gameObject); // the private event params, then their values
        Set(Get<ProbabilitiesDistribution>(events, "eventProbabilities"), "probs", new[] { 1f, 1f, 1f }); // % a second each
        // CircleParams is read as a plain Array so each element can be written by name through
        // Set, whatever its element type.
        var circles = Get<Array>(Get<object>(events, "wildHuntParams"), "CircleParams");
        for (int i = 0; i < circles.Length; i++) {
            // For i = 0, 1, 2 this gives 5, 3 and 1 demons, and the next line gives diameter
            // fractions 1, 0.75 and 0.5, so each inner circle is smaller and holds fewer demons.
            Set(circles.GetValue(i), "DemonsInCircle", 5 - 2 * i); // 2, 2 and the last 1 break through
            Set(circles.GetValue(i), "CircleDiameterFraction", 1f - 0.25f * i);
        }
        Set(Get<object>(events, "babyBoomParams"), "TotalCouples", 3);
        roots.Add(events.gameObject);

        roots.Add(BuildPortals().gameObject);

        // the canvas with every gameplay page and popup (GUIManager, which looks them up, comes last)
        var canvas = Comp<Canvas>("CanvasMain", null, true);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        roots.Add(canvas.gameObject);
        var inputPanel = Image("InputPanel", canvas.transform); // full-screen, under the pages
        Utility.ScretchToParent(inputPanel.rectTransform);
        // BuildPages must run here: the spell manager and the tutorial below both read the Gui it
        // returns.
        var gui = BuildPages(canvas.transform);

        roots.Add(BuildSpellManager(gui).gameObject);

        // The panel took its place under the pages when it was created; its InputManager component
        // is attached only now, after the spell manager is built.
        inputPanel.gameObject.AddComponent<InputManager>();
        roots.Add(Comp<EventSystem>("EventSystem").gameObject);

        var difficulty = Comp<DifficultyManager>("DifficultyManager");
        // FillBlanks runs before the Get calls below, which read the nested curve and lerper
        // params on this object.
        FillBlanks(difficulty.gameObject);
        var curve = Get<object>(difficulty, "difficultyCurveParams");
        Set(curve, "LerpDuration", 120f);
        Set(curve, "PlateausCount", 1);
        Set(curve, "PlateauDuration", 10f);
        Set(curve, "SteepnessPower", 0.44f);
        // The spawn delay falls from 1.6 to 0.5 seconds; the 1.6 start matches the enemy manager's
        // spawnTime, so the first spawns keep the same pace.
        Set(Get<object>(difficulty, "spawnDelayLerper"), "valuesRange", new Vector2(1.6f, 0.5f)); // spawns come faster
        // The unit speed value runs from 1 at the start of the curve to 2 at its end.
        Set(Get<object>(difficulty, "unitSpeedLerper"), "valuesRange", new Vector2(1f, 2f));
        roots.Add(difficulty.gameObject);

        var tutorial = Comp<TutorialManager>("TutorialManager");
        var hands = tutorial.transform;
        // The three hands are children of the tutorial object, so they move with it and are
        // destroyed with it.
        Set(tutorial, "radialHandHelper", Hand<RadialHandHelper>("RadialHand", hands));
        Set(tutorial, "linearHandHelper", Hand<LinearHandHelper>("LinearHand", hands));
        Set(tutorial, "tapHandHelper", Hand<TapHandHelper>("TapHand", hands));
        // The tutorial's text switcher and Continue button both come from the gameplay page built
        // by BuildPages.
        Set(tutorial, "textSwitcher", gui.TutorialText);
        Set(tutorial, "btnContinue", gui.Continue);
        // Besides being stored as btnContinue, the button's click is wired here, so a press calls
        // OnButtonContinuePressed.
        gui.Continue.onClick.AddListener(tutorial.OnButtonContinuePressed);
        roots.Add(tutorial.gameObject);

        var manager = Comp<GUIManager>("GUIManager");
        Set(manager, "canvasMain", canvas);
        Set(manager, "popupPurchaseUIBlocker", gui.Blocker);
        Set(manager, "backgroundMusicVolumeScale", 1f);
        Set(manager, "popupsVolumeScale", 0.7f);
        roots.Add(manager.gameObject);

        // FillBlanks goes over every root, including the event and difficulty managers that
        // already went through it above.
        foreach (var go in roots) FillBlanks(go);
    }

    #region Enemies
    /// <summary>
    /// The manager stores components rather than GameObjects: each Prefab factory returns a
    /// GameObject and the trailing GetComponent hands over the component the field expects.
    /// </summary>
    static EnemyManager BuildEnemyManager() {
        var enemies = Comp<EnemyManager>("EnemyManager");
        // Human, demon and angel share the Enemy layer; only the ghost below gets a layer of its
        // own.
        Set(enemies, "humanPrefab", Enemy<HumanBehaviour>("Human", "Enemy", Red));
        Set(enemies, "demonPrefab", Enemy<DemonBehaviour>("Demon", "Enemy", Blue)); // + Dash, FollowParametricCurve (required)
        Set(enemies, "angelPrefab", Enemy<AngelBehaviour>("Angel", "Enemy", Green));
        // The ghost is half-transparent white and gets three 0.8-unit sprites, set as humanSprite,
        // demonSprite and angelSprite.
        var ghost = Enemy<GhostBehaviour>("Ghost", "Ghost", new Color(1f, 1f, 1f, 0.6f));
        Set(ghost, "humanSprite", Spr(0.8f, 0.8f));
        Set(ghost, "demonSprite", Spr(0.8f, 0.8f));
        Set(ghost, "angelSprite", Spr(0.8f, 0.8f));
        Set(enemies, "ghostPrefab", ghost);
        // The house is on the House layer, with a 1.2-unit box collider matching its 1.2-unit
        // sprite.
        Set(enemies, "housePrefab", Prefab(null, () => {
            var go = Obj("House");
            go.layer = LayerMask.NameToLayer("House");
            Sprite(go, 1.2f, 1.2f, Color.white);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
            var anim = go.AddComponent<Animator>();
            // Idle has no second name and zero length; each of the three timed states carries a
            // second name (OnAppear, OnSpawn, OnVanish) and a length in seconds.
            Controller(anim, State("HouseIdle", null, 0f), State("HouseAppear", "OnAppear", 0.5f),
                State("HouseSpawn", "OnSpawn", 0.3f), State("HouseVanish", "OnVanish", 0.6f));
            var house = go.AddComponent<HouseBehaviour>();
            Set(house, "spawnPoint", Obj("SpawnPoint", go.transform).transform);
            return go;
        }).GetComponent<HouseBehaviour>());
        // The suck-in effect prefab is just its component on a fresh object.
        Set(enemies, "suckInEffectPrefab", Prefab(null, () => Comp<SuckInEffect>("SuckInEffect").gameObject).GetComponent<SuckInEffect>());
        Set(enemies, "resurrectionTargetEffectPrefab", Prefab(null, () => {
            var go = Obj("ResurrectionTarget");
            Sprite(go, 1f, 1f, Green);
            return go.AddComponent<ResurrectionTargetEffect>().gameObject;
        }).GetComponent<ResurrectionTargetEffect>());
        var shared = new EnemyBehaviour.SharedEnemySettings(); // sounds: blanks
        shared.VanishMaterial = Mat("Vanish");
        Set(enemies, "sharedEnemySettings", shared);
        // aliens appear on a circle inside the screen and walk to the ring in a few seconds
        Set(enemies, "spawnRadius", 9f);
        Set(enemies, "spawnTime", 1.6f); // the difficulty's first spawn delay
        Set(enemies, "firstSpawnDelay", 2f);
        return enemies;
    }

    /// <summary>An alien prefab on its layer: sprite, body, collider, steering (Seek + Avoid of other aliens; a ghost wanders).</summary>
    static T Enemy<T>(string name, string layer, Color color) where T : EnemyBehaviour {
        return Prefab(null, () => {
            var go = Obj(name);
            go.layer = LayerMask.NameToLayer(layer);
            Sprite(go, 0.8f, 0.8f, color);
            go.AddComponent<Rigidbody2D>();
            // A radius of 0.4 matches half the 0.8-unit sprite's width.
            go.AddComponent<CircleCollider2D>().radius = 0.4f;
            // The same top speed of 1.5 applies to every alien kind, the ghost included.
            Set(go.AddComponent<SteeringAgent>(), "maxVelocity", 1.5f);
            // Ghosts get Wander only, with a circular area; human, demon and angel get Seek plus
            // an Avoid that steers around bodies on the Enemy and Ghost layers.
            if (typeof(T) == typeof(GhostBehaviour))
                go.AddComponent<Wander>().OffsetType = WanderAreaShape.Circle;
            else {
                go.AddComponent<Seek>();
                // GetMask returns an int; the cast makes Set receive a LayerMask rather than an
                // int.
                Set(go.AddComponent<Avoid>(), "collisionMask", (LayerMask)LayerMask.GetMask("Enemy", "Ghost"));
            }
            go.AddComponent<T>();
            return go;
        }).GetComponent<T>();
    }
    #endregion

    #region Portals
    /// <summary>The turning ring: PortalManager and its input module, the centre circle and the three portals.</summary>
    static PortalManager BuildPortals() {
        var go = Obj("PortalManager");
        // The input module sits on the same object as PortalManager and is handed to it as
        // inputModule.
        var input = go.AddComponent<PortalsLinearInputModule>();
        var portals = go.AddComponent<PortalManager>();
        Set(portals, "inputModule", input);
        // A radius of 1.55 is half the 3.1-unit circle sprite below, which is why that sprite at
        // scale 1 spans the ring.
        Set(portals, "radius", 1.55f);

        // the sacrifice circle: its sprite spans the ring (scale 1), its solid collider sits inside the portals
        var circle = Obj("SacrificeCircle", go.transform);
        // The circle is on the SacrificeCircle layer, while the portals stay on Default.
        circle.layer = LayerMask.NameToLayer("SacrificeCircle");
        Sprite(circle, 3.1f, 3.1f, Color.white);
        // A radius of 1.1 keeps the solid collider 0.45 units inside the 1.55 ring.
        circle.AddComponent<CircleCollider2D>().radius = 1.1f;
        Set(portals, "circleTransform", circle.transform);
        // TintedSprite is a plain value: its sprite is set by name, then the whole value is stored
        // on the manager as circlePartSprite.
        var part = new TintedSprite();
        Set(part, "sprite", Spr(3.1f, 3.1f));
        Set(portals, "circlePartSprite", part);

        // The destruction and spell-effect params are plain objects filled field by field and then
        // stored on the manager; each material comes from Mat and needs its shader to be found.
        var destruction = new PortalBehaviour.PortalDestructionEffectParams();
        destruction.ParticleSystemPrefab = Prefab(null, () => Comp<ParticleSystem>("CollapseParticles").gameObject).GetComponent<ParticleSystem>();
        destruction.CollapseEffectMaterial = Mat("PortalCollapse");
        destruction.CollapseEffectCircleMaterial = Mat("PortalCollapseCircle");
        Set(portals, "destructionEffectParams", destruction);
        var spellEffects = new PortalBehaviour.PortalSpellEffectsParams();
        spellEffects.spMat = Mat("SmartPortals");
        spellEffects.gpMat = Mat("GoldenPortals");
        Set(portals, "spellEffectsParams", spellEffects);

        // The three portals are children of the ring in human, demon, angel order, tinted like
        // their aliens.
        Portal(go.transform, EnemyType.Human, Red);
        Portal(go.transform, EnemyType.Demon, Blue);
        Portal(go.transform, EnemyType.Angel, Green);
        return portals;
    }

    /// <summary>A portal: coloured sprite, trigger box of the same size, hidden golden layer; on the Default layer.</summary>
    static void Portal(Transform ring, EnemyType type, Color color) {
        // The object is named after the enum value, for example PortalHuman.
        var go = Obj("Portal" + type, ring);
        // The trigger box below has exactly the sprite's 1.6 by 0.4 size.
        Sprite(go, 1.6f, 0.4f, color);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1.6f, 0.4f);
        // As a trigger, the box reports aliens entering it instead of blocking them; Boot makes
        // the Ghost layer ignore this Default layer.
        box.isTrigger = true;
        // The golden child is created before PortalBehaviour is added and gets a yellow sprite of
        // the portal's own size.
        var golden = Obj("GoldenLayer", go.transform);
        var portal = go.AddComponent<PortalBehaviour>();
        Set(portal, "enemyType", type);
        // Sprite returns the renderer, so goldenLayer holds the yellow child's SpriteRenderer.
        Set(portal, "goldenLayer", Sprite(golden, 1.6f, 0.4f, Color.yellow));
    }
    #endregion

    #region Spells
    /// <summary>
    /// Needs the Gui from BuildPages for the first skill button and the first-use text.
    /// </summary>
    static SpellManager BuildSpellManager(Gui gui) {
        var spells = Comp<SpellManager>("SpellManager");

        // one object carries the six buff spells, in the order of the spawn probabilities
        var buffs = Obj("BuffSpells", spells.transform);
        // BuffSpell's type argument is inferred from the parameter of the Skills method passed in,
        // so these two calls add whatever spell type that method takes.
        BuffSpell(buffs, "Every alien walks slower for a while.", Skills.SlowMotion);
        BuffSpell(buffs, "Every portal takes every alien for a while.", Skills.SmartPortals);
        // Time collapse first gets the setup from Skills, then its own wave params with AddsEnergy
        // on and a sine-out radius easing.
        BuffSpell<SpellTimeCollapse>(buffs, "A wave sweeps every alien off the field.", s => {
            Skills.TimeCollapse(s);
            var wave = new SpellTimeCollapse.SpellTimeCollapseWaveParams { AddsEnergy = true };
            Set(wave, "radiusExpansionEasing", GoEaseType.SineOut);
            Set(s, "waveParams", wave);
        });
        // The last three spells take no extra values; the empty lambda only fixes the type
        // argument.
        BuffSpell<SpellPortalScale>(buffs, "The portals get narrower for a while.", s => { });
        BuffSpell<SpellPortalInertia>(buffs, "The ring keeps turning after you let go.", s => { });
        BuffSpell<SpellColorblind>(buffs, "Colours fade away for a while.", s => { });
        Set(spells, "buffsSpellsParent", buffs.transform);

        Set(spells, "buffPrefab", Prefab(null, () => {
            var go = Obj("Buff");
            go.layer = LayerMask.NameToLayer("Buffs");
            Sprite(go, 0.8f, 0.8f, Color.yellow);
            var collider = go.AddComponent<CircleCollider2D>();
            // A radius of 0.5 reaches 0.1 past the 0.8-unit sprite's half width of 0.4, and as a
            // trigger it reports overlaps instead of blocking.
            collider.radius = 0.5f;
            collider.isTrigger = true;
            go.AddComponent<Buff>(); // head particles and trail: blank children
            return go;
        }).GetComponent<Buff>());
        Set(spells, "buffInfoNotificationPrefab", Prefab(null, () => {
            // The notification is a UI object with an Animator and a Text child, and its timed
            // state passes OnAnimFinished as its end.
            var go = UI("BuffInfoNotification");
            var anim = go.AddComponent<Animator>();
            Controller(anim, State("Idle", null, 0f), State("BuffInfoNotification", null, 1.5f, end: "OnAnimFinished"));
            Text("Text", go.transform);
            return go.AddComponent<BuffInfoNotification>().gameObject;
        }).GetComponent<BuffInfoNotification>());

        // The skill button built on the gameplay page is passed as skillsFirstButton.
        Set(spells, "skillsFirstButton", gui.SkillButton);
        // Skills.Build is given the manager's transform as parent here, and the Transform it
        // returns becomes skillsParent; MenuScene calls it with no parent.
        Set(spells, "skillsParent", Skills.Build(spells.transform));
        Set(spells, "firstUseMessageTextSwitcher", gui.FirstUseText);

        var timeCollapse = new SpellTimeCollapse.SharedTimeCollapseProfile();
        Set(timeCollapse, "wavePrefab", Prefab(null, () => {
            var go = Obj("TimeCollapseWave");
            go.AddComponent<SpellTimeCollapseWave>();
            go.AddComponent<TimeCollapseShaderEffect>();
            // No MeshRenderer is added in this factory; the line expects one of the two components
            // just added to bring it, or GetComponent returns null.
            go.GetComponent<MeshRenderer>().sharedMaterial = Mat("TimeCollapseWave");
            return go;
        }).GetComponent<SpellTimeCollapseWave>());
        // Each shared profile is stored on the manager only after its prefab field is set.
        Set(spells, "sharedTimeCollapseProfile", timeCollapse);
        var personalPortal = new SpellPersonalPortal.SharedPersonalPortalProfile();
        Set(personalPortal, "effectPrefab", Prefab(null, () => {
            var go = Obj("PersonalPortal");
            Sprite(go, 2f, 2f, new Color(1f, 1f, 1f, 0.5f)); // radius 1 at scale 1
            return go.AddComponent<PersonalPortalEffect>().gameObject;
        }).GetComponent<PersonalPortalEffect>());
        Set(spells, "sharedPersonalPortalProfile", personalPortal);
        return spells;
    }

    /// <summary>
    /// Every call adds its spell to the same GameObject, so all six share the object set as
    /// buffsSpellsParent; values runs last and sets any field of that spell type.
    /// </summary>
    static void BuffSpell<T>(GameObject go, string description, Action<T> values) where T : Spell {
        var spell = go.AddComponent<T>();
        Set(spell, "buffDescription", description);
        values(spell);
    }
    #endregion

    #region Pages
    /// <summary>The UI pieces that objects outside the pages point to.</summary>
    class Gui {
        /// <summary>
        /// Filled only by BuildPages; Blocker is a bare UIPage with no handler class.
        /// </summary>
        public UIPage Blocker;
        public SkillButton SkillButton;
        public TextSwitcher FirstUseText, TutorialText;
        public Button Continue;
    }

    /// <summary>Every page and popup GUIManager looks up, windows first, popups above them, the loading page on top.</summary>
    static Gui BuildPages(Transform canvas) {
        // Pages are created as siblings under the canvas, and Unity UI draws later siblings above
        // earlier ones, so PageLoading, made last, covers every other page.
        var gui = new Gui();
        var gameplay = Page<PageGameplayHandlers>("PageGameplay", canvas);
        var pause = Page<PopupPauseHandlers>("PopupPause", canvas);
        var saveme = Page<PopupSavemeHandlers>("PopupSaveme", canvas);
        var gameover = Page<PopupGameoverHandlers>("PopupGameover", canvas);
        var chooseReward = Page<PopupChooseRewardHandlers>("PopupChooseReward", canvas);
        var purchasePots = Page<PopupPurchasePotsHandlers>("PopupPurchasePots", canvas);
        var purchaseSkills = Page<PopupPurchaseSkillsHandlers>("PopupPurchaseSkills", canvas);
        var info = Page<PopupInfoHandlers>("PopupInfo", canvas);
        var confirm = Page<PopupConfirmPurchaseHandlers>("PopupConfirmPurchase", canvas);
        var error = Page<PopupErrorHandlers>("PopupError", canvas);
        gui.Blocker = Page<UIPage>("PopupPurchaseUIBlocker", canvas);
        Page<PageLoadingHandlers>("PageLoading", canvas);

        // gameplay page: score, energy, pause, the active effects list, notifications, skills, hints
        var t = gameplay.transform;
        // The page's own RectTransform serves as its content.
        Set(gameplay, "content", (RectTransform)t);
        var gameplayAnim = gameplay.gameObject.AddComponent<Animator>();
        // Besides zero-length Idle, the page's Animator has one 0.3-second AddEnergy state with
        // the second name addEnergy.
        Controller(gameplayAnim, State("Idle", null, 0f), State("AddEnergy", "addEnergy", 0.3f));
        Set(gameplay, "textScore", Text("TextScore", t, "0"));
        Set(gameplay, "textEnergy", Text("TextEnergy", t, "0"));
        // The third argument of Button is the click handler; BtnContinue below gets none and is
        // wired in Build instead.
        Set(gameplay, "btnPause", Button("BtnPause", t, gameplay.OnButtonPausePressed));
        // SpellEffectItem, under the SpellEffects object, is the template stored as
        // buffEffectsPrefab, with its icon and slider as children.
        var effect = Comp<SpellEffectListItem>("SpellEffectItem", UI("SpellEffects", t).transform, true);
        Set(effect, "icon", Image("Icon", effect.transform));
        Set(effect, "slider", Slider("Slider", effect.transform));
        Set(gameplay, "buffEffectsPrefab", effect);
        // Nothing here adds a NotificationManager; the call expects one already on the gameplay
        // page's object.
        var notifications = gameplay.GetComponent<NotificationManager>();
        var sample = Text("Notification", UI("Notifications", t).transform);
        // The sample text gets a one-text TextSwitcher before NotificationItem is added to it.
        Switcher(sample, false);
        Set(notifications, "notificationSample", sample.gameObject.AddComponent<NotificationItem>());
        Set(notifications, "defaultTimeSettings", TextSwitcher.TextSwitcherTimeSettings.DefaultSettings);
        Set(notifications, "busyTimeSettings", new TextSwitcher.TextSwitcherTimeSettings(0.3f, 0.3f, 1f, 0.4f));

        var skillButton = Button("SkillButton", UI("SkillButtons", t).transform);
        skillButton.GetComponentInChildren<Text>(true).text = "0"; // the first Text shows the charges
        var cooldown = skillButton.gameObject.AddComponent<Animator>();
        // Besides zero-length Ready, the button's Animator has a Cooldown state whose speed is
        // read from SpeedScale and which carries SkillButtonCooldownStateBehaviour.
        Controller(cooldown, State("Ready", null, 0f),
            State("Cooldown", "StartCooldown", 1f, speed: "SpeedScale", behaviours: new[] { typeof(SkillButtonCooldownStateBehaviour) }));
        // The SkillButton goes on after its Animator, and its cooldown mask is a child image.
        gui.SkillButton = skillButton.gameObject.AddComponent<SkillButton>();
        Set(gui.SkillButton, "cooldownMask", Image("CooldownMask", skillButton.transform));
        // The first-use text switches a single Text, while the tutorial text uses two-text mode.
        gui.FirstUseText = Switcher(Text("TextFirstUse", t), false);
        gui.TutorialText = Switcher(Text("TextTutorial", t), true);
        // BtnContinue is created without a handler; Build adds the tutorial's listener.
        gui.Continue = Button("BtnContinue", t);
        // Turning reads gui.SkillButton and gui.FirstUseText, so it must run after both are set.
        Turning(gameplay, gui);

        t = pause.transform;
        // Only one MissionSlot is built, under Missions, and stored as firstMissionSlot.
        var slot = Comp<MissionSlot>("MissionSlot", UI("Missions", t).transform, true);
        var st = slot.transform;
        Set(slot, "title", Text("TextTitle", st));
        Set(slot, "description", Text("TextDescription", st));
        Set(slot, "textReward", Text("TextReward", st, "REWARD:"));
        Set(slot, "textProgress", Text("TextProgress", st));
        Set(slot, "sliderProgress", Slider("SliderProgress", st));
        Set(slot, "imgComplete", Image("ImgComplete", st));
        Set(slot, "imgExpand", Image("ImgExpand", st));
        Set(slot, "btnSkip", Button("BtnSkipMission", st));
        Set(slot, "btnGetReward", Button("BtnGetReward", st));
        var volume = Button("ToggleVolume", t).gameObject.AddComponent<SimpleToggle>();
        // The toggle's event is fetched by name and given the pause popup's handler directly.
        Get<SimpleToggle.ToggleEvent>(volume, "onValueChanged").AddListener(pause.OnToggleVolumeValueChanged);
        Set(pause, "firstMissionSlot", slot);
        Set(pause, "toggleVolume", volume);
        Set(pause, "textNoMissions", Text("TextNoMissions", t, "No missions"));
        Button("BtnResume", t, pause.OnButtonResumePressed);
        Button("BtnPauseMenu", t, pause.OnButtonMenuPressed);

        t = saveme.transform;
        Set(saveme, "sliderTimer", Slider("SliderTimer", t));
        Set(saveme, "textPotsCount", Text("TextPotsCount", t, "0"));
        var savePots = Button("BtnSaveWithPots", t, saveme.OnButtonSavePotsPressed);
        var priceText = savePots.GetComponentInChildren<Text>(true);
        // The label starts as a format string with a single {0} slot.
        priceText.text = "Save for {0} pots";
        Set(saveme, "textRequiredPotsButton", priceText);
        Set(saveme, "btnSaveWithPots", savePots);
        Set(saveme, "btnWatchVideo", Button("BtnWatchVideo", t, saveme.OnButtonSaveVideoPressed));
        Set(saveme, "savemeTime", 5f);
        Button("BtnSavemeClose", t, saveme.OnButtonClosePressed);

        t = gameover.transform;
        Set(gameover, "textScore", Text("TextScore", t));
        Set(gameover, "textBestScoreLabel", Text("TextBestScoreLabel", t, "BEST"));
        Set(gameover, "textBestScoreValue", Text("TextBestScoreValue", t));
        Set(gameover, "textBestScoreNotification", Text("TextNewRecord", t, "NEW RECORD!"));
        Set(gameover, "textEnergy", Text("TextEnergy", t));
        var doubleEnergy = Button("BtnDoubleEnergy", t, gameover.OnButtonDoubleEnergyPressed);
        doubleEnergy.GetComponentInChildren<Text>(true).text = "DOUBLE";
        Set(gameover, "btnDoubleEnergy", doubleEnergy);
        Set(gameover, "textDoubleEnergy", Text("TextDoubleEnergy", t, "Double your energy with a video"));
        Set(gameover, "textEnergyDoubled", Text("TextEnergyDoubled", t, "ENERGY DOUBLED!"));
        Button("BtnRestart", t, gameover.OnButtonRestart);
        Button("BtnGameoverMenu", t, gameover.OnButtonMenuPressed);
        Button("BtnGameoverShop", t, gameover.OnButtonShopPressed);
        Button("BtnShareFacebook", t, gameover.OnButtonShareFacebookPressed);
        Button("BtnShareUniversal", t, gameover.OnButtonShareUniversalPressed);

        t = chooseReward.transform;
        var energyReward = Button("BtnRewardEnergy", t, chooseReward.OnButtonEnergyPressed);
        var potsReward = Button("BtnRewardPots", t, chooseReward.OnButtonPotsPressed);
        Set(chooseReward, "btnEnergy", energyReward);
        Set(chooseReward, "btnPots", potsReward);
        // Each amount label is a child of its reward button, not of the popup.
        Set(chooseReward, "textEnergyAmount", Text("TextEnergyAmount", energyReward.transform, "{0} ENERGY"));
        Set(chooseReward, "textPotsAmount", Text("TextPotsAmount", potsReward.transform, "{0} POTS"));
        Set(chooseReward, "textTitle", Text("TextTitle", t, "Choose your reward!"));
        Button("BtnChooseRewardClose", t, chooseReward.OnButtonClosePressed);

        t = purchasePots.transform;
        Set(purchasePots, "textPopupTitle", Text("TextTitle", t, "You need {0} more pots"));
        Set(purchasePots, "imgPotIcon", Image("ImgPotIcon", t));
        Set(purchasePots, "textPotTitle", Text("TextPotTitle", t));
        Set(purchasePots, "textPotPrice", Text("TextPotPrice", t));
        Button("BtnBuyPots", t, purchasePots.OnButtonBuyPressed);
        Button("BtnPurchasePotsClose", t, purchasePots.OnButtonClosePressed);

        t = purchaseSkills.transform;
        Set(purchaseSkills, "toggleFirstSkill", Toggle("ToggleFirstSkill", t));
        Set(purchaseSkills, "textSkillName", Text("TextSkillName", t));
        Set(purchaseSkills, "textSkillDescription", Text("TextSkillDescription", t));
        Button("BtnBuySkill", t, purchaseSkills.OnButtonBuyPressed);
        Button("BtnPurchaseSkillsPlay", t, purchaseSkills.OnButtonPlayPressed);

        t = info.transform;
        info.gameObject.AddComponent<Animator>(); // its "Checked" flag only
        Set(info, "textTitle", Text("TextTitle", t));
        Set(info, "textContent", Text("TextContent", t));
        Set(info, "imgIcon", Image("ImgIcon", t));
        // The lambda drops the toggle's bool, since OnToggleDontShowValueChanged is called with no
        // arguments.
        Set(info, "toggleDontShow", Toggle("ToggleDontShow", t, on => info.OnToggleDontShowValueChanged()));
        Button("BtnInfoOk", t, info.OnButtonOKPressed);

        t = confirm.transform;
        Set(confirm, "raycastBlocker", Comp<Selectable>("RaycastBlocker", t, true));
        Set(confirm, "textTitle", Text("TextTitle", t, "Watch a video to"));
        Set(confirm, "textTitleSuccess", Text("TextTitleSuccess", t));
        Set(confirm, "textError", Text("TextError", t, "Sorry, no video available :("));
        Set(confirm, "btnOk", Button("BtnConfirmOk", t, confirm.OnConfirmButtonPressed));
        Set(confirm, "btnCancel", Button("BtnConfirmCancel", t, confirm.OnCancelButtonPressed));

        Set(error, "textError", Text("TextError", error.transform));
        Button("BtnErrorClose", error.transform, error.OnButtonClosePressed);
        return gui;
    }

    /// <summary>What turning the phone changes on the gameplay page: each component holds its landscape and portrait values.</summary>
    static void Turning(PageGameplayHandlers gameplay, Gui gui) {
        // the pause button, top right, comes down below the score in portrait
        var pause = (RectTransform)Get<Button>(gameplay, "btnPause").transform;
        // With both anchors at (1, 1), the button is pinned to the top-right corner: (-100, -100)
        // puts it 100 units left of it and 100 below it, and portrait moves it 120 lower.
        pause.anchorMin = pause.anchorMax = Vector2.one;
        pause.anchoredPosition = new Vector2(-100, -100);
        var position = pause.gameObject.AddComponent<AlternativeOrientationPosition>();
        // The landscape value is read back from anchoredPosition, so the line above must run
        // first.
        Set(position, "landscapePosition", pause.anchoredPosition);
        Set(position, "portraitPosition", new Vector2(-100, -220));

        // the first-use hint: a smaller font in portrait
        var hint = gui.FirstUseText.GetComponent<Text>();
        // The Text starts with the landscape values, matching landscapeSettings below.
        hint.fontSize = 34;
        hint.alignment = TextAnchor.MiddleCenter;
        var text = hint.gameObject.AddComponent<OrientationDependentText>();
        Values(text, "landscapeSettings", ("Alignment", TextAnchor.MiddleCenter), ("FontSize", 34));
        Values(text, "portraitSettings", ("Alignment", TextAnchor.MiddleCenter), ("FontSize", 26));

        // the skill buttons' panel: a column at the right edge in landscape, a row of two at the bottom in portrait
        var panel = (RectTransform)gui.SkillButton.transform.parent;
        // Landscape: both x anchors at 1 with offsets from -220 to -20 give a column 200 units
        // wide, 20 in from the right edge, over the middle half of the height (0.25 to 0.75).
        panel.anchorMin = new Vector2(1, 0.25f);
        panel.anchorMax = new Vector2(1, 0.75f);
        panel.offsetMin = new Vector2(-220, 0);
        panel.offsetMax = new Vector2(-20, 0);
        var size = panel.gameObject.AddComponent<AlternativeOrientationSize>(); // its landscape profile: the rect as set
        Set(size, "changeAnchor", true);
        // Portrait: both y anchors at 0, x anchors from 0.25 to 0.75 and y offsets from 20 to 220
        // give a strip 200 units tall, 20 above the bottom, across the middle half of the width.
        Values(size, "portraitProfile", ("MinAnchor", new Vector2(0.25f, 0)), ("MaxAnchor", new Vector2(0.75f, 0)),
            ("OffsetMin", new Vector2(0, 20)), ("OffsetMax", new Vector2(0, 220)));
        var grid = panel.gameObject.AddComponent<GridLayoutGroup>();
        grid.constraintCount = 1;
        grid.spacing = new Vector2(0, 20);
        var columns = grid.gameObject.AddComponent<OrientationDependentGridLayout>();
        // A count of 1 with vertical spacing stacks the buttons; a count of 2 with horizontal
        // spacing lays out the portrait row of two.
        Values(columns, "landscapeSettings", ("ConstraintCount", 1), ("Spacing", grid.spacing));
        Values(columns, "portraitSettings", ("ConstraintCount", 2), ("Spacing", new Vector2(20, 0)));

        // the field's frame keeps the field's shape: the field is turned in portrait
        var frame = Image("FieldFrame", gameplay.transform).gameObject.AddComponent<InverseAspectRatioFitter>();
        // 16 / 9 ≈ 1.78; GetComponent expects an AspectRatioFitter to be on the object once
        // InverseAspectRatioFitter is added.
        frame.GetComponent<AspectRatioFitter>().aspectRatio = 16f / 9f;
    }

    /// <summary>Sets fields of the [Serializable] value in a component's field, once the serializer's blanks are made.</summary>
    static void Values(Component c, string field, params (string name, object value)[] values) {
        // FillBlanks runs first so the nested value exists; each pair then sets one member of it
        // by name, through Get and then Set.
        FillBlanks(c.gameObject);
        foreach (var (name, value) in values) Set(Get<object>(c, field), name, value);
    }

    static TextSwitcher Switcher(Text text, bool twoTextMode) {
        var switcher = text.gameObject.AddComponent<TextSwitcher>();
        // Every switcher starts with the default timing; only the mode differs between callers.
        Set(switcher, "timeSettings", TextSwitcher.TextSwitcherTimeSettings.DefaultSettings);
        Set(switcher, "twoTextMode", twoTextMode);
        return switcher;
    }
    #endregion

    #region Pieces
    /// <summary>A tutorial hand: a sprite with its helper, in world space.</summary>
    static T Hand<T>(string name, Transform parent) where T : HandHelper {
        var go = Obj(name, parent);
        Sprite(go, 0.6f, 0.8f, Color.white);
        return go.AddComponent<T>();
    }

    /// <summary>A blank sprite of the given world size (10 pixels per unit), centred.</summary>
    static Sprite Spr(float width, float height) {
        // Width and height become pixels at 10 per unit, so Spr(0.8f, 0.8f) makes an 8 by 8
        // texture that is shown as 0.8 by 0.8 world units; Spr(3.1f, 3.1f) makes 31 by 31.
        var texture = new Texture2D(Mathf.RoundToInt(width * 10), Mathf.RoundToInt(height * 10));
        return UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 10);
    }

    /// <summary>A material for a shader the art would hold (materials have no blank form).</summary>
    static Material Mat(string name) {
        // Shader.Find looks the shader up by name, and the material takes that same name.
        return new Material(Shader.Find(name)) { name = name };
    }

    static SpriteRenderer Sprite(GameObject go, float width, float height, Color color) {
        // The renderer is returned so callers such as Portal can store it directly.
        var sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Spr(width, height);
        sr.color = color;
        return sr;
    }
    #endregion
}
