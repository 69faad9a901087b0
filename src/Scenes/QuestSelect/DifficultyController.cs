/*
 * Shows a quest difficulty as a sprite. QuestDifficultyImage pairs each difficulty with an image
 * set in the inspector. SetItem finds the pair for the given difficulty and puts its sprite on
 * this object's Image.
 */
using System.Collections.Generic;
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{

    [System.Serializable]
    public class QuestDifficultyImage
    {
        public QuestDifficulty Difficulty;
        public Sprite Image;
    }

    public class DifficultyController : MonoBehaviour
    {

        #region インスペクタ変数
    
        //クエスト難易度
        [Header("クエスト難易度画像")]
        public List<QuestDifficultyImage> QuestDifficultyList;

        #endregion

    
    
        #region 変数

    
        //画像
        private Image _image;
        public Image Image
        {
            get
            {
                if (_image == null)
                    return _image = GetComponent<Image>();
                return _image;
            }
        }

    
        private QuestDifficultyImage QuestDifficultyImage;

        #endregion
    
    
        #region アイテムをセットする
    
        //難易度に合った画像をセットする
        public void SetItem(QuestDifficulty questDifficulty)
        {
            // Find gives null when no entry matches, so each difficulty in use needs an entry;
            // when a difficulty appears twice, the first entry in the list wins.
            Image.sprite = QuestDifficultyList.Find(item => item.Difficulty == questDifficulty).Image;
        }
        #endregion
    }
}
