/*
 * Represents one equipped-skill slot at a fixed position on the customize screen. SetItem and
 * RemoveItem keep the slot in step with the panel assignment stored in Definitions, showing a
 * filled slot at full opacity and an empty one at 0. Dragging a filled slot hides it and drives
 * the shared floating chip, which decides on drop where the skill ends up.
 */
using Common.Definitions;
using Common.Sound;
using Scenes.CharaSkill;
using TapticPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Common.Definitions.Common.Definitions;
using static Common.Definitions.Definitions;

namespace Scenes.CharaSkill.SkillCustomize
{
    /// <summary> スキルパネルチップクラス </summary>
    public class SkillPanelChip :
        MonoBehaviour,
        IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        #region mono function

        /// <summary> 描画処理 </summary>
        private Image _image;
        /// <summary> 描画処理 </summary>
        public Image Image => this._image != null ? this._image : (this._image = this.GetComponent<Image>());

        /// <summary> 描画処理 </summary>
        private CanvasGroup _canvasGroup;
        /// <summary> 描画処理 </summary>
        public CanvasGroup CanvasGroup => this._canvasGroup != null ? this._canvasGroup : (this._canvasGroup = this.GetComponent<CanvasGroup>());


        /// <summary> 開始処理 </summary>
        private void Start()
        {
        }

        #endregion

        #region pointer event system

        /// <summary> ドラッグ開始時のイベント </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // セットなしの場合は何もしない
            if (Skill == null) return;

            // ドラッグチップをアクティブにする
            GameObject draggableChip = CharaSkillController.Instance.DraggableChip.gameObject;
            draggableChip.SetActive(true);

            // Hidden while dragged; DraggbleChip then restores it to 1 or empties the slot.
            this.CanvasGroup.alpha = 0;

            // SE再生
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            // 振動
            TapticManager.Impact(ImpactFeedback.Heavy);
        }

        /// <summary> 移動中のイベント </summary>
        public void OnDrag(PointerEventData eventData)
        {
            // セットなしの場合は何もしない
            if (Skill == null) return;

            GameObject draggableChip = CharaSkillController.Instance.DraggableChip.gameObject;
            // Hands the skill and this slot to the drag chip on every drag step, not at drag
            // start.
            CharaSkillController.Instance.DraggbleChipController.SetItemForSkillPanelChip(Skill, this);
            draggableChip.transform.position = eventData.position;
        }

        /// <summary> 移動終了時のイベント </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            // Forwarded even for an empty slot; the drag chip then holds no references and only
            // deactivates.
            CharaSkillController.Instance.DraggbleChipController.OnEndDrag(eventData);
        }
        #endregion

        #region domain function


        private Skill Skill = null;
        public Skill getSkill() { return Skill; }

        /// <summary>
        /// Slot key used when registering and deregistering.
        /// </summary>
        public SkillPanelPosition position;

        /// <summary> アイテムをセットする </summary>
        public void SetItem(Skill skill)
        {
            Skill = skill;

            // スキル登録処理
            Definitions.Instance.RegisterSkillPanelToZSkill(position, skill);

            this.Image.sprite = Skill.skillChipSprite;
            this.CanvasGroup.alpha = 1f;
        }

        public void RemoveItem()
        {
            // スキル登録解除処理
            Definitions.Instance.DeRegisterSkillPanelToZSkill(position, Skill);

            Skill = null;
            // An empty slot shows no sprite and is fully transparent.
            this.Image.sprite = null;
            this.CanvasGroup.alpha = 0f;
        }
        #endregion
    }
}
