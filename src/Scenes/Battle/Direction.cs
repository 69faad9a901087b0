/*
 * The four directions, top, bottom, left and right, used in battle code.
 */
using UnityEngine;

namespace Scenes.Battle
{
    public enum Direction
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
