/*
 * Destroys its GameObject once, ParticleTime seconds after Awake, by taking the first tick of a
 * UniRx interval and destroying on completion.
 */
using System;
using UniRx;
using UnityEngine;
using Observable = UniRx.Observable;

public class DieParticle : MonoBehaviour {
    //パーティクルが消え去るまでの時間
    [Header("パーティクルを表示する時間(秒)")] public float ParticleTime = 1;

    private void Awake() {
        Observable
            .Interval(TimeSpan.FromSeconds(ParticleTime))
            .Take(1)
            .Subscribe(
                _ => { },
                () => { Destroy(gameObject); }
            );
    }
}
