/*
 * Wraps a ParticleSystem used for an explosion of one SpecState type. It caches the components on
 * first use, moves the effect to a world position and plays it. Callers can also ask whether it is
 * still playing.
 */
using UnityEngine;
using Assets.Game.Enums;

namespace Assets.Game.UI.Controls
{
    public class ExplosionControl : MonoBehaviour
    {
        ParticleSystem _particle;
        Transform _tr;
        public SpecState Type;
        public bool IsParticlePlaying()
        {
            if (_particle == null)
                _particle = gameObject.GetComponent<ParticleSystem>();
            return _particle.isPlaying;
        }

        /// <summary>
        /// Position is set before Play, so the particles start at the new spot.
        /// </summary>
        public void Play(Vector3 position)
        {
            if (_tr == null)
                _tr = gameObject.transform;
            if (_particle == null)
                _particle = gameObject.GetComponent<ParticleSystem>();

            _tr.position = position;
            _particle.Play();
        }
    }
}
