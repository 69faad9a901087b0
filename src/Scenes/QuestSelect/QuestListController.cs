/*
 * Builds the quest list. Init empties the scroll view's content, then creates one button per entry
 * of Definitions.QuestList, in order. Each button gets its index, its clear state and its hide
 * flag. ChangeActiveItem marks the button at one index as active and all the others as inactive.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.QuestSelect
{
    [RequireComponent(typeof(ScrollRect))]
    public class QuestListController : MonoBehaviour
    {
        public QuestButtonController QuestButtonPrefab;
        
        private Transform contents;
        public Transform Contents
        {
            get
            {
                // Content of the ScrollRect that RequireComponent keeps on this object.
                if (contents == null)
                    return contents = GetComponent<ScrollRect>().content;
                return contents;
            }
        }
        
        private List<QuestButtonController> questButtonControllers;
        
    
        public async Task Init()
        {
            questButtonControllers = new List<QuestButtonController>();
            for (int i = 0; i < Contents.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount and the indexes stay
                // fixed while this loop runs.
                Destroy(Contents.GetChild(i).gameObject);
            }
        
            for (int i = 0; i < Definitions.Instance.QuestList.Count; i++)
            {
                Common.Definitions.Quest quest = Definitions.Instance.QuestList[i];
                // The loop index i becomes the button's ItemNum, matching its place in QuestList.
                QuestButtonController item = Instantiate(QuestButtonPrefab, Contents).GetComponent<QuestButtonController>();
                // A quest with no stored status is treated as Unchallenged, meaning not cleared.
                var status = Definitions.Instance.QuestStatus.ContainsKey(quest)
                    ? Definitions.Instance.QuestStatus[quest]
                    : QuestStatus.Unchallenged;
                var isActive = i == 0;
                // Only a Clear status counts; for example, Unchallenged gives false and shows the
                // new mark.
                var isClearThisQuest = status == QuestStatus.Clear;
                item.SetQuest(this, quest, i, isClearThisQuest, isActive, quest.HideQuest);
                questButtonControllers.Add(item);
            }
        
        }

        /// <summary>
        /// An index outside the list, such as -1, leaves every button inactive.
        /// </summary>
        public void ChangeActiveItem(int itemNum)
        {
            for (int i = 0; i < questButtonControllers.Count; i++)
            {
                questButtonControllers[i].SetActive(i == itemNum);
            }
        }
    
    }
}
