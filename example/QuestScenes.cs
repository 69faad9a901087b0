// Builds the QuestSelect scene (the quest list, the chosen quest's targets, time limit and difficulty, accept, back
// and help) and the QuestJunbi scene (the four equipped skill slots, depart, customize, back and help).
using System.Linq;
using Common.Definitions;
using Scenes.QuestJunbi;
using Scenes.QuestSelect;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Lays the active children out from First by Step, as the list's layout group would, and names every child
    /// Prefix1, Prefix2... in child order, so the example's user can name a runtime-made list item.
    /// </summary>
    public class Row : MonoBehaviour
    {
        /// <summary>
        /// Prefix names the children; First is where the first active child goes and Step the
        /// offset to each next one, in screen units.
        /// </summary>
        public string Prefix;
        public Vector2 First, Step;

        /// <summary>
        /// LateUpdate comes after every Update of the frame, so children added by Update code in
        /// that frame are named and placed before the frame ends.
        /// </summary>
        void LateUpdate()
        {
            // k counts only active children, so an inactive one takes no slot but is still renamed
            // by its index: with A active, B inactive and C active under Prefix QuestButton, First
            // (250, 600) and Step (0, -130), they become QuestButton1 to 3, A sits at (250, 600),
            // C at (250, 470) and B stays where it was.
            var k = 0;
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.name = Prefix + (i + 1);
                if (child.gameObject.activeSelf) child.position = First + Step * k++;
            }
        }
    }

    public static class QuestScenes
    {
        public static void BuildQuestSelect()
        {
            var root = FullScreen("QuestSelect");
            var select = root.gameObject.AddComponent<QuestSelectController>();

            // The list and its content share one rectangle; the content is what the list's
            // ScrollRect scrolls.
            var list = Ui("QuestList", root, 250, 384, 400, 600);
            select.QuestListController = list.gameObject.AddComponent<QuestListController>();
            var content = Ui("QuestListContent", list, 250, 384, 400, 600);
            list.GetComponent<ScrollRect>().content = content;
            // The quest buttons the list controller makes from the prefab get named QuestButton1,
            // QuestButton2... and the active ones are stacked 130 apart from (250, 600) downward.
            var row = content.gameObject.AddComponent<Row>();
            (row.Prefix, row.First, row.Step) = ("QuestButton", new Vector2(250, 600), new Vector2(0, -130));
            select.QuestListController.QuestButtonPrefab = QuestButtonPrefab();

            select.FirstTargetImage = Image("FirstTargetImage", root, 700, 450, 360, 360);
            select.TargetsTransform = Ui("Targets", root, 1000, 500, 200, 260);
            for (var i = 0; i < 2; i++)
            {
                // Two target rows: Target1 at y 560 and Target2 at y 440, each with its enemy
                // picture 40 left of the row's centre and its count 60 right.
                float y = 560 - i * 120;
                var target = Ui<TargetItemController>("Target" + (i + 1), select.TargetsTransform, 1000, y, 200, 100);
                target.EnemyImage = Image("Target" + (i + 1) + "Enemy", target.transform, 960, y, 90, 90);
                target.Count = Number("Target" + (i + 1) + "Count", target.transform, 1060, y);
            }
            select.HosyuTransform = Ui("Rewards", root, 1000, 300, 200, 100);
            select.Minutel = Number("TimeLimitMinutes", root, 640, 200);
            select.Second = Number("TimeLimitSeconds", root, 740, 200);
            select.DifficultyController = Ui<DifficultyController>("Difficulty", root, 900, 200, 200, 60);
            // The difficulty picture takes no raycasts, so taps pass through it.
            select.DifficultyController.gameObject.AddComponent<Image>().raycastTarget = false;
            // One entry per difficulty, each showing the sprite named after the value, e.g. Easy
            // with "Easy".
            select.DifficultyController.QuestDifficultyList = new[] { QuestDifficulty.Easy, QuestDifficulty.Normal, QuestDifficulty.Hard }
                .Select(d => new QuestDifficultyImage { Difficulty = d, Image = Sprite(d.ToString()) }).ToList();

            // Only the accept button is kept on the controller; back and help just have their taps
            // wired.
            select.JutyuButton = Button("JutyuButton", root, 900, 80, 260, 100, select.OnTapJutyuButton);
            Button("BackToMyRoomButton", root, 80, 700, 120, 80, select.OnTapBackToMyRoomButton);
            Button("QuestHelpButton", root, 1180, 700, 100, 80, select.OnTapHelpButton);
            select.HelpController = TitleScenes.Help(root);
        }

        /// <summary>A quest button: the pin image to tap, the first target's thumbnail, the new and cleared marks.</summary>
        static QuestButtonController QuestButtonPrefab() => Prefab(() =>
        {
            // The prefab is built with a null parent at (250, 600), the first slot Row uses; its
            // thumbnail and marks are placed in the same screen coordinates.
            var rect = Ui("QuestButton", null, 250, 600, 360, 110);
            var quest = rect.gameObject.AddComponent<QuestButtonController>();
            rect.gameObject.AddComponent<Image>();
            // A tap on the pin image calls the controller's OnTap.
            rect.gameObject.AddComponent<Button>().onClick.AddPersistentListener(quest.OnTap);
            (quest.BluePinSprite, quest.GreenPinSprite, quest.OrangePinSprite) = (Sprite("BluePin"), Sprite("GreenPin"), Sprite("OrangePin"));
            quest.Thumbnail = Image("Thumbnail", rect, 150, 600, 90, 90);
            // The new and cleared marks share one spot at the button's right.
            quest.NewImage = Image("NewMark", rect, 400, 640, 60, 30, "NewMark");
            quest.CheckImage = Image("ClearMark", rect, 400, 640, 60, 30, "ClearMark");
            // Setting the Active bool moves Normal to Active and clearing it moves back; no other
            // transition exists.
            var controller = new AnimatorController();
            controller.Bool("Active");
            controller.State("Normal", 1, true);
            controller.State("Active", 1, true);
            controller.Transition("Normal", "Active").If("Active");
            controller.Transition("Active", "Normal").IfNot("Active");
            rect.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            return rect.gameObject;
        }).GetComponent<QuestButtonController>();

        public static void BuildQuestJunbi()
        {
            var root = FullScreen("QuestJunbi");
            var junbi = root.gameObject.AddComponent<QuestJunbiController>();
            junbi.CharacterImage = Image("CharacterImage", root, 350, 384, 300, 500, "MainCharacter");
            var panel = Ui<SkillPanelController>("SkillPanel", root, 900, 400, 400, 400);
            // Each slot is a frame with the chip image drawn over it, at the same centre and 10
            // units smaller.
            SkillChipController Slot(SkillPanelPosition position, float x, float y)
            {
                Image("SkillSlot" + position + "Frame", panel.transform, x, y, 120, 120, "SkillSlotFrame");
                var chip = Image("SkillSlot" + position, panel.transform, x, y, 110, 110).gameObject.AddComponent<SkillChipController>();
                chip.Position = position;
                // The chip starts fully transparent, so Describe's picture list skips it until its
                // colour's alpha rises.
                chip.Image.color = new Color(1, 1, 1, 0);
                return chip;
            }
            // The slots form a cross around (900, 400): up and down 130 away on y, left and right
            // 130 away on x.
            panel.SkillPanelUP = Slot(SkillPanelPosition.UP, 900, 530);
            panel.SkillPanelDOWN = Slot(SkillPanelPosition.DOWN, 900, 270);
            panel.SkillPanelLEFT = Slot(SkillPanelPosition.LEFT, 770, 400);
            panel.SkillPanelRIGHT = Slot(SkillPanelPosition.RIGHT, 1030, 400);
            Button("SyuppatsuButton", root, 900, 80, 260, 100, junbi.OnTapSyuppatsuButton);
            Button("CustomizeButton", root, 600, 80, 260, 100, junbi.OnTapCustomizeButton);
            Button("BackButton", root, 80, 700, 120, 80, junbi.OnTapBackButton);
            Button("JunbiHelpButton", root, 1180, 700, 100, 80, junbi.OnTapHelpButton);
            // The shared help panel, closed at first as in QuestSelect.
            junbi.HelpController = TitleScenes.Help(root);
        }
    }
}
