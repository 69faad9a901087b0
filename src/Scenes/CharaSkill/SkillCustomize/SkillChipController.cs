/*
 * Handles one skill entry in the customize list. Dragging it activates the shared floating chip
 * and hands the skill to it, and drop and end-drag events are forwarded to that chip. An alpha of
 * 0.5 marks a skill that is equipped or being dragged.
 */
using Common.Definitions;
using Common.Sound;
using Core.Behaviour;
using TapticPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Common.Definitions.Common.Definitions;


namespace Scenes.CharaSkill.SkillCustomize
{
    /// <summary> スキルチップコントローラー </summary>
    public class SkillChipController :
        SceneBehaviour,
        IDragHandler, IBeginDragHandler, IDropHandler, IEndDragHandler
    {
        private CanvasGroup _canvasGroup;
        /// <summary> キャンバスグループ </summary>
        public CanvasGroup CanvasGroup => this._canvasGroup != null ? this._canvasGroup : (this._canvasGroup = GetComponent<CanvasGroup>());

        /// <summary> 保持スキル </summary>
        private Skill Skill;
        public Image IconImage;

        #region pointer event system

        /// <summary> ドラッグ開始時のイベント </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // An equipped entry can't be dragged again. 0.5f is exact in floating point, so this
            // comparison matches the value set below and in SetPanel.
            if (CanvasGroup.alpha == 0.5) return;

            // ドラッグチップをアクティブにする
            GameObject draggableChip = CharaSkillController.Instance.DraggableChip.gameObject;
            // Hands the skill to the chip before the chip is shown.
            CharaSkillController.Instance.DraggbleChipController.SetItemForSkillChip(Skill, this);
            draggableChip.SetActive(true);
            CanvasGroup.alpha = 0.5f;

            // SE再生
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            // 振動
            TapticManager.Impact(ImpactFeedback.Medium);
        }

        /// <summary> 移動中のイベント </summary>
        public void OnDrag(PointerEventData eventData)
        {
            GameObject draggableChip = CharaSkillController.Instance.DraggableChip.gameObject;
            // Assigns the pointer's screen coordinates straight to the world position.
            draggableChip.transform.position = eventData.position;
        }

        /// <summary> ドロップ時のイベント </summary>
        public void OnDrop(PointerEventData eventData)
        {
            // A drop that lands on a list entry is handled by the drag chip, which raycasts for a
            // panel itself.
            CharaSkillController.Instance.DraggbleChipController.OnDrop(eventData);

            // スキルをセットしてある場合は登録が解除される可能性あり
            TapticManager.Impact(ImpactFeedback.Light);
        }

        /// <summary> ドラッグ終了時のイベント </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            CharaSkillController.Instance.DraggbleChipController.OnEndDrag(eventData);
        }

        #endregion

        #region domain function

        /// <summary> アイテムをセットする </summary>
        public void SetItem(Skill skill)
        {
            Skill = skill;
            this.IconImage.sprite = Skill.skillChipSprite;
        }

        /// <summary> スキルを装備済みの場合に半透明にする </summary>
        public void SetPanel()
        {
            CanvasGroup.alpha = 0.5f;
        }
        #endregion
    }
}
