/*
 * Drives scene switching for a game built as one persistent "Game" scene with one content scene
 * loaded additively beside it. At startup the content scene is paired with a SceneState and "Game"
 * is brought in. ChangeScene then takes the new state through loading and makes it current,
 * calling GameScene hooks around the switch. NextState doubles as a lock that turns away
 * overlapping changes, and the SaveStates stack lets NextScene and BackScene go forward and come
 * back.
 */
using Core.Behaviour;
using Core.Binding;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Common.Sound;
using Core.Async;
using System.Threading.Tasks;

namespace Core
{
    [DefaultExecutionOrder(-100)]
    public class GameManager
    {
        /// <summary>
        /// Set by the first successful search and reused afterwards; a null result is not kept, so
        /// the search runs again on the next read.
        /// </summary>
        private static GameBehaviour _gameScene;
        public static GameBehaviour GameScene
        {
            get
            {
                if (_gameScene == null)
                {
                    // Logs each root object of the "Game" scene, then takes the first one that
                    // carries a GameBehaviour, or null when none does.
                    _gameScene = SceneManager
                        .GetSceneByName("Game")
                        .GetRootGameObjects()
                        .Select((gameObject) =>
                        {
                            Debug.Log(gameObject);
                            return gameObject;
                        })
                        .Select((gameObject) => gameObject.GetComponent<GameBehaviour>())
                        .FirstOrDefault((gameObject) => gameObject != null);
                }

                return _gameScene;
            }
        }

        /// <summary>
        /// Built once on first read from the build settings list.
        /// </summary>
        private static string[] _availableBuildSceneNames;
        public static string[] AvailableBuildSceneNames
        {
            get
            {
                if (_availableBuildSceneNames is null)
                {
                    // A set, so two build scenes with the same file name in different folders give
                    // a single entry.
                    HashSet<string> sceneNames = new HashSet<string>();
                    int buildSceneCount = SceneManager.sceneCountInBuildSettings;

                    for (int i = 0; i < buildSceneCount; ++i)
                    {
                        string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
                        string sceneName = Path.GetFileNameWithoutExtension(scenePath);
                        sceneNames.Add(sceneName);
                    }

                    _availableBuildSceneNames = sceneNames.ToArray();
                }

                return _availableBuildSceneNames;
            }
        }

        public static SceneState CurrentState { get; set; }
        /// <summary>
        /// Non-null only while ChangeScene is running; ChangeScene refuses new requests until
        /// ToNext clears it.
        /// </summary>
        private static SceneState NextState { get; set; }
        /// <summary>
        /// Created in InitializeOnLoad, so SaveScene, LoadScene and ClearSavedState need that to
        /// have run first.
        /// </summary>
        private static Stack<SceneState> SaveStates { get; set; }

        public enum LoadingType
        {
            Fast,
            Normal,
        }

        /// <summary>
        /// Runs before the first scene loads; the stack is created before the "GenerateIcon" early
        /// return, so it exists in that scene too.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static async void InitializeOnLoad()
        {

            Application.targetFrameRate = 60;
            SaveStates = new Stack<SceneState>();

            string activeSceneName = SceneManager.GetActiveScene().name;

            if (activeSceneName == "GenerateIcon") return;

            // When play starts in a content scene, that scene becomes the current state and "Game"
            // is added beside it; when it starts in "Game", the "Title" scene is added instead.
            if (activeSceneName != "Game")
            {
                CurrentState = new SceneState(activeSceneName, null);
                CurrentState.SetActive(false);
                DataBinding.Set("SceneData", CurrentState.Data);
                await SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
            }
            else
            {
                CurrentState = new SceneState("Title", null);
                await SceneManager.LoadSceneAsync(CurrentState.Name, LoadSceneMode.Additive);
                CurrentState.SetActive(false);
                DataBinding.Set("SceneData", CurrentState.Data);
            }

            // Every startup path ends with the current state initialized, loaded, and the
            // GameScene load-end hook called.
            await CurrentState.InitializeAsync();
            await CurrentState.LoadAsync();
            await GameScene.OnLoadEnd();
        }

        /// <summary>
        /// Promotes the pending state to current and points the "SceneData" binding at its data.
        /// </summary>
        public static void ToNext()
        {
            CurrentState = NextState;
            NextState = null;
            DataBinding.Set("SceneData", CurrentState.Data);
        }

        /// <summary>
        /// Loads the given scene but initializes and loads NextState; ChangeScene passes NextState,
        /// so both are the same state there.
        /// </summary>
        public static async Task LoadSceneAndInactive(SceneState sceneState)
        {
            await SceneManager.LoadSceneAsync(sceneState.Name, LoadSceneMode.Additive);
            sceneState.SetActive(false);

            await NextState.InitializeAsync();
            await NextState.LoadAsync();
        }

        /// <summary>
        /// State teardown comes before the scene itself is unloaded; a null state is skipped.
        /// </summary>
        public static async Task UnloadScene(SceneState sceneState)
        {
            if (sceneState is not null)
            {
                await sceneState.UnloadAsync();
                await sceneState.ReleaseAsync();
                await SceneManager.UnloadSceneAsync(sceneState.Name);
            }
        }

        public static async Task ChangeScene(SceneState nextState, LoadingType loadingType)
        {
            // Requests for scenes not in the build are logged and dropped, and requests during
            // another change are dropped silently.
            if (System.Array.IndexOf(AvailableBuildSceneNames, nextState.Name) < 0)
            {
                Debug.LogError($"'{nextState.Name}' scene is not included in the build settings.");
                return;
            }
            else if (!(NextState is null))
            {
                return;
            }

            NextState = nextState;

            // 현재 씬과 이동할 씬이 같을 경우
            if (CurrentState is not null && CurrentState.Name == NextState.Name)
            {
                // The scene stays loaded and is not initialized again; only the state is unloaded
                // and loaded with the new data.
                await CurrentState.UnloadAsync();
                await NextState.LoadAsync();
                
                ToNext();

                return;
            }

            switch (loadingType)
            {
                case LoadingType.Fast:
                    {
                        // Fast loads the new scene before unloading the old one, so both are in
                        // memory for a moment; bindings are cleared first and "SceneData" is bound
                        // again in ToNext.
                        DataBinding.CleanAll();

                        await GameScene.OnFastLoadStart();
                        await LoadSceneAndInactive(NextState);
                        SceneManager.SetActiveScene(NextState.Scene);
                        await UnloadScene(CurrentState);
                        SoundManager.SceneChange();
                        ToNext();
                        await GameScene.OnFastLoadEnd();
                    }
                    break;
                case LoadingType.Normal:
                    {
                        // Normal unloads the old scene, collects garbage and frees unused assets
                        // before loading the new one, trading speed for lower peak memory.
                        await GameScene.OnLoadStart();

                        if (!(CurrentState is null))
                        {
                            await CurrentState.UnloadAsync();
                            await CurrentState.ReleaseAsync();
                            await SceneManager.UnloadSceneAsync(CurrentState.Name);

                            SoundManager.SceneChange();

                            DataBinding.CleanAll();
                            System.GC.Collect();
                            await Resources.UnloadUnusedAssets();
                        }

                        await SceneManager.LoadSceneAsync(NextState.Name, LoadSceneMode.Additive);

                        NextState.SetActive(false);
                        await NextState.InitializeAsync();
                        await NextState.LoadAsync();

                        SceneManager.SetActiveScene(NextState.Scene);

                        ToNext();

                        await GameScene.OnLoadEnd();
                    }
                    break;
            }
        }

        /// <summary>
        /// Wraps a scene name and optional data in a new SceneState; Fast is the default.
        /// </summary>
        public static async Task ChangeScene(string address, SceneData sceneData = null, LoadingType loadingType = LoadingType.Fast)
        {
            await ChangeScene(new SceneState(address, sceneData), loadingType);
        }

        /// <summary>
        /// Keeps the same SceneState object and data; the GameScene reload-end hook fires before
        /// the state is initialized and loaded again.
        /// </summary>
        public static async Task ReloadScene()
        {
            await CurrentState.UnloadAsync();
            await CurrentState.ReleaseAsync();

            await GameScene.OnReloadStart();

            await SceneManager.UnloadSceneAsync(CurrentState.Name);

            await SceneManager.LoadSceneAsync(CurrentState.Name, LoadSceneMode.Additive);

            CurrentState.SetActive(false);
            await GameScene.OnReloadEnd();

            await CurrentState.InitializeAsync();
            await CurrentState.LoadAsync();
        }

        public static void SaveScene()
        {
            SaveStates.Push(CurrentState);
        }

        /// <summary>
        /// With an empty stack this returns a fresh state for GameScene.HomeSceneName and drops
        /// sceneData; otherwise it pops the latest saved state and merges sceneData into its
        /// existing data.
        /// </summary>
        public static SceneState LoadScene(SceneData sceneData = null)
        {
            if (SaveStates.Count == 0)
            {
                return new SceneState(GameScene.HomeSceneName, null);
            }
            else
            {
                SceneState sceneState = SaveStates.Pop();
                if (!(sceneData is null))
                {
                    sceneState.Data.Merge(sceneData);
                }
                return sceneState;
            }
        }

        public static async Task NextScene(string address, SceneData sceneData = null, LoadingType loadingType = LoadingType.Fast)
        {
            // The current state is pushed only when ChangeScene will take the request.
            if (NextState is null && System.Array.IndexOf(AvailableBuildSceneNames, address) >= 0)
                SaveScene();
            // For example, a name missing from the build leaves the stack unchanged, because
            // ChangeScene would refuse it.
            await ChangeScene(address, sceneData, loadingType);
        }

        public static async Task BackScene(string parameters, LoadingType loadingType = LoadingType.Fast)
        {
            // Builds the data from a parameter string before it is merged into the restored state.
            SceneData sceneData = new SceneData(parameters);
            await ChangeScene(LoadScene(sceneData), loadingType);
        }

        public static async Task BackScene(SceneData sceneData = null, LoadingType loadingType = LoadingType.Fast)
        {
            await ChangeScene(LoadScene(sceneData), loadingType);
        }

        /// <summary>
        /// Once cleared, the next BackScene goes to the home scene.
        /// </summary>
        public static void ClearSavedState()
        {
            SaveStates.Clear();
        }
    }
}
