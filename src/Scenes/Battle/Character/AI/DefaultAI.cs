/*
 * Drives an enemy's roaming as a loop in which every finished move calls NextAction again, which
 * picks the next move. NextAction chooses an escape when EscapeFlg is set and
 * ExpectedPlayerPosition has a value, and a wander otherwise. OnTriggerStay records the player's
 * position while a Player-tagged collider stays in the trigger, and it interrupts the current move
 * to escape. A stay by any other collider clears that position three seconds later. State records
 * the kind of move under way, so repeated trigger stays don't restart an escape that is already
 * running.
 */
using Battle.Character;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Scenes.Battle;

namespace Scenes.Battle.Character.AI
{
    [RequireComponent(typeof(Enemy))]
    public class DefaultAI : MonoBehaviour
    {
        private Enemy self;
        public Enemy Self
        {
            get
            {
                // Caches the Enemy on first use; RequireComponent keeps one on the same object.
                if (self == null) return self = GetComponent<Enemy>();
                return self;
            }
        }

        /// <summary>
        /// Player position in local coordinates, or null when none is known; Escape needs a value
        /// here.
        /// </summary>
        [System.NonSerialized]
        public Vector3? ExpectedPlayerPosition;

        /// <summary>
        /// Step length for Wander and Stay, and the range copied to SearchArea in Awake when
        /// EscapeFlg is set.
        /// </summary>
        public float Visibility = 5;
        public bool EscapeFlg = true;
        public bool CanFloat;

        public global::Battle.Character.AI.SearchArea SearchArea;

        public State State;

        void Awake()
        {
            // ExpectedPlayerPosition is still null at this point, so the loop's first move is a
            // wander.
            NextAction();
            if(EscapeFlg)
                SearchArea.Visibility = Visibility;
            ExpectedPlayerPosition = null;
        }

        System.IDisposable monitoringEvent;
        public void Monitoring()
        {
            Observable.Interval(System.TimeSpan.FromSeconds(1))
                .Subscribe((_) =>
                {
                });
        }

        public void OnTriggerStay(Collider col)
        {

            if (EscapeFlg && col.CompareTag("Player"))
            {
                // Reads the battle's target character, not the collider that entered.
                ExpectedPlayerPosition = BattleController.Instance.TargetCharacter.transform.localPosition;
                if (State != State.Escape)
                {
                    // Cancels the move in progress before escaping, so the old move's callback is
                    // not left pending alongside the new one.
                    Self.CancelMoveEvent();
                    Escape(NextAction);
                }
            }
            else
            {
                //off Escape
                //indirectly change state
                if (ExpectedPlayerPosition.HasValue)
                {
                    // Clearing runs on the Take(1) completion three seconds later; each such stay
                    // queues its own timer, and every timer that fires sets the value to null.
                    Observable.Interval(System.TimeSpan.FromSeconds(3)).Take(1).Subscribe((_) =>
                    {
                    }, () => {
                        ExpectedPlayerPosition = null;
                    });
                }

            }//if
        }//void

        /// <summary>
        /// Passes itself as the callback, so each finished move comes back here.
        /// </summary>
        public void NextAction()
        {

            State = State.Stay;
            if (EscapeFlg && ExpectedPlayerPosition.HasValue)
            {
                Self.Run();
                Escape(NextAction);
            }
            else
            {
                Self.Run();
                Wander(NextAction);
            }
        }

        /// <summary>
        /// Faces a random point and calls next after 3 to 6 seconds; for example, Random.value 0.5
        /// gives 4.5 seconds.
        /// </summary>
        public void Stay(System.Action next)
        {

            State = State.Stay;
            // Both offsets lie between 0 and Visibility, so the point always falls toward +x and
            // +z.
            var chasePoint = Self.transform.position + new Vector3(Random.value * Visibility, 0, Random.value * Visibility);
            BattleController.Instance.DistCube.position = chasePoint;
            Self.transform.LookAt(chasePoint);
            Observable.Interval(System.TimeSpan.FromSeconds(3 + Random.value * 3)).Take(1).Subscribe((_) =>
            {
            }, next);
        }


        public void Wander(System.Action next)
        {

            State = State.Wander;

            // A heading of -180 to 180 degrees, turned into radians for Cos and Sin.
            var direction = ((Random.value * 360) - 180) * Mathf.Deg2Rad;
            // With Visibility 5 the target is always 5 units away horizontally, at the same height.
            var chasePoint = Self.transform.position + new Vector3(Mathf.Cos(direction) * Visibility, 0, Mathf.Sin(direction) * Visibility);
            BattleController.Instance.DistCube.position = chasePoint;
            // GoToDistination adds the world offset to field coordinates, so it is taken away here.
            Self.GoToDistination(chasePoint - Self.WorldPositionOffset, next, 1, 2);
        }

        public void Escape(System.Action next)
        {
            State = State.Escape;

            // Escapes use the enemy's top speed, while Wander passes 1.
            float speed = Self.MaxMoveSpeed;

            // .Value throws when no player position is known; callers reach this only after
            // checking or setting it.
            float twoPointAngle = Common.PositionCalc.GetTwoPointAngle(
                Self.RelativePosition.x, Self.RelativePosition.z,
                ExpectedPlayerPosition.Value.x, ExpectedPlayerPosition.Value.z);
            // Turns the angle half a circle and adds a random -45 to 45; for example, angle 30
            // with Random.value 0.75 gives -127.5.
            var direction = twoPointAngle - 180 + ((Random.value - 0.5f) * 90);
            var chasePoint = Self.RelativePosition + (Common.PositionCalc.GetNormalizedAnglePosition(direction) * 1f);
            Self.GoToDistination(chasePoint, next, speed, 2);
        }
        public float GetNextDirection()
        {
            int ranDistance = 0;
            // Random.Range(0, 10) gives 0 to 9, so the result is a multiple of 36 from 0 to 324;
            // for example, 7 gives 252.
            ranDistance = Random.Range(0, 10) * 36;
            return ranDistance;
        }
    }
}
