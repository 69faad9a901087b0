using Core.Binding;
using Core.Repeater;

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
}
