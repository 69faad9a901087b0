// Builds the Battle scene: the player with its attack and skill states and sword, the camera, the looping field,
// the creatures' manager, the clock, the count rows, the move and attack areas, the skill panel, the pause menu,
// the help panel, the failed screen and the clear screen with its programmable timeline.
using System.Collections.Generic;
using Battle;
using Common.Definitions;
using ProgrammableTimeline;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;
using ProgrammableTimeline.Operator.Control;
using ProgrammableTimeline.Operator.Function;
using ProgrammableTimeline.Operator.Process;
using Scenes.Battle;
using Scenes.Battle.Character;
using Scenes.Quest.Clear;
using Scenes.Quest.Failed;
using Scenes.QuestSelect;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using static Common.Definitions.Common.Definitions;
using static Example.Build;

namespace Example
{
    public static class BattleScene
    {
        /// <summary>
        /// These four names each become a trigger and a state of the player's animator in
        /// BuildPlayer. They match the names in the Game scene's SkillList, so renaming one here
        /// means renaming it there as well.
        /// </summary>
        static readonly string[] Skills = { "Spin", "Dash", "Thunder", "Freeze" };

        public static void Build()
        {
            // Everything built below goes under this object's transform, so the whole battle hangs
            // from one root object.
            var battle = Obj<BattleController>("Battle");
            var root = battle.transform;
            // The inspector's quest: a copy of the data set's first quest, kept when no quest is handed on.
            battle.Quest = new Quest
            {
                Name = "Meadow", TimeLimit = 90, EnemyCatchNormList = { new NameAndCount { Name = "Pyon", Count = 2 } },
                AppearEnemyList = { new AppearEnemy { Name = "Pyon", MinCount = 3, MaxCount = 4 } },
                RewardList = { new NameAndCount { Name = "Coin", Count = 100 } },
            };
            // The same 40 is given to the field controller's FieldSize a few steps below.
            battle.WorldScale = new Vector2(40, 40);

            // The player has to exist before the field is set up, because the field controller's
            // Center is taken from the player's transform.
            battle.TargetCharacter = BuildPlayer(root);
            var camera = Obj<Camera>("MainCamera", root);
            // The camera sits 10 up and 8 back and is turned toward the origin, so it looks down
            // at about 51 degrees, the arc tangent of 10/8.
            camera.transform.position = new Vector3(0, 10, 8);
            camera.transform.LookAt(Vector3.zero);
            battle.MainCameraController = camera.gameObject.AddComponent<CameraController>();
            battle.FieldController = Obj<FieldController>("Field", root);
            battle.FieldController.FieldSize = 40;
            battle.FieldController.Center = battle.TargetCharacter.transform;
            battle.Enemies = Obj<EnemiesManager>("Enemies", root);
            // Both lists start empty rather than unset, so anything that reads them finds an empty
            // list instead of null.
            battle.Enemies.AppearEnemyList = new List<NameAndCount>();
            battle.Enemies.CatchedEnemyList = new List<NameAndCount>();
            // Cube and DistCube are empty objects, and only their transforms are handed over.
            battle.Cube = Obj("Cube", root).transform;
            battle.DistCube = Obj("DistCube", root).transform;

            // Every UI position in this scene is the centre of a rectangle on a 1366 by 768 screen
            // whose centre is (683, 384). The screen spans x 0 to 1366 and y 0 to 768.
            var canvas = FullScreen("BattleCanvas", root);
            battle.MoveController = BuildMoveController(canvas);
            battle.TokeiAnimator = BuildClock(canvas);
            // Centred at (150, 710) with a size of 260 by 60, the row area covers x 20 to 280 and
            // y 680 to 740, which is against the screen's y 768 edge.
            battle.EnemyCountItemsTransform = Ui("EnemyCountItems", canvas, 150, 710, 260, 60);
            // The item is built at (0, 0), so each child's coordinates are also its offset from
            // the item's centre. The thumbnail sits 90 pixels to one side, and the two counts sit
            // at 0 and 80.
            battle.EnemyCountPrefab = Prefab(() =>
            {
                var item = Ui<EnemyCountItemController>("EnemyCountItem", null, 0, 0, 260, 60);
                item.Thumbnail = Image("Thumbnail", item.transform, -90, 0, 50, 50);
                item.CatchCount = Number("CatchCount", item.transform, 0, 0);
                item.NormCatchCount = Number("NormCatchCount", item.transform, 80, 0);
                return item.gameObject;
            });
            battle.SkillPanelController = BuildSkillPanel(canvas);
            var menu = BuildQuestMenu(canvas);
            // The button is made with no handler, because the handler belongs to a controller that
            // can only be added once the button exists; the listener is then wired by hand. It
            // covers the same 100 by 80 rectangle as the clock and is created after it, so it lies
            // on top and takes the taps there.
            var tokei = Button("TokeiButton", canvas, 683, 718, 100, 80, null).gameObject.AddComponent<TokeiButtonController>();
            tokei.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(tokei.onTapTokeiButton);
            tokei.QuestMenu = menu;
            // The help button calls the battle controller's own method rather than a method on the
            // help panel built below.
            Button("HelpButton", canvas, 1316, 718, 80, 80, battle.OnTapHelpButton);
            // Moving the quest menu to the end of the canvas's children puts it after the clock
            // button and help button, so while shown it covers them. The help, failed and clear
            // screens added next still come after it.
            menu.SetAsLastSibling();
            battle.HelpController = TitleScenes.Help(canvas);
            // Both result screens are built inactive and are the canvas's last children, so when
            // shown they draw over the rest of the battle UI.
            battle.Timeup = BuildFailed(canvas);
            battle.QuestClear = BuildClear(canvas);
        }

        /// <summary>The player: walks, attacks with a combo of up to three swings and plays one state per skill.</summary>
        static MainCharacterController BuildPlayer(Transform root)
        {
            var go = Obj("Player", root);
            go.tag = "Player";
            var controller = new AnimatorController();
            // MoveSpeed starts at 1, so Walk plays at normal speed until the value changes.
            controller.Trigger("Attack").Int("ComboRemaining").Bool("IsMoving").Float("MoveSpeed", 1).Bool("IsAttack");
            controller.DefaultState = "Idle";
            controller.State("Idle", 1, true);
            // The trailing 1 and parameter name tie Walk's playback speed to MoveSpeed, the same
            // pattern the clock's Counting state uses with TokeiSpeed.
            controller.State("Walk", 1, true, 1, "MoveSpeed");
            controller.Transition("Idle", "Walk").If("IsMoving");
            controller.Transition("Walk", "Idle").IfNot("IsMoving");
            // Each call makes a fresh behaviour instance, so the three swing states share no
            // behaviour object. Every swing also raises the PlayAttackSE event.
            AnimatorState Swing(string name, float length)
            {
                var state = controller.State(name, length);
                state.Behaviours.Add(Behaviour<BattleAttackStartAnimatorBehaviour>());
                state.Events.Add("PlayAttackSE");
                return state;
            }
            // A full three-swing combo lasts 0.4 + 0.4 + 0.5 seconds, plus 0.1 for AttackEnd, so
            // 1.4 seconds pass before Idle returns.
            Swing("Attack1", 0.4f);
            Swing("Attack2", 0.4f);
            Swing("Attack3", 0.5f);
            controller.State("AttackEnd", 0.1f).Behaviours.Add(Behaviour<BattleAttackEndAnimatorBehaviour>());
            // Attack starts a combo only from Idle or Walk. No transition leaves a swing state on
            // Attack; going on to the next swing depends on ComboRemaining instead.
            controller.Transition("Idle", "Attack1").If("Attack");
            controller.Transition("Walk", "Attack1").If("Attack");
            // Both transitions out of Attack1 come at the end of the swing. The one that needs
            // ComboRemaining above 0 is added first, and the plain one to AttackEnd is the way out
            // when the value is 0 or less. Attack2 works the same way, and Attack3 always ends the
            // combo.
            controller.Transition("Attack1", "Attack2").ExitTime(1).Greater("ComboRemaining", 0);
            controller.Transition("Attack1", "AttackEnd").ExitTime(1);
            controller.Transition("Attack2", "Attack3").ExitTime(1).Greater("ComboRemaining", 0);
            controller.Transition("Attack2", "AttackEnd").ExitTime(1);
            controller.Transition("Attack3", "AttackEnd").ExitTime(1);
            controller.Transition("AttackEnd", "Idle").ExitTime(1);
            // Each skill gets a trigger and a 0.6 second state of its own name, reachable from any
            // state, so a skill can cut into walking or a swing. It then passes through AttackEnd,
            // 0.7 seconds in all. Skill states carry the attack-start behaviour but not the
            // PlayAttackSE event.
            foreach (var skill in Skills)
            {
                controller.Trigger(skill);
                controller.State(skill, 0.6f).Behaviours.Add(Behaviour<BattleAttackStartAnimatorBehaviour>());
                controller.AnyState(skill).If(skill);
                controller.Transition(skill, "AttackEnd").ExitTime(1);
            }
            go.AddComponent<Animator>().runtimeAnimatorController = controller;
            var player = go.AddComponent<MainCharacterController>();
            // The sword starts inactive, so its trigger touches nothing until the object is
            // switched on.
            var sword = Obj("Sword", go.transform, false);
            sword.tag = "Damage";
            // The blade is placed 1 unit in front of the player with a trigger radius of 1, so its
            // sphere reaches from the player's centre to 2 units ahead.
            sword.transform.localPosition = new Vector3(0, 0, 1);
            var blade = sword.AddComponent<SphereCollider>();
            blade.isTrigger = true;
            blade.radius = 1;
            player.Sword = sword;
            return player;
        }

        /// <summary>Left half steers (with the indicator under the finger), right half attacks and swipes skills.</summary>
        static MoveController BuildMoveController(Transform canvas)
        {
            // The controller's own rectangle covers the whole screen, and the two areas below
            // divide it into halves.
            var move = Ui<MoveController>("MoveController", canvas, 683, 384, 1366, 768);
            // The areas are raycast targets with no sprite, so they receive pointer events without
            // any art. The left one spans x 0 to 682.
            var left = Image("LeftArea", move.transform, 341, 384, 682, 768, null, true);
            On(left, EventTriggerType.PointerDown, move.OnLeftTapDown);
            On(left, EventTriggerType.Drag, move.OnLeftDrag);
            On(left, EventTriggerType.PointerUp, move.OnLeftTapUp);
            var right = Image("RightArea", move.transform, 1025, 384, 682, 768, null, true);
            On(right, EventTriggerType.PointerDown, move.OnRightTapDown);
            On(right, EventTriggerType.Drag, move.OnRightDrag);
            On(right, EventTriggerType.PointerUp, move.OnRightTapUp);
            // Alpha 0 hides the indicator. Turning off blocksRaycasts stops it, created above the
            // left area, from catching the drags meant for that area.
            var indicator = Ui<MoveIndicator>("MoveIndicator", move.transform, 200, 200, 200, 200);
            indicator.Indicator = indicator.gameObject.AddComponent<CanvasGroup>();
            indicator.Indicator.alpha = 0;
            indicator.Indicator.blocksRaycasts = false;
            Image("IndicatorBase", indicator.transform, 200, 200, 200, 200, "IndicatorBase");
            // The 60 by 60 trigger image is centred on the 200 by 200 base, and both start at the
            // indicator's own position.
            indicator.Trigger = Image("IndicatorTrigger", indicator.transform, 200, 200, 60, 60, "IndicatorTrigger");
            move.Indicator = indicator;
            return move;
        }

        /// <summary>The clock: TimerStart starts a 60 s state played at TokeiSpeed; its end fails the quest.</summary>
        static Animator BuildClock(Transform canvas)
        {
            var clock = Image("Tokei", canvas, 683, 718, 100, 80, "Tokei");
            var controller = new AnimatorController();
            controller.Bool("TimerStart").Float("TokeiSpeed", 1);
            controller.DefaultState = "Ready";
            controller.State("Ready", 1, true);
            // With TokeiSpeed at 1, Counting takes 60 seconds; at 1.5 it would take 40, since 60 /
            // 1.5 = 40.
            controller.State("Counting", 60, false, 1, "TokeiSpeed");
            // The TimeupTrigger sits on Timeup and not on Counting, so it acts only after the
            // whole count has played.
            controller.State("Timeup", 1).Behaviours.Add(Behaviour<TimeupTrigger>());
            controller.Transition("Ready", "Counting").If("TimerStart");
            controller.Transition("Counting", "Timeup").ExitTime(1);
            var animator = clock.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            // The animator is disabled as built, so none of these states advance, not even Ready
            // to Counting, until something enables it.
            animator.enabled = false;
            return animator;
        }

        static SkillPanelController BuildSkillPanel(Transform canvas)
        {
            var panel = Ui<SkillPanelController>("SkillPanel", canvas, 1200, 150, 240, 240);
            // Each chip is an image with an InActiveChip image of the same size at the same point.
            // The inactive image is created later, so it covers the chip.
            SkillChipController Chip(SkillPanelPosition position, float x, float y)
            {
                var chip = Image("SkillChip" + position, panel.transform, x, y, 70, 70).gameObject.AddComponent<SkillChipController>();
                chip.Position = position;
                chip.InActiveChipImage = Image("InActiveChip" + position, chip.transform, x, y, 70, 70);
                return chip;
            }
            // Each chip sits 80 pixels from the panel's centre (1200, 150) in its own direction.
            // At 70 pixels across, its inner edge stops 45 pixels from that centre, so no two
            // chips overlap.
            panel.SkillPanelUP = Chip(SkillPanelPosition.UP, 1200, 230);
            panel.SkillPanelDOWN = Chip(SkillPanelPosition.DOWN, 1200, 70);
            panel.SkillPanelLEFT = Chip(SkillPanelPosition.LEFT, 1120, 150);
            panel.SkillPanelRIGHT = Chip(SkillPanelPosition.RIGHT, 1280, 150);
            return panel;
        }

        static Transform BuildQuestMenu(Transform canvas)
        {
            // The menu is built inactive. It is returned as a transform so Build can reorder it
            // and hand it to the clock button.
            var rect = Ui("QuestMenu", canvas, 683, 384, 1366, 768, false);
            var menu = rect.gameObject.AddComponent<QuestMenuController>();
            // The full-screen back image is a raycast target, so while the menu is shown, taps
            // cannot reach the battle controls beneath it.
            Image("QuestMenuBack", rect, 683, 384, 1366, 768, "QuestMenuBack", true);
            Button("QuestMenuCloseButton", rect, 1000, 600, 80, 80, menu.onTapBatuButton);
            Button("QuestMenuMyRoomButton", rect, 683, 440, 400, 90, menu.onTapMyRoomBackButton);
            Button("QuestMenuQuestSelectButton", rect, 683, 320, 400, 90, menu.onTapChoiceBackButton);
            return rect;
        }

        /// <summary>The failed screen: a tap sets Tapped, whose state leaves for the quest select.</summary>
        static QuestFailed BuildFailed(Transform canvas)
        {
            // The screen is built inactive under the name Timeup, and Build stores it as the
            // battle's Timeup screen.
            var rect = Ui("Timeup", canvas, 683, 384, 1366, 768, false);
            var controller = new AnimatorController();
            controller.Trigger("Tapped");
            controller.DefaultState = "Shown";
            // Shown loops, so the screen waits as long as it takes for a tap before End can begin.
            controller.State("Shown", 1, true);
            controller.State("End", 0.5f).Behaviours.Add(Behaviour<BattleEndAnimatorBehaviour>());
            controller.Transition("Shown", "End").If("Tapped");
            rect.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            var failed = rect.gameObject.AddComponent<QuestFailed>();
            // The tap catcher covers the whole screen and is made before the text, which has
            // raycasts off, so a tap anywhere reaches OnScreenTap.
            Button("FailedScreen", rect, 683, 384, 1366, 768, failed.OnScreenTap);
            Text("TimeupText", rect, 683, 420, "Time up");
            return failed;
        }

        /// <summary>The clear screen: caught creatures with points, rewards, the new-catch notice and its timeline.</summary>
        static PlayableDirector BuildClear(Transform canvas)
        {
            // The clear screen is built inactive like the failed screen, and the caller keeps only
            // its PlayableDirector.
            var rect = Ui("QuestClear", canvas, 683, 384, 1366, 768, false);
            var clear = rect.gameObject.AddComponent<QuestClear>();
            // Every other child built here has raycasts off, so a tap anywhere on this screen
            // reaches the full-screen ClearScreen button beneath them.
            Button("ClearScreen", rect, 683, 384, 1366, 768, clear.OnScreenTap);
            Text("ClearText", rect, 683, 680, "Quest clear");
            clear.EnemyList = Ui("EnemyList", rect, 500, 450, 500, 300);
            // Each row is built at (0, 0) and is 500 wide. Its columns sit at offsets -200, -80,
            // 20 and 150 from the row's centre, all within its span of 250 either way.
            clear.EnemyItemPrefab = Prefab(() =>
            {
                var item = Ui<EnemyItem>("EnemyItem", null, 0, 0, 500, 60);
                item.EnemyIcon = Image("EnemyIcon", item.transform, -200, 0, 50, 50);
                item.CatchCount = Number("ClearCatchCount", item.transform, -80, 0);
                item.NormCount = Number("ClearNormCount", item.transform, 20, 0);
                item.PointText = Number("PointText", item.transform, 150, 0);
                return item.gameObject;
            });
            clear.EnemyTotal = Number("EnemyTotal", rect, 650, 300);
            clear.totalNumber = Number("TotalNumber", rect, 650, 250);
            clear.ClearRewards = Ui("ClearRewards", rect, 1000, 450, 300, 300);
            clear.ClearRewardsPrefab = Prefab(() =>
            {
                var item = Ui<RewardItemController>("ClearRewardItem", null, 0, 0, 300, 60);
                item.ItemNameImage = Image("RewardName", item.transform, -50, 0, 150, 50);
                item.Count = Number("RewardCount", item.transform, 100, 0);
                return item.gameObject;
            });
            clear.DropItem = Ui("DropItem", rect, 1000, 200, 300, 100);
            clear.KirokuDreamName = Image("KirokuDreamName", rect, 683, 150, 300, 60);
            clear.KirokuDreamThumnail = Image("KirokuDreamThumnail", rect, 483, 150, 80, 80);
            var director = rect.gameObject.AddComponent<PlayableDirector>();
            // With playOnAwake off, showing the screen does not start the program; it runs only
            // when the director is played.
            director.playOnAwake = false;
            // The timeline is made after the director exists, because ClearTimeline binds its
            // track to this screen's object through the director.
            director.playableAsset = ClearTimeline(director, rect.gameObject);
            return director;
        }

        /// <summary>
        /// The clear program: for each newly caught creature show its notice and count EnemyCount up, then wait for
        /// a tap (its jump label is JumpLabel) and, once tapped, go back to the quest select.
        /// </summary>
        static TimelineAsset ClearTimeline(PlayableDirector director, GameObject clear)
        {
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // A single track holds the whole program. Its clips are laid out in time: the while
            // loop first, then the wait loop, then the tapped block.
            var track = timeline.CreateTrack<ProgrammableTrack>(null, "ClearProgram");
            VariableDeclaration Variable(string name, VariableType type, string value) => new VariableDeclaration { Name = name, Type = type, Value = value };
            // JumpLabel holds tapped, which is the name of the label clip further down, so a jump
            // to JumpLabel's value lands on the tapped block.
            track.LocalVariables = new List<VariableDeclaration>
            {
                Variable("RegisteredEnemyCount", VariableType.Int, "0"), Variable("EnemyCount", VariableType.Int, "0"),
                Variable("Tapped", VariableType.Bool, "False"), Variable("JumpLabel", VariableType.String, "tapped"),
            };
            // Each call names a QuestClear method as a type path and method name, with an empty
            // argument list and an empty return name.
            FunctionClip Call(string method) => new FunctionClip
            {
                Function = new FunctionOperator { Method = "Scenes.Quest.Clear.QuestClear/" + method, Arguments = new string[0], Return = "" },
            };
            // The loop spans 0.5 to 2.0, so it encloses the notice call at 0.6 and the step at 1.8
            // that adds 1 to EnemyCount.
            track.CreateClip(new WhileClip { Left = "EnemyCount", Op = ConditionClip.OperatorType.Greater, Right = "$RegisteredEnemyCount" }, 0.5, 1.5);
            track.CreateClip(Call("SetNewCatchedDreamNotify"), 0.6, 0.1);
            track.CreateClip(new CalcClip { Dst = "EnemyCount", Op = CalcClip.OperatorType.Add, Src = "1" }, 1.8, 0.1);
            // The label at 2.5 and the jump at 3 form a loop that keeps replaying. It holds the
            // program in place until something moves it to another label.
            track.CreateClip(new LabelClip { Label = "wait" }, 2.5, 0.1);
            track.CreateClip(new JumpClip { JumpTo = "wait" }, 3, 0.1);
            track.CreateClip(new LabelClip { Label = "tapped" }, 3.5, 0.1);
            // The If block runs from 3.5 to 4.5 and holds the call at 3.6, so the return to quest
            // select happens only if Tapped reads True when the tapped label is reached.
            track.CreateClip(new IfClip { Left = "Tapped", Op = ConditionClip.OperatorType.Equal, Right = "True" }, 3.5, 1);
            track.CreateClip(Call("BackToQuestSelectScene"), 3.6, 0.1);
            // Binding the track to the screen's object gives the function clips the QuestClear
            // instance that their method paths name.
            director.SetGenericBinding(track, clear);
            return timeline;
        }
    }
}
