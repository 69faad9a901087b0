/*
 * Plays the game from the splash to a cleared quest and back by typing command lines into
 * Player.Run, asserting that each one succeeds. The output of each line is captured in one shared
 * StringWriter and searched for scene, music, creature and screen names. The battle is driven by a
 * loop that reads the character's and the creatures' positions each round and types press, drag,
 * wait and release lines until the clear screen appears or the round limit runs out.
 */
using System.IO;
using System.Linq;
using Core;
using Example;
using Scenes.Battle.Character;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The start, tried as a new user would: typed lines from the splash to a cleared quest and back.</summary>
    public class StartTests
    {
        static readonly StringWriter Output = new StringWriter();

        static string Type(string line)
        {
            // Clearing the shared buffer makes each Type return only its own line's output.
            Output.GetStringBuilder().Clear();
            Assert.True(Player.Run(line, Output));
            return Output.ToString();
        }

        [Fact]
        public void TypedLinesGoFromTheSplashToAClearedQuestAndBack()
        {
            World.Start("Splash");
            Type("wait 200");
            Assert.Contains("scene: Title", Type("wait 30"));
            Type("click TapToStart");
            Assert.Contains("music: MyRoom", Type("wait 90"));
            Type("click QuestButton");
            // The accept button is clicked only once it exists and Player reports it is not busy.
            Assert.True(World.Until(() => Player.Find("JutyuButton") != null && !Player.Busy));
            Type("click JutyuButton");
            Assert.Contains("scene: Battle", Type("click SyuppatsuButton"));
            Assert.Contains("creatures: Pyon", Type("wait 60"));

            // Chase the nearest creature with long drags on the left half, and tap the right half when it is close.
            for (var i = 0; i < 300 && Object.FindObjectOfType<Scenes.Quest.Clear.QuestClear>() == null; i++)
            {
                var player = Object.FindObjectOfType<MainCharacterController>().transform.position;
                var creature = Object.FindObjectsOfType<Enemy>().Select(e => e.transform.position)
                    .OrderBy(p => (p - player).sqrMagnitude).First();
                // These are the character's offset from the nearest creature on x and z. For
                // example, player (3, 0, 4) and creature (0, 0, 0) give 3 and 4, length 5, and a
                // drag of "120 160".
                var (right, up) = (player.x - creature.x, player.z - creature.z);
                var length = Mathf.Sqrt(right * right + up * up);
                if (length < 1.8f)
                {
                    Type("press RightArea");
                    Type("release");
                    continue;
                }
                Type("press LeftArea");
                // The offset is scaled to length 200, and F0 rounds each part to a whole number.
                Type($"drag {right / length * 200:F0} {up / length * 200:F0}");
                Type("wait 20");
                Type("release");
            }
            Assert.Contains("ClearScreen", Type("wait 120"));
            Type("click ClearScreen");
            Assert.True(World.Until(() => GameManager.CurrentState.Name == "QuestSelect" && !Player.Busy));
            Assert.Contains("scene: Top", Type("click BackToMyRoomButton"));
            World.NoErrors();
        }
    }
}
