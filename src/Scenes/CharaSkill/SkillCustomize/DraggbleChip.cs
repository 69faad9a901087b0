/*
 * Drives the single floating chip that follows the pointer while a skill is dragged from the skill
 * list or from one of the equipped panels. A list chip calls SetItemForSkillChip and a panel calls
 * SetItemForSkillPanelChip. OnDrop then raycasts under the pointer and equips, replaces, moves or
 * removes skills on the first tagged panel it finds, restoring list-chip opacity to match.
 * OnEndDrag returns the source to full opacity when no drop was handled. Deactivating the chip
 * clears every reference, so each drag starts from empty state.
 */
using Common.Definitions;
using Common.Sound;
using Core.Behaviour;
using System.Collections.Generic;
using TapticPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventSystem;

using static Common.Definitions.Common.Definitions;
using static Common.Definitions.Definitions;


namespace Scenes.CharaSkill.SkillCustomize
{
    /// <summary> ドラッグチップコントローラ </summary>
    public class DraggbleChip :
        SceneBehaviour,
        IEndDragHandler, IDropHandler
    {
        /// <summary> アイコン画像 </summary>
        public Image IconImage;

        /// <summary>
        /// The skill carried by the current drag.
        /// </summary>
        private Skill Skill;

        /// <summary> ドラッグ開始時のスキルチップの参照 </summary>
        private SkillChipController SkillChip;

        /// <summary> ドラッグ開始時のスキルチップパネルの参照 </summary>
        private SkillPanelChip SkillPanelChip;

        /// <summary>
        /// Set when OnDrop runs for the current drag; OnDisable clears it.
        /// </summary>
        private bool onDropFlag;

        #region mono function

        private void Start()
        {
            onDropFlag = false;

            // 初期時は非アクティブ化する
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Runs whenever the chip is deactivated, including from OnDrop and OnEndDrag.
            Skill = null;
            SkillChip = null;
            SkillPanelChip = null;
            onDropFlag = false;
        }

        #endregion

        /// <summary> スキルチップをセット </summary>
        public void SetItemForSkillChip(Skill skill, SkillChipController skillChip)
        {
            Skill = skill;
            SkillChip = skillChip;

            IconImage.sprite = Skill.skillChipSprite;

            TapticManager.Impact(ImpactFeedback.Medium);
        }


        /// <summary> スキルパネルチップをセット </summary>
        public void SetItemForSkillPanelChip(Skill skill, SkillPanelChip skillChip)
        {
            Skill = skill;
            SkillPanelChip = skillChip;

            IconImage.sprite = Skill.skillChipSprite;
        }

        #region pointer event system

        /// <summary> ドロップ時のイベント </summary>
        public void OnDrop(PointerEventData eventData)
        {
            onDropFlag = true;
            // Both branches can run if both references are set; each setter fills only its own
            // reference.
            if (SkillChip != null)
            {
                OnDropForSkillChip(eventData);
            }
            if(SkillPanelChip != null)
            {
                OnDropForSkillPanel(eventData);
            }

            // ドラッグチップを非アクティブ化する
            gameObject.SetActive(false);

            // 振動
            TapticManager.Impact(ImpactFeedback.Medium);
        }

        /// <summary> ドラッグ終了時のイベント </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (onDropFlag) return;
            // When the drag began, a list chip was dimmed to 0.5 and a panel hidden at 0; without
            // a handled drop, both go back to 1.
            if(SkillChip != null)
            {
                SkillChip.CanvasGroup.alpha = 1f;
            }

            if(SkillPanelChip != null)
            {
                SkillPanelChip.CanvasGroup.alpha = 1f;
            }

            // ドラッグチップを非アクティブ化する
            gameObject.SetActive(false);
        }
        #endregion


        /// <summary>
        /// For a drop from the list, dropItem is the list entry for the carried skill. It stays at
        /// 0.5 when the skill gets equipped and returns to 1 otherwise.
        /// </summary>
        private void OnDropForSkillChip(PointerEventData eventData)
        {
            SkillChipController dropItem;
            CharaSkillController.Instance.SkillList.SkillChips.TryGetValue(Skill, out dropItem);

            var raycastResults = new List<RaycastResult>();
            // Only the first result tagged "SkillChip" is handled, because the loop returns after
            // it.
            current.RaycastAll(eventData, raycastResults);
            foreach (var raycastResult in raycastResults)
            {
                if (raycastResult.gameObject.transform.tag != "SkillChip") continue;

                // スキルパネルチップにヒットした時
                SkillPanelChip skillCollChip = raycastResult.gameObject.GetComponent<SkillPanelChip>();

                // 空のパネルで話した場合
                if (skillCollChip.getSkill() == null)
                {
                    // The carried skill is equipped on the empty panel.
                    skillCollChip.SetItem(Skill);
                    SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
                }
                // 既にセットしてある場合
                else
                {
                    // On an occupied panel, the old skill's list entry goes back to full opacity
                    // before RemoveItem deregisters it and SetItem registers the carried skill.
                    SkillChipController item;
                    CharaSkillController.Instance.SkillList.SkillChips.TryGetValue(skillCollChip.getSkill(), out item);
                    item.CanvasGroup.alpha = 1f;
                    skillCollChip.RemoveItem();

                    skillCollChip.SetItem(Skill);
                    SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
                }

                // 早期終了
                return;
            }

            // ここまで来たらどこにもヒットしていない
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            TapticManager.Impact(ImpactFeedback.Medium);
            // No panel was hit, so the skill isn't equipped and its list entry can be dragged
            // again.
            dropItem.CanvasGroup.alpha = 1f;

        }

        /// <summary>
        /// For a drop from a panel, this.SkillPanelChip is the source slot.
        /// </summary>
        private void OnDropForSkillPanel(PointerEventData eventData)
        {
            SkillChipController dropItem;
            CharaSkillController.Instance.SkillList.SkillChips.TryGetValue(Skill, out dropItem);

            var raycastResults = new List<RaycastResult>();
            current.RaycastAll(eventData, raycastResults);
            foreach (var raycastResult in raycastResults)
            {
                if (raycastResult.gameObject.transform.tag != "SkillChip") continue;

                // スキルパネルチップにヒットした時
                SkillPanelChip skillCollChip = raycastResult.gameObject.GetComponent<SkillPanelChip>();

                // 空のパネルで話した場合
                if (skillCollChip.getSkill() == null)
                {
                    // Moving into an empty panel clears the source slot first, then registers the
                    // skill at the new position.
                    this.SkillPanelChip.RemoveItem();

                    skillCollChip.SetItem(Skill);
                    SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
                }
                // 既にセットしてある場合
                else
                {
                    // The displaced skill returns to the list at full opacity, the source slot is
                    // emptied and the carried skill goes to the target, so no swap takes place.
                    SkillChipController item;
                    CharaSkillController.Instance.SkillList.SkillChips.TryGetValue(skillCollChip.getSkill(), out item);
                    item.CanvasGroup.alpha = 1f;
                    this.SkillPanelChip.RemoveItem();

                    // When dropped onto its own slot, the carried skill is also the displaced one,
                    // so it ends unequipped with its list entry at full opacity.
                    if (skillCollChip == this.SkillPanelChip) return;

                    skillCollChip.SetItem(Skill);
                    SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
                }

                // 早期終了
                return;
            }

            // ここまで来たらどこにもヒットしていない
            SoundManager.PlaySE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
            TapticManager.Impact(ImpactFeedback.Medium);

            // When dropped outside any panel, the skill is unequipped and its list entry becomes
            // draggable again.
            this.SkillPanelChip.RemoveItem();
            dropItem.CanvasGroup.alpha = 1f;
        }
    }
} 
