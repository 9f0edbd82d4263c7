/*
 * Holds a callback with an absolute deadline in realtime seconds. IsReady compares that deadline
 * with Time.realtimeSinceStartup, and Call runs the callback while logging any exception instead
 * of rethrowing it.
 */
using System;
using UnityEngine;

namespace ObvaNex
{
	internal class ActionHolder
	{
		private float timeToExecute;
		private Action action;

		public ActionHolder(float _timeToExecute, Action _action)
		{
			timeToExecute = _timeToExecute;
			action = _action;
		}

		public bool IsReady()
		{
			return timeToExecute <= Time.realtimeSinceStartup;
		}

		public virtual void Call()
		{
			if(action == null)
				return;

			try {
				action();
			}
			catch (Exception e)
			{
				Debug.LogError("Exception in delayed callback: " + e);
			}
		}
	}
}
