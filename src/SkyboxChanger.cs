/*
 * Swaps the scene skybox to the material at the Dropdown's selected index and resets its _Rotation
 * to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkyboxChanger : MonoBehaviour {
    public Material[] Skyboxes;
    private Dropdown _dropdown;

    // Skyboxを切り替えるメソッド
    public void ChangeSkybox() {
        RenderSettings.skybox = Skyboxes[_dropdown.value];
        RenderSettings.skybox.SetFloat("_Rotation", 0);
    }

    public void Awake() {
        _dropdown = GetComponent<Dropdown>();
    }
}
