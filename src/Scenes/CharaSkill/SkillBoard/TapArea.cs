/*
 * Closes the skill detail panel when a click lands in this area but not on BG. Every UI raycast
 * hit at the click point is checked, and a hit on BG stops the close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scenes.CharaSkill.SkillBoard
{
    public class TapArea : MonoBehaviour, IPointerClickHandler
    {

        public Transform BG;
        public void OnPointerClick(PointerEventData eventData)
        {
            List<RaycastResult> result = new List<RaycastResult>();

            EventSystem.current.RaycastAll(eventData, result);

            foreach (RaycastResult ray in result)
            {
                if (ray.gameObject == BG.gameObject)
                {
                    return;
                }             
            }

            // Deactivates the panel object directly, without going through the IsShow animator
            // flag.
            CharaSkillController.Instance.SkillDetail.gameObject.SetActive(false);
        }
    }
}
