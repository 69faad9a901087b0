/*
 * A catchable field enemy. GoToDistination steers it toward a point each frame through a UniRx
 * Update subscription. When that stream completes on arrival, the callback is queued in
 * nextActions and runs in LateUpdate after the base class has applied the world shift.
 * RotateDistination redirects an active move by leaving a rotated target in rotatedDistination,
 * which the subscription picks up on its next frame. A trigger tagged Damage hurts the enemy only
 * while the player is attacking, and death registers the catch and deactivates the object.
 */
using System;
using System.Linq;
using Scenes.Battle.Character.AI;
using Common.Definitions;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Common.Sound;
using Battle;
using Battle.Character.AI;
using System.Collections.Generic;
namespace Scenes.Battle.Character
{
    public class Enemy : Character
    {
        [NonSerialized]
        public Common.Definitions.Enemy EnemyData;
        public EnemyAI EnemyAI = EnemyAI.Normal;

        public int HP;
        public int MaxHP = 100;

        public float WalkSpeed = 1f;
        public float MaxMoveSpeed = 2.5f;

        public ParticleSystem DieParticle;

        private Animator animator;
        private FieldController fieldController;

        private List<Action> nextActions = new List<Action>();

        public Animator Animator => this.animator != null ? this.animator : this.animator = GetComponent<Animator>();
        private DefaultAI defaultAi;
        public DefaultAI DefaultAi => this.defaultAi != null ? this.defaultAi : this.defaultAi = GetComponent<DefaultAI>();

        private IDisposable moveEvent;

        private bool arrived;

        [NonSerialized]
        public Vector3? distination;

        public ObstacleFinder ObstacleFinder;

        public float direction;
        public float obstacleOffset;
        public Vector3? rotatedDistination;

        public override void Init()
        {
            HP = MaxHP;
        }

        public override void LateUpdate()
        {
            base.LateUpdate();

            if (this.nextActions == null || this.nextActions.Count < 1) return;

            foreach(var nextAction in this.nextActions) {
                nextAction();
            }

            this.nextActions.Clear();
        }

        void
        OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Damage"))
            {
                if (BattleController.Instance.TargetCharacter.getIsAttack()) Damage();
            }
        }

        /// <summary>
        /// Each hit removes a flat 100, so with the default MaxHP of 100 one hit kills. A MaxHP of
        /// 250 takes three hits (150, 50, -50). Hits at zero HP or below are ignored.
        /// </summary>
        public void Damage()
        {
            if (HP > 0)
            {
                HP -= 100;
                if (HP <= 0)
                {
                    Dead();
                }
            }
        }

        public void Dead()
        {
            SoundManager.PlaySE(Definitions.Instance.GetSE("CaughtDream").AudioClip);

            this.Animator.SetTrigger("Dead");
            // The particle is parented to the enemy's parent, not to the enemy, so it survives the
            // enemy being deactivated right after.
            ParticleSystem particle = Instantiate(this.DieParticle, this.transform.parent);
            particle.transform.position = this.gameObject.transform.position;
            BattleController.Instance.Enemies.RegisterCatchedEnemy(EnemyData);
            this.gameObject.SetActive(false);
        }


        public void Wait()
        {
            Animator.SetBool("Running", false);
        }

        public void Run()
        {
            Animator.SetBool("Running", true);
        }

        public void Destroy() {
            Destroy(this.gameObject);
        }

        public void GoToDistination(Vector3 newDistination, System.Action arrivedAction = null, float speed = 1f, float pointMoveSpeed = 2f)
        {
            if (BattleController.Instance.isStopGame()) return;

            arrivedAction = arrivedAction ?? (() => { });
            // Disposing drops the earlier movement without completing it, so its arrival callback
            // is never queued.
            moveEvent?.Dispose();
            arrived = false;

            newDistination += WorldPositionOffset;

            var dis = Vector3.Distance(this.transform.position, newDistination);

            var initialWPOffset = WorldPositionOffset;

            // SkipWhile holds off movement until the object is active. TakeWhile completes the
            // stream on the first Update after arrived is set, and that completion runs the
            // handler that queues the callback.
            moveEvent = this.UpdateAsObservable()
                .SkipWhile(_ => !this.gameObject.activeSelf)
                .TakeWhile(_ => !arrived)
                .Subscribe(_ =>
                {
                    // The public distination field is shared with RotateDistination, which needs
                    // it to have a value before it can rotate.
                    if (!distination.HasValue)
                    {
                        distination = newDistination;
                    }
                    newDistination = rotatedDistination ?? newDistination;
                    // If the world offset has changed by more than 0.1 since it was last seen, the
                    // target is moved by the shift just applied to the position, once.
                    if (Math.Abs(initialWPOffset.x - WorldPositionOffset.x) > 0.1f || Math.Abs(initialWPOffset.z - WorldPositionOffset.z) > 0.1f)
                    {
                        newDistination += WorldPositionOffset;
                        initialWPOffset = WorldPositionOffset;
                    }
                    this.distination = rotatedDistination ?? newDistination;
                    rotatedDistination = null;

                    // Each step is the unit direction times speed times the frame time: a speed of
                    // 2 at 50 frames per second moves 0.04 units a frame.
                    var diff = (distination.Value - transform.position).normalized;
                    Vector3 velocity = Vector3.zero;
                    var direction = diff;
                    transform.LookAt(distination.Value);
                    velocity = direction * speed;
                    BattleController.Instance.DistCube.position = distination.Value;
                    this.characterController.Move(velocity * Time.deltaTime);

                    // Arrival means being within 0.1 units of the target, which already holds the offset.
                    if (Vector3.Distance(transform.position, this.distination.Value) < 0.1f)
                    {
                        arrived = true;
                    }
                },
                () =>
                {
                    this.nextActions.Add(arrivedAction);
                });
        }


        /// <summary>
        /// Keeps the current distance to the target and turns the bearing in the XZ plane by
        /// rotationOffset radians. For example, a target 10 units along +x with an offset of pi/2
        /// becomes a point 10 units along +z. distination must already have a value, or reading
        /// Value throws.
        /// </summary>
        public void RotateDistination(float rotationOffset)
        {
            var dist = Vector3.Distance(this.transform.position, this.distination.Value);
            var rad = Mathf.Atan2(this.distination.Value.z - this.transform.position.z, distination.Value.x - this.transform.position.x);
            rad += rotationOffset;
            var move = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));
            this.rotatedDistination = this.transform.position + (move * dist);
            this.distination = this.rotatedDistination;
        }

        /// <summary>
        /// Stops the current movement without queuing its arrival callback.
        /// </summary>
        public void CancelMoveEvent() {
            moveEvent?.Dispose();
        }
    }
}
