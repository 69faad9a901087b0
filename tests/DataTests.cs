/*
 * Checks the game's definition tables and the progress it saves. Each test starts the "Game"
 * world, except the norm test, which builds Quest objects on their own. Progress registered
 * through Definitions is written to SaveData.sav under the world's data path. A restart with
 * keepSave reads it back into the same dictionaries, with the panel's skill resolved to the loaded
 * SkillList entry. Lookups by name, the skill panel's removal rule and a quest's catch norms are
 * checked as well.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Common.Definitions;
using Xunit;

namespace Tests
{
    /// <summary>The game's data and the player's progress in the save file.</summary>
    public class DataTests
    {
        /// <summary>
        /// Instance is read anew on each use, so after the keepSave restart every lookup goes
        /// through whichever instance is current then.
        /// </summary>
        static Definitions Data => Definitions.Instance;
        /// <summary>
        /// First throws when no quest has the name, so a missing quest fails the test at this
        /// lookup.
        /// </summary>
        static Quest Quest(string name) => Data.QuestList.First(q => q.Name == name);

        [Fact]
        public void ANewSaveLetsEveryJobRunAndProgressIsWrittenAndReadBack()
        {
            World.Start("Game");
            // On a fresh save Spin already counts as active and Freeze does not, while the skill
            // panel, quest statuses and zukan all start empty.
            var spin = Data.SkillList.First(s => s.Name == "Spin");
            Assert.True(Data.isActiveSkill(spin));
            Assert.False(Data.isActiveSkill(Data.SkillList.First(s => s.Name == "Freeze")));
            Assert.Empty(Data.SkillPanel);
            Assert.Empty(Data.QuestStatus);
            Assert.Empty(Data.EnemyZukanStatuses);

            Data.RegisterQuestStatus(Quest("Forest"), QuestStatus.Clear);
            Data.RegisterEnemyToZukan(Data.GetEnemyFromName("Mofu"), ZukanStatus.Catched);
            Data.RegisterSkillPanelToZSkill(SkillPanelPosition.LEFT, spin);
            // After the three registrations the save file exists, with no separate save call made
            // by the test.
            Assert.True(File.Exists(Path.Combine(World.DataPath, "SaveData", "SaveData.sav")));

            World.Start("Game", keepSave: true);
            Assert.Equal(QuestStatus.Clear, Data.QuestStatus[Quest("Forest")]);
            // Only the registered quest is stored: Meadow has no entry at all rather than some
            // default status.
            Assert.False(Data.QuestStatus.ContainsKey(Quest("Meadow")));
            Assert.True(Data.IsRegisteredEnemy(Data.GetEnemyFromName("Mofu")));
            Assert.Equal(ZukanStatus.Catched, Data.EnemyZukanStatuses[Data.GetEnemyFromName("Mofu")]);
            // The loaded panel holds the very Spin object from SkillList, not merely an equal one.
            Assert.Same(Data.SkillList.First(s => s.Name == "Spin"), Data.SkillPanel[SkillPanelPosition.LEFT]);
            Assert.True(Data.isSetSkill(Data.SkillList.First(s => s.Name == "Spin")));
            World.NoErrors();
        }

        [Fact]
        public void DeRegisteringASkillLeavesAnotherSkillInTheSlotAlone()
        {
            World.Start("Game");
            var spin = Data.SkillList.First(s => s.Name == "Spin");
            var dash = Data.SkillList.First(s => s.Name == "Dash");
            Data.RegisterSkillPanelToZSkill(SkillPanelPosition.UP, spin);
            // Removal checks the skill as well as the slot: removing Dash from UP, where Spin
            // sits, changes nothing, and only removing Spin drops the UP key.
            Data.DeRegisterSkillPanelToZSkill(SkillPanelPosition.UP, dash);
            Assert.Same(spin, Data.SkillPanel[SkillPanelPosition.UP]);
            Data.DeRegisterSkillPanelToZSkill(SkillPanelPosition.UP, spin);
            Assert.False(Data.SkillPanel.ContainsKey(SkillPanelPosition.UP));
        }

        [Fact]
        public void LookupsFindByNameAndZukanItemsGetTheirCreature()
        {
            World.Start("Game");
            Assert.Equal("Title", Data.GetBGM("Title").AudioClip.name);
            Assert.Equal("Attack", Data.GetSE("Attack").AudioClip.name);
            Assert.Equal("Decide", Data.GetSystemSE("Decide").AudioClip.name);
            Assert.Equal("GemName", Data.GetRewardItemFromName("Gem").NameTextSprite.name);
            // An unknown enemy name gives null rather than throwing.
            Assert.Null(Data.GetEnemyFromName("Nobody"));
            // Every zukan item's Enemy carries the item's own Name.
            Assert.All(Data.ZukanItemList, item => Assert.Equal(item.Name, item.Enemy.Name));
        }

        [Fact]
        public void NormsAreMetOnlyWhenEveryCreatureIsCaughtInItsCount()
        {
            var quest = new Quest
            {
                EnemyCatchNormList = { new NameAndCount { Name = "Pyon", Count = 1 }, new NameAndCount { Name = "Mofu", Count = 2 } },
            };
            List<NameAndCount> Caught(int pyon, int mofu) => new List<NameAndCount>
            {
                new NameAndCount { Name = "Pyon", Count = pyon }, new NameAndCount { Name = "Mofu", Count = mofu },
            };
            // The norm asks for Pyon 1 and Mofu 2: an empty catch list and Mofu at 1 of 2 both
            // fail, exact counts pass, and counts above the norm pass too.
            Assert.False(quest.IsNormClear(new List<NameAndCount>()));
            Assert.False(quest.IsNormClear(Caught(1, 1)));
            Assert.True(quest.IsNormClear(Caught(1, 2)));
            Assert.True(quest.IsNormClear(Caught(3, 5)));
            Assert.Equal(2, quest.GetNormFromEnemy(new Enemy { Name = "Mofu" }));
            // An enemy outside the norm list has a norm of 0, and a TimeLimit of 150 gives 150 /
            // 60 = 2.5 minutes.
            Assert.Equal(0, quest.GetNormFromEnemy(new Enemy { Name = "Kuro" }));
            Assert.Equal(2.5f, new Quest { TimeLimit = 150 }.TimeLimitMinites);
        }
    }
}
