/*
 * Builds the customize screen's skill list at start. It creates one chip per active skill, dimming
 * it when the skill is already equipped, and then fills the four panels from the stored panel
 * assignment.
 */
using Common.Definitions;
using Core.Behaviour;
using System.Collections.Generic;
using UnityEngine;
using static Common.Definitions.Common.Definitions;
using static Common.Definitions.Definitions;

namespace Scenes.CharaSkill.SkillCustomize
{
    /// <summary> スキルリストコントローラ </summary>
    public class SkillListController : MonoBehaviour
    {
        #region Variable Definition

        /// <summary> スキルチッププレハブ </summary>
        public GameObject ChipPrefab;
        /// <summary> スキルリスト </summary>
        public Transform SkillList;
        /// <summary> スキルチップの辞書 </summary>
        public Dictionary<Skill, SkillChipController> SkillChips = new Dictionary<Skill, SkillChipController>();

        /// <summary> スキルパネル</summary>
        public SkillPanelChip SkillPanelUP, SkillPanelDOWN, SkillPanelLEFT, SkillPanelRIGHT;

        #endregion

        #region mono function

        /// <summary> <para>開始時に呼ばれる</para><para>スキルチップを生成する</para> </summary>
        private void Start()
        {
            
            foreach (var skill in Definitions.Instance.SkillList)
            {
                // アクティブ化フラグが false のスキルは生成しない
                if (!Definitions.Instance.isActiveSkill(skill)) continue;

                // Chips are parented under SkillList in the order of
                // Definitions.Instance.SkillList.
                var obj = Instantiate(ChipPrefab, SkillList);
                var script = obj.GetComponent<SkillChipController>();

                script.SetItem(skill);
                if (Definitions.Instance.isSetSkill(skill))
                {
                    script.SetPanel();
                }

                // Dictionary.Add throws ArgumentException if the same skill appears twice in the
                // definitions.
                SkillChips.Add(skill, script);
            }

            Skill skillTmp;

            // TryGetValue sets skillTmp to null on a miss, so a skill from an earlier slot never
            // carries over.
            Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.UP, out skillTmp);
            if(skillTmp != null)
            {
                // SetItem also registers the skill for this position in Definitions again.
                this.SkillPanelUP.SetItem(skillTmp);
            }

            Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.DOWN, out skillTmp);
            if (skillTmp != null)
            {
                this.SkillPanelDOWN.SetItem(skillTmp);
            }

            Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.LEFT, out skillTmp);
            if (skillTmp != null)
            {
                this.SkillPanelLEFT.SetItem(skillTmp);
            }

            Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.RIGHT, out skillTmp);
            if (skillTmp != null)
            {
                this.SkillPanelRIGHT.SetItem(skillTmp);
            }
        }

        #endregion
    }
}
