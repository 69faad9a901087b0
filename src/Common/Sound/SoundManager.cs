using System.Linq;
using System.Threading.Tasks;
using Core.Behaviour;
using UnityEngine;

namespace Common.Sound
{
    /// <summary>
    /// The game's sound desk, living in the Game scene: music channels (BGMController) and channels for sound
    /// effects, system sound effects and voices (SoundController), reached through static methods.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _instance;

        public BGMController[] BGMChannels;
        public SoundController[] SEChannels;
        public SoundController[] SystemSEChannels;
        public SoundController[] VoiceChannels;

        // Volumes may be set before the Game scene's SoundManager wakes; they are applied when it does.
        private static float _bgmVolume = 1f, _seVolume = 1f, _systemSEVolume = 1f, _voiceVolume = 1f;

        private void Awake()
        {
            _instance = this;
            SetBGMVolume(_bgmVolume);
            SetSEVolume(_seVolume);
            SetSystemSEVolume(_systemSEVolume);
            SetVoiceVolume(_voiceVolume);
        }

        public static void PlayBGM(AudioClip clip, int channel = 0, bool loop = true, float fadeIn = 0, float startPos = 0)
        {
            _instance.BGMChannels[channel].Play(clip, loop, fadeIn, startPos);
        }

        /// <summary>
        /// A fade already running gives no task of its own, so the one returned then ends with that fade.
        /// </summary>
        public static Task FadeoutBGM(int channel = 0, float duration = 1)
        {
            var bgm = _instance.BGMChannels[channel];
            return bgm.Fadeout(duration) ?? bgm.WaitWhile(() => bgm.FadingOut);
        }

        public static BGMController GetBGM(int channel)
        {
            return _instance.BGMChannels[channel];
        }

        /// <summary>Plays on the given channel, or on a free one with -1; the task ends when the sound ends.</summary>
        public static Task PlaySE(AudioClip clip, int channel = -1)
        {
            return Play(_instance.SEChannels, clip, channel);
        }

        public static Task PlaySystemSE(AudioClip clip, int channel = -1)
        {
            return Play(_instance.SystemSEChannels, clip, channel);
        }

        private static Task Play(SoundController[] channels, AudioClip clip, int channel)
        {
            var controller = channel >= 0 ? channels[channel] : channels.FirstOrDefault(c => !c.isPlaying()) ?? channels[0];
            return controller.Play(clip);
        }

        public static void SetBGMVolume(float volume)
        {
            _bgmVolume = volume;
            if (_instance == null) return;
            foreach (var bgm in _instance.BGMChannels)
            {
                bgm.Volume = volume;
                if (!bgm.FadingOut && bgm.audioSource) bgm.audioSource.volume = volume;
            }
        }

        public static void SetSEVolume(float volume)
        {
            _seVolume = volume;
            if (_instance != null) SetVolume(_instance.SEChannels, volume);
        }

        public static void SetSystemSEVolume(float volume)
        {
            _systemSEVolume = volume;
            if (_instance != null) SetVolume(_instance.SystemSEChannels, volume);
        }

        public static void SetVoiceVolume(float volume)
        {
            _voiceVolume = volume;
            if (_instance != null) SetVolume(_instance.VoiceChannels, volume);
        }

        private static void SetVolume(SoundController[] channels, float volume)
        {
            foreach (var controller in channels)
            {
                controller.Volume = volume;
                if (controller.audioSource) controller.audioSource.volume = volume;
            }
        }

        public static void UpdateBGMVolume() => SetBGMVolume(UserSettingsManager.Instance.BGMVolume);
        public static void UpdateSEVolume() => SetSEVolume(UserSettingsManager.Instance.SEVolume);
        public static void UpdateSystemSEVolume() => SetSystemSEVolume(UserSettingsManager.Instance.SystemSEVolume);

        /// <summary>Stops the sound effects marked to stop on a scene change; the music goes on.</summary>
        public static void SceneChange()
        {
            foreach (var controller in _instance.SEChannels.Concat(_instance.SystemSEChannels).Concat(_instance.VoiceChannels))
            {
                if (controller.isStopWhenSceneChanges) controller.Stop();
            }
        }
    }
}
