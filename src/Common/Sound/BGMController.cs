using System.Threading.Tasks;

namespace Common.Sound
{
    using System;
    using UniRx;
    using UnityEngine;

    public class BGMController : MonoBehaviour
    {
        /// <summary>
        /// 現在のバックグラウンドミュージックの状態
        /// </summary>
        public BGMState BgmState = new BGMState
        {
            AudioClip = null,
            IsPause = false
        };

        /// <summary>
        /// 次の楽曲状態
        /// </summary>
        public BGMState NextBgmState = new BGMState
        {
            AudioClip = null,
            IsPause = false
        };

        /// <summary>
        /// 楽曲を再生するのに使用するオーディオ ソース コンポーネント
        /// </summary>
        public AudioSource audioSource;

        /// <summary>
        /// 基本の音量
        /// </summary>
        public float Volume;

        /// <summary>
        /// フェードアウトが終わったことを知らせるタスク
        /// </summary>
        private TaskCompletionSource<int> _finishedTask;

        /// <summary>
        /// Running fade-out, cancelled by Stop.
        /// </summary>
        private IDisposable _fadeout;

        /// <summary>
        /// 曲を再生するか
        /// </summary>
        public bool IsPlaying => BgmState.AudioClip != null;

        /// <summary>
        /// フェードアウト中かどうか
        /// </summary>
        public bool FadingOut;

        /// <summary>
        /// 現在のBGMの状態を取得します
        /// </summary>
        /// <returns>BGMの状態</returns>
        public BGMState GetBGMState()
        {
            // A copy is returned, so the caller's saved state is not changed by later playback.
            return new BGMState
            {
                AudioClip = BgmState.AudioClip,
                IsPause = BgmState.IsPause
            };
        }

        /// <summary>
        /// 設定保管時に、設定を読み込ませます
        /// </summary>
        /// <param name="state">プレイ状態</param>
        public void LoadSoundState(BGMState state)
        {
            if (state.AudioClip == null)
            {
                Stop();
            }
            else
            {
                Play(state.AudioClip, true);
                if (state.IsPause)
                    Pause();
            }

            // A copy of the passed state replaces the one built by Play, so its IsLoop, FadeInTime
            // and StartPos values are kept as given and later playback leaves the caller's state.
            BgmState = new BGMState
            {
                AudioClip = state.AudioClip,
                IsPause = state.IsPause,
                IsLoop = state.IsLoop,
                FadeInTime = state.FadeInTime,
                StartPos = state.StartPos,
            };
        }

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();

            BgmState = new BGMState
            {
                AudioClip = null,
                IsPause = false
            };
        }

        /// <summary>
        /// 次のバックグラウンドミュージックの登録
        /// </summary>
        /// <param name="clip">クリップ</param>
        /// <param name="isLoop">ループするか</param>
        /// <param name="fadeInTime">フェードインするまでにかかる時間</param>
        public void Play(AudioClip clip, bool isLoop = true, float fadeInTime = 0, float startPos = 0)
        {
            // Volume is reset here in case an earlier fade left the source quiet.
            audioSource.volume = Volume;
            NextBgmState = new BGMState
            {
                AudioClip = clip,
                IsPause = false,
                IsLoop = isLoop,
                FadeInTime = fadeInTime,
                StartPos = startPos,
            };

            //フェードアウト中以外なら、曲をすぐ切り替えます
            if (!FadingOut)
            {
                BGMChange();
            }
        }

        /// <summary>
        /// 再生中の曲を一時停止します
        /// </summary>
        public void Pause()
        {
            audioSource.Pause();
            BgmState.IsPause = true;
        }

        /// <summary>
        /// 一時停止中の曲を再開します
        /// </summary>
        public void UnPause()
        {
            audioSource.UnPause();
            BgmState.IsPause = false;
        }

        /// <summary>
        /// 再生中の曲をストップします
        /// </summary>
        public void Stop()
        {
            if (_finishedTask != null)
            {
                _finishedTask.SetResult(0);
                _finishedTask = null;
            }

            _fadeout?.Dispose();
            audioSource.Stop();
            BgmState.AudioClip = null;
            BgmState.IsPause = false;
            // Clearing the pending state stops Update from starting a queued track after the stop.
            NextBgmState = null; // ポーズ中にフェードアウトされると変なところから再生されるため
            FadingOut = false;
        }

        /// <summary>
        /// 再生中のバックグラウンドミュージックをフェードアウトします
        /// フェードアウトが終わった後、onNextが呼ばれます
        /// </summary>
        /// <param name="duration">フェードアウトする秒数</param>
        /// <param name="onNext">フェードアウト時にしたい処理</param>
        /// <returns>フェードアウトの完了を知らせるタスク</returns>
        public Task Fadeout(float duration = 1.0f, Action onNext = null)
        {
            // Any queued track is dropped, so a Play made during the fade sets the track that runs
            // after it.
            NextBgmState = null;
            if (FadingOut)
            {
                // フェードアウト中なら何もしない
                onNext?.Invoke();
                // A second call during a fade returns null rather than a task, so awaiting callers
                // must check for null.
                return null;
            }

            FadingOut = true;
            // Stop completes this task too, so an awaiting caller also resumes when the fade is
            // cut short by Stop, which also ends the fade.
            _finishedTask = new TaskCompletionSource<int>();
            _fadeout = Transition.Tween(this, duration, Transition.EaseType.LINEAR).Select(ease =>
            {
                // The volume goes linearly from Volume to zero, so with Volume 0.8 it is 0.4
                // halfway through.
                audioSource.volume = Volume * (1f - ease); // 消えていくエフェクト
                return ease;
            }).Subscribe(_ => { }, () =>
            {
                FadingOut = false;

                if (_finishedTask != null)
                {
                    _finishedTask.SetResult(0);
                    _finishedTask = null;
                }

                // 次にかける曲がなければストップ
                if (NextBgmState == null || NextBgmState.AudioClip == null)
                {
                    Stop();
                }

                onNext?.Invoke();
            });
            return _finishedTask.Task;
        }

        /// <summary>
        /// 楽曲の状態
        /// </summary>
        [Serializable]
        public class BGMState
        {
            /// <summary> 再生するオーディオクリップ </summary>
            public AudioClip AudioClip;

            /// <summary> ポーズしているかどうか </summary>
            public bool IsPause;

            /// <summary> ループするか </summary>
            public bool IsLoop = true;

            /// <summary> 再生開始時にかかるフェードイン時間 </summary>
            public float FadeInTime = 0f;

            /// <summary> 曲の開始位置 </summary>
            public float StartPos = 0f;
        }

        /// <summary>
        /// BGMをAudioSourceから切り替え
        /// </summary>
        private void BGMChange()
        {
            BgmState = NextBgmState;
            NextBgmState = null;
            if (BgmState.AudioClip == null)
            {
                // クリップがなければ何もしない
                return;
            }

            var clip = BgmState.AudioClip;
            // A start position past the clip's end skips playback, yet BgmState still holds the
            // clip, so IsPlaying reports true.
            if (clip.length < BgmState.StartPos)
            {
                // 曲の長さよりスタート位置が大きい場合は終了
                return;
            }

            audioSource.clip = clip;
            audioSource.loop = BgmState.IsLoop;
            audioSource.time = BgmState.StartPos;
            // Fade-in times under 0.01 seconds are treated as zero, and the volume comes from the
            // user setting rather than Volume.
            if (BgmState.FadeInTime < 0.01f)
            {
                // 再生開始時のフェードイン時間が0.01秒より小さい場合は、フェードインをかけない
                audioSource.volume = UserSettingsManager.Instance.BGMVolume;
            }
            else
            {
                // フェードインさせます
                audioSource.volume = 0;
                Transition.Tween(this,
                        BgmState.FadeInTime,
                        Transition.EaseType.LINEAR)
                    .TakeWhile(_ => !FadingOut)
                    .Select(ease =>
                    {
                        audioSource.volume = UserSettingsManager.Instance.BGMVolume * ease;
                        return ease;
                    })
                    .Subscribe(_ => { }, () =>
                    {
                        // This also runs when TakeWhile ends the fade-in early, so a fade-out
                        // starting then may meet a full-volume first frame.
                        audioSource.volume = UserSettingsManager.Instance.BGMVolume;
                    });
            }

            audioSource.Play(); //playされていない場合はここで再生
        }

        private void Update()
        {
            // A queued track waits until any fade-out has finished.
            if (FadingOut || NextBgmState == null) return;
            BGMChange();
        }
    }
}
