// Tests of the effects and helpers (issue 9): dialog boxes, tap effect, blur, skybox, wheel, textures, tweens, gizmos.
using System.Linq;
using Common;
using Common.SpriteSwapToggle;
using Example;
using Scenes;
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
    /// <summary>
    /// xUnit makes a new instance for each test, so the host is reset before every test here.
    /// </summary>
    public EffectTests() => Host.Reset();

    /// <summary>
    /// Gives an inactive object, so components can be added and their fields set before
    /// SetActive(true) wakes them.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Unity's Vector3 == compares approximately, so small float error still passes; the message
    /// prints both vectors.
    /// </summary>
    static void At(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");

    /// <summary>
    /// Each call replaces the touches with a single one at (x, 200) and advances one frame so the
    /// effect sees it.
    /// </summary>
    static void Touch(float x, TouchPhase phase)
    {
        Host.SetTouches(new Touch { position = new Vector2(x, 200), phase = phase });
        Host.Step(1);
    }

    [Fact]
    public void DialogAndMessageBoxes()
    {
        World.Start("Game");
        var (yes, closed) = (0, 0);
        // destroyOnClose is set, so after Yes runs its action the box is destroyed and compares
        // equal to null; pressing the button does not count as a close for the callback.
        var dialog = GameScene.Instance.CreateDialogBox("Quit?", "Sure?", new[] { new DialogBox.ButtonAction("Yes", () => yes++) },
            () => closed++, destroyOnClose: true);
        Assert.Equal("Quit? Sure? Yes", $"{dialog.Title.text} {dialog.Description.text} {dialog.Buttons.GetComponentInChildren<Text>().text}");
        World.Click("Yes");
        Assert.True((yes, closed, dialog == null) == (1, 0, true));
        // The message box gets null for its title and closes by its close button: the callback
        // runs once, and the box is only deactivated, so it still exists.
        var message = GameScene.Instance.CreateMessageBox("Saved.", null, () => closed++);
        World.Click("CloseButton");
        Assert.True((message.Title, closed, message.gameObject.activeSelf, message == null) == (null, 1, false, false));
        // A box still open when the loading screen comes up is closed and removed.
        var open = GameScene.Instance.CreateDialogBox("Left open", "", new DialogBox.ButtonAction[0]);
        var change = Core.GameManager.ChangeScene("Top", null, Core.GameManager.LoadingType.Normal);
        Assert.True(World.Until(() => change.IsCompleted) && open == null);
        World.NoErrors();
    }

    [Fact]
    public void TapEffectEmitsOnTouchAndDrag()
    {
        World.Start("Game");
        var camera = World.Find<Camera>("TapEffectCamera");
        int Emitted(string name) => World.Find<ParticleSystem>(name).EmittedCount;
        Touch(100, TouchPhase.Began);
        // A touch start emits 5 particles from the first system and 1 from the second, placed
        // where screen point (100, 200) falls at depth 1 through the tap camera.
        Assert.Equal((5, 1), (Emitted("TapParticle0"), Emitted("TapParticle1")));
        At(camera.ScreenToWorldPoint(new Vector3(100, 200, 1)), World.Find<Transform>("TapParticle1").position);
        // The first four moved frames emit no drag particles; the next four emit between 1 and 3.
        for (var i = 0; i < 4; i++) Touch(110 + i, TouchPhase.Moved);
        Assert.Equal(0, Emitted("DragParticle0"));
        for (var i = 0; i < 4; i++) Touch(120 + i, TouchPhase.Moved);
        Assert.InRange(Emitted("DragParticle0"), 1, 3); // from 0.1 s on
        // After the screen becomes 800 by 600, the next frame leaves the tap render texture at
        // that size and set as the camera's target.
        Host.SetScreenSize(800, 600);
        Touch(140, TouchPhase.Stationary);
        var texture = GameScene.Instance.TapEffectorRenderTexture.texture;
        Assert.Equal((800, 600, texture), (texture.width, texture.height, camera.targetTexture));
    }

    [Fact]
    public void GaussBlursInTwoPasses()
    {
        var gauss = new GameObject("Blur").AddComponent<Gauss>(); // brings its camera
        gauss.Material = new Material(Shader.Find("Gauss")) { name = "Gauss" };
        // With no Resolution set, the frame copies the source straight to the screen.
        Host.Step(1);
        Assert.Equal("Blit Blur source -> screen", Graphics.Log.Last());
        gauss.Resolution = 10;
        Host.Step(1);
        int rt1 = Shader.PropertyToID("RT1"), rt2 = Shader.PropertyToID("rt2"), size = Shader.PropertyToID("_PixelSize");
        // With Resolution 10 the frame runs one command buffer: two temporary textures at -10 by
        // -10, which in GetTemporaryRT means the camera size divided by 10, a pixel size of 10
        // over 1366 and 768, then pass 0 from source to RT1, pass 1 from RT1 to rt2, and rt2
        // copied to the screen.
        Assert.Equal($"ExecuteCommandBuffer : GetTemporaryRT #{rt1} -10x-10 depth 0 Point; GetTemporaryRT #{rt2} -10x-10 depth 0 Trilinear; "
            + $"SetGlobalVector #{size} {new Vector4(10f / 1366, 10f / 768, 0, 0)}; Blit Blur source -> #{rt1} material Gauss pass 0; "
            + $"Blit #{rt1} -> #{rt2} material Gauss pass 1; Blit #{rt2} -> screen", Graphics.Log.Last());
    }

    [Fact]
    public void SkyboxChangesAndTurns()
    {
        var sky = new GameObject("Sky");
        // Dropdown value 1 makes ChangeSkybox pick the second material.
        sky.AddComponent<Dropdown>().value = 1;
        var changer = sky.AddComponent<SkyboxChanger>();
        var rotator = sky.AddComponent<SkyboxRotator>();
        changer.Skyboxes = new[] { new Material(Shader.Find("Day")), new Material(Shader.Find("Night")) };
        changer.ChangeSkybox();
        Assert.Same(changer.Skyboxes[1], RenderSettings.skybox);
        rotator.ToggleSkyboxRotation();
        // Rotation runs for the first 30 frames and is stopped for the next 30, so the result
        // shows 30 frames are 0.5 s and that the stopped half adds nothing.
        Host.Step(30);
        rotator.ToggleSkyboxRotation();
        Host.Step(30);
        Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_Rotation"), 3); // turned for 0.5 s at 1 per second
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeys()
    {
        var wheel = new GameObject("Wheel").AddComponent<ExampleWheelController>();
        var body = wheel.gameObject.AddComponent<Rigidbody>();
        wheel.acceleration = 10;
        wheel.motionVectorRenderer = wheel.gameObject.AddComponent<Renderer>();
        wheel.motionVectorRenderer.sharedMaterial = new Material(Shader.Find("Motion"));
        Host.SetKey(KeyCode.UpArrow, true);
        Host.Step(1);
        // One frame with the up arrow gives an angular velocity of -10 on x, matching the
        // acceleration of 10, and a motion amount of 0.1; two more frames end at the 0.25 limit.
        Assert.Equal((-10f, 0.1f), (body.angularVelocity.x, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount")));
        Host.Step(2);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount")); // clamped
    }

    [Fact]
    public void RawImageCameraRendererFollowsTheScreen()
    {
        var go = Inactive("ModelCamera");
        var renderer = go.AddComponent<RawImageCameraRenderer>();
        go.AddComponent<Camera>();
        renderer.RawImage = new GameObject("Portrait").AddComponent<RawImage>();
        go.SetActive(true);
        var first = renderer.RawImage.texture;
        Host.Step(2);
        // Once awake, the renderer makes a texture named after the RawImage's object and hands it
        // to both the camera and the image.
        Assert.Equal(("Portrait", first, first), (first.name, renderer.Camera.targetTexture, renderer.RawImage.texture));
        Host.SetScreenSize(800, 600);
        Host.Step(1);
        // A screen resize swaps in a new texture for both, and Unity's null check shows the old
        // one destroyed.
        Assert.NotSame(first, renderer.RawImage.texture);
        Assert.Same(renderer.RawImage.texture, renderer.Camera.targetTexture);
        Assert.True(first == null, "the old texture is destroyed");
    }

    [Fact]
    public void SpriteSwapToggleShowsItsState()
    {
        var go = Inactive("Toggle");
        var toggle = go.AddComponent<SpriteSwapToggle>();
        (toggle.SelectedSprite, toggle.NotSelectedSprite) = (Build.Sprite("On"), Build.Sprite("Off"));
        go.SetActive(true);
        // The image starts on the not-selected sprite, and one click switches it to the selected
        // one.
        Assert.Equal("Off", toggle.Image.sprite.name);
        toggle.OnPointerClick(null);
        Assert.Equal("On", toggle.Image.sprite.name);
    }

    [Fact]
    public void ParticlesAndAnimatorStatesRemoveTheirObjects()
    {
        var particle = new GameObject("Particle").AddComponent<DieParticle>().gameObject; // for 1 s
        GameObject Animated(StateMachineBehaviour behaviour)
        {
            var controller = new AnimatorController().Trigger("End");
            controller.State("Idle");
            controller.State("End").Behaviours.Add(behaviour);
            controller.Transition("Idle", "End").If("End");
            var animator = new GameObject("Animated").AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            animator.SetTrigger("End");
            return animator.gameObject;
        }
        // Thirty frames being 0.5 s, 58 frames fall just short of DieParticle's 1 s, so the
        // particle still exists.
        Host.Step(58);
        Assert.True(particle);
        // Both animators fire End; after 4 more frames, 62 in all, the particle is gone, the
        // destroy behaviour has removed its object and the other has only deactivated its own.
        var (destroyed, hidden) = (Animated(Build.Behaviour<DestroyAnimatorBehaviour>()), Animated(Build.Behaviour<InactiveAnimatorBehaviour>()));
        Host.Step(4);
        Assert.False(particle || destroyed || hidden.activeSelf);
    }

    [Fact]
    public void MoveIndicatorShowsPlacesAndHides()
    {
        var indicator = new GameObject("Move").AddComponent<MoveIndicator>();
        indicator.Indicator = Build.Ui<CanvasGroup>("Indicator", null, 0, 0, 200, 200);
        indicator.Trigger = Build.Ui<Image>("Trigger", indicator.Indicator.transform, 5, 5, 40, 40);
        // ShowIndicator puts the trigger at the centre and fades the group to full alpha within 14
        // frames; HideIndicator fades it back to 0 in the same time.
        indicator.ShowIndicator();
        At(Vector3.zero, indicator.Trigger.transform.localPosition);
        Host.Step(14);
        Assert.Equal(1, indicator.Indicator.alpha);
        indicator.SetTriggerPosition(-180, 3); // a drag upwards, the speed capped at 1
        At(new Vector3(0, 80, 0), indicator.Trigger.transform.localPosition);
        indicator.HideIndicator();
        Host.Step(14);
        Assert.Equal(0, indicator.Indicator.alpha);
    }

    [Fact]
    public void TransitionTweensEaseAndMove()
    {
        // Each row gives an ease type, the time out of a duration of 4, and the expected value to
        // four places; LINEAR at 1 of 4 gives 0.25.
        foreach (var (type, time, value) in new[] { (LINEAR, 1f, 0.25f), (HALF_COS, 2, 0.5f), (TRIANGLE, 1, 0), (JUMP, 2, 1), (QUAKE, 4, 0) })
            Assert.Equal(value, Transition.Ease(time, 4, type), 4);
        var mover = new GameObject("Mover").AddComponent<PositionCalc>();
        mover.Tween(0.5f).MoveTo(mover.transform, new Vector3(10, 0, 0), false, false).Subscribe(_ => { });
        Host.Step(15);
        // 15 frames are a quarter second, half of the 0.5 s tween, so x is near 5 of its 10; the
        // following 20 frames finish it.
        Assert.InRange(mover.transform.localPosition.x, 4.5f, 5.5f);
        Host.Step(20);
        mover.Tween(0.5f, JUMP).MoveTo(mover.transform, new Vector3(0, 4, 0), true, false).Subscribe(_ => { });
        Host.Step(15);
        // JUMP at half its time eases to 1, as the table above shows for 2 of 4, so y is near its
        // full 4.
        Assert.InRange(mover.transform.localPosition.y, 3.9f, 4);
        Host.Step(20);
        At(new Vector3(10, 0, 0), mover.transform.localPosition); // ended on the first move, back from the jump
        Vector3? end = null; // a zero-length tween sends one ease of 1: the last segment's end
        Assert.Null(Record.Exception(() => mover.Tween(0).MoveTo(mover.transform, new[] { new Vector3(1, 0, 0), new Vector3(0, 2, 0) }, true)
            .Subscribe(segment => end = mover.transform.localPosition + new Vector3(0, 0, segment))));
        // The last segment ends at (10, 0, 0) + (1, 0, 0) + (0, 2, 0) = (11, 2, 0), and the ease
        // of 1 added on z gives (11, 2, 1); no exception is raised for the zero length.
        At(new Vector3(11, 2, 1), end.Value);
        At(new Vector3(10, 0, 0), mover.transform.localPosition); // then back
    }

    [Fact]
    public void PositionCalcGivesAngles()
    {
        // The aim from the origin straight up the y axis is 90 degrees, the two-point angle of (2,
        // 2) on x and z is 45, and angle 90 maps to the unit vector on z.
        Assert.Equal(90, PositionCalc.GetAim(Vector2.zero, new Vector2(0, 3)), 3);
        Assert.Equal(45, PositionCalc.GetTwoPointAngle(Vector3.zero, new Vector3(2, 9, 2)), 3); // on the ground: y is left out
        At(new Vector3(0, 0, 1), PositionCalc.GetNormalizedAnglePosition(90));
    }

    [Fact]
    public void SpringColliderDrawsItsGizmo()
    {
        var collider = new GameObject("Hair").AddComponent<SpringCollider>();
        (collider.transform.position, collider.radius) = (new Vector3(1, 2, 3), 0.3f);
        collider.gameObject.SendMessage("OnDrawGizmosSelected");
        // Selecting draws exactly one wire sphere, at the collider's position and radius, in
        // green.
        Assert.Equal($"WireSphere {new Vector3(1, 2, 3)} 0.3 {Color.green}", Gizmos.Log.Single());
    }
}
