// Builds the Zukan (creature encyclopedia) scene: two half pages of four item cells each, page and back buttons,
// and the description popup (closed at first) with the description picture, the model's parent and the drag area.
using Scenes.Zukan;
using Scenes.Zukan.ZukanDescription;
using UnityEngine;
using UnityEngine.EventSystems;
using static Example.Build;

namespace Example
{
    public static class ZukanScene
    {
        public static void Build()
        {
            var root = FullScreen("Zukan");
            var zukan = root.gameObject.AddComponent<ZukanController>();
            Image("ZukanBook", root, 683, 400, 1300, 660, "ZukanBook");
            var description = BuildDescription(root);
            zukan.ZukanDescriptionController = description;
            zukan.LeftPage = Page("LeftPage", root, 370, description.transform);
            zukan.RightPage = Page("RightPage", root, 996, description.transform);
            Button("ZukanPrevButton", root, 560, 40, 120, 60, zukan.onTapPrevButton);
            Button("ZukanNextButton", root, 806, 40, 120, 60, zukan.onTapNextButton);
            Button("ZukanBackButton", root, 80, 700, 120, 80, zukan.SceneChange);
            // The popup is last among the root's children, so it lies over the pages.
            description.transform.SetAsLastSibling();
        }

        /// <summary>A half page of four cells, named e.g. LeftItem1 to LeftItem4 (top row, then bottom row).</summary>
        static Transform Page(string name, Transform root, float x, Transform description)
        {
            var page = Ui(name, root, x, 400, 560, 600);
            var side = name.Replace("Page", "Item");
            for (var i = 0; i < 4; i++)
            {
                float cx = x + (i % 2 == 0 ? -140 : 140), cy = i < 2 ? 550 : 250;
                var cell = Button(side + (i + 1), page, cx, cy, 260, 280, null);
                var item = cell.gameObject.AddComponent<ZukanItemController>();
                cell.onClick.AddPersistentListener(item.OnTapItem);
                item.CharacterImage = Image(side + (i + 1) + "Picture", cell.transform, cx, cy + 20, 200, 200);
                item.CharacterImage.enabled = false;
                item.Name = Image(side + (i + 1) + "Name", cell.transform, cx, cy - 110, 220, 40, "ZukanUnknownName");
                item.ZukanDescription = description;
            }
            return page;
        }

        static ZukanDescriptionController BuildDescription(Transform root)
        {
            var rect = Ui("ZukanDescription", root, 683, 384, 1366, 768, false);
            var description = rect.gameObject.AddComponent<ZukanDescriptionController>();
            Image("ZukanDescriptionBack", rect, 683, 384, 1366, 768, "ZukanDescriptionBack", true);
            description.Description = Image("ZukanDescriptionImage", rect, 900, 400, 500, 500);
            description.ModelParent = Obj("ZukanModelParent", rect).transform;
            var area = Image("ZukanModelArea", rect, 400, 400, 500, 600, null, true);
            On(area, EventTriggerType.PointerDown, description.OnTapDownCharacter);
            On(area, EventTriggerType.Drag, description.OnDragCharacter);
            On(area, EventTriggerType.PointerUp, description.OnTapUpCharacter);
            Button("ZukanCloseButton", rect, 1100, 700, 80, 80, description.onTapBatuButton);
            return description;
        }
    }
}
