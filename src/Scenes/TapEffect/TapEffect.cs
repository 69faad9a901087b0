/*
 * Applies an optional gradient to this object's particle system. Start caches the ParticleSystem
 * and, if GradientColor is set, writes it into the color-over-lifetime module. A gradient set
 * after Start takes effect only when SetColorOverLifeTime runs again.
 */
using UnityEngine;

namespace Scenes.TapEffect
{
    [RequireComponent(typeof(ParticleSystem))]
    public class TapEffect : MonoBehaviour
    {
        [SerializeField] private int _tapType;
        private ParticleSystem _particle;

        private Gradient _gradientColor = null;

        public int TapType { get => _tapType; set => _tapType = value; }

        public ParticleSystem Particle { get => _particle; set => _particle = value; }
        public Gradient GradientColor { get => _gradientColor; set => _gradientColor = value; }

        void Start()
        {
            Particle = GetComponent<ParticleSystem>();

            SetColorOverLifeTime();
        }

        public void SetColorOverLifeTime()
        {
            // Without a gradient, the module keeps its inspector settings.
            if (GradientColor != null)
            {
                //color × over Lifetimeを使用する
                var col = Particle.colorOverLifetime;
                col.color = GradientColor;
            }
        }
    }
}
