using System;
using System.Collections.Generic;
using System.Linq;
using Core.Binding;
using Core.Repeater;
using Scenes.QuestSelect;

namespace Common.Definitions
{
    #region QuestDifficulty
    /// <summary>
    /// クエスト難易度
    /// </summary>
    public enum QuestDifficulty
    {
        /// <summary>
        /// Quest difficulty levels, from easiest to hardest.
        /// </summary>
        Easy,
        Normal,
        Hard,
    }
    #endregion

    #region QuestStatus
    /// <summary>
    /// クエストステータス
    /// </summary>
    public enum QuestStatus
    {
        /// <summary>
        /// A quest is either not yet attempted or cleared.
        /// </summary>
        Unchallenged,
        Clear,
    }
    #endregion

    #region Quest
    /// <summary>
    /// クエスト: the creatures to catch, the ones that appear, the rewards and the time limit.
    /// </summary>
    [Serializable]
    public class Quest
    {
        public string Name;
        public List<NameAndCount> EnemyCatchNormList = new List<NameAndCount>();
        public List<AppearEnemy> AppearEnemyList = new List<AppearEnemy>();
        public List<NameAndCount> RewardList = new List<NameAndCount>();
        /// <summary>Time limit in seconds.</summary>
        public int TimeLimit = 180;
        public ButtonPinColor PinColor;
        public bool HideQuest;

        public float TimeLimitMinites => TimeLimit / 60f;

        /// <summary>
        /// True when every norm is met: for each creature of the norm list, at least its count was caught.
        /// </summary>
        public bool IsNormClear(List<NameAndCount> catchedEnemyList)
        {
            return EnemyCatchNormList.All(norm =>
                catchedEnemyList.Where(caught => caught.Name == norm.Name).Sum(caught => caught.Count) >= norm.Count);
        }

        /// <summary>The number of that creature the quest asks for; 0 if it is not in the norm list.</summary>
        public int GetNormFromEnemy(Enemy enemy)
        {
            return EnemyCatchNormList.Where(norm => norm.Name == enemy.Name).Sum(norm => norm.Count);
        }
    }

    /// <summary>A creature that appears in a quest, between MinCount and MaxCount times (MaxCount excluded).</summary>
    [Serializable]
    public class AppearEnemy
    {
        public string Name;
        public int MinCount;
        public int MaxCount;
    }
    #endregion
}
