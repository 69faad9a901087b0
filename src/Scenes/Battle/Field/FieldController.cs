using UnityEngine;

namespace Battle
{
    /// <summary>
    /// The looping battle field: a square of FieldSize around Center (the origin when none is set). A position
    /// that leaves it is shifted by one field size to the other side.
    /// </summary>
    public class FieldController : MonoBehaviour
    {
        public float FieldSize = 40f;
        public Transform Center;

        public float GetInMapOffsetX(float x) => Offset(x - (Center ? Center.position.x : 0f));

        public float GetInMapOffsetZ(float z) => Offset(z - (Center ? Center.position.z : 0f));

        private float Offset(float distance)
        {
            if (distance > FieldSize / 2) return -FieldSize;
            if (distance < -FieldSize / 2) return FieldSize;
            return 0f;
        }
    }

    /// <summary>
    /// The battle camera: it follows the target character, keeping the offset it had when the target was set.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        private Transform _target;
        private Vector3 _offset;

        public void SetTargetCharacter(GameObject target)
        {
            _target = target.transform;
            _offset = transform.position - _target.position;
        }

        private void LateUpdate()
        {
            if (_target) transform.position = _target.position + _offset;
        }
    }
}

namespace Battle.Character.AI
{
    /// <summary>
    /// The sphere in which a creature notices the player: its radius is Visibility, and what stays in it is
    /// reported to the creature's DefaultAI.
    /// </summary>
    [RequireComponent(typeof(SphereCollider))]
    public class SearchArea : MonoBehaviour
    {
        public float Visibility
        {
            get => GetComponent<SphereCollider>().radius;
            set => GetComponent<SphereCollider>().radius = value;
        }

        private void OnTriggerStay(Collider other)
        {
            GetComponentInParent<Scenes.Battle.Character.AI.DefaultAI>()?.OnTriggerStay(other);
        }
    }

    /// <summary>Marks the finder of obstacles in a creature's way; nothing reads it yet.</summary>
    public class ObstacleFinder : MonoBehaviour
    {
    }
}
