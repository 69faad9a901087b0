/*
 * One norm row in the catch counter: SetEnemy shows the enemy's icon and required count and resets
 * the caught count to zero.
 */
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class EnemyCountItemController : MonoBehaviour
    {
        public Image Thumbnail;
        public NumberText CatchCount;
        public NumberText NormCatchCount;

        public void SetEnemy(Enemy enemy, int normCatchCount)
        {
            Thumbnail.sprite = enemy.IconSprite;
            NormCatchCount.num = normCatchCount;
            CatchCount.num = 0;
        }
    }
}
