/*
 * Checks how GameManager moves between scenes: starting from the Game scene or from a content
 * scene, the normal and simple loading screens, passing SceneData on, going back to a saved state,
 * reloading, changing to the current scene, refusing an unknown scene, and showing progress. Each
 * test starts its own scene with World.Start. It then drives GameManager either through a returned
 * Task polled with World.Until or through World.Run. Results are read from
 * GameManager.CurrentState, from the SceneManager's loaded scenes and from GameScene.Instance's
 * loading objects. Most tests end by asserting that no errors were logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Example;
using Scenes;
using Scenes.Home;
using Scenes.Option;
using Scenes.QuestJunbi;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SceneFlowTests
    {
        /// <summary>
        /// GetSceneByName on a scene that is not loaded gives an invalid scene whose isLoaded is
        /// false, so this never throws.
        /// </summary>
        static bool Loaded(string name) => SceneManager.GetSceneByName(name).isLoaded;

        [Fact]
        public void StartFromGameLoadsTitleBesideItAndHidesTheLoadingScreen()
        {
            // Game is the holder scene here; the title is loaded beside it.
            World.Start("Game");
            Assert.Equal("Title", GameManager.CurrentState.Name);
            Assert.True(Loaded("Title"));
            Assert.False(GameScene.Instance.Loading.gameObject.activeSelf);
            World.NoErrors();
        }

        [Fact]
        public void StartFromAContentSceneLoadsGameBesideIt()
        {
            World.Start("Top");
            Assert.Equal("Top", GameManager.CurrentState.Name);
            Assert.True(Loaded("Game") && Loaded("Top"));
            Assert.True(Player.Find("Top").activeSelf);
            Assert.False(GameScene.Instance.Loading.gameObject.activeSelf);
            World.NoErrors();
        }

        [Fact]
        public void NormalChangeFadesTheLoadingScreenInAndOutAndReleasesTheOldScene()
        {
            World.Start("Game");
            // The change runs as a Task that is polled below, so the loading screen can be seen
            // while it is still running.
            var task = GameManager.ChangeScene("Top", null, GameManager.LoadingType.Normal);
            var loading = GameScene.Instance.Loading;
            // Partway through, the loading screen is active and its animator is in the "Loading"
            // state.
            Assert.True(World.Until(() => loading.gameObject.activeSelf && loading.Animator.GetCurrentAnimatorStateInfo(0).IsName("Loading")));
            Assert.True(World.Until(() => task.IsCompleted));
            Assert.True(Loaded("Top"));
            // The scene being left, Title, is unloaded once the change completes.
            Assert.False(Loaded("Title"));
            Assert.False(loading.gameObject.activeSelf);
            Assert.Equal("Top", SceneManager.GetActiveScene().name);
            World.NoErrors();
        }

        [Fact]
        public void FastChangeShowsTheSimpleLoadingAndHandsTheDataToTheNextScene()
        {
            World.Start("Game");
            // No loading type is given here, and the simple loading is what appears.
            var task = GameManager.ChangeScene("QuestJunbi", new SceneData { { "QuestNumber", 2 } });
            Assert.True(GameScene.Instance.SimpleLoading.activeSelf);
            Assert.True(World.Until(() => task.IsCompleted));
            Assert.False(GameScene.Instance.SimpleLoading.activeSelf);
            Assert.False(Loaded("Title"));
            // The QuestNumber 2 in the SceneData reaches the preparation controller.
            Assert.Equal(2, UnityEngine.Object.FindObjectOfType<QuestJunbiController>().SelectedQuestNumber);
            World.NoErrors();
        }

        [Fact]
        public void BackSceneReturnsToTheSavedStateWithTheReturnedDataMerged()
        {
            World.Start("Top");
            // Set before leaving, so the assert after going back shows that the saved state's own
            // data was kept.
            GameManager.CurrentState.Data.Set("From", "Top");
            World.Run(() => GameManager.NextScene("Option", new SceneData()));
            Assert.Equal("Option", GameManager.CurrentState.Name);
            // The "key=value&key=value" string is merged into the saved state's data. Count is
            // then readable as the int 2.
            World.Run(() => GameManager.BackScene("Back=yes&Count=2"));
            Assert.Equal("Top", GameManager.CurrentState.Name);
            Assert.Equal("Top", GameManager.CurrentState.Data.GetString("From"));
            Assert.Equal("yes", GameManager.CurrentState.Data.GetString("Back"));
            Assert.Equal(2, GameManager.CurrentState.Data.GetInt("Count"));

            // Nothing saved any more: back goes to the home scene.
            World.Run(() => GameManager.ChangeScene("Option"));
            // Top is both where the first back ended and the starting scene, so landing on Top
            // here checks that this back goes somewhere valid.
            World.Run(() => GameManager.BackScene());
            Assert.Equal("Top", GameManager.CurrentState.Name);
            World.NoErrors();
        }

        [Fact]
        public void ReloadKeepsTheStateAndItsData()
        {
            World.Start("Top");
            var state = GameManager.CurrentState;
            state.Data.Set("Kept", 1);
            var before = UnityEngine.Object.FindObjectOfType<HomeController>();
            // Passed as a method group, so World.Run calls ReloadScene itself.
            World.Run(GameManager.ReloadScene);
            var after = UnityEngine.Object.FindObjectOfType<HomeController>();
            Assert.NotSame(before, after);
            // Unity's overloaded == reports a destroyed object as null while the reference still
            // exists. This shows the old controller was destroyed, which Assert.Null on the raw
            // reference would not.
            Assert.True(before == null);
            // The same state object survives the reload, so its data does too.
            Assert.Same(state, GameManager.CurrentState);
            Assert.Equal(1, GameManager.CurrentState.Data.GetInt("Kept"));
            Assert.True(after.gameObject.activeInHierarchy);
            World.NoErrors();
        }

        [Fact]
        public void AChangeToTheSameSceneReloadsItsDataWithoutReloadingTheScene()
        {
            World.Start("QuestJunbi");
            var junbi = UnityEngine.Object.FindObjectOfType<QuestJunbiController>();
            World.Run(() => GameManager.ChangeScene("QuestJunbi", new SceneData { { "QuestNumber", 1 } }));
            // The same controller instance proves the scene was not reloaded, yet its quest number
            // was updated from the new data.
            Assert.Same(junbi, UnityEngine.Object.FindObjectOfType<QuestJunbiController>());
            Assert.Equal(1, junbi.SelectedQuestNumber);
            Assert.Equal(1, GameManager.CurrentState.Data.GetInt("QuestNumber"));
            World.NoErrors();
        }

        [Fact]
        public void ASceneMissingFromTheBuildSettingsIsRefused()
        {
            World.Start("Top");
            var state = GameManager.CurrentState;
            World.Run(() => GameManager.ChangeScene("Nowhere", new SceneData()));
            Assert.Same(state, GameManager.CurrentState);
            // The refusal is only logged; the state checked above is unchanged.
            Assert.Contains(Host.Log, line => line.Contains("'Nowhere' scene is not included in the build settings"));
            // The refused change left nothing pending: the next one goes through.
            World.Run(() => GameManager.ChangeScene("Option"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionController>());
        }

        [Fact]
        public void ProcessShowsTheProgressOnTheLoadingScreen()
        {
            World.Start("Top");
            var task = UnityEngine.Object.FindObjectOfType<HomeController>().Process(42.5f);
            Assert.True(World.Until(() => task.IsCompleted));
            // ToString("N2") formats with the current culture, so the expected text is built the
            // same way rather than written out as a literal.
            Assert.Equal(42.5f.ToString("N2") + "%", GameScene.Instance.Loading.PercentText.text);
            // The bar takes the percentage itself, 42.5, not a fraction of 1.
            Assert.Equal(42.5f, GameScene.Instance.Loading.ProgressBar.value);
        }
    }
}
