/*
 * Turns screen input into player actions. The left area is a virtual stick: dragging it sets the
 * player's heading and speed and moves an on-screen indicator. The right area fires a directional
 * skill when dragged past DragThreshold, or a normal attack on release. AttackType records whether
 * the current right-hand gesture has already used a skill.
 */
using Common;
using Scenes.Battle.Character;
using UnityEngine;

namespace Scenes.Battle
{
    /// <summary>
    /// Normal is the value each right press starts with, meaning no skill has fired in that gesture
    /// yet.
    /// </summary>
    public enum AttackType {
        Left = 1, //左
        Right = 2, //右
        Up = 3, //上
        Down = 4, //下
        Normal = 0, //通常
    }
    public class MoveController : MonoBehaviour
    {
        private Vector2 tapStartPosLeft;

        private Vector2 tapStartPosRight;

        private int moveFingerID = 0;

        public MoveIndicator Indicator;
        public AttackType AttackType;
        public int DragThreshold = 50;

        public void OnLeftTapDown()
        {
            if (Input.touchCount > 0)
            {
                var touchs = Input.touches;
                var touchLength = Input.touchCount;
                // With several touches down, the newest touch is taken as the stick finger, and
                // its id is kept so OnLeftDrag follows that finger.
                this.moveFingerID = touchs[touchLength - 1].fingerId;
                tapStartPosLeft = touchs[touchLength - 1].position;
            }
            else
            {

                tapStartPosLeft = Input.mousePosition;
            }
            Indicator.transform.position = tapStartPosLeft;
            Indicator.ShowIndicator();
        }

        //操作ドラッグ中に向きを更新
        public void OnLeftDrag()
        {
            var tapEndPos = Input.touchCount > 0 ? (Vector3)System.Array.Find(Input.touches, t => t.fingerId == moveFingerID).position : Input.mousePosition;
            float angle = -PositionCalc.GetTwoPointAngle(tapStartPosLeft, (Vector2)tapEndPos) - 90;
            // Speed is whatever GetSpeedFromTwoPointDistance returns, divided by 200. The
            // indicator is offset by a quarter of that speed.
            float speed1 = PositionCalc.GetSpeedFromTwoPointDistance(tapStartPosLeft, tapEndPos) / 200f;
            BattleController.Instance.TargetCharacter.SetDirection(angle);
            BattleController.Instance.TargetCharacter.SetMoveSpeed(speed1);
            Indicator.SetTriggerPosition(angle, speed1 / 4);
        }

        public void OnLeftTapUp()
        {
            BattleController.Instance.TargetCharacter.StopWalking();
            Indicator.HideIndicator();
        }

        public void OnRightTapDown()
        {
            tapStartPosRight = Input.mousePosition;
            this.AttackType = AttackType.Normal;
        }

        public void OnRightDrag()
        {
            var diff = (Vector2) Input.mousePosition - tapStartPosRight;
            if (this.AttackType != AttackType.Normal) return;
            // The larger axis of the drag picks the direction. With a DragThreshold of 50, a drag
            // of (20, 80) is an up skill, (-70, 30) is a left skill, and (30, 40) does nothing
            // yet.
            if (Mathf.Abs(diff.x) < Mathf.Abs(diff.y)) {
                //縦方向へのドラッグの場合
                if (diff.y > DragThreshold) {

                    // A skill on cooldown or an empty slot returns before AttackType changes, so
                    // the gesture can still end as a normal attack.
                    if (!BattleController.Instance.SkillPanelController.SkillPanelUP.useSkill()) return;
                    this.AttackType = AttackType.Up;
                    Debug.Log("上");
                    BattleController.Instance.TargetCharacter.UpSkill();
                }
                else if (diff.y < -DragThreshold) {
                    if (!BattleController.Instance.SkillPanelController.SkillPanelDOWN.useSkill()) return;
                    this.AttackType = AttackType.Down;
                    BattleController.Instance.TargetCharacter.DownSkill();
                    Debug.Log("下");
                }
            } else {
                if (diff.x < -DragThreshold) {
                    if (!BattleController.Instance.SkillPanelController.SkillPanelLEFT.useSkill()) return;
                    this.AttackType = AttackType.Left;
                    Debug.Log("左");
                    BattleController.Instance.TargetCharacter.LeftSkill();
                }
                else if (diff.x > DragThreshold) {
                    if (!BattleController.Instance.SkillPanelController.SkillPanelRIGHT.useSkill()) return;
                    this.AttackType = AttackType.Right;
                    Debug.Log("右");
                    BattleController.Instance.TargetCharacter.RightSkill();
                }
            }
        }

        public void OnRightTapUp()
        {
            // Releasing after a skill has fired does nothing, so a skill gesture never also
            // attacks.
            if (this.AttackType != AttackType.Normal) return;
            Debug.Log("通常");
           BattleController.Instance.TargetCharacter.Attack();
        }
    }
}
