/*
 * Spins the skybox material while toggled on. The angle comes from Time.time, so turning rotation
 * back on jumps straight to the current time-based angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkyboxRotator : MonoBehaviour {
    public float RotationPerSecond = 1f;
    private bool _rotate;

    protected void Update(){
        if( _rotate ) RenderSettings.skybox.SetFloat("_Rotation", Time.time * RotationPerSecond);
    }

    public void ToggleSkyboxRotation(){
        this._rotate = !this._rotate;
    }
}
