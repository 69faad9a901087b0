using System;
using Core.Binding;
using Core.Repeater;
using UnityEngine;

namespace Common.Definitions
{
    #region SkillPosition
    /// <summary>
    /// スキルの配置位置
    /// </summary>
    public enum SkillPanelPosition
    {
        /// <summary>
        /// Where a skill panel is placed.
        /// </summary>
        UP,
        DOWN,
        LEFT,
        RIGHT,
    }
    #endregion

    #region SkillStatus
    /// <summary>
    /// スキルステータス
    /// </summary>
    public enum SkillStatus
    {
        /// <summary>
        /// The values follow their own comments: unused versus used.
        /// </summary>
        InActive, // 未使用
        Active, // 使用済み
    }
    #endregion
}

namespace Common.Definitions.Common
{
    public class Definitions
    {
        /// <summary>
        /// スキル: the animator trigger (Name), its sound, its chip and detail art and its reload time.
        /// </summary>
        [Serializable]
        public class Skill
        {
            public string Name;
            public AudioClip SE;
            public Sprite skillChipSprite;
            public Sprite skillInActiveChipSprite;
            public Sprite DetailSprite;
            public Sprite RangeSprite;
            public Sprite TargetSprite;
            public float reloadTime = 3f;
            /// <summary>The status a new save gives the skill.</summary>
            public SkillStatus InitialStatus = SkillStatus.Active;
        }
    }
}
