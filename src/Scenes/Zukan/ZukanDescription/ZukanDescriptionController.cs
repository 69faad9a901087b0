/*
 * Detail panel for one zukan entry. ShowDescription spawns the enemy's model under ModelParent at
 * its display position, disables its battle Enemy component, sets the description image and shows
 * the panel. Closing hides the panel and destroys every child of ModelParent. Dragging turns the
 * model around the up axis by the pointer's horizontal movement.
 */
using Common.Definitions;
using Common.Sound;
using UnityEngine;
using UnityEngine.UI;
using UnityObservable = UniRx.Triggers;


namespace Scenes.Zukan.ZukanDescription
{
    public class ZukanDescriptionController : MonoBehaviour
    {
        public Image Description;
        public Transform ModelParent;
        Transform zukanCharacterModel;

        public ZukanItem Item;
        private Vector2 tapStartPos;

        public void ShowDescription(ZukanItem item)
        {
            Item = item;

            // The enemy is looked up again by name, so the data comes from Definitions rather than
            // from the item's own reference.
            var enemy = Definitions.Instance.GetEnemyFromName(Item.Enemy.Name);

            zukanCharacterModel = Instantiate(enemy.ModelPrefab, ModelParent).transform;
            zukanCharacterModel.transform.localPosition = enemy.ZukanShowPosition;

            Description.sprite = enemy.DescriptionSprite;

            // The battle Enemy behaviour is switched off on the display copy.
            zukanCharacterModel.gameObject.GetComponent<Battle.Character.Enemy>().enabled = false;
            gameObject.SetActive(true);
        }

        public void onTapBatuButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
            this.gameObject.SetActive(false);

            foreach (Transform child in ModelParent)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        public void OnTapDownCharacter()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            tapStartPos = Input.mousePosition;
        }

        public void OnTapUpCharacter()
        {

        }

        public void OnDragCharacter()
        {
            Vector2 diff = (Input.mousePosition - (Vector3)tapStartPos);
            // The angle is -dx times 5 times deltaTime; a 20 px move to the right at 0.02 s turns
            // the model by -2 degrees.
            zukanCharacterModel.localRotation *= Quaternion.AngleAxis(-diff.x * 5f * Time.deltaTime, Vector3.up);
            // Resetting the start point on each drag event makes diff the movement since the last
            // event, not since the first tap.
            tapStartPos = Input.mousePosition;
        }
    }
}
