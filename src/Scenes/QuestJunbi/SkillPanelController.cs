/*
 * Fills the quest preparation screen's four skill slots from the panel assignment stored in
 * Definitions; a slot without a stored skill keeps its prefab look.
 */
using Common.Definitions;
using Core.Behaviour;
using UnityEngine;
using static Common.Definitions.Common.Definitions;

namespace Scenes.QuestJunbi
{
    /// <summary> スキルパネルコントローラ </summary>
    public class SkillPanelController : MonoBehaviour
    {
        /// <summary> スキルパネル</summary>
        public SkillChipController SkillPanelUP, SkillPanelDOWN, SkillPanelLEFT, SkillPanelRIGHT;

        public void Start()
        {
            // skillTmp is declared here and reused; each TryGetValue miss resets it to null, so
            // one slot's skill never fills the next.
            Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.UP, out Skill skillTmp);
            if (skillTmp != null)
            {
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
    }
}
