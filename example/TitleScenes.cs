// Builds the Splash, Title, Top (My Room) and Option scenes, and the help panel the quest and battle scenes
// share.
using System.Collections.Generic;
using System.Linq;
using Scenes.Help;
using Scenes.Home;
using Scenes.Option;
using Scenes.Splash;
using Title;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class TitleScenes
    {
        public static void BuildSplash()
        {
            var root = FullScreen("Splash");
            // Without a tap, Logo runs to its end, FadeOut follows, then Next, which carries a
            // NextSceneAnimatorBehaviour; the trigger from any state jumps straight to FadeOut.
            var controller = new AnimatorController();
            controller.Trigger("FadeOutTrigger");
            controller.DefaultState = "Logo";
            controller.State("Logo", 2);
            controller.State("FadeOut", 0.5f);
            controller.State("Next", 1).Behaviours.Add(Behaviour<NextSceneAnimatorBehaviour>());
            controller.AnyState("FadeOut").If("FadeOutTrigger");
            controller.Transition("Logo", "FadeOut").ExitTime(1);
            controller.Transition("FadeOut", "Next").ExitTime(1);
            root.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            var splash = root.gameObject.AddComponent<SplashController>();
            Image("Logo", root, 683, 384, 600, 300, "Logo");
            // A full-screen tap over the logo calls SceneChangeAnimation.
            Button("SplashTap", root, 683, 384, 1366, 768, splash.SceneChangeAnimation);
        }

        public static void BuildTitle()
        {
            var root = FullScreen("Title");
            // Idle waits for FadeOutTrigger; FadeOut then runs to its end and goes to End, which
            // carries the "SceneChange" event.
            var controller = new AnimatorController();
            controller.Trigger("FadeOutTrigger");
            controller.DefaultState = "Idle";
            controller.State("Idle", 1, true);
            controller.State("FadeOut", 1);
            controller.State("End", 1).Events.Add("SceneChange");
            controller.Transition("Idle", "FadeOut").If("FadeOutTrigger");
            controller.Transition("FadeOut", "End").ExitTime(1);
            root.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            var title = root.gameObject.AddComponent<TitleController>();
            Image("TitleLogo", root, 683, 500, 800, 300, "TitleLogo");
            // The full-screen tap calls SceneChangeAnimation, as in Splash.
            Button("TapToStart", root, 683, 384, 1366, 768, title.SceneChangeAnimation);
        }

        public static void BuildTop()
        {
            var root = FullScreen("Top");
            var home = root.gameObject.AddComponent<HomeController>();
            // The character image carries the Animator, so the reactions play on it.
            var character = Image("FavoriteCharacter", root, 683, 384, 300, 500, "FavoriteCharacter");
            // The favourite character rests in Waiting, which carries
            // MyRoomCharacterWaitingAnimatorBehaviour.
            var controller = new AnimatorController();
            controller.DefaultState = "Waiting";
            controller.State("Waiting", 2, true).Behaviours.Add(Behaviour<MyRoomCharacterWaitingAnimatorBehaviour>());
            foreach (var reaction in new[] { "Wave", "Jump" })
            {
                // Each reaction gets its own trigger and state, reachable from any state and
                // returning to Waiting at its end, e.g. the Wave trigger plays Wave, then Waiting.
                controller.Trigger(reaction);
                controller.State(reaction, 1);
                controller.AnyState(reaction).If(reaction);
                controller.Transition(reaction, "Waiting").ExitTime(1);
            }
            home.FavoriteCharacterAnimator = character.gameObject.AddComponent<Animator>();
            home.FavoriteCharacterAnimator.runtimeAnimatorController = controller;
            // The tap area has the character's rectangle and is kept on the controller.
            home.CharacterTapArea = Button("CharacterTapArea", root, 683, 384, 300, 500, home.OnClickCharacter);
            // Four buttons in a column at x 1200, 120 apart from y 500 down to 140.
            Button("QuestButton", root, 1200, 500, 220, 100, home.OnClickQuestButton);
            Button("ZukanButton", root, 1200, 380, 220, 100, home.OnClickZukanButton);
            Button("CharaButton", root, 1200, 260, 220, 100, home.OnClickCharaButton);
            Button("OptionButton", root, 1200, 140, 220, 100, home.OnClickOptionButton);
        }

        public static void BuildOption()
        {
            var root = FullScreen("Option");
            var option = root.gameObject.AddComponent<OptionController>();
            Slider SliderOf(string name, float y, UnityEngine.Events.UnityAction changed)
            {
                // Each slider sits on a raycast-taking image and calls its handler on every value
                // change.
                var slider = Image(name, root, 683, y, 600, 40, null, true).gameObject.AddComponent<Slider>();
                slider.onValueChanged.AddPersistentListener(changed);
                return slider;
            }
            // BGM sits above SE, 120 apart.
            option.BGMSlider = SliderOf("BGMSlider", 500, option.OnChangeBGMValue);
            option.SESlider = SliderOf("SESlider", 380, option.OnChangeSEValue);
            Button("BackToTitleButton", root, 683, 150, 300, 80, option.OnTapBackToTitleButton);
        }

        /// <summary>The help panel: three pages of pictures, a page number, back and next-page taps; closed at first.</summary>
        public static HelpController Help(Transform parent)
        {
            // The panel starts inactive and covers the whole screen.
            var rect = Ui("Help", parent, 683, 384, 1366, 768, false);
            var help = rect.gameObject.AddComponent<HelpController>();
            // Pages use the sprites HelpPage1 to HelpPage3.
            help.HelpSprites = Enumerable.Range(1, 3).Select(i => Sprite("HelpPage" + i)).ToList();
            help.HelpImage = Image("HelpImage", rect, 683, 400, 1000, 600);
            // A tap anywhere on the panel goes to OnTapScreenButton.
            help.ScreenButton = Button("HelpScreenButton", rect, 683, 384, 1366, 768, help.OnTapScreenButton);
            help.BackButton = Button("HelpBackButton", rect, 100, 700, 120, 80, help.OnTapBackButton);
            // Page number and page count sit side by side at the bottom.
            help.PageIndex = Number("HelpPageIndex", rect, 640, 60);
            help.PageCount = Number("HelpPageCount", rect, 720, 60);
            return help;
        }
    }
}
