/*
 * Runs one quest battle. LoadAsync takes the quest and its number from the scene data and points
 * the camera at the player. PrepareQuest then spawns enemies, builds one catch-count item per norm
 * entry and starts the clock animator. Catches flow back through EnemiesManager into
 * UpdateEnemyCountLabel, which refreshes the counts and calls StageClear once the norm is met.
 * StageClear and QuestFailed each check whether the other's overlay is already active, so they do
 * not both show their overlay. StopGame and ResumeGame toggle a flag that enemy movement checks,
 * and they freeze or restart the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using Scenes.Battle.Character;
using Scenes.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Playables;
using Scenes.Quest.Failed;
using Battle;
using Scenes.Help;
namespace Scenes.Battle
{
    public class BattleController : SceneBehaviour
    {
        /// <summary>
        /// Set in the constructor, so the most recently constructed controller is the one every
        /// other battle script reaches through this field.
        /// </summary>
        public static BattleController Instance;

        [Header("カメラで追いかけるキャラクター")]
        public MainCharacterController TargetCharacter;
        public CameraController MainCameraController;
        public global::Battle.FieldController FieldController;

        public Scenes.Battle.Character.EnemiesManager Enemies;

        public Vector2 WorldScale;

        public Animator TokeiAnimator;

        public Transform EnemyCountItemsTransform;
        public GameObject EnemyCountPrefab;

        public Transform Cube;
        public Transform DistCube;

        /// <summary>
        /// Maps an enemy name to its count item. PrepareQuest rebuilds it, so lookups succeed only
        /// for names in the quest's catch norm.
        /// </summary>
        public Dictionary<string, EnemyCountItemController> EnemyCountItemControllers = new Dictionary<string, EnemyCountItemController>();

        public MoveController MoveController;

        public PlayableDirector QuestClear;

        public QuestFailed Timeup;

        public Common.Definitions.Quest Quest;

        private int selectedQuestNumber;

        /// <summary>
        /// Setting this also refreshes the count labels and may trigger StageClear, so an
        /// assignment does more than store a number.
        /// </summary>
        public int KilledEnemyCount
        {
            get => this.killedEnemyCount;
            set
            {
                this.killedEnemyCount = value;
                UpdateEnemyCountLabel();
            }
        }
        private int killedEnemyCount = 0;

        public SkillPanelController SkillPanelController;

        /// <summary>
        /// GameStopFlag is exposed through isStopGame, which Enemy.GoToDistination checks.
        /// FadingOutFlag, once BackToQuestSelectScene sets it, stops StageClear from starting the
        /// result BGM after its awaits finish.
        /// </summary>
        private bool GameStopFlag = false;
        private bool FadingOutFlag = false;
        public BattleController()
        {
            Instance = this;
        }

        /// <summary>
        /// If the menu, the game scene or its tap effect texture is missing, the
        /// NullReferenceException is logged and initialization carries on.
        /// </summary>
        public override async Task InitializeAsync()
        {
            try
            {
                MenuController.Instance.SetEnable(false);
                GameScene.Instance.TapEffectorRenderTexture.gameObject.SetActive(false);
            }
            catch (NullReferenceException e)
            {
                Debug.Log(e);
            }
        }

        public override async Task LoadAsync(SceneState state)
        {
           var questData = state.Data.Get<Common.Definitions.Quest>("Quest");
           if (questData != null ) this.Quest = questData;
           selectedQuestNumber = state.Data.GetInt("QuestNumber");
           MainCameraController.SetTargetCharacter(TargetCharacter.gameObject);
           // Must run after Quest is settled, because both PrepareQuest and
           // EnemiesManager.MakeEnemies read it.
           PrepareQuest();
        }

        public HelpController HelpController;
        private void Start()
        {
            SoundManager.PlayBGM(Definitions.Instance.GetBGM("Quest").AudioClip);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                TargetCharacter.Attack();
            }

        }

        public void PrepareQuest()
        {
            Enemies.MakeEnemies();

            // Earlier count items are destroyed and the dictionary is replaced, so a repeat call
            // starts fresh. Add throws if the norm list names the same enemy twice.
            EnemyCountItemControllers = new Dictionary<string, EnemyCountItemController>();
            foreach (Transform child in EnemyCountItemsTransform)
            {
                Destroy(child.gameObject);
            }
            foreach (var NAC in Quest.EnemyCatchNormList)
            {
                var obj = Instantiate(EnemyCountPrefab, EnemyCountItemsTransform);
                var eci = obj.GetComponent<EnemyCountItemController>();
                eci.SetEnemy(Definitions.Instance.GetEnemyFromName(NAC.Name), NAC.Count);
                EnemyCountItemControllers.Add(NAC.Name, eci);
            }

            TokeiAnimator.enabled = true;
            // The clock speed is the inverse of the limit: a TimeLimitMinites of 4 sets TokeiSpeed
            // to 0.25, and a limit of 2 sets it to 0.5.
            TokeiAnimator.SetFloat("TokeiSpeed", 1f / Quest.TimeLimitMinites);
            TokeiAnimator.SetBool("TimerStart", true);
        }

        public void LoopObjectPositions(LoopPositionType positionType)
        {
            Vector2 dis;
            switch (positionType)
            {
                case LoopPositionType.TopToBottom:
                    dis = new Vector2(0f, WorldScale.y);
                    break;
                case LoopPositionType.BottomToTop:
                    dis = new Vector2(0f, -WorldScale.y);
                    break;
                case LoopPositionType.LeftToRight:
                    dis = new Vector2(WorldScale.x, 0f);
                    break;
                case LoopPositionType.RightToLeft:
                    dis = new Vector2(-WorldScale.x, 0f);
                    break;
            }
        }

        /// <summary>
        /// Copies each caught count onto its matching norm item and skips enemies that are not in
        /// the norm, then checks the norm. Every catch and every KilledEnemyCount change ends here,
        /// and this is the only place this class calls StageClear.
        /// </summary>
        public void UpdateEnemyCountLabel()
        {
            foreach (var cE in Enemies.CatchedEnemyList)
            {
                if (EnemyCountItemControllers.ContainsKey(cE.Name)) EnemyCountItemControllers[cE.Name].CatchCount.num = cE.Count;
            }
            if (CheckStageClear())
            {
                StageClear();
            }
        }
        public bool CheckStageClear()
        {
            var result = Enemies.CheckNormClear();

            return result;
        }

        /// <summary>
        /// Ignored while the time-up overlay is active. Otherwise it locks movement input, shows
        /// and plays the clear timeline, stops the clock and records the quest as cleared. After
        /// the BGM fade and the clear sound, it plays the result BGM unless a return to quest
        /// select has begun.
        /// </summary>
        public async void StageClear()
        {
            if (this.Timeup.gameObject.activeSelf) return;
            TargetCharacter.StopWalking();
            this.MoveController.gameObject.SetActive(false);
            this.QuestClear.gameObject.SetActive(true);
            this.TokeiAnimator.enabled = false;
            Definitions.Instance.RegisterQuestStatus(Quest, QuestStatus.Clear);
            QuestClear.Play();
            await SoundManager.FadeoutBGM(0, 1f);
            await SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("QuestClear").AudioClip, 2);
            if (!FadingOutFlag) SoundManager.PlayBGM(Definitions.Instance.GetBGM("Result").AudioClip, 0, true);

        }

        /// <summary>
        /// Music and clock are stopped before the clear check. So even when the clear timeline is
        /// already showing, this still switches to the result BGM and halts the clock, and it skips
        /// only stopping the player and showing the time-up overlay.
        /// </summary>
        public async void QuestFailed()
        {
            await SoundManager.FadeoutBGM(0, 1f);
            await Task.Delay(100);
            SoundManager.PlayBGM(Definitions.Instance.GetBGM("Result").AudioClip);
            this.TokeiAnimator.enabled = false;
            if (this.QuestClear.gameObject.activeSelf) return;
            TargetCharacter.StopWalking();
            this.Timeup.gameObject.SetActive(true);
        }
        /// <summary>
        /// Sets FadingOutFlag before any await, so a StageClear still waiting on its sounds sees
        /// it. It then fades the BGM and loads quest select with the stored quest number, under the
        /// same key LoadAsync reads.
        /// </summary>
        public async void BackToQuestSelectScene()
        {
            FadingOutFlag = true;
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("QuestDecide").AudioClip);
            await SoundManager.FadeoutBGM(0, 0.3f);
            await GameManager.NextScene("QuestSelect", new SceneData()
            {
                { "QuestNumber", selectedQuestNumber }
            }, GameManager.LoadingType.Normal);
        }

        public bool isStopGame()
        {
            return GameStopFlag;
        }

        /// <summary>
        /// Sets the clock animator's speed to zero rather than disabling it, so ResumeGame
        /// continues the clock from the same point.
        /// </summary>
        public void StopGame()
        {
            GameStopFlag = true;
            this.TokeiAnimator.speed = 0;
        }

        public void ResumeGame()
        {
            GameStopFlag = false;
            this.TokeiAnimator.speed = 1;
        }

        public async void OnTapHelpButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            HelpController.gameObject.SetActive(true);
        }
    }
}
