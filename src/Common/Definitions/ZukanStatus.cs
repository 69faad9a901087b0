/*
 * Enumerates how far a creature is registered in the zukan: unknown, found or caught.
 */
using Core.Binding;
using Core.Repeater;

namespace Common.Definitions
{
    #region ZukanStatus
    /// <summary>
    /// 図鑑登録ステータス
    /// </summary>
    public enum ZukanStatus
    {
        Unknown,
        Found,
        Catched,
    }
    #endregion
}
