/*
 * Static queues take coroutines and timed callbacks at any time; Update drains them each frame on
 * the behaviour it is given, and OnApplicationQuit empties them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObvaNex
{
	/// <summary>
	/// Runs coroutines and delayed callbacks on the behaviour handed to Update each frame, so
	/// classes that are not MonoBehaviours can start them at any time.
	/// </summary>
	internal class TimeController
	{
		private static readonly List<IEnumerator> s_coroutinesToStart = new List<IEnumerator>();
		private static readonly List<ActionHolder> s_callbacks = new List<ActionHolder>();
		private static MonoBehaviour s_behaviour;

		public static IEnumerator RunCoroutine(IEnumerator coroutine)
		{
			s_coroutinesToStart.Add(coroutine);
			return coroutine;
		}

		public static void RemoveCoroutine(IEnumerator coroutine)
		{
			// A coroutine still queued is dropped; a started one is stopped on the last behaviour
			// seen.
			if (!s_coroutinesToStart.Remove(coroutine) && s_behaviour != null)
				s_behaviour.StopCoroutine(coroutine);
		}

		public static void AddCallback(float delay, Action action)
		{
			s_callbacks.Add(new ActionHolder(Time.realtimeSinceStartup + delay, action));
		}

		public void Update(MonoBehaviour behaviour)
		{
			s_behaviour = behaviour;

			// Copy then clear, since a started coroutine may queue more; those wait for the next
			// frame.
			var coroutines = s_coroutinesToStart.ToArray();
			s_coroutinesToStart.Clear();
			foreach (var coroutine in coroutines)
				behaviour.StartCoroutine(coroutine);

			var ready = s_callbacks.FindAll(holder => holder.IsReady());
			// Ready holders leave the list before any is called, so a callback that adds one does
			// not change the list mid-walk.
			s_callbacks.RemoveAll(ready.Contains);
			foreach (var holder in ready)
				holder.Call();
		}

		public void OnApplicationQuit()
		{
			s_coroutinesToStart.Clear();
			s_callbacks.Clear();
			s_behaviour = null;
		}
	}
}
