// Data binding kit: a selectable item of a repeated list.
using UnityEngine;

namespace Core.Selector
{
    public class SelectItem : MonoBehaviour
    {
        public bool Selected;

        /// <summary>Called when the item is bound to another element: the old element's selection doesn't carry over.</summary>
        public void Initialize()
        {
            Selected = false;
        }
    }
}
