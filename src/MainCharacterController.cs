/*
 * Drives a CharacterController forward at MoveSpeed along the yaw held in Direction every frame,
 * adds a jump from the Jump button, and mirrors movement, attack and combo state into Animator
 * parameters. Attack queues a hit, AttackStart consumes one and shows the sword, and AttackEnd
 * clears the queue and hides it. Each skill method fires the animator trigger named by the skill
 * in its panel slot, plays that skill's sound effect and sends an error haptic notification.
 */
using Common.Definitions;
using static Common.Definitions.Common.Definitions;
using TapticPlugin;
using UnityEngine;
using Common.Sound;

// 移動処理
[RequireComponent(typeof(CharacterController))]
public class MainCharacterController : MonoBehaviour {
    public enum MoveModeType {
        Normal, // 通常(前進のみ)
        MoveTowards, // 移動先をターゲットに向く(左右と後退にも対応)
        Lerp, // 線形補間(左右に向けた移動は補間し、前後に向けた移動はしない)
        Slerp // 球面線形補間(移動先がターゲットよりも回転する)
    }

    [Header("移動速度")] public float MoveSpeed = 0.0f;

    [Header("移動の補間モード")] public MoveModeType MoveMode;

    [Header("移動方向")] public float Direction = 0.0f;

    [Header("移動方向変更速度")] public float DirectionChangeSpeed = 1.0f;

    [Header("重力")] public float Gravity = 10.0f;

    [Header("ジャンプ力")] public float JumpPower = 5.0f;

    [Header("剣")] public GameObject Sword;

    private Vector3 moveDirection = Vector3.zero;
    private CharacterController controller;
    private Animator animator;
    private bool isAttack = false;

    private int comboRemaining = 0;

    private void Awake() {
        controller = GetComponent<CharacterController>();
        animator = GetComponent<Animator>();
    }

    private void Update() {
        var tmpMoveSpeed = isAttack ? MoveSpeed : MoveSpeed;

        var isMoving = true;

        animator.SetBool("IsMoving", MoveSpeed > 0.0f);

        var tmpDirection = transform.eulerAngles.y;
        // Direction overwrites the yaw read just above, so the character snaps to Direction each
        // frame instead of turning toward it.
        tmpDirection = Direction;

        transform.eulerAngles = new Vector3(transform.eulerAngles.x, tmpDirection, transform.eulerAngles.z);

        // moveDirection is rebuilt from the facing each frame, so an upward value set by a jump
        // lasts only that frame's Move.
        moveDirection = transform.transform.forward * tmpMoveSpeed;

        // ジャンプ
        if (Input.GetButtonDown("Jump")) moveDirection.y = JumpPower;

        // Move takes a displacement, so velocity is scaled by frame time: at MoveSpeed 2 and 0.02
        // s the step is 0.04 units forward.
        controller.Move(moveDirection * Time.deltaTime);
    }

    public void StopWalking() {
        animator.SetBool("IsMoving", false);
        MoveSpeed = 0.0f;
    }

    public void SetDirection(float direction) {
        Direction = direction;
    }

    public void SetMoveSpeed(float moveSpeed) {
        MoveSpeed = moveSpeed;

        // The speed is kept within 0 to 4: above 4 clamps to 4, below 0 to 0. E.g. 2.5 stays 2.5.
        if (MoveSpeed > 4.0f) {
            MoveSpeed = 4.0f;
        } else if (MoveSpeed < 0.0f) {
            MoveSpeed = 0.0f;
        }

        animator.SetFloat("MoveSpeed", MoveSpeed);
    }

    public void PlayAttackSE() {
        SoundManager.PlaySE(Definitions.Instance.GetSE("Attack").AudioClip);
    }

    public void Attack() {
        // Both branches add one to the queue; only a press outside an attack also fires the Attack
        // trigger, while later presses just queue a follow-up.
        if (!isAttack) {
            AddComboRemaining(1);
            animator.SetTrigger("Attack");
        } else {
            AddComboRemaining(1);
        }
    }

    public void UpSkill() {
        var skill = Definitions.Instance.SkillPanel[SkillPanelPosition.UP];
        animator.SetTrigger(skill.Name);
        SoundManager.PlaySE(skill.SE);
        TapticManager.Notification(NotificationFeedback.Error);
    }

    public void DownSkill() {
        var skill = Definitions.Instance.SkillPanel[SkillPanelPosition.DOWN];
        animator.SetTrigger(skill.Name);
        SoundManager.PlaySE(skill.SE);
        TapticManager.Notification(NotificationFeedback.Error);
    }

    public void LeftSkill() {
        var skill = Definitions.Instance.SkillPanel[SkillPanelPosition.LEFT];
        animator.SetTrigger(skill.Name);
        SoundManager.PlaySE(skill.SE);
        TapticManager.Notification(NotificationFeedback.Error);
    }

    public void RightSkill() {
        var skill = Definitions.Instance.SkillPanel[SkillPanelPosition.RIGHT];
        animator.SetTrigger(skill.Name);
        SoundManager.PlaySE(skill.SE);
        TapticManager.Notification(NotificationFeedback.Error);
    }

    //攻撃開始
    public void AttackStart() {
        isAttack = true;
        animator.SetBool("IsAttack", isAttack);
        if (Sword != null) Sword.SetActive(true);

        AddComboRemaining(-1);
    }

    // 攻撃終了
    public void AttackEnd() {
        isAttack = false;
        // Ending the attack drops any queued hits; ComboEnd then sets zero again and pushes it to
        // the animator.
        comboRemaining = 0;
        animator.SetBool("IsAttack", isAttack);
        if (Sword != null) Sword.SetActive(false);

        ComboEnd();
    }

    public void AddComboRemaining(int plusCombo) {
        comboRemaining += plusCombo;

        // Only the value 2 is pulled back to 1, so repeated Attack calls queue at most one extra
        // hit: 0→1, then 1→2→1, and AttackStart's -1 takes 1 to 0.
        if (comboRemaining == 2) comboRemaining = 1;

        animator.SetInteger("ComboRemaining", comboRemaining);
    }

    public void ComboEnd() {
        comboRemaining = 0;
        animator.SetInteger("ComboRemaining", comboRemaining);
    }

    public bool getIsAttack() {
        return isAttack;
    }
}
