/*
 * Shows one capture target in the quest detail: the enemy's icon, looked up by name, and the count
 * from the entry.
 */
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{
    public class TargetItemController : MonoBehaviour
    {
        #region 変数
    
        public Image EnemyImage;
        
        public NumberText Count;
    
        #endregion

        #region アイテムをセットする
    
        public void SetItem(NameAndCount name)
        {
            EnemyImage.sprite = Definitions.Instance.GetEnemyFromName(name.Name).IconSprite;
            Count.num = name.Count;

        }
        #endregion
    
    }
}
