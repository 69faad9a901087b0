/*
 * AI movement states: stay, wander, flee, flee while wandering at turns, and chase.
 */
using UnityEngine;

namespace Scenes.Battle.Character.AI
{
    public enum State
    {
        Stay,        // とどまる
        Wander,      // うろうろ、単純ランダム移動
        Escape,      // 逃げる、プレイヤーキャラから遠ざかって逃げる
        WanderEscape,// 逃げる、プレイヤーキャラから遠ざかって逃げるが、道を曲がったときにうろうろする
        Chase,
    }
}
