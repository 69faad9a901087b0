// Tests of the effects and helpers (issue 9): dialog boxes, tap effect, Gauss blur, skybox, wheel, render textures,
// toggles, particles, animator behaviours, the move indicator, tweens, angles and the spring collider's gizmo.
using System.Linq;
using Common;
using Common.SpriteSwapToggle;
using Example;
using Scenes;
using Scenes.TapEffect;
using UniRx;
using UnityChan;
using UnityEngine;
using UnityEngine.UI;
using Velnelin.Controls.DialogBox;
using Xunit;
using static Transition.EaseType;

namespace Tests;

public class EffectTests
{
    public EffectTests() => Host.Reset();

    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static void At(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");

    static void Touch(float x, TouchPhase phase)
    {
        Host.SetTouches(new Touch { position = new Vector2(x, 200), phase = phase });
        Host.Step(1);
    }

    [Fact]
    public void DialogAndMessageBoxesOpenWithTheirButtonsRunThemAndClose()
    {
        World.Start("Game");
        var (yes, closed) = (0, 0);
        var dialog = GameScene.Instance.CreateDialogBox("Quit?", "Really?",
            new[] { new DialogBox.ButtonAction("Yes", () => yes++), new DialogBox.ButtonAction("No", null) }, () => closed++, destroyOnClose: true);
        Assert.Equal(("Quit?", "Really?", "Yes No"), (dialog.Title.text, dialog.Description.text,
            string.Join(" ", dialog.Buttons.Cast<Transform>().Select(b => b.GetComponentInChildren<Text>().text))));
        World.Click("Yes");
        Assert.True((yes, closed, dialog == null) == (1, 0, true));
        var message = GameScene.Instance.CreateMessageBox("Saved.", null, () => closed++);
        Assert.Equal((null, "Saved.", 0), (message.Title, message.Description.text, message.Buttons.childCount));
        World.Click("CloseButton");
        Assert.True((closed, message.gameObject.activeSelf, message == null) == (1, false, false));
        World.NoErrors();
    }

    [Fact]
    public void TapEffectEmitsWhereATouchBeginsThenDragParticlesAfterATenthOfASecond()
    {
        World.Start("Game");
        var camera = World.Find<Camera>("TapEffectCamera");
        int Emitted(string name) => World.Find<ParticleSystem>(name).EmittedCount;
        Touch(100, TouchPhase.Began);
        Assert.Equal((5, 1), (Emitted("TapParticle0"), Emitted("TapParticle1")));
        At(camera.ScreenToWorldPoint(new Vector3(100, 200, 1)), World.Find<Transform>("TapParticle1").position);
        for (var i = 0; i < 4; i++) Touch(110 + i, TouchPhase.Moved);
        Assert.Equal(0, Emitted("DragParticle0"));
        for (var i = 0; i < 4; i++) Touch(120 + i, TouchPhase.Moved);
        var dragged = Emitted("DragParticle0");
        Assert.InRange(dragged, 1, 3);
        Touch(130, TouchPhase.Ended);
        Touch(140, TouchPhase.Moved);
        Assert.Equal(dragged, Emitted("DragParticle0"));
        Host.SetScreenSize(800, 600);
        Touch(140, TouchPhase.Stationary);
        var texture = GameScene.Instance.TapEffectorRenderTexture.texture;
        Assert.Equal((800, 600, texture), (texture.width, texture.height, camera.targetTexture));
    }

    [Fact]
    public void GaussBlursThroughTwoPassesWithThePixelSizeAndOnlyCopiesAtResolutionZero()
    {
        var gauss = new GameObject("Blur").AddComponent<Gauss>(); // brings its camera
        gauss.Material = new Material(Shader.Find("Gauss")) { name = "Gauss" };
        Host.Step(1);
        Assert.Equal("Blit Blur source -> screen", Graphics.Log.Last());
        gauss.Resolution = 10;
        Host.Step(1);
        int rt1 = Shader.PropertyToID("RT1"), rt2 = Shader.PropertyToID("rt2"), size = Shader.PropertyToID("_PixelSize");
        Assert.Equal($"ExecuteCommandBuffer : GetTemporaryRT #{rt1} -10x-10 depth 0 Point; GetTemporaryRT #{rt2} -10x-10 depth 0 Trilinear; "
            + $"SetGlobalVector #{size} {new Vector4(10f / 1366, 10f / 768, 0, 0)}; Blit Blur source -> #{rt1} material Gauss pass 0; "
            + $"Blit #{rt1} -> #{rt2} material Gauss pass 1; Blit #{rt2} -> screen", Graphics.Log.Last());
    }

    [Fact]
    public void SkyboxChangerPutsTheChosenMaterialOnTheSkyAndTheRotatorTurnsItWhileOn()
    {
        var sky = new GameObject("Sky");
        sky.AddComponent<Dropdown>().value = 1;
        var changer = sky.AddComponent<SkyboxChanger>();
        var rotator = sky.AddComponent<SkyboxRotator>();
        changer.Skyboxes = new[] { new Material(Shader.Find("Day")), new Material(Shader.Find("Night")) };
        changer.Skyboxes[1].SetFloat("_Rotation", 3);
        changer.ChangeSkybox();
        Assert.Equal((changer.Skyboxes[1], 0f), (RenderSettings.skybox, RenderSettings.skybox.GetFloat("_Rotation")));
        rotator.ToggleSkyboxRotation();
        Host.Step(30);
        Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_Rotation"), 3);
        rotator.ToggleSkyboxRotation();
        Host.Step(30);
        Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_Rotation"), 3);
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeysAndFeedsTheSpinToItsMaterial()
    {
        var wheel = new GameObject("Wheel").AddComponent<ExampleWheelController>();
        var body = wheel.gameObject.AddComponent<Rigidbody>();
        wheel.acceleration = 10;
        wheel.motionVectorRenderer = wheel.gameObject.AddComponent<Renderer>();
        wheel.motionVectorRenderer.sharedMaterial = new Material(Shader.Find("Motion"));
        float Motion() => wheel.motionVectorRenderer.material.GetFloat("_MotionAmount");
        Host.SetKey(KeyCode.UpArrow, true);
        Host.Step(1);
        Assert.Equal((-10f, 0.1f), (body.angularVelocity.x, Motion())); // past the engine's default cap of 7
        Host.Step(2);
        Assert.Equal(0.25f, Motion());
        Host.SetKey(KeyCode.UpArrow, false);
        Host.SetKey(KeyCode.DownArrow, true);
        Host.Step(4);
        Assert.Equal((10f, -0.1f), (body.angularVelocity.x, Motion()));
    }

    [Fact]
    public void RawImageCameraRendererGivesItsCameraATextureShownOnTheRawImageAgainOnResize()
    {
        var go = Inactive("ModelCamera");
        var renderer = go.AddComponent<RawImageCameraRenderer>();
        go.AddComponent<Camera>();
        renderer.RawImage = new GameObject("Portrait").AddComponent<RawImage>();
        go.SetActive(true);
        var first = renderer.RawImage.texture;
        Host.Step(2);
        Assert.Equal(("Portrait", first, first), (first.name, renderer.Camera.targetTexture, renderer.RawImage.texture));
        Host.SetScreenSize(800, 600);
        Host.Step(1);
        Assert.NotSame(first, renderer.RawImage.texture);
        Assert.Same(renderer.RawImage.texture, renderer.Camera.targetTexture);
    }

    [Fact]
    public void SpriteSwapToggleShowsTheSpriteForItsState()
    {
        var go = Inactive("Toggle");
        var toggle = go.AddComponent<SpriteSwapToggle>();
        (toggle.SelectedSprite, toggle.NotSelectedSprite) = (Build.Sprite("On"), Build.Sprite("Off"));
        go.SetActive(true);
        Assert.Equal("Off", toggle.Image.sprite.name);
        toggle.OnPointerClick(null);
        Assert.Equal("On", toggle.Image.sprite.name);
    }

    [Fact]
    public void ParticlesAndAnimatorStatesRemoveTheirObjectsInTime()
    {
        var particle = Inactive("Particle");
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<DieParticle>().ParticleTime = 0.5f;
        particle.SetActive(true);
        GameObject Animated(StateMachineBehaviour behaviour)
        {
            var controller = new AnimatorController().Trigger("End");
            controller.State("Idle");
            controller.State("End").Behaviours.Add(behaviour);
            controller.Transition("Idle", "End").If("End");
            var animator = new GameObject("Animated").AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator.gameObject;
        }
        var destroyed = Animated(Build.Behaviour<DestroyAnimatorBehaviour>());
        var hidden = Animated(Build.Behaviour<InactiveAnimatorBehaviour>());
        Host.Step(28);
        Assert.True(particle && destroyed && hidden.activeSelf);
        destroyed.GetComponent<Animator>().SetTrigger("End");
        hidden.GetComponent<Animator>().SetTrigger("End");
        Host.Step(4);
        Assert.False(particle || destroyed || hidden.activeSelf);
    }

    [Fact]
    public void MoveIndicatorShowsPlacesAndHidesItsTrigger()
    {
        var indicator = new GameObject("Move").AddComponent<MoveIndicator>();
        indicator.Indicator = Build.Ui<CanvasGroup>("Indicator", null, 0, 0, 200, 200);
        indicator.Trigger = Build.Ui<Image>("Trigger", indicator.Indicator.transform, 5, 5, 40, 40);
        indicator.ShowIndicator();
        At(Vector3.zero, indicator.Trigger.transform.localPosition);
        Host.Step(6);
        Assert.InRange(indicator.Indicator.alpha, 0.4f, 0.6f);
        Host.Step(10);
        Assert.Equal(1, indicator.Indicator.alpha);
        indicator.SetTriggerPosition(-180, 3); // a drag upwards, the speed capped at 1
        At(new Vector3(0, 80, 0), indicator.Trigger.transform.localPosition);
        indicator.SetTriggerPosition(-90, 0.5f);
        At(new Vector3(40, 0, 0), indicator.Trigger.transform.localPosition);
        indicator.HideIndicator();
        Host.Step(16);
        Assert.Equal(0, indicator.Indicator.alpha);
    }

    [Fact]
    public void TransitionTweensEaseAndMove()
    {
        var eases = new[] { (LINEAR, 1f, 0.25f), (HALF_COS, 2, -0.5f), (HALF_SIN, 4, 1), (SIN, 1, 1), (TRIANGLE, 1, 0), (TRIANGLE, 2, 1), (JUMP, 2, 1), (QUAKE, 4, 0) };
        foreach (var (type, time, value) in eases) Assert.Equal(value, Transition.Ease(time, 4, type), 4);
        var mover = new GameObject("Mover").AddComponent<PositionCalc>();
        mover.Tween(0.5f).MoveTo(mover.transform, new Vector3(10, 0, 0), false, false).Subscribe(_ => { });
        Host.Step(15);
        Assert.InRange(mover.transform.localPosition.x, 4.5f, 5.5f);
        Host.Step(20);
        At(new Vector3(10, 0, 0), mover.transform.localPosition); // snapped to the end
        mover.Tween(0.5f, JUMP).MoveTo(mover.transform, new Vector3(0, 4, 0), true, false).Subscribe(_ => { });
        Host.Step(15);
        Assert.InRange(mover.transform.localPosition.y, 3.9f, 4);
        Host.Step(20);
        At(new Vector3(10, 0, 0), mover.transform.localPosition); // back where it started
    }

    [Fact]
    public void PositionCalcGivesAnglesBetweenPoints()
    {
        Assert.Equal(90, PositionCalc.GetAim(Vector2.zero, new Vector2(0, 3)), 3);
        Assert.Equal(-45, PositionCalc.GetTwoPointAngle(new Vector2(1, 1), new Vector2(2, 0)), 3);
        Assert.Equal(45, PositionCalc.GetTwoPointAngle(Vector3.zero, new Vector3(2, 9, 2)), 3); // on the ground: y is left out
        At(new Vector3(0, 0, 1), PositionCalc.GetNormalizedAnglePosition(90));
    }

    [Fact]
    public void SpringColliderDrawsItsGizmo()
    {
        var collider = new GameObject("Hair").AddComponent<SpringCollider>();
        (collider.transform.position, collider.radius) = (new Vector3(1, 2, 3), 0.3f);
        collider.gameObject.SendMessage("OnDrawGizmosSelected");
        Assert.Equal($"WireSphere {new Vector3(1, 2, 3)} 0.3 {Color.green}", Gizmos.Log.Single());
    }
}
