/*
 * Base for periodic jobs that a caller drives by passing the current time. OnUpdate(now) runs the
 * subclass step at most once per delay and logs any exception instead of passing it on.
 */
using UnityEngine;
using System;
using Assets.Game.Contracts;

namespace Assets.Game.Machines.Base
{
    public abstract class MachineBase : IMachine
    {
        private DateTime _prevUpdate;

        private int _delayMs;

        public MachineBase(int delayMs)
        {
            _delayMs = delayMs;
        }

        public void OnUpdate(DateTime now)
        {
            if ((now - _prevUpdate).TotalMilliseconds < _delayMs)
            {
                return;
            }

            try
            {
                OnUpdate();
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
            }

            // Set even after a failure, so a step that throws is tried again only after the full
            // delay.
            _prevUpdate = now;
        }

        protected abstract void OnUpdate();
    }
}
