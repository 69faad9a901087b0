/*
 * Drives the home screen. Initialization hides the shared menu and shows the tap-effect texture.
 * Start begins the room BGM only when BGM channel 0 is silent. Each button plays the decide sound
 * and moves to another scene with the fast loading type. Tapping the character fires a random
 * reaction trigger on its animator and disables the tap area.
 */
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.Home
{
    public class HomeController : SceneBehaviour
    {
        public static HomeController Instance;

        [Header("ホーム画面に表示するお気に入りキャラ")]
        public Animator FavoriteCharacterAnimator;
        public Button CharacterTapArea;

        public override async Task InitializeAsync()
        {
            try
            {
                // Only the first controller to initialize claims Instance; later ones leave it as
                // it is.
                if (Instance == null)
                    Instance = this;

                Menu.MenuController.Instance.SetEnable(false);
                GameScene.Instance.TapEffectorRenderTexture.gameObject.SetActive(true);
            }
            catch (System.NullReferenceException e)
            {
                // A missing menu or GameScene singleton is only logged, so initialization still
                // completes.
                Debug.Log(e);
            }
        }

        void Start()
        {
            // Checking channel 0 first keeps music that is already playing from being restarted.
            if (SoundManager.GetBGM(0).IsPlaying == false)
            {
                SoundManager.PlayBGM(
                    Definitions.Instance.GetBGM("MyRoom").AudioClip,
                    0, true, 0, 0
                    );
            }
        }

        /// <summary>
        /// Every scene button follows the same steps: the sound plays first, then a fast transition
        /// with an empty SceneData.
        /// </summary>
        public async void OnClickQuestButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            await GameManager.NextScene("QuestSelect", new SceneData(), GameManager.LoadingType.Fast);
        }

        public async void OnClickZukanButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            await GameManager.NextScene("Zukan", new SceneData(), GameManager.LoadingType.Fast);
        }

        public async void OnClickCharaButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            await GameManager.NextScene("CharaSkill", new SceneData(), GameManager.LoadingType.Fast);
        }

        public async void OnClickOptionButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            await GameManager.NextScene("Option", new SceneData(), GameManager.LoadingType.Fast);
        }

        public void OnClickCharacter()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("TapMainCharacter").AudioClip);

            // Random.Range with ints excludes the upper bound, so with 3 reactions the index is 0,
            // 1 or 2.
            var favoriteIndex = UnityEngine.Random.Range(0, Definitions.Instance.MyRoomReactionList.Count);
            var favorite = Definitions.Instance.MyRoomReactionList[favoriteIndex];

            // This method never turns the tap area back on, so a second tap is ignored until
            // something else re-enables it.
            CharacterTapArea.interactable = false;
            FavoriteCharacterAnimator.SetTrigger(favorite);
        }
    }
}
