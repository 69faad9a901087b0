/*
 * Fills the four directional skill chips at start from the skill panel stored in Definitions,
 * keyed by SkillPanelPosition.
 */
using Common.Definitions;
using Common.Sound;
using UnityEngine;

namespace Scenes.Battle
{
    public class SkillPanelController : MonoBehaviour
    {
        public SkillChipController SkillPanelUP;
        public SkillChipController SkillPanelDOWN;
        public SkillChipController SkillPanelLEFT;
        public SkillChipController SkillPanelRIGHT;
        /// <summary>
        /// Runs once in Start, so later changes to Definitions.Instance.SkillPanel do not reach the
        /// chips.
        /// </summary>
        void Start()
        {
            Common.Definitions.Common.Definitions.Skill upSkillPanel;
            // A position missing from the dictionary or mapped to null leaves that chip without a
            // skill. Its useSkill then returns false, and the matching drag in MoveController
            // falls back to a normal attack on release.
            if (Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.UP, out upSkillPanel))
            {
                if (upSkillPanel != null)
                {
                    this.SkillPanelUP.SetItem(upSkillPanel);
                }
            }
            Common.Definitions.Common.Definitions.Skill downSkillPanel;
            if (Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.DOWN, out downSkillPanel))
            {
                if (downSkillPanel != null)
                {
                    this.SkillPanelDOWN.SetItem(downSkillPanel);
                }
            }
            Common.Definitions.Common.Definitions.Skill leftSkillPanel;
            if (Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.LEFT, out leftSkillPanel))
            {
                if (leftSkillPanel != null)
                {
                    this.SkillPanelLEFT.SetItem(leftSkillPanel);
                }
            }
            Common.Definitions.Common.Definitions.Skill rightSkillPanel;
            if (Definitions.Instance.SkillPanel.TryGetValue(SkillPanelPosition.RIGHT, out rightSkillPanel))
            {
                if (rightSkillPanel != null)
                {
                    this.SkillPanelRIGHT.SetItem(rightSkillPanel);
                }
            }
        }
    }
}
