/*
 * Turns Unity coroutines into awaitable Tasks. Each public method creates a TaskCompletionSource,
 * starts a coroutine that sets its result when the wait ends, and returns its Task. WaitWhile
 * re-checks a condition after each end of frame, WaitAnimator is built on it, and WaitFrame waits
 * two end-of-frame points.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace Core.Behaviour
{
    public static class MonoBehaviourExtensions
    {
        private static IEnumerator _WaitWhile(this MonoBehaviour monoBehaviour, Func<bool> isContinue, TaskCompletionSource<int> task, Action exec = null)
        {
            // The condition is checked before exec runs. If it is already false, the task
            // completes at once and exec never runs.
            while (isContinue())
            {
                exec?.Invoke();
                yield return new WaitForEndOfFrame();
            }

            task.SetResult(0);
        }

        private static IEnumerator _WaitFrame(TaskCompletionSource<int> task)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            task.SetResult(0);
        }

        public static Task WaitWhile(this MonoBehaviour monoBehaviour, Func<bool> isContinue, Action exec = null)
        {
            var tcs = new TaskCompletionSource<int>();
            monoBehaviour.StartCoroutine(_WaitWhile(monoBehaviour, isContinue, tcs, exec));
            return tcs.Task;
        }

        public static Task WaitAnimator(this MonoBehaviour monoBehaviour, Animator animator, string state = "Idle", int layer = 0)
        {
            // Update(0) brings the animator up to date without advancing time, so the first state
            // check is current. The task ends once the layer reaches the named state.
            animator.Update(0);
            return monoBehaviour.WaitWhile(() => !animator.GetCurrentAnimatorStateInfo(layer).IsName(state));
        }

        public static Task WaitFrame(this MonoBehaviour monoBehaviour)
        {
            var tcs = new TaskCompletionSource<int>();
            GameManager.GameScene.StartCoroutine(_WaitFrame(tcs));
            return tcs.Task;
        }
    }
}
