using Core.Definitions;
using Core.Extensions;
using UnityEngine;
using Assets.Pages.Game.Source.Scenes.Battle.Background;
using Assets.Pages.Game.Source.Exceptions;

namespace Scenes.Battle
{
    /// <summary>
    /// Four screen directions.
    /// </summary>
    public enum Direction
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
