/*
 * Tests drive the game only through World: each test starts from a named scene with a fresh save,
 * clicks buttons by name, runs frames until a condition holds, then checks GameManager's current
 * state name, the music on channel 0, the menu's alpha and animator states. The game's state is
 * static and shared between tests, so World.Start resets it each time and the assembly turns off
 * parallel runs. Most tests end with World.NoErrors, which fails if the engine reported any
 * exception since the start.
 */
using System.Linq;
using Common;
using Common.Sound;
using Core;
using Example;
using Scenes.Home;
using Scenes.Menu;
using Scenes.Option;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Splash, title, My Room, the slide-out menu and the options.</summary>
    public class TitleScreenTests
    {
        /// <summary>
        /// Null when channel 0 is silent, so comparing with a clip name also checks that the music
        /// is playing.
        /// </summary>
        static string Music => SoundManager.GetBGM(0).IsPlaying ? SoundManager.GetBGM(0).BgmState.AudioClip.name : null;
        /// <summary>
        /// The menu's canvas-group alpha: these tests expect 0 on Title and Top, and 1 on Option.
        /// </summary>
        static float MenuAlpha => MenuController.Instance.CanvasGroup.alpha;

        [Fact]
        public void SplashEndsInTheTitleWhoseTapGoesToMyRoom()
        {
            World.Start("Splash");
            // Until runs up to 3000 frames and returns false if the condition never holds;
            // requiring !Player.Busy waits for the transition to finish, not just for the state to
            // switch.
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "Title" && !Player.Busy));
            Assert.Equal("Title", Music);
            Assert.Equal(0, MenuAlpha);

            World.Click("TapToStart");
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "Top" && !Player.Busy));
            Assert.Equal("MyRoom", Music);
            Assert.Equal(0, MenuAlpha);
            World.NoErrors();
        }

        [Fact]
        public void MyRoomKeepsItsMusicPlayingWhenComingBack()
        {
            World.Start("Top");
            // The AudioSource itself is kept, so its playback time can be compared across the trip
            // to Option and back.
            var source = SoundManager.GetBGM(0).audioSource;
            World.Click("OptionButton");
            Assert.Equal("Option", GameManager.CurrentState.Name);
            // The 30 frames let the music advance while Option is shown. If the return restarted
            // the clip, its time would fall back below the value recorded here.
            Host.Step(30);
            var time = source.time;
            // Run waits until the BackScene task completes and rethrows it if it faulted.
            World.Run(() => GameManager.BackScene());
            Assert.Equal("Top", GameManager.CurrentState.Name);
            Assert.Equal("MyRoom", Music);
            Assert.True(source.time > time, "the music restarted");
        }

        [Theory]
        [InlineData("QuestButton", "QuestSelect")]
        [InlineData("ZukanButton", "Zukan")]
        [InlineData("CharaButton", "CharaSkill")]
        [InlineData("OptionButton", "Option")]
        public void MyRoomButtonsGoToTheirScreens(string button, string scene)
        {
            World.Start("Top");
            World.Click(button);
            Assert.Equal(scene, GameManager.CurrentState.Name);
            Assert.True(Player.Find(scene).activeInHierarchy);
            World.NoErrors();
        }

        [Fact]
        public void TappingTheFavouriteCharacterPlaysAReactionAndTapsComeBackWhenItWaits()
        {
            World.Start("Top");
            var home = Object.FindObjectOfType<HomeController>();
            World.Click("CharacterTapArea");
            // The tap area is switched off while the reaction plays, so a second tap cannot start
            // another one until the wait below returns it.
            Assert.False(home.CharacterTapArea.interactable);
            var state = home.FavoriteCharacterAnimator.GetCurrentAnimatorStateInfo(0);
            // Either reaction passes, even though World.Start seeds Random with 1.
            Assert.True(state.IsName("Wave") || state.IsName("Jump"));
            Assert.True(World.Until(() => home.CharacterTapArea.interactable, 200));
            Assert.True(home.FavoriteCharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Waiting"));
            World.NoErrors();
        }

        [Fact]
        public void MenuOpensClosesAndATapOutsideClosesIt()
        {
            World.Start("Option");
            Assert.Equal(1, MenuAlpha);
            var menu = MenuController.Instance;
            World.Click("MenuButton");
            Assert.True(menu.MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
            // While the menu is open its background takes raycasts, which is what lets a tap on
            // MenuBG close it.
            Assert.True(menu.BG.raycastTarget);
            World.Click("CloseMenuButton");
            Assert.True(menu.MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            Assert.False(menu.BG.raycastTarget);

            World.Click("MenuButton");
            World.Click("MenuBG");
            Assert.True(menu.MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            // A tap outside a closed menu only sounds.
            World.Click("MenuBG");
            Assert.True(menu.MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            World.NoErrors();
        }

        /// <summary>
        /// The shop entry is expected to leave the game on Top, the same as the My Room entry.
        /// </summary>
        [Theory]
        [InlineData("MenuMyRoomButton", "Top")]
        [InlineData("MenuQuestButton", "QuestSelect")]
        [InlineData("MenuCharaButton", "CharaSkill")]
        [InlineData("MenuZukanButton", "Zukan")]
        [InlineData("MenuOptionButton", "Option")]
        [InlineData("MenuShopButton", "Top")]
        public void MenuEntriesCloseTheMenuAndGoToTheirScreen(string entry, string scene)
        {
            World.Start("Top");
            World.Click("MenuButton");
            World.Click(entry);
            // The entries change scene after the click, so the test waits for the player to settle
            // before reading the state.
            Assert.True(World.Until(() => !Player.Busy));
            Assert.Equal(scene, GameManager.CurrentState.Name);
            Assert.True(MenuController.Instance.MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            World.NoErrors();
        }

        [Fact]
        public void ShowGaussPausesScaledTimeAndSetsTheBlurOnOrOff()
        {
            World.Start("Option");
            MenuController.Instance.ShowGauss();
            Host.Step(5);
            // After a few frames, scaled time is stopped while the blur is shown.
            Assert.Equal(0, Time.timeScale);
            // 0 or 10 are the two accepted blur resolutions, one for each setting.
            Assert.Contains(MenuController.Instance.Gauss.Resolution, new[] { 0, 10 });
        }

        [Fact]
        public void OptionSlidersShowTheVolumesAndBackGoesToTheTitle()
        {
            World.Start("Option");
            var option = Object.FindObjectOfType<OptionController>();
            // The sliders must match the normalized volumes to 3 decimal places.
            Assert.Equal(UserSettingsManager.Instance.NormalizedBGMVolume, option.BGMSlider.value, 3);
            Assert.Equal(UserSettingsManager.Instance.NormalizedSEVolume, option.SESlider.value, 3);
            World.Click("BackToTitleButton");
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "Title" && !Player.Busy));
            // Leaving Option saves the BGM volume to PlayerPrefs.
            Assert.True(PlayerPrefs.HasKey("BGMVolume"));
            World.NoErrors();
        }
    
        [Fact]
        public void HelpPagesThroughItsPicturesAndClosesOnTheLastPage()
        {
            World.Start("QuestSelect");
            // The help button appears only after QuestSelect has built its screen, so the test
            // waits for it first.
            Assert.True(World.Until(() => Player.Find("QuestHelpButton") != null));
            World.Click("QuestHelpButton");
            var help = Object.FindObjectOfType<Scenes.Help.HelpController>();
            World.Click("HelpScreenButton");
            World.Click("HelpScreenButton");
            // Two taps go from page 1 to page 3, the last page, where the back button is hidden.
            Assert.Equal(("HelpPage3", 3), (help.HelpImage.sprite.name, help.PageIndex.num));
            Assert.False(help.BackButton.gameObject.activeSelf);
            World.Click("HelpScreenButton");
            // A tap on the last page closes the help instead of paging on.
            Assert.False(help.gameObject.activeSelf);
            // Opening again starts from the first page.
            World.Click("QuestHelpButton");
            Assert.Equal(1, help.PageIndex.num);
            Assert.True(help.BackButton.gameObject.activeSelf);
            World.NoErrors();
        }
    }
}
