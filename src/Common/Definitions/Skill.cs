using Core.Binding;
using Core.Repeater;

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
