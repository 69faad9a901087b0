/*
 * Spins a Rigidbody wheel about its local X axis from the up and down arrow keys, then writes the
 * spin rate, scaled down and clamped, into a material's _MotionAmount float each frame.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour {
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    // Use this for initialization
    private void Start() {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular speed cap so repeated torque keeps adding spin far beyond the engine
        // default.
        m_Rigidbody.maxAngularVelocity = 100f;
    }


    // Update is called once per frame
    private void Update() {
        if (Input.GetKey(KeyCode.UpArrow)) {
            // VelocityChange adds acceleration straight to the angular velocity, ignoring the
            // body's mass.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        } else if (Input.GetKey(KeyCode.DownArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }

        //────────────────────────────────────────────────────────
        //マテリアルの MotionAmount を変更する。
        //手動でプロパティ名を入力すると入力ミスをすることが多々発生するので、
        //プロパティ名は変数に格納して呼ぶ仕様に統一する。
        //────────────────────────────────────────────────────────

        var angular_velocity = -m_Rigidbody.angularVelocity.x / 100f;
        //上記によりangular_velocityの値が極端に小さくなるので最大最小を用いて値を調整する。
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount,
                Mathf.Clamp(angular_velocity, -0.25f, 0.25f));
    }

    /// <summary>
    /// Caches the shader property ID so the name string is looked up only once.
    /// </summary>
    private static class Uniforms {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
