// Tests of the quest select and quest preparation screens: the quest list and the chosen quest's details, accepting,
// the equipped skill slots, departing, customizing and going back; a cleared quest stays cleared after a restart.
using System.Linq;
using Common.Definitions;
using Core;
using Example;
using Scenes.CharaSkill;
using Scenes.QuestJunbi;
using Scenes.QuestSelect;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test begins with World.Start through StartQuestSelect. Only the restart test passes
    /// keepSave, so only there does state from the first start carry into the second.
    /// </summary>
    public class QuestScreenTests
    {
        /// <summary>
        /// Matches on the exact quest name. The test asserts compare these quest objects with what
        /// the controllers and scene data hold.
        /// </summary>
        static Quest QuestNamed(string name) => Definitions.Instance.QuestList.Find(q => q.Name == name);
        /// <summary>
        /// The null-conditional makes an image with no sprite give null instead of throwing, so a
        /// missing sprite fails the assert with a readable value.
        /// </summary>
        static string SpriteOf(string name) => World.Find<Image>(name).sprite?.name;
        /// <summary>
        /// Hidden or absent objects both give false here, which is how the tests check that a quest
        /// button or the help is not shown.
        /// </summary>
        static bool Shown(string name) => Player.Find(name) != null;
        /// <summary>
        /// A source counts only while it is playing and its clip has exactly that name. A source
        /// with no clip is skipped by the null-conditional instead of throwing.
        /// </summary>
        static bool Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip?.name == clip);
        static int Number(string name) => World.Find<NumberText>(name).num;

        /// <summary>Waits until the named object is shown (QuestSelect's loading waits 100 ms of real time).</summary>
        static void Ready(string name) => Assert.True(World.Until(() => Shown(name)), name + " not shown");

        /// <summary>
        /// Waiting for the first quest button means no test clicks before the list is built.
        /// keepSave is passed straight to World.Start.
        /// </summary>
        static void StartQuestSelect(bool keepSave = false)
        {
            World.Start("QuestSelect", keepSave);
            Ready("QuestButton1");
        }

        /// <summary>From the quest select, Forest chosen and accepted.</summary>
        static QuestJunbiController StartJunbiWithForest()
        {
            StartQuestSelect();
            // The second button holds Forest, which the preparation reports as quest number 1.
            // Button numbers therefore run one above the quest number.
            World.Click("QuestButton2");
            World.Click("JutyuButton");
            Ready("SyuppatsuButton");
            // The controller is looked up only after the departure button is shown, so it is the
            // preparation scene's own instance.
            return Object.FindObjectOfType<QuestJunbiController>();
        }

        [Fact]
        public void QuestListShowsAButtonPerQuestWithItsPinAndNewMarkAndHidesHiddenQuests()
        {
            StartQuestSelect();
            // Each button's image sprite is its pin: green for the first quest, blue for the
            // second.
            Assert.Equal(new[] { "GreenPin", "BluePin" }, new[] { SpriteOf("QuestButton1"), SpriteOf("QuestButton2") });
            var meadow = World.Find<QuestButtonController>("QuestButton1");
            Assert.Equal("PyonIcon", meadow.Thumbnail.sprite.name);
            // An unplayed quest shows the new mark and hides the cleared check.
            Assert.True(meadow.NewImage.gameObject.activeSelf && !meadow.CheckImage.gameObject.activeSelf);
            Assert.False(Shown("QuestButton3"));
            // No QuestButton3 is shown, yet the third child under Contents (index 2) is the Cave
            // quest. The hidden quest keeps a place in the list without being shown.
            Assert.Equal("Cave", World.Find<QuestListController>("QuestList").Contents.GetChild(2).GetComponent<QuestButtonController>().Quest.Name);
            // The first button starts active, so the first quest is chosen before any click.
            Assert.True(World.Find<Animator>("QuestButton1").GetBool("Active"));
            Assert.True(Playing("MyRoom"));
            World.NoErrors();
        }

        [Fact]
        public void SelectingAQuestShowsItsTargetsTimeLimitAndDifficulty()
        {
            StartQuestSelect();
            // With the first quest chosen, the details show one target, Pyon, with a count of 2;
            // the second target row is not shown at all.
            Assert.Equal(("Pyon", "PyonIcon", 2, false), (SpriteOf("FirstTargetImage"), SpriteOf("Target1Enemy"), Number("Target1Count"), Shown("Target2")));
            Assert.Equal((1, 30, "Easy"), (Number("TimeLimitMinutes"), Number("TimeLimitSeconds"), SpriteOf("Difficulty")));

            World.Click("QuestButton2");
            Assert.True(Playing("Decide"));
            // Choosing Forest fills both target rows: Pyon ×1 and Mofu ×2.
            Assert.Equal(("PyonIcon", 1, "MofuIcon", 2), (SpriteOf("Target1Enemy"), Number("Target1Count"), SpriteOf("Target2Enemy"), Number("Target2Count")));
            Assert.Equal((2, 30, "Normal"), (Number("TimeLimitMinutes"), Number("TimeLimitSeconds"), SpriteOf("Difficulty")));
            Assert.True(World.Find<Animator>("QuestButton2").GetBool("Active"));
            // Only one button is active at a time; choosing the second clears the first.
            Assert.False(World.Find<Animator>("QuestButton1").GetBool("Active"));
            World.NoErrors();
        }

        [Fact]
        public void AcceptingGoesToThePreparationWithTheQuest()
        {
            var junbi = StartJunbiWithForest();
            Assert.Equal("QuestJunbi", GameManager.CurrentState.Name);
            // The tuple compares the quest object and its number in one assert.
            Assert.Equal((QuestNamed("Forest"), 1), (junbi.SelectedQuest, junbi.SelectedQuestNumber));
            Assert.True(Playing("QuestDecide"));
            World.NoErrors();
        }

        [Fact]
        public void BackGoesToMyRoomAndHelpOpens()
        {
            StartQuestSelect();
            World.Click("QuestHelpButton");
            Assert.True(Shown("Help"));
            // The help opens on page 1 of 3.
            Assert.Equal((1, 3), (Number("HelpPageIndex"), Number("HelpPageCount")));
            World.Click("HelpBackButton");
            World.Click("BackToMyRoomButton");
            Assert.Equal("Top", GameManager.CurrentState.Name);
            World.NoErrors();
        }

        [Fact]
        public void AClearedQuestShowsAsClearedAfterARestart()
        {
            StartQuestSelect();
            // The status is registered during the first run, so the restart below can only show it
            // if it was saved.
            Definitions.Instance.RegisterQuestStatus(QuestNamed("Meadow"), QuestStatus.Clear);
            // keepSave: true restarts the scene with the saved data left in place.
            StartQuestSelect(keepSave: true);
            var meadow = World.Find<QuestButtonController>("QuestButton1");
            Assert.True(meadow.CheckImage.gameObject.activeSelf);
            Assert.False(meadow.NewImage.gameObject.activeSelf);
            // Clearing Meadow leaves Forest still marked new.
            Assert.True(World.Find<QuestButtonController>("QuestButton2").NewImage.gameObject.activeSelf);
            World.NoErrors();
        }

        [Fact]
        public void ThePreparationShowsTheEquippedSkillsInTheirSlots()
        {
            StartQuestSelect();
            // A local lookup through the fully qualified Skill type, as this file imports no alias
            // for it.
            Common.Definitions.Common.Definitions.Skill Named(string name) => Definitions.Instance.SkillList.Find(s => s.Name == name);
            // The slots are registered before accepting the quest, so the preparation finds them
            // when it first shows its slots.
            Definitions.Instance.RegisterSkillPanelToZSkill(SkillPanelPosition.UP, Named("Spin"));
            Definitions.Instance.RegisterSkillPanelToZSkill(SkillPanelPosition.RIGHT, Named("Thunder"));
            World.Click("QuestButton2");
            World.Click("JutyuButton");
            Ready("SyuppatsuButton");
            Assert.Equal(("SpinChip", "ThunderChip"), (SpriteOf("SkillSlotUP"), SpriteOf("SkillSlotRIGHT")));
            // A filled slot is fully opaque.
            Assert.Equal(1f, World.Find<Image>("SkillSlotUP").color.a);
            // Empty slots stay in place with alpha 0 rather than being removed.
            Assert.Equal((0f, 0f), (World.Find<Image>("SkillSlotDOWN").color.a, World.Find<Image>("SkillSlotLEFT").color.a));
            World.NoErrors();
        }

        [Fact]
        public void DepartingGoesToTheBattleWithTheQuest()
        {
            StartJunbiWithForest();
            World.NoErrors();
            World.Click("SyuppatsuButton");
            // The battle scene arrives some frames after the click, hence the wait rather than a
            // direct check.
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "Battle"));
            // The quest and its number reach the battle as scene data under "Quest" and
            // "QuestNumber". The second arguments are the fallbacks if a key is missing.
            Assert.Equal(QuestNamed("Forest"), GameManager.CurrentState.Data.Get<Quest>("Quest", null));
            Assert.Equal(1, GameManager.CurrentState.Data.GetInt("QuestNumber", 0));
        }

        [Fact]
        public void CustomizingAndComingBackKeepsTheQuest()
        {
            StartJunbiWithForest();
            World.Click("CustomizeButton");
            Assert.Equal("CharaSkill", GameManager.CurrentState.Name);
            // The customize scene receives the same quest, which is what lets Back return to the
            // same preparation.
            Assert.Equal(QuestNamed("Forest"), CharaSkillController.Instance.SelectedQuest);
            World.Click("BackButton");
            Ready("SyuppatsuButton");
            var junbi = Object.FindObjectOfType<QuestJunbiController>();
            Assert.Equal((QuestNamed("Forest"), 1), (junbi.SelectedQuest, junbi.SelectedQuestNumber));
            World.NoErrors();
        }

        [Fact]
        public void BackFromThePreparationReturnsToTheQuestSelectWithTheQuestChosen()
        {
            StartJunbiWithForest();
            World.Click("BackButton");
            Ready("QuestButton1");
            Assert.Equal("QuestSelect", GameManager.CurrentState.Name);
            // The quest select comes back with number 1 chosen, which is the second button.
            Assert.Equal(1, QuestSelectController.Instance.SelectedQuestNumber);
            // The button's Active flag is set a little after the scene shows, so it is polled with
            // a limit of 10.
            Assert.True(World.Until(() => World.Find<Animator>("QuestButton2").GetBool("Active"), 10));
            Assert.Equal("MofuIcon", SpriteOf("Target2Enemy"));
            World.NoErrors();
        }
    }
}
