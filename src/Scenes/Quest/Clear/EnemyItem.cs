/*
 * A row in the quest clear list that shows an enemy's icon, catch count, required count and
 * points. SetItem only copies values that are already computed into the text and image fields.
 */
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Quest.Clear
{
    public class EnemyItem : MonoBehaviour
    {
        public Image EnemyIcon;
        public NumberText CatchCount;
        public NumberText NormCount;
        public NumberText PointText;

        public void SetItem(Enemy enemy, int catchedCount, int normCount, int pointText)
        {
            EnemyIcon.sprite = enemy.IconSprite;
            CatchCount.num = catchedCount;
            NormCount.num = normCount;
            PointText.num = pointText;
        }
    }
}
