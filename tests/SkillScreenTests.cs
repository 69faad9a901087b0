// Tests of the skill screens: the skill board (icons, the detail popup and its sound, closing, a tap outside) and the
// skill customize view driven by real pointer drags (equip, replace, move, unequip), kept after a restart.
using System.Linq;
using Common.Definitions;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Definitions.Common.Definitions;

namespace Tests
{
    /// <summary>
    /// Each test starts CharaSkill afresh. Where keepSave is true, the equipped skills saved in the
    /// first run are what the second run shows.
    /// </summary>
    public class SkillScreenTests
    {
        /// <summary>
        /// Skill resolves through the static import of the nested Definitions class.
        /// </summary>
        static Skill Named(string name) => Definitions.Instance.SkillList.Find(s => s.Name == name);
        static string SpriteOf(string name) => World.Find<Image>(name).sprite?.name;
        /// <summary>
        /// List chips use alpha 1 for free and 0.5 for equipped. Slots use 0 for empty and 1 for
        /// filled.
        /// </summary>
        static float Alpha(string name) => World.Find<CanvasGroup>(name).alpha;
        static bool Shown(string name) => Player.Find(name) != null;
        static bool Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip?.name == clip);
        /// <summary>
        /// The transform position is used as the pointer position for drags and taps, with z
        /// dropped by the Vector2 conversion.
        /// </summary>
        static Vector2 At(string name) => Player.Find(name).transform.position;
        /// <summary>
        /// An empty slot has no entry in SkillPanel and gives null, so asserts can compare slots
        /// directly with null.
        /// </summary>
        static string Equipped(SkillPanelPosition position) =>
            Definitions.Instance.SkillPanel.TryGetValue(position, out var skill) ? skill.Name : null;

        /// <summary>A press, a move in steps with the button held, and a release: the event system drags and drops.</summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            // The press gets a step of its own before any move, so the event system sees a press
            // before the drag begins.
            Host.SetMouse(from, true);
            Host.Step();
            for (var i = 1; i <= 5; i++)
            {
                // i / 5f runs 0.2 to 1.0, so the last move lands exactly on the target. For
                // example, from (0, 0) to (100, 0) the pointer moves to 20, 40, 60, 80 and 100.
                Host.SetMouse(Vector2.Lerp(from, to, i / 5f), true);
                Host.Step();
            }
            Host.SetMouse(to, false);
            // The release is followed by two steps so the drop can be handled before the asserts.
            Host.Step(2);
        }

        static void Tap(Vector2 at)
        {
            // The press and release happen at the same point, which the event system treats as a
            // click on whatever lies there.
            Host.SetMouse(at, true);
            Host.Step();
            Host.SetMouse(at, false);
            Host.Step(2);
        }

        /// <summary>
        /// A drop point that the tests show is on no slot: a drop there equips nothing and unequips
        /// a dragged slot.
        /// </summary>
        static readonly Vector2 Outside = new Vector2(420, 150);

        static void StartCustomize(bool keepSave = false)
        {
            // keepSave reaches World.Start unchanged. The wait for the first list chip means drags
            // start only once the list is built.
            World.Start("CharaSkill", keepSave);
            World.Click("SkillCustomizeButton");
            Assert.True(World.Until(() => Shown("ListChip1")));
        }

        [Fact]
        public void TheBoardShowsTheIconsOfActiveSkills()
        {
            World.Start("CharaSkill");
            // The fourth board chip shows LockedChip, and clicking it opens no detail.
            Assert.Equal(new[] { "SpinChip", "DashChip", "ThunderChip", "LockedChip" },
                Enumerable.Range(1, 4).Select(i => SpriteOf($"BoardChip{i}Icon")));
            World.Click("BoardChip4");
            Assert.False(Shown("SkillDetail"));
            World.NoErrors();
        }

        [Fact]
        public void AnEquippedInactiveSkillShowsItsIconAndDetail()
        {
            World.Start("CharaSkill");
            // Freeze is equipped during the first run. After the restart the fourth board chip
            // shows Freeze instead of the locked icon, because the skill is equipped.
            Definitions.Instance.RegisterSkillPanelToZSkill(SkillPanelPosition.UP, Named("Freeze"));
            World.Start("CharaSkill", keepSave: true);
            Assert.Equal("FreezeChip", SpriteOf("BoardChip4Icon"));
            World.Click("BoardChip4");
            Assert.Equal("FreezeDetail", SpriteOf("SkillDetailText"));
            World.NoErrors();
        }

        [Fact]
        public void ATapShowsTheDetailWithItsSound()
        {
            World.Start("CharaSkill");
            World.Click("BoardChip2");
            Assert.True(Shown("SkillDetail") && Playing("Decide"));
            // The text rows are images, so they are read through their sprite names like the icon.
            Assert.Equal(new[] { "DashChip", "DashDetail", "DashRange", "DashTarget" },
                new[] { "SkillDetailIcon", "SkillDetailText", "SkillRangeText", "SkillTargetText" }.Select(SpriteOf));
            World.Click("SkillDetailIcon");
            // The skill's sound does not start on the same step as the click, but within the limit
            // checked next.
            Assert.False(Playing("DashSE"));
            Assert.True(World.Until(() => Playing("DashSE"), 60));
            World.NoErrors();
        }

        [Fact]
        public void ClosingPlaysTheHideAnimationThenHidesTheDetail()
        {
            World.Start("CharaSkill");
            World.Click("BoardChip1");
            World.Click("SkillDetailCloseButton");
            Assert.True(Playing("Cancel"));
            // The detail stays shown while the hide animation plays and disappears only when it
            // ends.
            Assert.True(World.Until(() => !Shown("SkillDetail"), 120));
            World.Click("BoardChip3");
            // The steps let the detail's show animation run before it is checked again, this time
            // for Thunder.
            Host.Step(60);
            Assert.True(Shown("SkillDetail"));
            Assert.Equal("ThunderDetail", SpriteOf("SkillDetailText"));
            World.NoErrors();
        }

        [Fact]
        public void ATapOutsideTheDetailHidesItAndATapOnItDoesNot()
        {
            World.Start("CharaSkill");
            World.Click("BoardChip1");
            // A tap on the detail's own background leaves it open; only the tap at a point away
            // from it closes it.
            Tap(At("SkillDetailBG"));
            Assert.True(Shown("SkillDetail"));
            Tap(new Vector2(150, 150));
            Assert.False(Shown("SkillDetail"));
            World.NoErrors();
        }

        [Fact]
        public void TheListHasAChipPerActiveSkillAndTheSlotsStartEmpty()
        {
            StartCustomize();
            Assert.False(Shown("SkillBoard"));
            Assert.Equal(new[] { "SpinChip", "DashChip", "ThunderChip" }, Enumerable.Range(1, 3).Select(i => SpriteOf($"ListChip{i}")));
            // The locked fourth skill has no list chip.
            Assert.False(Shown("ListChip4"));
            Assert.All(new[] { "UP", "DOWN", "LEFT", "RIGHT" }, p => Assert.Equal(0f, Alpha("SkillPanel" + p)));
            // The chip that follows the pointer exists only during a drag.
            Assert.False(Shown("DraggableChip"));
            World.Click("SkillBoardButton");
            Assert.True(Shown("SkillBoard") && !Shown("SkillCustomize"));
            World.NoErrors();
        }

        [Fact]
        public void DraggingAListChipOntoASlotEquipsItAndOutsideDoesNot()
        {
            StartCustomize();
            Drag(At("ListChip1"), Outside);
            // A drop outside leaves the chip at full alpha and nothing registered.
            Assert.Equal((1f, 0), (Alpha("ListChip1"), Definitions.Instance.SkillPanel.Count));
            Drag(At("ListChip1"), At("SkillPanelUP"));
            Assert.Equal(("Spin", "SpinChip", 1f), (Equipped(SkillPanelPosition.UP), SpriteOf("SkillPanelUP"), Alpha("SkillPanelUP")));
            // Once equipped, the list chip dims to half alpha.
            Assert.Equal(0.5f, Alpha("ListChip1"));
            Assert.False(Shown("DraggableChip"));
            // an equipped list chip does not drag again
            Drag(At("ListChip1"), At("SkillPanelDOWN"));
            // Dragging the dimmed chip equips nothing, so DOWN stays empty.
            Assert.Null(Equipped(SkillPanelPosition.DOWN));
            World.NoErrors();
        }

        [Fact]
        public void DraggingOntoAFullSlotReplacesItsSkill()
        {
            StartCustomize();
            Drag(At("ListChip1"), At("SkillPanelUP"));
            Drag(At("ListChip2"), At("SkillPanelUP"));
            Assert.Equal(("Dash", "DashChip"), (Equipped(SkillPanelPosition.UP), SpriteOf("SkillPanelUP")));
            // The replaced skill's list chip returns to full alpha, while the new one dims.
            Assert.Equal((1f, 0.5f), (Alpha("ListChip1"), Alpha("ListChip2")));
            Assert.False(Definitions.Instance.isSetSkill(Named("Spin")));
            World.NoErrors();
        }

        [Fact]
        public void DraggingFromSlotToSlotMovesOntoAFullSlotReplacesAndOutsideUnequips()
        {
            StartCustomize();
            Drag(At("ListChip1"), At("SkillPanelUP"));
            Drag(At("ListChip2"), At("SkillPanelDOWN"));
            Drag(At("SkillPanelUP"), At("SkillPanelLEFT"));
            Assert.Equal((null, "Spin"), (Equipped(SkillPanelPosition.UP), Equipped(SkillPanelPosition.LEFT)));
            // A move empties the source slot, shown by alpha 0, and fills the target.
            Assert.Equal((0f, 1f, "SpinChip"), (Alpha("SkillPanelUP"), Alpha("SkillPanelLEFT"), SpriteOf("SkillPanelLEFT")));
            // LEFT holds Spin and DOWN holds Dash. Dropping onto DOWN puts Spin there and drops
            // Dash, so Dash's list chip returns to 1 while Spin's stays 0.5.
            Drag(At("SkillPanelLEFT"), At("SkillPanelDOWN"));
            Assert.Equal((null, "Spin"), (Equipped(SkillPanelPosition.LEFT), Equipped(SkillPanelPosition.DOWN)));
            Assert.Equal((0.5f, 1f), (Alpha("ListChip1"), Alpha("ListChip2")));
            Drag(At("SkillPanelDOWN"), Outside);
            // Dropping a slot outside unequips it: nothing is left registered, the slot goes clear
            // and Spin's list chip returns to full alpha.
            Assert.Equal((0, 0f, 1f), (Definitions.Instance.SkillPanel.Count, Alpha("SkillPanelDOWN"), Alpha("ListChip1")));
            World.NoErrors();
        }

        [Fact]
        public void SkillsEquippedMovedAndUnequippedStaySoAfterARestart()
        {
            StartCustomize();
            Drag(At("ListChip1"), At("SkillPanelUP"));
            Drag(At("ListChip2"), At("SkillPanelDOWN"));
            Drag(At("ListChip3"), At("SkillPanelRIGHT"));
            Drag(At("SkillPanelUP"), At("SkillPanelLEFT"));
            Drag(At("SkillPanelDOWN"), Outside);
            StartCustomize(keepSave: true);
            // Traced: Spin is equipped on UP, then moved to LEFT. Dash is equipped on DOWN, then
            // dropped outside. Thunder is equipped on RIGHT. That leaves UP and DOWN empty, LEFT
            // Spin and RIGHT Thunder.
            Assert.Equal(new[] { null, null, "Spin", "Thunder" },
                new[] { SkillPanelPosition.UP, SkillPanelPosition.DOWN, SkillPanelPosition.LEFT, SkillPanelPosition.RIGHT }.Select(Equipped));
            Assert.Equal(("SpinChip", 1f, 0f), (SpriteOf("SkillPanelLEFT"), Alpha("SkillPanelLEFT"), Alpha("SkillPanelUP")));
            // Spin and Thunder are equipped and dimmed; Dash was removed and is back to full
            // alpha.
            Assert.Equal(new[] { 0.5f, 1f, 0.5f }, Enumerable.Range(1, 3).Select(i => Alpha($"ListChip{i}")));
            World.NoErrors();
        }
    }
}
