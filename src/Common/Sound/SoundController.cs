/*
 * Plays clips through the AudioSource on this object and returns a Task that completes when
 * playback ends. Play(AudioClip) sets the clip, applies Volume, records the clip in soundState and
 * starts a per-frame watcher; the watcher ends, and completes its task, once isPlaying reports
 * false. The parameterless Play starts the source again only while isLoaded is set, and clears the
 * flag either way. Pause, UnPause and Stop keep soundState in step with the source. Awake fetches
 * the AudioSource and resets soundState, and the other methods use both.
 */
using System.Threading.Tasks;

namespace Common.Sound
{
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    [RequireComponent(typeof(AudioSource))]
    public class SoundController : MonoBehaviour
    {
        /// <summary>
        /// クリップの状態
        /// </summary>
        [Serializable]
        public class SoundState
        {
            /// <summary>再生するオーディオクリップ</summary>
            public AudioClip AudioClip;

            /// <summary>
            /// ポーズ中かどうか
            /// </summary>
            public bool IsPause;
        }

        /// <summary>
        /// 再生を行うためのコンポーネント
        /// </summary>
        public AudioSource audioSource;

        /// <summary>
        /// 再生音量\
        /// </summary>
        public float Volume;

        /// <summary>
        /// 現在再生中の音楽の状態
        /// </summary>
        public SoundState soundState;

        /// <summary>
        /// クリップがロード済みかどうか
        /// </summary>
        public bool isLoaded;

        /// <summary>
        /// シーンチェンジで音停止フラグ
        /// </summary>
        public bool isStopWhenSceneChanges;

        /// <summary>
        /// 再生終了を知らせるタスク
        /// </summary>
        private TaskCompletionSource<int> _finishedTask;

        /// <summary>
        /// 現在の音声の状態を取得する
        /// </summary>
        /// <returns>音声情報</returns>
        public SoundState GetSoundState()
        {
            // Returns a copy, so changing the result leaves soundState untouched.
            return new SoundState
            {
                AudioClip = soundState.AudioClip,
                IsPause = soundState.IsPause
            };
        }

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.volume = Volume;

            soundState = new SoundState
            {
                AudioClip = null,
                IsPause = false,
            };
        }

        /// <summary>
        /// 最後に鳴らした音を再生する
        /// </summary>
        public Task Play()
        {
            // When nothing is loaded, nothing starts: the caller gets the pending task of an
            // earlier Play if one is still running, otherwise an already completed task.
            if (isLoaded)
            {
                audioSource.volume = Volume;
                audioSource.Play();

                // The local copy lets this watcher complete its own task even after a later Play
                // has replaced the field.
                var finishedTask = _finishedTask = new TaskCompletionSource<int>();
                this.UpdateAsObservable()
                    .TakeWhile(_ => isPlaying())
                    .Subscribe(_ => { }, () =>
                    {
                        finishedTask.SetResult(0);
                        // The field is cleared only if no newer Play has installed its own task
                        // meanwhile.
                        if (_finishedTask == finishedTask)
                        {
                            _finishedTask = null;
                        }
                    });
            }

            // Cleared after every call, so a second parameterless Play does not start the source
            // again unless isLoaded is set anew.
            isLoaded = false;
            return _finishedTask != null ? _finishedTask.Task : Task.FromResult(0);
        }

        /// <summary>
        /// 指定のオーディオクリップを再生する
        /// </summary>
        /// <param name="audioClip">再生するオーディオクリップ</param>
        public Task Play(AudioClip audioClip)
        {
            audioSource.clip = audioClip;
            audioSource.volume = Volume;
            audioSource.Play();

            soundState.AudioClip = audioClip;
            soundState.IsPause = false;

            // A directly given clip also clears isLoaded, so a later parameterless Play will not
            // restart the source on its own.
            isLoaded = false;

            // A new Play replaces the task; each watcher completes its own task, so a caller
            // waiting on the previous one is released when the channel stops playing.
            var finishedTask = _finishedTask = new TaskCompletionSource<int>();
            this.UpdateAsObservable()
                .TakeWhile(_ => isPlaying())
                .Subscribe(_ => { }, () =>
                {
                    finishedTask.SetResult(0);
                    if (_finishedTask == finishedTask)
                    {
                        _finishedTask = null;
                    }
                });

            return finishedTask.Task;
        }

        /// <summary>
        /// 再生を一時停止します
        /// </summary>
        public void Pause()
        {
            // While paused the source is not playing but its time stays above zero, so isPlaying
            // stays true and the task from Play stays pending until playback ends or is stopped.
            audioSource.Pause();
            soundState.IsPause = true;
        }

        /// <summary>
        /// ポーズ中の再生を再開します
        /// </summary>
        public void UnPause()
        {
            audioSource.UnPause();
            soundState.IsPause = false;
        }

        /// <summary>
        /// 音楽を停止します
        /// </summary>
        public void Stop()
        {
            audioSource.Stop();
            soundState.AudioClip = null;
            soundState.IsPause = false;
        }

        /// <summary>
        /// 曲の再生判定を行う
        /// </summary>
        /// <returns>再生しているかどうか</returns>
        public bool isPlaying()
        {
            //今流していない && 再生終了している
            if (Math.Abs(audioSource.time) <= 0f && !audioSource.isPlaying)
            {
                // Playback counts as finished only when the source is not playing and its time is
                // exactly zero, e.g. paused at 12.5 s still counts as playing.
                return false; //再生終了！
            }

            return true; //再生中
        }

        /// <summary>
        /// フェードアウトを行う
        /// </summary>
        /// <param name="duration">フェードアウト時間</param>
        /// <param name="onNext">終了時実行処理</param>
        /// <returns>フェードアウト時のコールバック</returns>
        public IDisposable Fadeout(float duration, Action onNext)
        {
            // The linear ease runs from 0 to 1, so with Volume 0.8 the volume is 0.6 at ease 0.25.
            // When the fade ends, Stop runs, then onNext, which is called without a null check and
            // so must be given. Disposing the returned handle before then skips both.
            return Transition.Tween(this, duration, Transition.EaseType.LINEAR).Select(ease =>
            {
                audioSource.volume = Volume * (1f - ease);
                return ease;
            }).Subscribe(_ => { }, () =>
            {
                Stop();
                onNext();
            });
        }
    }
}
