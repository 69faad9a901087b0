/*
 * Detail panel for one skill. SetItem copies the skill's four sprites into the icon and three text
 * images. CloseSkillDetail plays the cancel sound and clears the IsShow animator flag. OnTapIcon
 * plays the decide sound and then the skill's own sound, if it has one.
 */
using Common.Definitions;
using Common.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.CharaSkill.SkillBoard
{
    public class SkillDetailController : MonoBehaviour
    {
        private Animator animator;
        public Animator Animator
        {
            get
            {
                if (animator == null)
                    return animator = GetComponent<Animator>();
                return animator;
            }
        }

        public Image IconSprite;
        public Image DetailText;
        public Image RangeText;
        public Image TargetText;


        Common.Definitions.Common.Definitions.Skill skill;
        public void SetItem(Common.Definitions.Common.Definitions.Skill item)
        {
            // Stored so OnTapIcon can play this skill's sound.
            skill = item;
            IconSprite.sprite = item.skillChipSprite;
            DetailText.sprite = item.DetailSprite;
            RangeText.sprite = item.RangeSprite;
            TargetText.sprite = item.TargetSprite;
        }

        public void CloseSkillDetail()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip, -1);
            // Only clears the flag; the object itself stays active here.
            Animator.SetBool("IsShow", false);
        }

        public async void OnTapIcon()
        {
            // The skill's sound starts only after this sound's task completes.
            await SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip, -1);

            if(skill.SE)
                await SoundManager.PlaySE(skill.SE, -1);
        }
    }
}
