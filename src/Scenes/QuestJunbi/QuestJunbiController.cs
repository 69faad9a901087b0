/*
 * Controls the quest preparation screen. On load it reads the chosen quest and its number from the
 * scene state, and its buttons pass them on to the battle or customize scene, go back, or open
 * help.
 */
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestJunbi
{
    /// <summary>クエスト準備画面のコントローラ</summary>
    public sealed class QuestJunbiController : SceneBehaviour
    {
        #region inspector field

        public Image CharacterImage;

        #endregion

        #region internal field
        /// <summary>クエスト番号</summary>
        [System.NonSerialized]
        public int SelectedQuestNumber;
        /// <summary>クエスト</summary>
        [System.NonSerialized]
        public Common.Definitions.Quest SelectedQuest;

        public Help.HelpController HelpController;
        #endregion

        #region scene behaviour methods

        public override async Task InitializeAsync()
        {
            try
            {
                // MenuController.Instance can be null here; the exception is only logged, so
                // initialization carries on.
                Scenes.Menu.MenuController.Instance.SetEnable(true);
            }
            catch (System.NullReferenceException e)
            {
                Debug.Log(e);
            }

        }

        public override async Task LoadAsync(SceneState state)
        {
            // クエスト番号を状態から取得
            var questNumber = state.Data.GetInt("QuestNumber", 0);
            // Missing keys give quest number 0 and a null quest.
            var selectedQuest = state.Data.Get<Common.Definitions.Quest>("Quest", null);

            this.SelectedQuestNumber = questNumber;
            this.SelectedQuest = selectedQuest;
        }
        #endregion

        #region uiaction

        /// <summary>出撃ボタンのイベント</summary>
        public async void OnTapSyuppatsuButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("QuestDecide").AudioClip);
            // The BGM fades out before the switch to battle.
            SoundManager.FadeoutBGM();

            // The battle scene receives both the quest and its number.
            var nextSceneState = new SceneData { { "Quest", SelectedQuest }, { "QuestNumber", SelectedQuestNumber } };
            await GameManager.ChangeScene("Battle", nextSceneState);
        }

        /// <summary>カスタマイズボタンのイベント</summary>
        public async void OnTapCustomizeButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            // The quest and number go to the customize scene too, which NextScene opens with the
            // fast loading type.
            var nextSceneState = new SceneData { { "Quest", SelectedQuest }, { "QuestNumber", SelectedQuestNumber } };
            await GameManager.NextScene("CharaSkill", nextSceneState, GameManager.LoadingType.Fast);
        }

        /// <summary>戻るボタンのイベント</summary>
        public async void OnTapBackButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);

            // Only the quest number travels back.
            var nextSceneState = new SceneData { { "QuestNumber", SelectedQuestNumber } };
            await GameManager.BackScene(nextSceneState, GameManager.LoadingType.Fast);
        }

        /// <summary>ヘルプボタンのイベント</summary>
        public async void OnTapHelpButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            // The help panel is shown by activating its GameObject.
            HelpController.gameObject.SetActive(true);
        }
        #endregion
    }
}
