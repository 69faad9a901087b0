/*
 * Scene controller for quest selection. LoadAsync builds the list, waits briefly, then sets
 * SelectedQuestNumber from the scene data. That setter is the hub: it marks the matching list
 * button and redraws the detail pane. The pane shows the first target's picture, every target with
 * its count, the time limit, and a difficulty image chosen from the pin color. The accept button
 * moves to QuestJunbi with the quest and its number, the back button goes to Top, and the help
 * button opens the help panel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using Scenes.Help;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{
	public class QuestSelectController : SceneBehaviour
	{

		#region 変数

		public QuestListController QuestListController;

		//選ばれたクエスト
		public Common.Definitions.Quest SelectedQuest => Definitions.Instance.QuestList[SelectedQuestNumber];

		/// <summary>
		/// Set in the constructor; QuestButtonController.OnTap reaches the selection through it.
		/// </summary>
		public static QuestSelectController Instance;
		public Button JutyuButton;

		public Image FirstTargetImage;
		public Transform TargetsTransform, HosyuTransform;
		public HelpController HelpController;
		public DifficultyController DifficultyController;
		/// <summary>
		/// Show the quest's time limit split into minutes and seconds.
		/// </summary>
		public NumberText Minutel, Second;

		#endregion

		#region クエスト選択

		private int _selectedQuestNumber;
		public int SelectedQuestNumber
		{
			get => _selectedQuestNumber;
			// The value must be a valid index into QuestList, since SetQuestDetail reads
			// SelectedQuest from it; setting the same value again still redraws.
			set
			{
				this._selectedQuestNumber = value;
				QuestListController.ChangeActiveItem(value);
				SetQuestDetail();
			}
		}

		#endregion

		#region シーン遷移関係

		public QuestSelectController()
		{
			Instance = this;

		}

		public override Task InitializeAsync()
		{

			try
			{
				Menu.MenuController.Instance.SetEnable(true);
				GameScene.Instance.TapEffectorRenderTexture.gameObject.SetActive(true);
			}
			catch (NullReferenceException e)
			{
				Debug.Log(e);
			}
            return Task.CompletedTask;
        }

		#endregion

		#region 読み込み

		public override async Task LoadAsync(SceneState state)
		{
			// The list must be built before the index is set, since the setter marks one of its
			// buttons.
			await QuestListController.Init();
			await Task.Delay(100);

			// Defaults to the first quest when the data has no QuestNumber.
			SelectedQuestNumber = state.Data.GetInt("QuestNumber", 0);

			// BGM channel 0 is started only when it is silent, so music that is already playing
			// carries on.
			if (!SoundManager.GetBGM(0).IsPlaying)
			{
				SoundManager.PlayBGM(Definitions.Instance.GetBGM("MyRoom").AudioClip, 0);
			}

		}

		#endregion

		#region 初期化
		private void Start()
		{
			QuestListController.ChangeActiveItem(SelectedQuestNumber);
		}
		#endregion
		#region クエストの詳細をセットする
		public void SetQuestDetail()
		{
			var enemy = Definitions.Instance.GetEnemyFromName(SelectedQuest.EnemyCatchNormList.First().Name);
			FirstTargetImage.sprite = enemy.CharacterSprite;

			// Every target slot is hidden first, then one slot per target is shown, so slots left
			// over from a quest with more targets don't stay visible.
			foreach (Transform transform in TargetsTransform)
			{
				transform.gameObject.SetActive(false);
			}

			for (int i = 0; i < SelectedQuest.EnemyCatchNormList.Count; i++)
			{
				var touki = SelectedQuest.EnemyCatchNormList[i];
				// TargetsTransform needs at least as many child slots as the quest has targets.
				var trans = TargetsTransform.GetChild(i);
				trans.GetComponent<TargetItemController>().SetItem(touki);
				trans.gameObject.SetActive(true);
			}


			Minutel.num = SelectedQuest.TimeLimit / 60;
			Instance.Second.num = SelectedQuest.TimeLimit % 60;

            // Pin color sets the difficulty: Blue is Normal, Green is Easy and Orange is Hard; the
            // same colors pick the button's pin sprite.
            switch (this.SelectedQuest.PinColor)
            {
                case ButtonPinColor.Blue:
	                this.DifficultyController.SetItem(QuestDifficulty.Normal);
	                break;
                case ButtonPinColor.Green:
	                this.DifficultyController.SetItem(QuestDifficulty.Easy);
	                break;
                case ButtonPinColor.Orange:
	                this.DifficultyController.SetItem(QuestDifficulty.Hard);
	                break;
                default:
	                throw new ArgumentOutOfRangeException(nameof(this.SelectedQuest.PinColor), this.SelectedQuest.PinColor, null);
            }

        }
		#endregion
		

		#region ボタン操作
		#region ジュウチュウに行くボタン
		public async void OnTapJutyuButton()
		{
			SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("QuestDecide").AudioClip, -1);
			// Quest and QuestNumber are the same two keys that CharaSkillController reads in its
			// LoadAsync.
			await GameManager.NextScene("QuestJunbi", new SceneData { { "Quest", SelectedQuest }, { "QuestNumber", SelectedQuestNumber } }, GameManager.LoadingType.Fast);
		}

		#endregion


		#region マイルームに戻るボタン
		public async void OnTapBackToMyRoomButton()
		{
			SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip, -1);
			await GameManager.ChangeScene("Top", null, GameManager.LoadingType.Normal);
		}
		#endregion

		#region ヘルプボタン
		public async void OnTapHelpButton()
		{
			SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip, -1);
			// Help is opened only by activating its object.
			HelpController.gameObject.SetActive(true);
		}
		#endregion

		#endregion
	}

}
