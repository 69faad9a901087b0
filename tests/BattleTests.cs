// The Battle scene's jobs: the quest's start, steering, attacks and skills, the creatures, catching and clearing,
// time-up, the pause menu, help, and the clear screen's timeline.
using System.Linq;
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using Example;
using ProgrammableTimeline.Core.Extensions;
using Scenes.Battle;
using Scenes.Battle.Character.AI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Definitions.Common.Definitions;
using Creature = Scenes.Battle.Character.Enemy;

namespace Tests
{
    /// <summary>
    /// Each test goes through StartBattle, which starts the Game scene anew before loading the
    /// Battle scene, so no test relies on state left by another.
    /// </summary>
    public class BattleTests
    {
        /// <summary>Starts from the Game scene and loads the Battle with the data set's first quest, as the preparation screen does.</summary>
        static BattleController StartBattle(params (SkillPanelPosition position, string skill)[] panel)
        {
            World.Start("Game");
            // Each requested skill is found by name and put in its panel slot before the Battle
            // loads; a name missing from SkillList makes Find pass null.
            foreach (var (position, skill) in panel)
                Definitions.Instance.RegisterSkillPanelToZSkill(position, Definitions.Instance.SkillList.Find(s => s.Name == skill));
            // The returned task is discarded; the wait below watches the state instead. The quest
            // is QuestList[0] with QuestNumber 0.
            _ = GameManager.ChangeScene("Battle", new SceneData { { "Quest", Definitions.Instance.QuestList[0] }, { "QuestNumber", 0 } });
            // The load counts as done only when the state is Battle and Player is no longer busy;
            // otherwise the assertion fails with this message.
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "Battle" && !Player.Busy), "the battle did not load");
            Host.Step();
            return BattleController.Instance;
        }

        static string Music()
        {
            var bgm = SoundManager.GetBGM(0);
            // Gives the clip name only while both the BGM's own flag and its audio source say it
            // is playing, and null otherwise, e.g. while no track is on.
            return bgm.IsPlaying && bgm.audioSource.isPlaying ? bgm.BgmState.AudioClip.name : null;
        }

        /// <summary>
        /// True when any AudioSource in the scene is playing a clip of that name; the ?. skips
        /// sources that have no clip.
        /// </summary>
        static bool Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip?.name == clip);
        static string Shown(string name) => World.Find<Text>(name).text;
        /// <summary>
        /// Reads layer 0 of the player character's Animator, so the attack, walk and skill checks
        /// all go through the character's current animation state.
        /// </summary>
        static bool In(BattleController battle, string state) => battle.TargetCharacter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
        static Creature[] Creatures(BattleController battle) => battle.Enemies.GetComponentsInChildren<Creature>();

        /// <summary>A press, a drag of (dx, dy) over five frames and a release at screen point (x, y).</summary>
        static void Swipe(float x, float y, float dx = 0, float dy = 0)
        {
            Host.SetMouse(new Vector2(x, y), true);
            Host.Step();
            for (var i = 1; i <= 5; i++)
            {
                Host.SetMouse(new Vector2(x + dx * i / 5, y + dy * i / 5), true);
                Host.Step();
            }
            Host.SetMouse(new Vector2(x + dx, y + dy), false);
            Host.Step();
        }

        /// <summary>Waits for the attack and its end to be over.</summary>
        static void Ends(BattleController battle) => Assert.True(World.Until(() => In(battle, "Idle"), 300));

        [Fact]
        public void TheQuestStartsWithItsCreaturesCountRowsClockAndMusic()
        {
            var battle = StartBattle();
            // Three creatures are spawned but only one count row is shown; the norm of 2 is less
            // than the three on the field.
            Assert.Equal(3, Creatures(battle).Length);
            Assert.Single(battle.EnemyCountItemControllers);
            Assert.Equal(("0", "2", "PyonIcon"), (Shown("CatchCount"), Shown("NormCatchCount"), World.Find<Image>("Thumbnail").sprite.name));
            var clock = battle.TokeiAnimator.GetCurrentAnimatorStateInfo(0);
            Host.Step(60);
            // The 60 s clock state runs at 1 / 1.5 minutes: one second is 1/90 of it.
            Assert.Equal(1 / 90f, battle.TokeiAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime - clock.normalizedTime, 4);
            Assert.Equal("Quest", Music());
            World.NoErrors();
        }

        [Fact]
        public void ALeftDragTurnsAndWalksTheCharacterAndMovesTheIndicatorAndReleaseStopsIt()
        {
            var battle = StartBattle();
            var player = battle.TargetCharacter.transform;
            var indicator = battle.MoveController.Indicator;
            var camera = battle.MainCameraController.transform;
            var behind = camera.position - player.position;
            // After holding the press for 20 frames, the indicator sits at the press point and is
            // fully opaque.
            Host.SetMouse(new Vector2(300, 300), true);
            Host.Step(20);
            Assert.Equal((new Vector3(300, 300, 0), 1f), (indicator.transform.position, indicator.Indicator.alpha));
            // Drags 10 px up per frame, ending 100 px above the press.
            for (var i = 1; i <= 10; i++)
            {
                Host.SetMouse(new Vector2(300, 300 + 10 * i), true);
                Host.Step();
            }
            Assert.Equal(2.5f, battle.TargetCharacter.MoveSpeed); // 100 px
            Host.Step(60);
            // Up the screen is away from the camera (-z); the trigger knob leans up from the centre.
            Assert.True(player.position.z < -0.9f && Mathf.Abs(player.position.x) < 0.01f, player.position.ToString());
            Assert.True(Vector3.Distance(player.forward, new Vector3(0, 0, -1)) < 0.01f && In(battle, "Walk"));
            Assert.True(indicator.Trigger.transform.localPosition.y > 0);
            // The camera's offset from the player is the same as before the walk.
            Assert.True(Vector3.Distance(behind, camera.position - player.position) < 0.01f, "the camera follows");
            Host.SetMouse(new Vector2(300, 400), false);
            Host.Step(20);
            // Twenty frames after the release the character has stopped: its position does not
            // change over the next 30 frames and the indicator is hidden.
            var stopped = player.position;
            Host.Step(30);
            Assert.Equal((stopped, 0f), (player.position, indicator.Indicator.alpha));
            Assert.True(In(battle, "Idle"));

            // A finger whose id is past the touch count (an earlier one lifted) steers by its own touch.
            Host.SetTouches(new Touch { fingerId = 1, position = new Vector2(300, 300) });
            Host.SetMouse(new Vector2(300, 300), true);
            Host.Step();
            Host.SetTouches(new Touch { fingerId = 1, position = new Vector2(380, 300) });
            Host.SetMouse(new Vector2(300, 310), true);
            Host.Step();
            // A speed of 2 matches the touch's 80 px offset rather than the mouse's 10 px; compare
            // 2.5 at 100 px above.
            Assert.Equal(2f, battle.TargetCharacter.MoveSpeed);
            World.NoErrors();
        }

        [Fact]
        public void ARightTapAttacksAndATapDuringTheSwingQueuesOneMoreSwing()
        {
            var battle = StartBattle();
            var player = battle.TargetCharacter;
            // A tap with no drag on the right side of the screen attacks, shows the sword and
            // plays the Attack sound.
            Swipe(1000, 300);
            Assert.True(player.getIsAttack() && player.Sword.activeSelf && In(battle, "Attack1") && Playing("Attack"));
            // Two more taps land while the first swing is still running.
            Swipe(1000, 300);
            Swipe(1000, 300);
            // Two taps during the first swing queue one follow-up swing, not two.
            var swings = new System.Collections.Generic.HashSet<string>();
            Assert.True(World.Until(() =>
            {
                swings.UnionWith(new[] { "Attack2", "Attack3" }.Where(s => In(battle, s)));
                return !player.getIsAttack();
            }, 300));
            Assert.Equal(new[] { "Attack2" }, swings);
            Assert.False(player.Sword.activeSelf);
            Assert.True(In(battle, "AttackEnd") || In(battle, "Idle"));
            World.NoErrors();
        }

        [Fact]
        public void ASwipeFiresTheSlotsSkillOnceThenWaitsForItsReload()
        {
            var battle = StartBattle((SkillPanelPosition.UP, "Spin"));
            var chip = battle.SkillPanelController.SkillPanelUP;
            // Before any use, the chip shows its ready sprite and its off overlay is empty (fill
            // 0).
            Assert.Equal(("SpinChip", "SpinChipOff", 0f), (chip.Image.sprite.name, chip.InActiveChipImage.sprite.name, chip.InActiveChipImage.fillAmount));
            Swipe(1000, 300, 0, 120);
            Assert.True(In(battle, "Spin") && battle.TargetCharacter.Sword.activeSelf && Playing("SpinSE"));
            // A fill above 0.9 right after firing shows the reload overlay covering almost all of
            // the chip.
            Assert.True(battle.MoveController.AttackType == AttackType.Up && chip.InActiveChipImage.fillAmount > 0.9f);
            Ends(battle);
            // Reloading: the swipe fires nothing and the release is a plain attack; so is a swipe to an empty slot.
            Swipe(1000, 300, 0, 120);
            Assert.True(In(battle, "Attack1") && battle.MoveController.AttackType == AttackType.Normal);
            Ends(battle);
            // A downward swipe aims at the DOWN slot, which this test leaves empty, so the release
            // is a plain attack.
            Swipe(1000, 300, 0, -120);
            Assert.True(In(battle, "Attack1"));
            Ends(battle);
            // Waits up to 200 frames for the UP slot to finish reloading; after that the same
            // swipe fires Spin again.
            Assert.True(World.Until(() => chip.ReloadTime <= 0, 200));
            Swipe(1000, 300, 0, 120);
            Assert.True(In(battle, "Spin"));
            World.NoErrors();
        }

        [Fact]
        public void CreaturesWanderAndFleeWhenThePlayerComesIntoTheirRange()
        {
            var battle = StartBattle();
            var creatures = Creatures(battle);
            // Spawn positions are kept so the wander check below can tell that each creature has
            // moved.
            var spawned = creatures.Select(c => c.transform.position).ToArray();
            Host.Step(60);
            Assert.All(creatures, c => Assert.Equal(State.Wander, c.GetComponent<DefaultAI>().State));
            // After one second every creature is more than 0.5 units from where it spawned.
            Assert.All(creatures.Zip(spawned), p => Assert.True(Vector3.Distance(p.First.transform.position, p.Second) > 0.5f));
            var creature = creatures[0];
            var player = battle.TargetCharacter.transform;
            // Two units to the side is inside the creature's range, so within three frames it
            // switches to Escape.
            player.position = creature.transform.position + new Vector3(2, 0, 0);
            Host.Step(3);
            Assert.Equal(State.Escape, creature.GetComponent<DefaultAI>().State);
            Host.Step(90);
            // After 90 more frames the creature has put more than 3.5 units between itself and the
            // player.
            Assert.True(Vector3.Distance(creature.transform.position, player.position) > 3.5f);
            // The field loops around the player: one that strays past half its size comes back on the other side.
            creatures[1].transform.position = player.position + new Vector3(25, 0, 0);
            Host.Step();
            // The expected −15 ± 0.2 is 25 − 40: the creature is moved back by one full field
            // width of 40.
            Assert.InRange(creatures[1].transform.position.x - player.position.x, -15.2f, -14.8f);
            // Wandering right after that loop heads as far as the creature sees (4) and gets there.
            var arrived = false;
            creatures[1].GetComponent<DefaultAI>().Wander(() => arrived = true);
            Host.Step();
            // The new destination is set within the first frame, 3.9 to 4 units away.
            Assert.InRange(Vector3.Distance(creatures[1].distination.Value, creatures[1].transform.position), 3.9f, 4f);
            Assert.True(World.Until(() => arrived, 400));
            // Wander headings go all around; a turned target keeps its distance from the creature.
            var ai = creatures[2].GetComponent<DefaultAI>();
            // Twenty Wander calls in a row must give at least one heading toward −x, so the
            // headings are not all on one side.
            Assert.Contains(Enumerable.Range(0, 20).Select(_ =>
            {
                ai.Wander(() => { });
                return battle.DistCube.position - creatures[2].transform.position;
            }), heading => heading.x < 0);
            // Worked case: a target 3 units along +x, turned by π/2, must end 3 units along +z
            // from the creature.
            creatures[2].distination = creatures[2].transform.position + new Vector3(3, 0, 0);
            creatures[2].RotateDistination(Mathf.PI / 2);
            Assert.True(Vector3.Distance(creatures[2].transform.position + new Vector3(0, 0, 3), creatures[2].rotatedDistination.Value) < 0.01f);
            World.NoErrors();
        }

        /// <summary>Puts a creature before the player's sword and taps to attack.</summary>
        static void Catch(BattleController battle, Creature creature)
        {
            var player = battle.TargetCharacter.transform;
            creature.transform.position = player.position + player.forward * 1.2f;
            Swipe(1000, 300);
            Ends(battle);
        }

        [Fact]
        public void AnAttackCatchesACreatureAndMeetingTheNormClearsTheQuest()
        {
            var battle = StartBattle();
            var creatures = Creatures(battle);
            Catch(battle, creatures[0]);
            // A caught creature is deactivated and the count rises by one.
            Assert.False(creatures[0].gameObject.activeSelf);
            Assert.Equal("1", Shown("CatchCount"));
            Assert.False(battle.QuestClear.gameObject.activeSelf);
            Catch(battle, creatures[1]);
            Assert.Equal("2", Shown("CatchCount"));
            // The second catch meets the norm of 2: the clear screen shows and the movement
            // controls are hidden.
            Assert.True(battle.QuestClear.gameObject.activeSelf && !battle.MoveController.gameObject.activeSelf);
            Assert.Equal(("2", "2", "100", "100", "100", "CoinName"), (Shown("ClearCatchCount"), Shown("ClearNormCount"), Shown("PointText"),
                Shown("TotalNumber"), Shown("RewardCount"), World.Find<Image>("RewardName").sprite.name));
            // The result music may take up to 600 frames to start.
            Assert.True(World.Until(() => Music() == "Result", 600));
            World.NoErrors();
            // Restarting with keepSave shows that the quest's clear and Pyon's catalogue status
            // were saved.
            World.Start("Game", keepSave: true);
            Assert.Equal(QuestStatus.Clear, Definitions.Instance.QuestStatus[Definitions.Instance.QuestList[0]]);
            Assert.Equal(ZukanStatus.Catched, Definitions.Instance.EnemyZukanStatuses[Definitions.Instance.GetEnemyFromName("Pyon")]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheClearTimelineNotifiesNewCatchesThenLeavesOnATap(bool caughtBefore)
        {
            var battle = StartBattle();
            var pyon = Definitions.Instance.GetEnemyFromName("Pyon");
            // Registering Pyon as caught beforehand makes this catch not new to the catalogue.
            if (caughtBefore) Definitions.Instance.RegisterEnemyToZukan(pyon, ZukanStatus.Catched);
            var creatures = Creatures(battle);
            Catch(battle, creatures[0]);
            Catch(battle, creatures[1]);
            var director = battle.QuestClear;
            // 240 frames are 4 s at the default 1/60 s per frame, yet the director's time is
            // expected to be between 2.5 and 3 s, because it keeps looping there.
            Host.Step(240);
            // Only a creature new to the catalogue is announced; then the program waits in its loop for a tap.
            Assert.Equal(caughtBefore ? 0 : 1, director.Get("RegisteredEnemyCount"));
            Assert.Equal(caughtBefore ? 0 : 1, director.Get("EnemyCount"));
            Assert.Equal(caughtBefore ? null : "PyonName", World.Find<Image>("KirokuDreamName").sprite?.name);
            Assert.True(director.time >= 2.5 && director.time <= 3 && director.state == UnityEngine.Playables.PlayState.Playing);
            World.Click("ClearScreen");
            // The tap is recorded in the director's Tapped value, and the scene then goes to
            // QuestSelect.
            Assert.Equal(true, director.Get("Tapped"));
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "QuestSelect" && !Player.Busy));
            World.NoErrors();
        }

        [Fact]
        public void TheClockRunningOutFailsTheQuestAndATapLeavesForTheQuestSelect()
        {
            var battle = StartBattle();
            // Half-second frames make the quest clock run out in far fewer steps. The finally
            // resets them to 1/60 s, so the rest of the test runs at normal speed even if the wait
            // fails.
            Host.FrameDelta = 0.5f;
            try
            {
                // QuestFailed waits 100 ms of real time (Task.Delay) after the fade: give it frames enough.
                Assert.True(World.Until(() => battle.Timeup.gameObject.activeSelf, 1500));
            }
            finally
            {
                Host.FrameDelta = 1f / 60f;
            }
            Assert.True(World.Until(() => Music() == "Result", 120));
            Assert.False(battle.QuestClear.gameObject.activeSelf);
            // A late catch (by the Return key) no longer clears the quest.
            foreach (var creature in Creatures(battle).Take(2))
            {
                creature.transform.position = battle.TargetCharacter.transform.position + battle.TargetCharacter.transform.forward * 1.2f;
                Host.SetKey(KeyCode.Return, true);
                Host.Step();
                Host.SetKey(KeyCode.Return, false);
                Ends(battle);
            }
            // The catches still count, reaching the norm of 2, but after time-up they neither
            // clear the quest nor record any status for it.
            Assert.Equal("2", Shown("CatchCount"));
            Assert.False(battle.QuestClear.gameObject.activeSelf);
            Assert.False(Definitions.Instance.QuestStatus.ContainsKey(Definitions.Instance.QuestList[0]));
            World.Click("FailedScreen");
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "QuestSelect" && !Player.Busy));
            World.NoErrors();
        }

        [Theory]
        [InlineData("QuestMenuMyRoomButton", "Top")]
        [InlineData("QuestMenuQuestSelectButton", "QuestSelect")]
        public void ThePauseMenuStopsAndResumesTheClockAndLeaves(string button, string scene)
        {
            var battle = StartBattle();
            // The clock is read as the normalized time of the clock animator's current state.
            float Clock() => battle.TokeiAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            World.Click("TokeiButton");
            var menu = Player.Find("QuestMenu");
            var paused = Clock();
            // While the menu is open, the game is stopped and the clock does not move over 60
            // frames.
            Host.Step(60);
            Assert.True(menu.activeSelf && battle.isStopGame());
            Assert.Equal(paused, Clock());
            World.Click("QuestMenuCloseButton");
            // After closing the menu, the game resumes and the clock runs again.
            Host.Step(60);
            Assert.False(menu.activeSelf || battle.isStopGame());
            Assert.True(Clock() > paused);
            // The menu is reopened and the button under test leaves for its scene, which must load
            // and settle.
            World.Click("TokeiButton");
            World.Click(button);
            Assert.True(World.Until(() => GameManager.CurrentState.Name == scene && !Player.Busy));
            World.NoErrors();
        }

        [Fact]
        public void HelpOpensFromTheBattle()
        {
            var battle = StartBattle();
            World.Click("HelpButton");
            // Help opens on its first page of three, with that page's image shown.
            Assert.Equal(("HelpPage1", "1", "3"), (World.Find<Image>("HelpImage").sprite.name, Shown("HelpPageIndex"), Shown("HelpPageCount")));
            World.Click("HelpBackButton");
            Assert.False(battle.HelpController.gameObject.activeSelf);
            World.NoErrors();
        }
    }
}
