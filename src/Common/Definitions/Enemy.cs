using System;
using UnityEngine;

namespace Common.Definitions
{
    /// <summary>
    /// ドリーム (creature) data: its art, the model spawned in battle and shown in the Zukan, and its points.
    /// </summary>
    [Serializable]
    public class Enemy
    {
        public string Name;
        public Sprite IconSprite;
        public Sprite CharacterSprite;
        public Sprite SilhouetteSprite;
        public Sprite CharacterNameSprite;
        public Sprite DescriptionSprite;
        public GameObject ModelPrefab;
        public Vector3 ZukanShowPosition;
        public int EnemyPoint;
    }

    /// <summary>A name with a count: a norm, a catch or a reward.</summary>
    [Serializable]
    public class NameAndCount
    {
        public string Name;
        public int Count;
    }
}
