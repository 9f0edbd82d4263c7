/*
 * Wraps a one-argument callback for queues of ActionHolder; Call passes param and logs any
 * exception instead of throwing it.
 */
using System;
using UnityEngine;

namespace ObvaNex
{
    internal class ActionHolderWParam<T> : ActionHolder
    {
        private readonly Action<T> actionWParam;
        public T param;

        /// <summary>
        /// The base gets no action; this override invokes the typed delegate instead.
        /// </summary>
        public ActionHolderWParam(float _timeToExecute, Action<T> _action, T param)
            : base(_timeToExecute, null)
        {
            actionWParam = _action;
            this.param = param;
        }

        public override void Call()
        {
            if (actionWParam != null)
            {
                try
                {
                    actionWParam(param);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in delayed callback: " + e);
                }
            }
        }
    }
}
