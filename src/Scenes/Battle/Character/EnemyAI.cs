/*
 * Enemy AI kinds: three strength levels and Tefu.
 */
using UnityEngine;
using Scenes.Battle.Character.AI;

namespace Scenes.Battle.Character
{
    public enum EnemyAI
    {
        Strong,
        Normal,
        Weak,
        Tefu
    }
}
