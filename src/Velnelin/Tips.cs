/*
 * Fills the panel's title and body texts, and shows or hides the panel by setting its GameObject
 * active; Set does not show it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velnelin.Scenes.Game.Tips
{
    /// <summary>The loading screen's tip panel: a title and a text.</summary>
    public class Tips : MonoBehaviour
    {
        public Text Title;
        public Text Body;

        public void Set(string title, string body)
        {
            Title.text = title;
            Body.text = body;
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
