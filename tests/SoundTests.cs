// Tests of the sound desk: music fades and loops, awaited sound effects, the option screen's volumes, scene changes.
using Common;
using Common.Sound;
using Core;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SoundTests
    {
        /// <summary>
        /// The SoundManager is looked up on every use, so each access finds the one in the scene at
        /// that moment.
        /// </summary>
        static SoundManager Desk => Object.FindObjectOfType<SoundManager>();

        [Fact]
        public void MusicLoopsFadesInToUserVolumeAndFadesOutWhenAwaited()
        {
            World.Start("Game");
            // The controller for channel 1, the same channel the PlayBGM calls below pass.
            var bgm = SoundManager.GetBGM(1);
            var clip = Build.Clip("Loop", 0.5f);
            SoundManager.PlayBGM(clip, 1, true, 0.5f);
            Host.Step(15);
            // Partway through the fade-in, the volume sits between silence and the user's volume.
            Assert.InRange(bgm.audioSource.volume, 0.2f, 0.6f);
            Host.Step(45); // past the fade-in and the clip's end
            // The fade-in ends at exactly the user's music volume.
            Assert.Equal(UserSettingsManager.Instance.BGMVolume, bgm.audioSource.volume);
            Assert.True(bgm.audioSource.isPlaying);
            Assert.Same(clip, bgm.audioSource.clip);

            var fade = SoundManager.FadeoutBGM(1, 0.5f);
            Host.Step(15);
            var again = SoundManager.FadeoutBGM(1, 0.5f); // while the fade runs: ends with it
            Assert.InRange(bgm.audioSource.volume, 0.2f, 0.6f);
            Assert.False(fade.IsCompleted || again.IsCompleted);
            Assert.True(World.Until(() => fade.IsCompleted && again.IsCompleted, 40));
            // Once the fade-out ends, both the controller and its AudioSource have stopped.
            Assert.False(bgm.IsPlaying || bgm.audioSource.isPlaying);

            // A fade cut short by Stop leaves the next track alone.
            SoundManager.PlayBGM(clip, 1);
            SoundManager.FadeoutBGM(1, 0.5f);
            Host.Step(10);
            // Stop cuts the running fade-out after 10 steps. After the replay below, the volume is
            // at the user's full level, so the cut fade does not go on lowering the new track.
            bgm.Stop();
            SoundManager.PlayBGM(clip, 1);
            Host.Step(30);
            Assert.True(bgm.IsPlaying && bgm.audioSource.isPlaying);
            Assert.Equal(UserSettingsManager.Instance.BGMVolume, bgm.audioSource.volume);

            // A loaded state stays the caller's: a stop doesn't clear it.
            var saved = new BGMController.BGMState { AudioClip = clip };
            bgm.LoadSoundState(saved);
            bgm.Stop();
            Assert.Same(clip, saved.AudioClip);
            World.NoErrors();
        }

        [Fact]
        public void SoundEffectIsAwaitedToItsEndAndMinusOneTakesAFreeChannel()
        {
            World.Start("Game");
            var hit = Build.Clip("Hit", 0.5f);
            var jump = Build.Clip("Jump", 0.2f);
            // Channel 0 is named explicitly for the 0.5-long clip.
            var first = SoundManager.PlaySE(hit, 0);
            // With no channel given, the jump lands on channel 1 while channel 0 is busy.
            var second = SoundManager.PlaySE(jump);
            Assert.Same(hit, Desk.SEChannels[0].audioSource.clip);
            Assert.Same(jump, Desk.SEChannels[1].audioSource.clip);
            Host.Step(20);
            // After 20 steps, the 0.2-long clip's task is done but the 0.5-long one's is not.
            Assert.True(second.IsCompleted);
            Assert.False(first.IsCompleted);
            Assert.True(World.Until(() => first.IsCompleted, 20));
            Assert.False(Desk.SEChannels[0].audioSource.isPlaying);

            // A sound over one still playing on its channel: both awaiting callers go on.
            var cut = SoundManager.PlaySE(hit, 0);
            // Starting a sound on channel 0 while the first is still playing there completes the
            // first one's task too.
            var over = SoundManager.PlaySE(jump, 0);
            Assert.True(World.Until(() => cut.IsCompleted && over.IsCompleted, 40));
            World.NoErrors();
        }

        [Fact]
        public void OptionSlidersSetAndSaveVolumesThatComeBackOnTheNextStart()
        {
            World.Start("Option");
            World.Find<Slider>("BGMSlider").value = 0.5f;
            World.Find<Slider>("SESlider").value = 0.25f;
            Assert.Equal(0.25f, SoundManager.GetBGM(0).audioSource.volume); // half of the music's 0..0.5 range
            // The SE slider sets both the effect and the system effect channels.
            Assert.Equal((0.25f, 0.25f), (Desk.SEChannels[0].Volume, Desk.SystemSEChannels[0].Volume));

            World.Click("BackToTitleButton");
            // The values are saved when leaving the option screen. The saved music volume is the
            // scaled 0.25, not the slider's 0.5.
            Assert.Equal((0.25f, 0.25f, 0.25f), (PlayerPrefs.GetFloat("BGMVolume"), PlayerPrefs.GetFloat("SEVolume"), PlayerPrefs.GetFloat("SystemSEVolume")));

            World.Start("Option", keepSave: true);
            // The slider is restored to 0.5 from the saved 0.25, the inverse of the halving above.
            Assert.Equal((0.5f, 0.25f), (World.Find<Slider>("BGMSlider").value, World.Find<Slider>("SESlider").value));
            Assert.Equal(0.25f, SoundManager.GetBGM(0).audioSource.volume);
            Assert.Equal(0.25f, Desk.SEChannels[0].Volume);
            World.NoErrors();
        }

        [Fact]
        public void SceneChangeStopsMarkedSoundsAndKeepsTheMusic()
        {
            World.Start("Top");
            var music = SoundManager.GetBGM(0);
            var room = music.BgmState.AudioClip;
            var time = music.audioSource.time;
            // Both sounds are 10 long on channel 2, so they are still playing when the scene
            // changes.
            var se = SoundManager.PlaySE(Build.Clip("LongSE", 10), 2);
            SoundManager.PlaySystemSE(Build.Clip("LongSystemSE", 10), 2);

            World.Click("OptionButton");
            Assert.Equal("Option", GameManager.CurrentState.Name);
            // The scene change stops the effect and completes its task, but leaves the system
            // effect playing.
            Assert.True(se.IsCompleted); // an awaiting caller goes on
            Assert.False(Desk.SEChannels[2].audioSource.isPlaying);
            Assert.True(Desk.SystemSEChannels[2].audioSource.isPlaying);
            Assert.Same(room, music.BgmState.AudioClip);
            // The music keeps its clip, and its time has moved past the earlier reading, so it was
            // not restarted.
            Assert.True(music.audioSource.isPlaying && music.audioSource.time > time);
            World.NoErrors();
        }
    }
}
