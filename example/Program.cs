// The start: plays the Unity player's part. It registers the build scenes with their builders, starts the
// player (from Splash, or from the scene named on the command line), steps frames and turns typed lines into
// the player's input, printing after each line what a player would notice.
using System;
using System.IO;
using System.Linq;
using Common.Sound;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Holds no state of its own: what it drives lives in Host, GameManager and the scene objects,
    /// so Start has to run before the other members have a scene to look at or act on.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// The same ten names, in the same order, that RegisterScenes pairs with builders.
        /// </summary>
        public static readonly string[] BuildScenes =
            { "Splash", "Game", "Title", "Top", "QuestSelect", "QuestJunbi", "Battle", "CharaSkill", "Zukan", "Option" };

        /// <summary>Registers the build scenes, as the build settings list them.</summary>
        public static void RegisterScenes()
        {
            // Each scene name is paired with a static builder from these example classes that
            // creates the scene's objects in code; Main starts from "Splash" unless a scene name
            // is given on the command line.
            Host.RegisterScene("Splash", TitleScenes.BuildSplash);
            Host.RegisterScene("Game", GameSceneBuilder.Build);
            Host.RegisterScene("Title", TitleScenes.BuildTitle);
            Host.RegisterScene("Top", TitleScenes.BuildTop);
            Host.RegisterScene("QuestSelect", QuestScenes.BuildQuestSelect);
            Host.RegisterScene("QuestJunbi", QuestScenes.BuildQuestJunbi);
            Host.RegisterScene("Battle", BattleScene.Build);
            Host.RegisterScene("CharaSkill", SkillScenes.BuildCharaSkill);
            Host.RegisterScene("Zukan", ZukanScene.Build);
            Host.RegisterScene("Option", TitleScenes.BuildOption);
        }

        /// <summary>Resets the engine, registers the scenes and starts the player from the given scene.</summary>
        public static void Start(string firstScene, string dataPath)
        {
            // The reset comes first so the data path and the scene builders are set on a fresh
            // host before Host.Start loads the first scene.
            Host.Reset();
            Host.PersistentDataPath = dataPath;
            RegisterScenes();
            Host.Start(firstScene, typeof(GameManager).Assembly);
        }

        /// <summary>True while a scene change or a loading screen is under way.</summary>
        public static bool Busy
        {
            get
            {
                // Busy holds in any of these cases: no GameScene yet, either loading overlay
                // showing, no current state, the state's scene not yet loaded, or any root object
                // of that scene still inactive.
                var game = Scenes.GameScene.Instance;
                return game == null || game.Loading.gameObject.activeSelf || game.SimpleLoading.activeSelf
                    || GameManager.CurrentState == null || !GameManager.CurrentState.Scene.isLoaded
                    || GameManager.CurrentState.Scene.GetRootGameObjects().Any(root => !root.activeSelf);
            }
        }

        /// <summary>Steps a few frames, then on until no scene change is under way.</summary>
        public static void Settle(int frames = 10)
        {
            // A few fixed frames come first, so a change started by the last input has had time to
            // begin before Busy is tested; otherwise Busy could read false before the change
            // starts.
            Host.Step(frames);
            Host.RunUntil(() => !Busy, 1800);
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects, so anything inside a hidden popup can't
        /// be found; with duplicate names the last match in the returned order is taken, and null
        /// comes back when none matches.
        /// </summary>
        public static GameObject Find(string name) =>
            UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == name);

        /// <summary>
        /// Needs every CanvasGroup on the component or above it to have alpha above zero, and its
        /// position inside the screen rectangle; a slot whose CanvasGroup alpha is 0 counts as
        /// hidden.
        /// </summary>
        static bool Visible(Component c) =>
            c.GetComponentsInParent<CanvasGroup>().All(g => g.alpha > 0) && new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height).Contains(c.transform.position);

        /// <summary>Clicks the named button, as a tap on it would.</summary>
        public static bool Click(string name)
        {
            var target = Find(name);
            var handler = target == null ? null : target.GetComponent<IPointerClickHandler>();
            // False only when no active object has the name or it has no click handler.
            if (handler == null) return false;
            try
            {
                // The click goes straight to the object's IPointerClickHandler (a Button is one),
                // with no raycast, so an object covered by another still receives it.
                handler.OnPointerClick(new PointerEventData(EventSystem.current) { position = target.transform.position });
            }
            catch (Exception e)
            {
                // A handler's exception is logged and the click still counts, so Run goes on to
                // settle and describe.
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>What a player would notice: the scene, the music, the buttons and the texts shown.</summary>
        public static string Describe()
        {
            // Before any GameManager state exists, the active Unity scene's name is used.
            var scene = GameManager.CurrentState?.Name ?? UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var bgm = SoundManagerMusic();
            // Distinct keeps one entry per name, so two visible buttons both named BackButton show
            // once.
            var buttons = UnityEngine.Object.FindObjectsOfType<Button>()
                .Where(b => b.interactable && Visible(b) && b.GetComponent<Graphic>().raycastTarget).Select(b => b.name).Distinct();
            var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text) && Visible(t))
                .Select(t => $"{t.name}={t.text}");
            // Values print with two decimals, e.g. 0.5 as 0.50.
            var sliders = UnityEngine.Object.FindObjectsOfType<Slider>().Where(Visible).Select(s => $"{s.name}={s.value:F2}");
            // Images carrying a Button are left out, as are images without a sprite, fully
            // transparent or filled to zero.
            var pictures = UnityEngine.Object.FindObjectsOfType<Image>()
                .Where(i => i.enabled && i.sprite != null && i.color.a > 0 && i.fillAmount > 0 && i.GetComponent<Button>() == null && Visible(i))
                .Select(i => $"{i.name}={i.sprite.name}");
            var text = $"scene: {scene}\nmusic: {bgm}\nbuttons: {string.Join(", ", buttons)}\nshown: {string.Join(", ", texts)}"
                + $"\nsliders: {string.Join(", ", sliders)}\npictures: {string.Join(", ", pictures)}";
            var player = UnityEngine.Object.FindObjectOfType<MainCharacterController>();
            // Off the field the description ends here.
            if (player == null) return text;
            // On the field: where the creatures are from the player, as (right, up) on the screen; the camera looks
            // down the field's -z, so screen right is -x and screen up is -z.
            var creatures = UnityEngine.Object.FindObjectsOfType<Scenes.Battle.Character.Enemy>()
                .Select(e => $"{e.EnemyData?.Name} ({player.transform.position.x - e.transform.position.x:F1}, {player.transform.position.z - e.transform.position.z:F1})");
            // E.g. a creature at x 0, z 1 seen from a player at x 2, z 5 reads (2.0, 4.0): two
            // units right and four up; an enemy without data prints an empty name.
            return text + $"\ncreatures: {string.Join(", ", creatures)}";
        }

        static string SoundManagerMusic()
        {
            try
            {
                // Any null along this chain, such as no music channel or no clip, is caught and
                // reported as "(none)", the same as when nothing plays; both the manager's flag
                // and the AudioSource must say playing.
                var bgm = SoundManager.GetBGM(0);
                return bgm.IsPlaying && bgm.audioSource.isPlaying ? $"{bgm.BgmState.AudioClip.name} (volume {bgm.audioSource.volume:F2})" : "(none)";
            }
            catch (NullReferenceException)
            {
                return "(none)";
            }
        }

        /// <summary>Runs one typed line; false for quit.</summary>
        public static bool Run(string line, TextWriter output)
        {
            // Runs of spaces count as one, so a blank line returns true with nothing printed; the
            // command is case-insensitive but the argument keeps its case, since Find compares
            // names exactly.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            var command = words[0].ToLowerInvariant();
            var argument = words.Length > 1 ? words[1] : null;
            switch (command)
            {
                case "quit":
                case "exit":
                    return false;
                case "click":
                    // A failed click still settles and prints the description.
                    if (!Click(argument)) output.WriteLine($"no button '{argument}'");
                    Settle();
                    break;
                case "press":
                    var area = Find(argument);
                    if (area == null) { output.WriteLine($"no area '{argument}'"); break; }
                    // The pointer is put on the object and held down for two frames with no
                    // release, so a later drag or release carries on the same hold.
                    Host.SetMouse(area.transform.position, true);
                    Host.Step(2);
                    break;
                case "drag":
                    // Offsets are in screen pixels from the pointer, e.g. from (100, 200) "drag 50
                    // -20" aims at (150, 180); each step lerps from where the pointer is now by
                    // i/10 of the remaining way, so the moves are uneven but step 10 lands exactly
                    // on the target. A missing or non-numeric offset throws from float.Parse.
                    var to = (Vector2)Input.mousePosition + new Vector2(float.Parse(argument), float.Parse(words[2]));
                    for (var i = 1; i <= 10; i++) { Host.SetMouse(Vector2.Lerp(Input.mousePosition, to, i / 10f), true); Host.Step(); }
                    break;
                case "drop":
                    var target = Find(argument);
                    if (target == null) { output.WriteLine($"no object '{argument}'"); break; }
                    Host.SetMouse(target.transform.position, true);
                    Host.Step(2);
                    // Drop is a move onto the named object plus the release below.
                    goto case "release";
                case "release":
                    // The button is lifted where the pointer already is, then the scene settles.
                    Host.SetMouse(Input.mousePosition, false);
                    Settle();
                    break;
                case "key":
                    // Key names parse case-insensitively, e.g. "space" as KeyCode.Space; the key
                    // is down for exactly one frame.
                    if (!Enum.TryParse<KeyCode>(argument, true, out var key)) { output.WriteLine($"no key '{argument}'"); break; }
                    Host.SetKey(key, true);
                    Host.Step();
                    Host.SetKey(key, false);
                    Settle();
                    break;
                case "wait":
                    // Without a number, 60 frames pass before the wait for Busy; a non-numeric
                    // argument throws from int.Parse.
                    Settle(argument == null ? 60 : int.Parse(argument));
                    break;
                default:
                    // Returns here, so an unknown command prints no description.
                    output.WriteLine($"unknown command '{command}' (click, press, drag, drop, release, key, wait, quit)");
                    return true;
            }
            // Every other handled command ends here, even after a "no ..." message.
            output.WriteLine(Describe());
            return true;
        }

        public static void Main(string[] args)
        {
            // With no GAME_DATA, saves go to a "save" folder resolved against the working
            // directory.
            var dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.GetFullPath("save");
            // Any value of GAME_LOG sends the host's log to standard error, keeping standard
            // output for the descriptions.
            if (Environment.GetEnvironmentVariable("GAME_LOG") != null) Host.LogOutput = Console.Error;
            Start(args.Length > 0 ? args[0] : "Splash", dataPath);
            // A longer settle than a command's default ten frames before the first description.
            Settle(60);
            Console.WriteLine(Describe());
            string line;
            // Reading stops at end of input or when Run returns false for quit or exit.
            while ((line = Console.ReadLine()) != null && Run(line, Console.Out))
            {
            }
        }
    }
}
