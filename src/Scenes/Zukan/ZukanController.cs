/*
 * Fills a two-page spread of the zukan. Page number Page covers eight entries of ZukanItemList:
 * the first four go to the left page and the next four to the right. Each entry is pushed into the
 * matching child slot along with its status from EnemyZukanStatuses. The static Instance lets item
 * controllers reach the description panel.
 */
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.Zukan
{
    public class ZukanController : SceneBehaviour
    {
        public static ZukanController Instance;
        public Scenes.Zukan.ZukanDescription.ZukanDescriptionController ZukanDescriptionController;

        public int Page; // ズカンのページ

        public Transform LeftPage;
        public Transform RightPage;
        /// <summary>
        /// For Page 1, the left page takes items 8 to 11 and the right page takes items 12 to 15. A
        /// short final page yields fewer items.
        /// </summary>
        public ZukanItem[] LeftItems => Definitions.Instance.ZukanItemList.Skip(8 * Page).Take(4).ToArray();
        public ZukanItem[] RightItems => Definitions.Instance.ZukanItemList.Skip(8 * Page + 4).Take(4).ToArray();

        ZukanController()
        {
            // Instance is set in the constructor rather than in Awake, so it points at the most
            // recently constructed controller.
            Instance = this;
        }

        /// <summary>
        /// Shows the menu; a missing singleton is only logged.
        /// </summary>
        public override async Task InitializeAsync()
        {
            try
            {
                Scenes.Menu.MenuController.Instance.SetEnable(true);
            }
            catch (System.NullReferenceException e)
            {
                Debug.Log(e);
            }
        }

        void Start()
        {
            // ズカンに登録済み or 未登録を探索し、項目を作成
            foreach ((ZukanItem item, int index) in LeftItems.Select((item, index) => (item, index)))
            {
                // When the enemy is absent, TryGetValue leaves zukanStatus as
                // default(ZukanStatus).
                Definitions.Instance.EnemyZukanStatuses.TryGetValue(item.Enemy, out ZukanStatus zukanStatus);
                // Child i receives item i, so each page needs at least as many children as items.
                LeftPage.GetChild(index).GetComponent<ZukanItemController>().SetItem(item, zukanStatus);
            }

            foreach ((ZukanItem item, int index) in RightItems.Select((item, index) => (item, index)))
            {
                Definitions.Instance.EnemyZukanStatuses.TryGetValue(item.Enemy, out ZukanStatus zukanStatus);
                RightPage.GetChild(index).GetComponent<ZukanItemController>().SetItem(item, zukanStatus);
            }
        }

        /// <summary>
        /// Prev and next only play the sound; Page is not changed here.
        /// </summary>
        public void onTapPrevButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
        }

        public void onTapNextButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
        }

        public async void SceneChange()
        {
            await GameManager.NextScene("Top", new SceneData(), GameManager.LoadingType.Fast);
        }
    }
}
