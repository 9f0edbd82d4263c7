using System;

namespace ObvaNex
{
	internal static class ActionExtensions
	{
		public static void Call(this Action action)
		{
			if (action != null)
				action();
		}

		public static void Call<T>(this Action<T> action, T param)
		{
			if (action != null)
				action(param);
		}

		/// <summary>
		/// Logs an exception of the action instead of throwing it, as a delayed callback does.
		/// </summary>
		public static void SafeCall(this Action action)
		{
			new ActionHolder(0f, action).Call();
		}
	}
}
