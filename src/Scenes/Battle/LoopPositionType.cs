/*
 * Four pairings of opposite edges, each named from one edge to the other.
 */
using UnityEngine;

namespace Scenes.Battle
{
    public enum LoopPositionType
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
