/*
 * One slot of the zukan. SetItem stores the entry and status, then shows the character sprite and
 * name if the enemy was caught, or the silhouette otherwise. Tapping a caught entry with a
 * non-empty enemy name opens the description panel through ZukanController.Instance. ZukanItem is
 * the serializable entry type.
 */
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using Core.Behaviour;
using Scenes.Zukan;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.Zukan
{
    public class ZukanItemController : SceneBehaviour
    {
        public Image CharacterImage;
        public Image Name;
        public Transform ZukanDescription;
        public ZukanItem Item;
        public ZukanStatus Status;

        public bool SetItem(ZukanItem item, ZukanStatus status = ZukanStatus.Unknown)
        {
            this.Item = item;
            this.Status = status;
            CharacterImage.sprite = this.Status == ZukanStatus.Catched ? this.Item.Enemy.CharacterSprite : this.Item.Enemy.SilhouetteSprite;
            // The Name sprite is set only when caught; otherwise it keeps whatever it held before.
            if (this.Status == ZukanStatus.Catched)
            {
                Name.sprite = this.Item.Enemy.CharacterNameSprite;
            }
            CharacterImage.enabled = true;
            // Always returns true.
            return true;
        }

        public void OnTapItem()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            // The sound has already played, even when the tap is ignored here.
            if (Item.Enemy.Name == "") return;
            if (Status != ZukanStatus.Catched) return;

            ZukanController.Instance.ZukanDescriptionController.ShowDescription(Item);
        }
    }

    [System.Serializable]
    public class ZukanItem
    {
        public string Name;
        /// <summary>
        /// Enemy is not serialized, so it has to be set at runtime before SetItem reads Item.Enemy.
        /// </summary>
        [System.NonSerialized]
        public Enemy Enemy;
        public ZukanStatus Type = ZukanStatus.Unknown;
    }
}
