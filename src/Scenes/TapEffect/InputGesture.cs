using Scenes.Battle;
using UnityEngine;

namespace Scenes.TapEffect
{
    /// <summary>
    /// ジェスチャー情報を取得するためのインターフェース
    /// </summary>
    public interface InputGesture
    {
        /// <summary>
        /// 判定優先順位を取得する。数値が小さい方が優先
        /// </summary>
        int Order
        {
            // The smaller value is checked first.
            get;
        }

        /// <summary>
        /// ジェスチャー判定を行う
        /// </summary>
        /// <param name="info">ジェスチャー情報</param>
        /// <returns>判定結果</returns>
        bool IsGestureProcess(GestureInfo info);

        /// <summary>
        /// ジェスチャー入力(ダウン時)を行う
        /// </summary>
        void OnGestureDown(GestureInfo info);

        /// <summary>
        /// ジェスチャー入力(アップ時)を行う
        /// </summary>
        void OnGestureUp(GestureInfo info);

        /// <summary>
        /// ジェスチャー入力(ドラッグ時)を行う
        /// </summary>
        void OnGestureDrag(GestureInfo info);

        /// <summary>
        /// ジェスチャー入力(フリック時)を行う
        /// </summary>
        void OnGestureFlick(GestureInfo info);
    }
}
