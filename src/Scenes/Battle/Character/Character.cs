/*
 * Base for battle characters on a wrapping field. Each LateUpdate asks the field controller for a
 * shift on x and z, applies it to the transform and keeps it in WorldPositionOffset.
 * RelativePosition and GetAbsolutePosition use that offset to convert between shifted and
 * unshifted coordinates.
 */
using Battle;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scenes.Battle.Character
{
    [RequireComponent(typeof(CharacterController))]
    public class Character: MonoBehaviour
    {
        private FieldController fieldController;
        [System.NonSerialized]
        public CharacterController characterController;
        //ワールド位置オフセット
        public Vector3 WorldPositionOffset = Vector3.zero;
        //相対座標
        public Vector3 RelativePosition {
            get => this.transform.position - this.WorldPositionOffset;
        }
        private void Start()
        {
            this.fieldController = BattleController.Instance.FieldController;
            this.characterController = GetComponent<CharacterController>();
            Init();
        }

        public virtual void Init()
        {

        }

        //ワールド位置オフセットの変更適用
        public virtual void LateUpdate()
        {
            // The offset is overwritten every frame, so it holds only this frame's shift. A frame
            // where both calls return zero leaves the position unchanged.
            var newPosX = this.fieldController.GetInMapOffsetX(this.transform.position.x);
            var newPosZ = this.fieldController.GetInMapOffsetZ(this.transform.position.z);
            this.WorldPositionOffset.x = newPosX;
            this.WorldPositionOffset.z = newPosZ;
            transform.position = new Vector3(transform.position.x + WorldPositionOffset.x, transform.position.y, transform.position.z + WorldPositionOffset.z);
        }

        public Vector3 GetAbsolutePosition(Vector3 relativePosition) {
            return relativePosition + WorldPositionOffset;
        }
    }
}
