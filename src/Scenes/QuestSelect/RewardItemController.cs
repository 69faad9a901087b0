/*
 * Shows one reward entry. It looks up the reward definition by the entry's name to get its
 * name-text sprite, and writes the entry's count into the NumberText.
 */
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{
    public class RewardItemController : MonoBehaviour
    {
        #region 変数

        //アイテム画像
        public Image ItemNameImage;

        //枚数
        public NumberText Count;

        #endregion

        #region アイテムをセットする
        public void SetItem(NameAndCount item)
        {
            //アイテム名を指定して、データ参照
            var rewardItem = Definitions.Instance.GetRewardItemFromName(item.Name);
            ItemNameImage.sprite = rewardItem.NameTextSprite;
            Count.num = item.Count;
        }
        #endregion
    }
}
