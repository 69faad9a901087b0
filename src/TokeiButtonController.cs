using Common.Definitions;
using Common.Sound;
using UnityEngine;
using UnityEngine.UI;

public class TokeiButtonController : MonoBehaviour {
    public Transform QuestMenu;

    // Start is called before the first frame update
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {
    }

    /// <summary>
    /// Plays the "Decide" system sound, then shows the menu; QuestMenu must be assigned.
    /// </summary>
    public void onTapTokeiButton() {
        SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
        QuestMenu.gameObject.SetActive(true);
    }
}
