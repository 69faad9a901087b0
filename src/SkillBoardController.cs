using System.Collections.Generic;
using Scenes.CharaSkill.SkillBoard;
using UnityEngine;
using UnityEngine.UI;
using Common.Definitions;
using static Common.Definitions.Common.Definitions;

public class SkillBoardController : MonoBehaviour {
    public List<SkillChip> SkillChips;

    // Start is called before the first frame update
    private void Start() {
        int count = 0;
        foreach (Skill skill in Definitions.Instance.SkillList) {
            SkillChips[count].SetItem(skill);

            count++;
        }
    }

    // Update is called once per frame
    private void Update() {
    }
}
