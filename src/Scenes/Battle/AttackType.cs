using Core.Definitions;
using Core.Extensions;
using UnityEngine;
using Assets.Pages.Game.Source.Scenes.Battle.Background;
using Assets.Pages.Game.Source.Exceptions;

namespace Scenes.Battle
{
    public enum AttackType
    {
        /// <summary>
        /// Normal attack, or an attack in one of four directions.
        /// </summary>
        Normal,
        Up,
        Down,
        Left,
        Right
    }
}
