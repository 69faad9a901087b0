/*
 * Builds a modal dialog at run time and shows it. Initialize sets the texts, adds one copy of
 * ButtonPrefab under Buttons for each ButtonAction, wires each of those buttons and CloseButton to
 * run its callback and then CloseAsync, and activates the object. CloseAsync hides the dialog and
 * also destroys it when Initialize was asked to; it completes at once.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Velnelin.Controls.DialogBox
{
    /// <summary>
    /// A modal dialog: a title, a message, one button per action and a close button. A button runs its action and
    /// closes the dialog; closing hides it, and destroys it when asked.
    /// </summary>
    public class DialogBox : MonoBehaviour
    {
        public class ButtonAction
        {
            public string Text;
            public UnityAction Action;

            public ButtonAction(string text, UnityAction action)
            {
                Text = text;
                Action = action;
            }
        }

        public Text Title;
        public Text Description;
        public Button ButtonPrefab;
        public Transform Buttons;
        public Button CloseButton;

        private bool _destroyOnClose;

        public void Initialize(string title, string description, ButtonAction[] buttons, UnityAction closeButton, bool destroyOnClose)
        {
            _destroyOnClose = destroyOnClose;
            if (Title != null)
            {
                Title.text = title ?? "";
                Title.gameObject.SetActive(title != null);
            }
            Description.text = description;
            // A null buttons array gives no action buttons. Each entry gets its own copy of
            // ButtonPrefab, named and labelled with its Text.
            foreach (var buttonAction in buttons ?? new ButtonAction[0])
            {
                var button = Instantiate(ButtonPrefab, Buttons);
                button.name = buttonAction.Text;
                button.GetComponentInChildren<Text>().text = buttonAction.Text;
                // The action runs before CloseAsync, so it still sees the dialog active; with
                // destroyOnClose the object is destroyed only after that.
                button.onClick.AddListener(async () =>
                {
                    buttonAction.Action?.Invoke();
                    await CloseAsync();
                });
            }
            CloseButton.onClick.AddListener(async () =>
            {
                closeButton?.Invoke();
                await CloseAsync();
            });
            gameObject.SetActive(true);
        }

        public Task CloseAsync()
        {
            gameObject.SetActive(false);
            if (_destroyOnClose) Destroy(gameObject);
            return Task.CompletedTask;
        }
    }
}
