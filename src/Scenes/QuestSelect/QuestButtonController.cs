/*
 * One button in the quest list. SetQuest fills it from a quest and stores its list index. It shows
 * the first target enemy's icon as the thumbnail, a pin sprite chosen by color, either the clear
 * check or the new mark, and the hidden state. OnTap writes the stored index to
 * QuestSelectController.SelectedQuestNumber. That setter marks this button active through the list
 * and refreshes the detail pane, so the button never switches its own Active state.
 */
using System.Linq;
using Common.Definitions;
using Common.Sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{

    /// <summary>
    /// Quest
    /// </summary>
    public class QuestButtonController : MonoBehaviour
    {
        [System.NonSerialized] public QuestListController QuestListController;
        public Image Thumbnail;
        public Image NewImage, CheckImage;


        /// <summary>
        /// Sprites chosen by SetPinColor for the button's own Image.
        /// </summary>
        public Sprite BluePinSprite, GreenPinSprite, OrangePinSprite;
        private Image image;
        public Image Image
        {
            get
            {
                if (image == null)
                    return image = GetComponent<Image>();
                return image;
            }
        }

        private Animator animator;
        public Animator Animator
        {
            get
            {
                if (animator == null)
                    return animator = GetComponent<Animator>();
                return animator;
            }
        }
        public Common.Definitions.Quest Quest;
        public bool Active;
        public bool Hide;
        /// <summary>
        /// Index of the quest in Definitions.QuestList, given by the list when it creates the
        /// button.
        /// </summary>
        public int ItemNum;
        public bool ClearThisQuest;


        /// <summary>
        /// クエストと画像などをセットするメソッド
        /// </summary>
        /// <param name="questListController"></param>
        /// <param name="quest"></param>
        /// <param name="itemNum"></param>
        /// <param name="isClearThisQuest"></param>
        /// <param name="isActive"></param>
        /// <param name="isHiddenQuest"></param>
        public void SetQuest(QuestListController questListController, Common.Definitions.Quest quest, int itemNum,
            bool isClearThisQuest = false, bool isActive = false, bool isHiddenQuest = false)
        {
            QuestListController = questListController;
            Quest = quest;

            //最初に見えてるサムネイル
            Thumbnail.sprite = Definitions.Instance.GetEnemyFromName(quest.EnemyCatchNormList.First().Name).IconSprite;

            //ピンの色
            SetPinColor(quest.PinColor); //クエストのピンの色を変更

            ItemNum = itemNum;

            // The clear state decides whether the check image or the new image is shown.
            SetQuestClear(isClearThisQuest); //クエストがクリア済みかを取得
            SetHide(isHiddenQuest);

        }

        //選択状態を切り替える
        public void SetActive(bool isActive)
        {
            Active = isActive;

            // The animator's Active parameter carries the selected look.
            Animator.SetBool("Active", isActive);
        }
        //Itemを隠す
        public void SetHide(bool isHiddenQuest = true)
        {
            Hide = isHiddenQuest;
            // A hidden button's object is deactivated, so it is neither drawn nor tappable.
            gameObject.SetActive(!Hide);
        }

        //クリア
        public void SetQuestClear(bool isClearThisQuest = true)
        {
            ClearThisQuest = isClearThisQuest;
            // Exactly one of CheckImage and NewImage is visible at any time.
            CheckImage.gameObject.SetActive(ClearThisQuest);
            NewImage.gameObject.SetActive(!ClearThisQuest);
        }

        //ピンの色をセットするメソッド
        public void SetPinColor(ButtonPinColor pinColor)
        {
            //同色をImageに貼り付ける
            switch (pinColor)
            {
                case ButtonPinColor.Blue:
                    Image.sprite = BluePinSprite;
                    break;
                case ButtonPinColor.Green:
                    Image.sprite = GreenPinSprite;
                    break;
                case ButtonPinColor.Orange:
                    Image.sprite = OrangePinSprite;
                    break;
                default:
                    // An unknown color throws instead of keeping the previous sprite.
                    throw new System.ArgumentOutOfRangeException(nameof(pinColor), pinColor, null);
            }
        }

        public void OnTap()
        {
            //Decide SEを再生
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip, -1);
            // Goes through the property setter, which does the list selection and the detail
            // refresh.
            QuestSelectController.Instance.SelectedQuestNumber = ItemNum;
        }
    }
}
