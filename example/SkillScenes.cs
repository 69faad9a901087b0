// Builds the CharaSkill scene: the skill board (a chip per skill, the detail popup, closed at first, with its tap
// area), the skill customize view (hidden at first: the list of active skills, the four equip slots) and the drag chip.
using Common;
using Common.Definitions;
using Scenes.CharaSkill;
using Scenes.CharaSkill.SkillBoard;
using Scenes.CharaSkill.SkillCustomize;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class SkillScenes
    {
        public static void BuildCharaSkill()
        {
            var root = FullScreen("CharaSkill");
            var chara = root.gameObject.AddComponent<CharaSkillController>();
            Button("BackButton", root, 80, 700, 120, 80, chara.OnTapBackButton);
            Button("SkillBoardButton", root, 300, 700, 200, 80, chara.onTapSkillBoardButton);
            Button("SkillCustomizeButton", root, 520, 700, 200, 80, chara.onTapSkillCustomizeButton);

            // The board stays active and holds four chips; the customize view below starts hidden.
            chara.SkillBoard = Ui("SkillBoard", root, 500, 384, 800, 500);
            var board = chara.SkillBoard.gameObject.AddComponent<SkillBoardController>();
            board.SkillChips = new System.Collections.Generic.List<SkillChip>();
            for (var i = 0; i < 4; i++)
            {
                // i % 2 picks the column (x 250 or 500) and i < 2 the row (y 500, else 250), so
                // BoardChip3, with i = 2, sits at (250, 250).
                float x = 250 + i % 2 * 250, y = i < 2 ? 500 : 250;
                // The button gets no tap handler yet; the chip's handler is added once the
                // SkillChip exists on the same object.
                var button = Button("BoardChip" + (i + 1), chara.SkillBoard, x, y, 160, 160, null);
                var chip = button.gameObject.AddComponent<SkillChip>();
                button.onClick.AddPersistentListener(chip.onTapChip);
                // Each board chip starts with the "LockedChip" icon.
                chip.IconImage = Image("BoardChip" + (i + 1) + "Icon", button.transform, x, y, 120, 120, "LockedChip");
                board.SkillChips.Add(chip);
            }

            // Built inactive, so Find and Describe see none of its buttons or slots until the view
            // is shown.
            chara.SkillCustomize = Ui("SkillCustomize", root, 683, 384, 1366, 600, false);
            var list = chara.SkillCustomize.gameObject.AddComponent<SkillListController>();
            list.SkillList = Ui("SkillList", chara.SkillCustomize, 250, 384, 200, 500);
            // Chips the list controller adds are named ListChip1, ListChip2... and the active ones
            // are stacked 130 apart from (250, 560) downward.
            var row = list.SkillList.gameObject.AddComponent<Row>();
            (row.Prefix, row.First, row.Step) = ("ListChip", new Vector2(250, 560), new Vector2(0, -130));
            list.ChipPrefab = Prefab(() =>
            {
                // The list chip prefab: an image that takes raycasts, with a CanvasGroup and a
                // SkillChipController that uses the same image as its icon.
                var image = Image("SkillChip", null, 250, 560, 110, 110, null, true);
                image.gameObject.AddComponent<CanvasGroup>();
                image.gameObject.AddComponent<SkillChipController>().IconImage = image;
                return image.gameObject;
            });
            SkillPanelChip Slot(SkillPanelPosition position, float x, float y)
            {
                Image("SkillPanel" + position + "Frame", chara.SkillCustomize, x, y, 120, 120, "SkillSlotFrame");
                var image = Image("SkillPanel" + position, chara.SkillCustomize, x, y, 110, 110, null, true);
                // Each equip slot is tagged "SkillChip" and given a CanvasGroup at alpha 0, so
                // Visible counts it hidden and Describe lists no picture for it while that alpha
                // stays 0.
                image.gameObject.tag = "SkillChip";
                image.gameObject.AddComponent<CanvasGroup>().alpha = 0;
                var slot = image.gameObject.AddComponent<SkillPanelChip>();
                slot.position = position;
                return slot;
            }
            // The four slots form a cross roughly around (700, 384).
            list.SkillPanelUP = Slot(SkillPanelPosition.UP, 700, 510);
            list.SkillPanelDOWN = Slot(SkillPanelPosition.DOWN, 700, 260);
            list.SkillPanelLEFT = Slot(SkillPanelPosition.LEFT, 575, 384);
            list.SkillPanelRIGHT = Slot(SkillPanelPosition.RIGHT, 825, 384);
            chara.SkillList = list;

            // The popup is built after the customize view, so it comes later among the root's
            // children and lies over it.
            chara.SkillDetailController = BuildDetail(root);
            chara.SkillDetail = chara.SkillDetailController.transform;

            // Last, so the chip is drawn over everything and the drop lands on it.
            var drag = Image("DraggableChip", root, 683, 384, 110, 110, null, true);
            chara.DraggableChip = drag.transform;
            chara.DraggbleChipController = drag.gameObject.AddComponent<DraggbleChip>();
            // The same image serves as the drag chip's icon.
            chara.DraggbleChipController.IconImage = drag;
        }

        /// <summary>The detail popup: a full-screen tap area, the panel (BG) with the skill's icon and texts, and close.</summary>
        static SkillDetailController BuildDetail(Transform root)
        {
            // The popup starts inactive and fills the screen.
            var rect = Ui("SkillDetail", root, 683, 384, 1366, 768, false);
            var detail = rect.gameObject.AddComponent<SkillDetailController>();
            // IsShow cleared while in Show moves to Hide, and set while in Hide moves back;
            // otherwise Hide runs to its end and goes to Closed, which carries an
            // InactiveAnimatorBehaviour.
            var controller = new AnimatorController();
            controller.Bool("IsShow");
            controller.State("Show", 0.3f);
            controller.State("Hide", 0.3f);
            controller.State("Closed", 1).Behaviours.Add(Behaviour<InactiveAnimatorBehaviour>());
            controller.Transition("Show", "Hide").IfNot("IsShow");
            controller.Transition("Hide", "Show").If("IsShow");
            controller.Transition("Hide", "Closed").ExitTime(1);
            rect.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            // The shaded tap area covers the whole screen and holds the panel; the TapArea
            // component is given that panel as BG.
            var area = Image("SkillDetailTapArea", rect, 683, 384, 1366, 768, "SkillDetailShade", true).gameObject.AddComponent<TapArea>();
            area.BG = Image("SkillDetailBG", area.transform, 600, 384, 600, 500, "SkillDetailBG", true).transform;
            // The icon is a button that calls OnTapIcon; the three texts below it are images.
            detail.IconSprite = Button("SkillDetailIcon", area.BG, 420, 500, 120, 120, detail.OnTapIcon).GetComponent<Image>();
            detail.DetailText = Image("SkillDetailText", area.BG, 700, 520, 300, 80);
            detail.RangeText = Image("SkillRangeText", area.BG, 700, 400, 300, 80);
            detail.TargetText = Image("SkillTargetText", area.BG, 700, 280, 300, 80);
            Button("SkillDetailCloseButton", area.BG, 860, 590, 60, 60, detail.CloseSkillDetail);
            return detail;
        }
    }
}
