/*
 * Looks up game data by name and tracks the player's progress for skills, quests and the Zukan.
 * Each lookup is a linear search on Name that returns the first match, or null if none. Progress
 * is stored as names in the save data. Properties turn those names back into objects, building a
 * new dictionary on every read. Awake must run before any other member is used, because it sets
 * Instance, initializes the save and fills any missing maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scenes.Zukan;
using UnityEngine;
using static Common.Definitions.Common.Definitions;

namespace Common.Definitions
{
    /// <summary>A sound of the game, looked up by name.</summary>
    [Serializable]
    public class SoundItem
    {
        public string Name;
        public AudioClip AudioClip;
    }

    /// <summary>A reward item, looked up by name.</summary>
    [Serializable]
    public class RewardItem
    {
        public string Name;
        public Sprite NameTextSprite;
    }

    /// <summary>
    /// The Game scene's data (sounds, quests, creatures, skills, rewards, Zukan items, My Room reactions) and the
    /// player's progress, kept in SaveManager.Data by name and saved on every change.
    /// </summary>
    public class Definitions : MonoBehaviour
    {
        /// <summary>
        /// Null until Awake runs.
        /// </summary>
        public static Definitions Instance;

        public List<SoundItem> BGMList = new List<SoundItem>();
        public List<SoundItem> SEList = new List<SoundItem>();
        public List<SoundItem> SystemSEList = new List<SoundItem>();
        public List<Quest> QuestList = new List<Quest>();
        public List<Enemy> EnemyList = new List<Enemy>();
        public List<Skill> SkillList = new List<Skill>();
        public List<RewardItem> RewardItemList = new List<RewardItem>();
        public List<ZukanItem> ZukanItemList = new List<ZukanItem>();
        public List<string> MyRoomReactionList = new List<string>();

        private static SaveManager.SaveDataItem Data => SaveManager.Data;

        private void Awake()
        {
            Instance = this;
            // Must come before the lines below, which read and fill Data.
            SaveManager.Initialize();
            // A new save has none of its maps yet; each skill starts with its initial status.
            Data.SkillStatuss ??= SkillList.ToDictionary(skill => skill.Name, skill => skill.InitialStatus);
            // Unlike skill statuses, these maps start empty for a new save.
            Data.SkillPanel ??= new Dictionary<SkillPanelPosition, string>();
            Data.EnemyZukanStatuses ??= new Dictionary<string, ZukanStatus>();
            Data.QuestStatus ??= new Dictionary<string, QuestStatus>();
            foreach (var item in ZukanItemList)
            {
                // Links each Zukan item to the enemy of the same name; if no enemy has that name,
                // Enemy becomes null.
                item.Enemy = GetEnemyFromName(item.Name);
            }
        }

        /// <summary>
        /// With duplicate names, the first entry in the list wins.
        /// </summary>
        public SoundItem GetBGM(string name) => BGMList.Find(item => item.Name == name);
        public SoundItem GetSE(string name) => SEList.Find(item => item.Name == name);
        public SoundItem GetSystemSE(string name) => SystemSEList.Find(item => item.Name == name);
        public Enemy GetEnemyFromName(string name) => EnemyList.Find(enemy => enemy.Name == name);
        public RewardItem GetRewardItemFromName(string name) => RewardItemList.Find(item => item.Name == name);
        private Skill GetSkillFromName(string name) => SkillList.Find(skill => skill.Name == name);

        #region skills
        /// <summary>
        /// Panel entries naming a skill no longer in SkillList are dropped. For example, a saved
        /// panel {A: "Fire", B: "Gone"} reads as {A: Fire} only. Changes to the returned dictionary
        /// are not saved.
        /// </summary>
        public IDictionary<SkillPanelPosition, Skill> SkillPanel =>
            Data.SkillPanel.Select(pair => (position: pair.Key, skill: GetSkillFromName(pair.Value)))
                .Where(pair => pair.skill != null).ToDictionary(pair => pair.position, pair => pair.skill);

        /// <summary>
        /// A skill with no saved status counts as inactive.
        /// </summary>
        public bool isActiveSkill(Skill skill) =>
            Data.SkillStatuss.TryGetValue(skill.Name, out var status) && status == SkillStatus.Active;

        public bool isSetSkill(Skill skill) => Data.SkillPanel.ContainsValue(skill.Name);

        public void RegisterSkillPanelToZSkill(SkillPanelPosition position, Skill skill)
        {
            // Overwrites the skill at that position. The same skill name may sit at several
            // positions.
            Data.SkillPanel[position] = skill.Name;
            SaveManager.Save();
        }

        public void DeRegisterSkillPanelToZSkill(SkillPanelPosition position, Skill skill)
        {
            // Removes the entry only if this skill is the one stored there. A null skill, or a
            // different skill at that position, leaves the panel as it is and saves nothing.
            if (skill != null && Data.SkillPanel.TryGetValue(position, out var name) && name == skill.Name)
            {
                Data.SkillPanel.Remove(position);
                SaveManager.Save();
            }
        }
        #endregion

        #region quests
        /// <summary>
        /// Only quests with a saved status appear. The dictionary is rebuilt on each read, so
        /// writing to it changes nothing.
        /// </summary>
        public IDictionary<Quest, QuestStatus> QuestStatus =>
            QuestList.Where(quest => Data.QuestStatus.ContainsKey(quest.Name))
                .ToDictionary(quest => quest, quest => Data.QuestStatus[quest.Name]);

        public void RegisterQuestStatus(Quest quest, QuestStatus status)
        {
            Data.QuestStatus[quest.Name] = status;
            SaveManager.Save();
        }
        #endregion

        #region zukan
        /// <summary>
        /// Only enemies with a saved status appear. Entries saved under names not in EnemyList are
        /// left out.
        /// </summary>
        public IDictionary<Enemy, ZukanStatus> EnemyZukanStatuses =>
            EnemyList.Where(enemy => Data.EnemyZukanStatuses.ContainsKey(enemy.Name))
                .ToDictionary(enemy => enemy, enemy => Data.EnemyZukanStatuses[enemy.Name]);

        public bool IsRegisteredEnemy(Enemy enemy) => Data.EnemyZukanStatuses.ContainsKey(enemy.Name);

        public void RegisterEnemyToZukan(Enemy enemy, ZukanStatus status)
        {
            Data.EnemyZukanStatuses[enemy.Name] = status;
            SaveManager.Save();
        }
        #endregion
    }
}
