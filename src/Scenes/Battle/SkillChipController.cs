/*
 * One skill slot with a cooldown. useSkill succeeds only when a skill is set and ReloadTime has
 * run out, and it then restarts ReloadTime from the skill's reloadTime. Update counts ReloadTime
 * down while shrinking the inactive overlay.
 */
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class SkillChipController : MonoBehaviour
    {
        private Image _image;

        public Image Image => _image != null ? _image : _image = GetComponent<Image>();

        private Common.Definitions.Common.Definitions.Skill Skill;

        public SkillPanelPosition Position;
        public Image InActiveChipImage;

        public float ReloadTime = 0;

        public void SetItem(Common.Definitions.Common.Definitions.Skill skill)
        {
            this.Skill = skill;
            Image.sprite = Skill.skillChipSprite;
            Image.color = Color.white;
            InActiveChipImage.sprite = skill.skillInActiveChipSprite;
            InActiveChipImage.color = Color.white;
            InActiveChipImage.fillAmount = 0;
            this.ReloadTime = 0;
        }

        public bool useSkill() {
            if (this.Skill == null) return false;
            if (this.ReloadTime > 0) return false;
            this.ReloadTime = this.Skill.reloadTime;
            this.InActiveChipImage.fillAmount = 1;

            return true;
        }

        void Update() {
            if (this.ReloadTime <= 0) return;
            this.ReloadTime -= Time.deltaTime;
            // The overlay shows the share of cooldown left: with a reloadTime of 5, after 2
            // seconds ReloadTime is 3 and fillAmount is 0.6.
            this.InActiveChipImage.fillAmount = this.ReloadTime / this.Skill.reloadTime;
        }
    }
}
