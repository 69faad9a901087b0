/*
 * Shows one equipped skill icon on the quest preparation screen; unlike the customize panel,
 * setting it registers nothing.
 */
using Common.Definitions;
using Core.Behaviour;
using UnityEngine;
using UnityEngine.UI;
using static Common.Definitions.Common.Definitions;

namespace Scenes.QuestJunbi
{
    /// <summary> スキルチップコントローラー </summary>
    public class SkillChipController : MonoBehaviour
    {

        public SkillPanelPosition Position;

        /// <summary> 描画処理 </summary>
        private Image _image;
        /// <summary> 描画処理 </summary>
        public Image Image => this._image != null ? this._image : (this._image = this.GetComponent<Image>());

        /// <summary> 保持スキル </summary>
        public Skill Skill;

        /// <summary> アイテムをセットする </summary>
        public void SetItem(Skill skill)
        {
            Skill = skill;
            this.Image.sprite = Skill.skillChipSprite;
            // White leaves the sprite untinted in its own colours.
            this.Image.color = Color.white;
        }
    }
}
