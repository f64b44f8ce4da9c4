/*
 * Pools explosion effects by kind. Start pre-creates 15 simple, 15 bomb and 35 electro effects.
 * Explosion takes one from the matching pool and plays it, and Update returns each finished effect
 * to its pool. An effect sits in one list at a time: either its kind's free list or _playing.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Enums;
using Assets.Game.UI.Controls;

using UnityEngine;

namespace Assets.Game.Enviroments
{
    public class ExplosionContainer : MonoBehaviour
    {
        private Transform _tr;

        public GameObject ExplosionPrefub;
        public GameObject BombPrefub;
        public GameObject ElectroPrefub;

        /// <summary>
        /// Effects handed out by Explosion; Update polls IsParticlePlaying on each one.
        /// </summary>
        private List<ExplosionControl> _playing = new List<ExplosionControl>();

        private List<ExplosionControl> _simples = new List<ExplosionControl>();
        private List<ExplosionControl> _bombs = new List<ExplosionControl>();
        private List<ExplosionControl> _electros = new List<ExplosionControl>();

        private void Start()
        {
            for (int i = 0; i < 15; i++)
            {
                _simples.Add(CreateExplosion(SpecState.Simple));
            }
            for (int i = 0; i < 15; i++)
            {
                _bombs.Add(CreateExplosion(SpecState.Bomb));
            }
            for (int i = 0; i < 35; i++)
            {
                _electros.Add(CreateExplosion(SpecState.Electro));
            }
        }

        private void Update()
        {            
            if (_playing.Count > 0)
            {
                for (int i = 0; i < _playing.Count; i++)
                {
                    var exp = _playing[i];
                    if (exp == null || exp.IsParticlePlaying())
                        continue;

                    // Type decides the pool; an effect of any other kind is dropped from _playing
                    // without being returned.
                    switch (exp.Type)
                    {
                        case SpecState.Simple:
                            _simples.Add(exp);
                            break;
                        case SpecState.Bomb:
                            _bombs.Add(exp);
                            break;
                        case SpecState.Electro:
                            _electros.Add(exp);
                            break;
                    }
                    _playing.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the next entry from being skipped.
                    i--;
                }
            }
        }

        public void Explosion(SpecState type, Vector3 position)
        {
            var list = GetList(type);
            // An empty pool grows by one new effect, so the pool never caps how many effects play
            // at once.
            if (list.Count == 0)
            {
                list.Add(CreateExplosion(type));
            }

            var exp = list[0];
            _playing.Add(exp);
            list.RemoveAt(0);
            
            exp.Play(position);
        }

        /// <summary>
        /// Logs the type and returns null for any SpecState other than the three pooled kinds.
        /// </summary>
        private List<ExplosionControl> GetList(SpecState type)
        {
            switch (type)
            {
                case SpecState.Electro:
                    return _electros;
                case SpecState.Bomb:
                    return _bombs;
                case SpecState.Simple:
                    return _simples;
            }
            Debug.Log(type);
            return null;
        }

        private ExplosionControl CreateExplosion(SpecState type)
        {
            if(_tr == null)
            {
                _tr = gameObject.transform;
            }
            var exp = (GameObject)Instantiate(GetPrefab(type));
            exp.transform.SetParent(_tr);            
            return exp.GetComponent<ExplosionControl>();
        }

        private GameObject GetPrefab(SpecState type)
        {
            switch (type)
            {
                case SpecState.Electro:
                    return ElectroPrefub;
                case SpecState.Bomb:
                    return BombPrefub;
                case SpecState.Simple:
                    return ExplosionPrefub;
            }
            Debug.Log(type);
            return null;
        }
    }
}
