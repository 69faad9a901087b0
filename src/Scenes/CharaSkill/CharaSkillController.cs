/*
 * Scene controller for the skill screen. It registers itself as the static Instance, which the
 * chip and tap-area scripts use to reach the detail panel. On load it reads the chosen quest from
 * the scene data. Its two buttons switch between the customize and board panels, and the back
 * button leaves with the quest number.
 */
using System.Threading.Tasks;
using Common.Definitions;
using Core;
using Core.Behaviour;
using UnityEngine;
using Scenes.CharaSkill.SkillBoard;
using Scenes.CharaSkill.SkillCustomize;
using Common.Sound;
using System;

namespace Scenes.CharaSkill
{
    public class CharaSkillController : SceneBehaviour
    {

        public static CharaSkillController Instance;


        //SkillCustomize
        public Transform SkillCustomize;
        public Transform SkillBoard;
        public Transform DraggableChip;
        public DraggbleChip DraggbleChipController;

        public Transform SkillDetail;
        public SkillDetailController SkillDetailController;

        public SkillListController SkillList;




        [System.NonSerialized] public int SelectedQuestNumber;
        [System.NonSerialized] public Common.Definitions.Quest SelectedQuest;

        public CharaSkillController()
        {
            // Set in the constructor, so the static is filled before any Unity message runs on
            // this component.
            Instance = this;
        }

        public override async Task InitializeAsync()
        {
            // The menu may not exist yet; the NullReferenceException is only logged, so scene
            // start goes on.
            try
            {
                Menu.MenuController.Instance.SetEnable(true);
            }
            catch (NullReferenceException e)
            {
                Debug.Log(e);
            }
        }

        public override async Task LoadAsync(SceneState state)
        {

            // Missing keys fall back to quest 0 and a null quest.
            SelectedQuestNumber = state.Data.GetInt("QuestNumber", 0);
            SelectedQuest = state.Data.Get<Common.Definitions.Quest>("Quest", null);
        }

        private void Start()
        {

        }

        void Update()
        {

        }

        public void onTapSkillCustomizeButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            // Only one panel is shown at a time; each button hides the other before showing its
            // own.
            this.SkillBoard.gameObject.SetActive(false);
            this.SkillCustomize.gameObject.SetActive(true);

        }
        public void onTapSkillBoardButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            this.SkillCustomize.gameObject.SetActive(false);
            this.SkillBoard.gameObject.SetActive(true);
        }

        #region ボタン操作
        #region もどる
        public async void OnTapBackButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip, -1);
            // Sends SelectedQuestNumber under the key QuestJunbi to the scene it goes back to.
            await GameManager.BackScene(new SceneData { { "QuestJunbi", SelectedQuestNumber } }, GameManager.LoadingType.Fast);
        }
        #endregion

        #endregion



    }
}
