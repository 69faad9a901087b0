// Zukan scene tests: the page's items by catch status, the description popup with its model (pointer drag turns
// it, closing removes it), the tap sounds, and first catches kept in the save across a restart.
using System.IO;
using System.Linq;
using Common;
using Common.Definitions;
using Example;
using Scenes.Zukan;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ZukanTests
    {
        static Enemy Creature(string name) => Definitions.Instance.GetEnemyFromName(name);
        static ZukanItemController Cell(string name) => World.Find<ZukanItemController>(name);
        static Scenes.Zukan.ZukanDescription.ZukanDescriptionController Popup => ZukanController.Instance.ZukanDescriptionController;
        static bool Sounding(string clip) => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);

        /// <summary>Typed player lines (press, drag, release, click) through the example's input.</summary>
        static void Do(params string[] lines)
        {
            foreach (var line in lines) Player.Run(line, TextWriter.Null);
        }

        /// <summary>Catches the creatures as a quest clear does, then restarts the game on the Zukan.</summary>
        static void StartWithCaught(params string[] names)
        {
            World.Start("Zukan");
            foreach (var name in names) Definitions.Instance.RegisterEnemyToZukan(Creature(name), ZukanStatus.Catched);
            World.Start("Zukan", keepSave: true);
        }

        [Fact]
        public void PageShowsCaughtPictureAndNameAndSilhouettesOtherwise_CatchesStayAfterRestart()
        {
            World.Start("Zukan");
            Assert.Same(Creature("Pyon").SilhouetteSprite, Cell("LeftItem1").CharacterImage.sprite);
            Definitions.Instance.RegisterEnemyToZukan(Creature("Pyon"), ZukanStatus.Catched);
            Definitions.Instance.RegisterEnemyToZukan(Creature("Mofu"), ZukanStatus.Found);

            World.Start("Zukan", keepSave: true);
            Assert.Equal(ZukanStatus.Catched, SaveManager.Data.EnemyZukanStatuses["Pyon"]);
            var (pyon, mofu, kuro) = (Cell("LeftItem1"), Cell("LeftItem2"), Cell("LeftItem3"));
            Assert.Equal(new[] { "Pyon", "Mofu", "Kuro" }, new[] { pyon, mofu, kuro }.Select(c => c.Item.Name));
            Assert.True(pyon.CharacterImage.enabled);
            Assert.Same(Creature("Pyon").CharacterSprite, pyon.CharacterImage.sprite);
            Assert.Same(Creature("Pyon").CharacterNameSprite, pyon.Name.sprite);
            // Found and never met both show the silhouette and keep the unknown name.
            Assert.Same(Creature("Mofu").SilhouetteSprite, mofu.CharacterImage.sprite);
            Assert.Same(Creature("Kuro").SilhouetteSprite, kuro.CharacterImage.sprite);
            Assert.All(new[] { mofu, kuro }, c => Assert.Equal("ZukanUnknownName", c.Name.sprite.name));
            // Only three creatures: the other cells stay blank.
            Assert.All(new[] { "LeftItem4", "RightItem1", "RightItem2", "RightItem3", "RightItem4" }.Select(Cell),
                c => Assert.True(c.Item == null && !c.CharacterImage.enabled));
            World.NoErrors();
        }

        [Fact]
        public void CaughtItemOpensDescriptionAndModel_DragTurnsIt_CloseRemovesIt()
        {
            StartWithCaught("Pyon");
            Do("press LeftItem1", "release");
            Assert.True(Sounding("Decide"));
            Assert.True(Popup.gameObject.activeSelf);
            Assert.Same(Creature("Pyon").DescriptionSprite, Popup.Description.sprite);
            var model = Assert.Single(Popup.ModelParent.Cast<Transform>());
            Assert.Equal("PyonModel(Clone)", model.name);
            Assert.Equal(Creature("Pyon").ZukanShowPosition, model.localPosition);
            Assert.False(model.GetComponent<Scenes.Battle.Character.Enemy>().enabled);
            // The model's battle scripts wake with it and reach for the battle, which isn't there: logged, nothing more.
            Assert.All(Host.Errors, e => Assert.Contains("Scenes.Battle.Character.", e.StackTrace));

            // 120 pixels to the right at 5 degrees per pixel per second, over frames of 1/60 s: -10 degrees about y.
            Do("wait 30", "press ZukanModelArea");
            Assert.True(Sounding("Decide"));
            var before = model.localRotation;
            Do("drag 120 0", "release");
            var forward = Quaternion.Inverse(before) * model.localRotation * Vector3.forward;
            Assert.Equal(-Mathf.Sin(10 * Mathf.Deg2Rad), forward.x, 3);
            Assert.Equal(0, forward.y, 3);

            Do("click ZukanCloseButton");
            Assert.True(Sounding("Cancel"));
            Assert.False(Popup.gameObject.activeSelf);
            Assert.True(model == null);
            Assert.Equal(0, Popup.ModelParent.childCount);
            // Reopening shows one model again, not a stack.
            Do("press LeftItem1", "release");
            Assert.Single(Popup.ModelParent.Cast<Transform>());
        }

        [Fact]
        public void UncaughtItemPlaysTheSoundButOpensNothing()
        {
            World.Start("Zukan");
            Do("press LeftItem1", "release");
            Assert.True(Sounding("Decide"));
            Assert.False(Popup.gameObject.activeSelf);
            Assert.Equal(0, Popup.ModelParent.childCount);
            World.NoErrors();
        }
    }
}
