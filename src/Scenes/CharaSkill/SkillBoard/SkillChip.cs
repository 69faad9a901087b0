/*
 * A board chip that shows one skill's icon. Tapping it fills and opens the shared detail panel
 * through CharaSkillController.Instance. Skills that are neither active nor set get no icon and
 * ignore taps.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Sound;
using Scenes.CharaSkill.SkillBoard;
using Common.Definitions;

namespace Scenes.CharaSkill.SkillBoard
{
    public class SkillChip : MonoBehaviour
    {
        /// <summary>
        /// Stored even for a locked skill, so onTapChip can check it again.
        /// </summary>
        Common.Definitions.Common.Definitions.Skill Skill;



        public Image IconImage;


        public void SetItem(Common.Definitions.Common.Definitions.Skill skill)
        {
            Skill = skill;

            if (!Definitions.Instance.isActiveSkill(skill) && !Definitions.Instance.isSetSkill(skill))
            {
                // A locked chip keeps the sprite it already had.
                return;
            }
            IconImage.sprite = Skill.skillChipSprite;

        }
        public void onTapChip()
        {
            Definitions df = Definitions.Instance;
            if (!df.isActiveSkill(Skill) && !df.isSetSkill(Skill))
                return;

            SoundManager.PlaySystemSE(df.GetSystemSE("Decide").AudioClip);


            var SkillDetailController = CharaSkillController.Instance.SkillDetailController;
            SkillDetailController.SetItem(Skill);
            // The panel object is activated first, then its animator is told to show it.
            SkillDetailController.gameObject.SetActive(true);
            SkillDetailController.Animator.SetBool("IsShow", true);

        }

    }
}
