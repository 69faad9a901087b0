/*
 * Camera image effect that, when resolution is above zero, runs the frame through two passes of
 * Material into downscaled temporary textures and copies the result to the destination; at zero it
 * copies source to destination unchanged.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class Gauss : MonoBehaviour {
    public Material Material;

    [SerializeField] [Range(0, 20)] private int resolution = 0;

    public int Resolution {
        get => resolution;
        set => resolution = value;
    }

    //ガウスのウエイトを計算(２次元)
    private float[] CalcWeight(float dispersion, int count) {
        var sum = 0.0f;

        var weights = new float[count];
        for (var i = 0; i < weights.Length; i++) {
            weights[i] = Mathf.Exp(-0.5f * (i * i) / dispersion);
            // Each weight is exp(-i²/(2·dispersion)), and all but the centre are counted twice as
            // in a symmetric kernel, so after division w[0] + 2·(w[1]+…+w[count-1]) equals 1.
            sum += weights[i] * (i == 0 ? 1 : 2);
        }

        for (var i = 0; i < weights.Length; i++) weights[i] /= sum;

        return weights;
    }

    //レンダリング後に呼ばれるメソッド
    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        //解像度が０のときはBlitのみ
        if (resolution == 0) {
            Graphics.Blit(source, destination);
            return;
        }

        //RT用のCommandBuffer生成
        var cb = new CommandBuffer();

        //テンポラリのレンダーテクスチャを取得
        var rt1 = Shader.PropertyToID("RT1");
        // A negative size asks for the camera pixel size divided by resolution, so a resolution of
        // 2 gives half-width, half-height textures.
        cb.GetTemporaryRT(rt1, -resolution, -resolution, 0, FilterMode.Point);

        var rt2 = Shader.PropertyToID("rt2");
        cb.GetTemporaryRT(rt2, -resolution, -resolution, 0, FilterMode.Trilinear);

        var weights = CalcWeight(4.0f, 8);

        //xを横1ピクセルと考え、1.0に正規化したときのピクセル1つの大きさを求める。
        cb.SetGlobalVector(Shader.PropertyToID("_PixelSize"),
            new Vector4((float) resolution / (float) Screen.width, (float) resolution / (float) Screen.height, 0.0f,
                0.0f));

        cb.Blit(source, rt1, Material, 0);
        cb.Blit(rt1, rt2, Material, 1);
        cb.Blit(rt2, destination);

        //CommandBufferを実行
        Graphics.ExecuteCommandBuffer(cb);
        cb.Release();
    }
}
