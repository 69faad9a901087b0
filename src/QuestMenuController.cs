/*
 * Quest menu panel shown during battle. Opening it pauses the battle and closing it resumes it,
 * and its buttons either close the panel or leave for another scene after a short BGM fade.
 */
using UnityEngine;
using Scenes.Battle;
using Common.Sound;
using Common.Definitions;

public class QuestMenuController : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}

    void OnDisable(){
        BattleController.Instance.ResumeGame();
    }

    void OnEnable()
    {
        BattleController.Instance.StopGame();  
    }

    public void onTapBatuButton(){
        SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
        // Deactivating runs OnDisable, which resumes the battle.
        this.gameObject.SetActive(false);
    }

    public async void onTapMyRoomBackButton(){
        SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
        await SoundManager.FadeoutBGM(0 ,0.3f);
        // The scene loads only after the 0.3 s fade is awaited. Because the method is async void,
        // exceptions raised here do not reach whatever invoked the button.
        Core.GameManager.NextScene("Top", new Core.SceneData(), Core.GameManager.LoadingType.Normal);
    }

    public async void onTapChoiceBackButton(){
        SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
        await SoundManager.FadeoutBGM(0, 0.3f);
        Core.GameManager.NextScene("QuestSelect", new Core.SceneData(), Core.GameManager.LoadingType.Normal);
    }
}
