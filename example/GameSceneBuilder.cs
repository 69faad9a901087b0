// Builds the Game scene, loaded beside every other scene: GameScene with the loading screen and dialog boxes,
// the event system, the slide-out menu, the tap effect, the user settings, the sound desk and Definitions with a
// small data set.
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Definitions;
using Common.Sound;
using Scenes;
using Scenes.Battle.Character;
using Enemy = Common.Definitions.Enemy;
using Scenes.Battle.Character.AI;
using Scenes.Loading;
using Scenes.Menu;
using Scenes.QuestSelect;
using Scenes.TapEffect;
using Scenes.Zukan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velnelin.Controls.DialogBox;
using Velnelin.Scenes.Game.Tips;
using static Common.Definitions.Common.Definitions;
using static Example.Build;

namespace Example
{
    /// <summary>Stands in for the menu panel's slide animation: on screen while open, off screen while closed.</summary>
    public class Slide : MonoBehaviour
    {
        public Vector3 Shown, Hidden;
        /// <summary>
        /// Open and Closed share their names with the events that BuildMenu's Open and Closed
        /// states raise. Each event moves the panel straight to its end position rather than
        /// sliding it.
        /// </summary>
        void Open() => transform.position = Shown;
        void Closed() => transform.position = Hidden;
    }

    public static class GameSceneBuilder
    {
        /// <summary>
        /// BuildSound has to run first, because it fills the static SoundManagerBGM that the last
        /// step hands to GameScene.
        /// </summary>
        public static void Build()
        {
            var game = Obj<GameScene>("GameScene");
            // Buttons and EventTriggers receive pointer events only through an EventSystem, and
            // this scene holds that object.
            Obj<EventSystem>("EventSystem");
            BuildSound();
            Obj<UserSettingsManager>("UserSettings");
            BuildDefinitions(Obj<Definitions>("Definitions"));

            var canvas = FullScreen("GameCanvas", game.transform);
            // The tap effect's full-screen image is created before the menu, so the menu draws
            // over it. Its raycasts are off, so it never blocks taps.
            game.TapEffectorRenderTexture = BuildTapEffect(game.transform, canvas);
            BuildMenu(canvas);
            game.DialogBoxs = Ui("DialogBoxs", canvas, 683, 384, 1366, 768);
            // The two prefabs differ only in the title: DialogBox gets one and MessageBox does
            // not.
            game.DialogBoxPrefab = DialogBoxPrefab("DialogBox", true);
            game.MessageBoxPrefab = DialogBoxPrefab("MessageBox", false);
            // SimpleLoading is an inactive 200 by 200 rectangle in the screen's centre with
            // nothing inside it.
            game.SimpleLoading = Ui("SimpleLoading", canvas, 683, 384, 200, 200, false).gameObject;
            game.ProvisionalCamera = Obj<Camera>("ProvisionalCamera", game.transform);
            game.ProvisionalCamera.gameObject.SetActive(false);
            game.Loading = BuildLoading(canvas);
            game.BGM = SoundManagerBGM;
        }

        /// <summary>
        /// Being static, this field outlives a build and holds the first BGM channel's source from
        /// the most recent BuildSound call.
        /// </summary>
        static AudioSource SoundManagerBGM;

        static void BuildSound()
        {
            var manager = Obj<SoundManager>("SoundManager");
            // Two BGM channels, BGM0 and BGM1, are made, each with an AudioSource of its own.
            manager.BGMChannels = Enumerable.Range(0, 2).Select(i =>
            {
                var bgm = Obj<BGMController>("BGM" + i, manager.transform);
                bgm.audioSource = bgm.gameObject.AddComponent<AudioSource>();
                return bgm;
            }).ToArray();
            SoundManagerBGM = manager.BGMChannels[0].audioSource;
            // Each call makes count controllers named by name and index, such as SE0 to SE2. All
            // are children of the manager and all share the same stop flag.
            SoundController[] Channels(string name, int count, bool stopOnSceneChange) => Enumerable.Range(0, count).Select(i =>
            {
                var channel = Obj<SoundController>(name + i, manager.transform);
                channel.isStopWhenSceneChanges = stopOnSceneChange;
                return channel;
            }).ToArray();
            // The SE and Voice channels stop on a scene change, while the three SystemSE channels
            // keep playing through it. Together with the two BGM channels, that makes nine
            // SoundControllers and eleven channel objects.
            manager.SEChannels = Channels("SE", 3, true);
            manager.SystemSEChannels = Channels("SystemSE", 3, false);
            manager.VoiceChannels = Channels("Voice", 1, true);
        }

        static Loading BuildLoading(Transform canvas)
        {
            // The loading screen is built inactive and full-screen. Its back image is a raycast
            // target, so while loading shows, taps do not reach what lies underneath.
            var rect = Ui("Loading", canvas, 683, 384, 1366, 768, false);
            Image("LoadingBack", rect, 683, 384, 1366, 768, "LoadingBack", true);
            // Setting Loading true runs Idle into FadeIn, 0.5 seconds scaled by Speed, then into
            // the looping Loading state. Setting it false runs FadeOut and returns to Idle. If
            // Loading is cleared during FadeIn, FadeIn still plays to its end, and Loading then
            // passes straight on to FadeOut.
            var controller = new AnimatorController();
            controller.Bool("Loading").Float("Speed", 1);
            controller.DefaultState = "Idle";
            controller.State("Idle", 1, true);
            controller.State("FadeIn", 0.5f, false, 1, "Speed");
            controller.State("Loading", 1, true);
            controller.State("FadeOut", 0.5f, false, 1, "Speed");
            controller.Transition("Idle", "FadeIn").If("Loading");
            controller.Transition("FadeIn", "Loading").ExitTime(1);
            controller.Transition("Loading", "FadeOut").IfNot("Loading");
            controller.Transition("FadeOut", "Idle").ExitTime(1);
            rect.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            var loading = rect.gameObject.AddComponent<Loading>();
            var tips = Ui<Tips>("Tips", rect, 683, 150, 800, 120);
            tips.Title = Text("TipsTitle", tips.transform, 683, 180);
            tips.Body = Text("TipsBody", tips.transform, 683, 130);
            loading.Tips = tips;
            loading.PercentText = Text("PercentText", rect, 1200, 60);
            loading.ProgressBar = Ui<Slider>("ProgressBar", rect, 683, 60, 600, 20);
            // With the slider's minimum left at its default of 0, the bar runs from 0 to 100.
            loading.ProgressBar.maxValue = 100;
            return loading;
        }

        /// <summary>
        /// The back image also takes the box's name as its sprite name, so DialogBox and MessageBox
        /// each get their own placeholder art.
        /// </summary>
        static DialogBox DialogBoxPrefab(string name, bool withTitle) => Prefab(() =>
        {
            var box = Ui<DialogBox>(name, null, 683, 384, 700, 400);
            Image(name + "Back", box.transform, 683, 384, 700, 400, name, true);
            // Without a title, the box's Title field stays unset.
            if (withTitle) box.Title = Text("Title", box.transform, 683, 540);
            box.Description = Text("Description", box.transform, 683, 420);
            box.Buttons = Ui("Buttons", box.transform, 683, 260, 600, 80);
            // No handler is wired to the close button here.
            box.CloseButton = Button("CloseButton", box.transform, 1000, 550, 60, 60, null);
            // Each box prefab carries its own button prefab, and the label is built at the
            // button's own centre, (683, 260).
            box.ButtonPrefab = Prefab(() =>
            {
                var button = Button("DialogButton", null, 683, 260, 200, 60, null);
                Text("Label", button.transform, 683, 260);
                return button.gameObject;
            }).GetComponent<Button>();
            return box.gameObject;
        }).GetComponent<DialogBox>();

        static void BuildMenu(Transform canvas)
        {
            var root = Ui("Menu", canvas, 683, 384, 1366, 768);
            root.gameObject.AddComponent<CanvasGroup>();
            var menu = root.gameObject.AddComponent<MenuController>();
            menu.BG = Image("MenuBG", root, 683, 384, 1366, 768, null, false);
            menu.BG.gameObject.AddComponent<Button>().onClick.AddPersistentListener(menu.OnOtherTap);
            Button("MenuButton", root, 1316, 718, 80, 80, menu.OnOpenTap);
            // The panel is 400 wide and centred at 1166, so on screen it covers x 966 to 1366
            // along the right edge.
            var panel = Ui("MenuPanel", root, 1166, 384, 400, 768);
            var controller = new AnimatorController();
            controller.Trigger("Open").Trigger("Close");
            controller.DefaultState = "Closed";
            // Each state raises an event of its own name, and Slide turns that event into a jump
            // to the matching position.
            controller.State("Closed", 0.3f, false).Events.Add("Closed");
            var open = controller.State("Open", 0.3f, false);
            open.Behaviours.Add(Behaviour<SliderSlideEndAnimatorBehaviour>());
            open.Events.Add("Open");
            var slide = panel.gameObject.AddComponent<Slide>();
            (slide.Shown, slide.Hidden) = (panel.position, panel.position + new Vector3(2000, 0, 0));
            // Open and Close are triggers reachable from any state, so either one can interrupt
            // the other.
            controller.AnyState("Open").If("Open");
            controller.AnyState("Closed").If("Close");
            menu.MenuAnimator = panel.gameObject.AddComponent<Animator>();
            menu.MenuAnimator.runtimeAnimatorController = controller;
            Button("CloseMenuButton", panel, 1316, 718, 80, 80, menu.OnCloseTap);
            var entries = new (string, UnityEngine.Events.UnityAction)[]
            {
                ("MenuMyRoomButton", menu.OnMyRoomTap), ("MenuQuestButton", menu.OnQuestTap), ("MenuCharaButton", menu.OnCharaTap),
                ("MenuZukanButton", menu.OnZukanTap), ("MenuShopButton", menu.OnShopTap), ("MenuItemButton", menu.OnItemTap),
                ("MenuOptionButton", menu.OnOptionTap),
            };
            // The buttons step down from y 620 by 80 pixels each, to 140 for the seventh. Each is
            // 70 high, which leaves a 10 pixel gap to the next.
            for (var i = 0; i < entries.Length; i++) Button(entries[i].Item1, panel, 1166, 620 - i * 80, 300, 70, entries[i].Item2);
            var blurCamera = Obj<Camera>("MenuCamera", root);
            // The blur component sits on its own camera under the menu root, with a material made
            // from the shader found by the name Gauss.
            menu.Gauss = blurCamera.gameObject.AddComponent<Gauss>();
            menu.Gauss.Material = new Material(Shader.Find("Gauss")) { name = "Gauss" };
        }

        static RawImage BuildTapEffect(Transform parent, Transform canvas)
        {
            var raw = Ui<RawImage>("TapEffectorRenderTexture", canvas, 683, 384, 1366, 768);
            raw.raycastTarget = false;
            var effector = Obj("TapEffector", parent);
            var camera = Obj<Camera>("TapEffectCamera", effector.transform);
            // Each particle object gets a TapEffect component, and the array collects the
            // ParticleSystem found on that same object.
            ParticleSystem[] Particles(string name, int count) => Enumerable.Range(0, count)
                .Select(i => Obj<TapEffect>(name + i, effector.transform).GetComponent<ParticleSystem>()).ToArray();
            var tapEffector = effector.AddComponent<TapEffector>();
            tapEffector.TargetCamera = camera;
            tapEffector.TargetRawImage = raw;
            // These fields are private, so Set writes them by name through reflection. Items and
            // emit counts pair by index: the first tap particle gets 5 and the second gets 1, and
            // each drag array holds one entry.
            Set(tapEffector, "TapEffectItems", Particles("TapParticle", 2));
            Set(tapEffector, "TapEffectEmits", new[] { 5, 1 });
            Set(tapEffector, "DragEffectItems", Particles("DragParticle", 1));
            Set(tapEffector, "DragEffectEmits", new[] { 1 });
            Set(tapEffector, "DragEffectEmitFlags", new[] { true });
            return raw;
        }

        /// <summary>Sets a private serialized field, as the scene file does.</summary>
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .SetValue(target, value);

        // ---- the small data set ----

        static void BuildDefinitions(Definitions definitions)
        {
            // Clip caches each clip by name and sizes it at 44100 samples a second. A 30 second
            // BGM therefore holds 1,323,000 samples, and a 0.3 second sound holds 13,230.
            SoundItem Sound(string name, float seconds) => new SoundItem { Name = name, AudioClip = Clip(name, seconds) };
            definitions.BGMList = new List<SoundItem> { Sound("Title", 30), Sound("MyRoom", 30), Sound("Quest", 30), Sound("Result", 30) };
            definitions.SEList = new List<SoundItem> { Sound("Attack", 0.3f), Sound("CaughtDream", 0.5f) };
            definitions.SystemSEList = new List<SoundItem>
            {
                Sound("Decide", 0.2f), Sound("Cancel", 0.2f), Sound("QuestDecide", 0.5f), Sound("QuestClear", 1.5f), Sound("TapMainCharacter", 0.3f),
            };
            // A single die particle prefab is made here and given to every creature model below.
            var dieParticle = Prefab(() =>
            {
                var particle = Obj<ParticleSystem>("DieParticle");
                particle.gameObject.AddComponent<DieParticle>().ParticleTime = 1;
                return particle.gameObject;
            }).GetComponent<ParticleSystem>();
            // Sprite names are built from the creature's name, such as PyonIcon and
            // PyonSilhouette, and each name gets its own cached placeholder.
            Enemy Creature(string name, int point) => new Enemy
            {
                Name = name, EnemyPoint = point, IconSprite = Sprite(name + "Icon"), CharacterSprite = Sprite(name),
                SilhouetteSprite = Sprite(name + "Silhouette"), CharacterNameSprite = Sprite(name + "Name"),
                DescriptionSprite = Sprite(name + "Description"), ZukanShowPosition = new Vector3(0, -1, 0),
                ModelPrefab = CreatureModel(name, dieParticle),
            };
            definitions.EnemyList = new List<Enemy> { Creature("Pyon", 50), Creature("Mofu", 100), Creature("Kuro", 200) };
            // There is one Zukan entry per creature, in the same order and under the same name.
            definitions.ZukanItemList = definitions.EnemyList.Select(e => new ZukanItem { Name = e.Name }).ToList();
            NameAndCount Count(string name, int count) => new NameAndCount { Name = name, Count = count };
            AppearEnemy Appear(string name, int min, int max) => new AppearEnemy { Name = name, MinCount = min, MaxCount = max };
            // The quests refer to creatures by their names in EnemyList and to rewards by their
            // names in RewardItemList. Meadow carries the same numbers as the quest that
            // BattleScene gives its battle controller, with a pin colour added.
            definitions.QuestList = new List<Quest>
            {
                new Quest
                {
                    Name = "Meadow", PinColor = ButtonPinColor.Green, TimeLimit = 90,
                    EnemyCatchNormList = { Count("Pyon", 2) }, AppearEnemyList = { Appear("Pyon", 3, 4) },
                    RewardList = { Count("Coin", 100) },
                },
                new Quest
                {
                    Name = "Forest", PinColor = ButtonPinColor.Blue, TimeLimit = 150,
                    EnemyCatchNormList = { Count("Pyon", 1), Count("Mofu", 2) },
                    AppearEnemyList = { Appear("Pyon", 2, 3), Appear("Mofu", 3, 5) }, RewardList = { Count("Coin", 200), Count("Gem", 1) },
                },
                new Quest
                {
                    Name = "Cave", PinColor = ButtonPinColor.Orange, TimeLimit = 125, HideQuest = true,
                    EnemyCatchNormList = { Count("Kuro", 1) }, AppearEnemyList = { Appear("Kuro", 2, 3) }, RewardList = { Count("Gem", 3) },
                },
            };
            definitions.RewardItemList = new List<RewardItem>
            {
                new RewardItem { Name = "Coin", NameTextSprite = Sprite("CoinName") }, new RewardItem { Name = "Gem", NameTextSprite = Sprite("GemName") },
            };
            // Every skill gets a 3 second reload and a 0.4 second sound, with its sprites named
            // after the skill.
            Skill SkillOf(string name, SkillStatus status) => new Skill
            {
                Name = name, SE = Clip(name + "SE", 0.4f), skillChipSprite = Sprite(name + "Chip"), skillInActiveChipSprite = Sprite(name + "ChipOff"),
                DetailSprite = Sprite(name + "Detail"), RangeSprite = Sprite(name + "Range"), TargetSprite = Sprite(name + "Target"),
                reloadTime = 3, InitialStatus = status,
            };
            // These names match BattleScene's Skills, and Freeze is the only skill that starts
            // inactive.
            definitions.SkillList = new List<Skill>
            {
                SkillOf("Spin", SkillStatus.Active), SkillOf("Dash", SkillStatus.Active), SkillOf("Thunder", SkillStatus.Active),
                SkillOf("Freeze", SkillStatus.InActive),
            };
            definitions.MyRoomReactionList = new List<string> { "Wave", "Jump" };
        }

        /// <summary>A creature's model: it wanders, notices the player within its search area and can be caught.</summary>
        static GameObject CreatureModel(string name, ParticleSystem dieParticle) => Prefab(() =>
        {
            var go = Obj(name + "Model");
            go.tag = "Enemy";
            // The full name is needed here because Enemy in this file is an alias for the data
            // class.
            var enemy = go.AddComponent<Scenes.Battle.Character.Enemy>();
            enemy.DieParticle = dieParticle;
            var controller = new AnimatorController();
            // Dead is a trigger reachable from any state, so a creature can die while idle or
            // running. The Dead state lasts 0.5 seconds and has no way out.
            controller.Bool("Running").Trigger("Dead");
            controller.DefaultState = "Idle";
            controller.State("Idle", 1, true);
            controller.State("Run", 1, true);
            controller.State("Dead", 0.5f);
            controller.Transition("Idle", "Run").If("Running");
            controller.Transition("Run", "Idle").IfNot("Running");
            controller.AnyState("Dead").If("Dead");
            go.AddComponent<Animator>().runtimeAnimatorController = controller;
            // The search area's sphere collider is made a trigger, so it notices what enters it
            // without pushing it away.
            var search = Obj<global::Battle.Character.AI.SearchArea>("SearchArea", go.transform);
            search.GetComponent<SphereCollider>().isTrigger = true;
            var ai = go.AddComponent<DefaultAI>();
            ai.SearchArea = search;
            ai.Visibility = 4;
            enemy.ObstacleFinder = Obj<global::Battle.Character.AI.ObstacleFinder>("ObstacleFinder", go.transform);
            return go;
        });
    }
}
