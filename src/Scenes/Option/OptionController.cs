/*
 * Options screen that binds two sliders to the normalized volumes held by UserSettingsManager. On
 * load the sliders take the stored values. Each change writes the value back and applies it
 * through SoundManager at once. Settings are saved when the scene unloads and before returning to
 * the title.
 */
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.Option
{
    public class OptionController : SceneBehaviour
    {
        public Slider BGMSlider;
        public Slider SESlider;

        public override Task InitializeAsync()
        {
            try
            {
                // Unlike the home screen, this screen shows the menu. A missing singleton is only
                // logged.
                Scenes.Menu.MenuController.Instance.SetEnable(true);
                GameScene.Instance.TapEffectorRenderTexture.gameObject.SetActive(true);
            }
            catch (System.NullReferenceException e)
            {
                Debug.Log(e);
            }
            return Task.CompletedTask;
        }

        public override async Task LoadAsync(SceneState state)
        {
            // Room BGM starts only if channel 0 is silent, so music carried over from the previous
            // scene keeps playing.
            if (SoundManager.GetBGM(0).IsPlaying == false)
            {
                SoundManager.PlayBGM(
                    Definitions.Instance.GetBGM("MyRoom").AudioClip,
                    0, true, 0, 0
                    );
            }

            // The slider values come straight from the stored normalized settings, so they share
            // one range.
            BGMSlider.value = UserSettingsManager.Instance.NormalizedBGMVolume;
            SESlider.value = UserSettingsManager.Instance.NormalizedSEVolume;
        }

        public override async Task UnloadAsync()
        {
            UserSettingsManager.Instance.SaveAllSettings();
        }

        public void OnChangeBGMValue()
        {
            var value = BGMSlider.value;
            UserSettingsManager.Instance.NormalizedBGMVolume = value;
            SoundManager.UpdateBGMVolume();
        }

        public void OnChangeSEValue()
        {
            var value = SESlider.value;
            UserSettingsManager.Instance.NormalizedSEVolume = value;
            // One slider drives both SE channels, so after a change here both hold the same value.
            UserSettingsManager.Instance.NormalizedSystemSEVolume = value;
            SoundManager.UpdateSEVolume();
            SoundManager.UpdateSystemSEVolume();
        }

        public async void OnTapBackToTitleButton()
        {
            // Settings are saved here before the scene change, in addition to the save in
            // UnloadAsync.
            UserSettingsManager.Instance.SaveAllSettings();

            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
            await GameManager.ChangeScene("Title");
        }
    }
}
