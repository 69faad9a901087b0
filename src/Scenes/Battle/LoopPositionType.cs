using Core.Definitions;
using Core.Extensions;
using UnityEngine;
using Assets.Pages.Game.Source.Scenes.Battle.Background;
using Assets.Pages.Game.Source.Exceptions;

namespace Scenes.Battle
{
    public enum LoopPositionType
    {
        /// <summary>
        /// The edge a position moves from and the edge it loops to.
        /// </summary>
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
