// Stand-in for Steamworks.NET (Valve Steamworks wrapper): Callback<T> and CallResult<T>, answered by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T> : IDisposable, ISteamCallback
	{
		public delegate void DispatchDelegate(T param);
		private event DispatchDelegate m_Func;
		private bool m_bRegistered;

		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

		/// <summary>
		/// bGameServer is ignored in this stub, unlike Steamworks.NET, where it registers the
		/// callback with the game server's dispatch instead of the client's.
		/// </summary>
		public Callback(DispatchDelegate func, bool bGameServer = false) { Register(func); }

		public void Register(DispatchDelegate func)
		{
			if (func == null) throw new ArgumentNullException("func");
			if (m_bRegistered) Unregister();
			m_Func = func;
			SteamDispatch.Callbacks.Add(this);
			m_bRegistered = true;
		}

		public void Unregister()
		{
			SteamDispatch.Callbacks.Remove(this);
			m_bRegistered = false;
		}

		public void Dispose() { Unregister(); }

		void ISteamCallback.Dispatch(object param) { if (param is T && m_Func != null) m_Func((T)param); }
	}

	public sealed class CallResult<T> : IDisposable, ISteamCallResult
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		private event APIDispatchDelegate m_Func;
		private SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

		public SteamAPICall_t Handle { get { return m_hAPICall; } }

		public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T>(func); }

		public CallResult(APIDispatchDelegate func = null) { m_Func = func; }

		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null) m_Func = func;
			if (m_Func == null) throw new Exception("CallResult function was null, you must either set it in the CallResult Constructor or via Set()");
			SteamDispatch.CallResults.Remove(this);
			m_hAPICall = hAPICall;
			if (hAPICall != SteamAPICall_t.Invalid) SteamDispatch.CallResults.Add(this);
		}

		public bool IsActive() { return m_hAPICall != SteamAPICall_t.Invalid; }

		public void Cancel()
		{
			SteamDispatch.CallResults.Remove(this);
			m_hAPICall = SteamAPICall_t.Invalid;
		}

		public void Dispose() { Cancel(); }

		// Delivers the result if this call result waits for that handle; it is then spent, as in Steam.
		bool ISteamCallResult.TryDispatch(SteamAPICall_t handle, object result)
		{
			if (m_hAPICall != handle || !(result is T)) return false;
			m_hAPICall = SteamAPICall_t.Invalid;
			SteamDispatch.CallResults.Remove(this);
			// bIOFailure is always false here, whereas Steamworks.NET passes on the I/O failure
			// that Steam reports for the call.
			if (m_Func != null) m_Func((T)result, false);
			return true;
		}
	}

	internal interface ISteamCallback { void Dispatch(object param); }
	internal interface ISteamCallResult { bool TryDispatch(SteamAPICall_t handle, object result); }

	// The local "Steam client": completed API calls and posted callbacks wait here for SteamAPI.RunCallbacks.
	internal static class SteamDispatch
	{
		internal static readonly List<ISteamCallback> Callbacks = new List<ISteamCallback>();
		internal static readonly List<ISteamCallResult> CallResults = new List<ISteamCallResult>();
		private static readonly List<KeyValuePair<SteamAPICall_t, object>> s_completed = new List<KeyValuePair<SteamAPICall_t, object>>();
		private static readonly List<object> s_posted = new List<object>();
		private static ulong s_nextCall = 1;

		internal static SteamAPICall_t Complete(object result)
		{
			var handle = new SteamAPICall_t(s_nextCall++);
			s_completed.Add(new KeyValuePair<SteamAPICall_t, object>(handle, result));
			return handle;
		}

		internal static void Post(object callback) { s_posted.Add(callback); }

		internal static void Run()
		{
			var completed = s_completed.ToArray();
			s_completed.Clear();
			foreach (var c in completed)
				foreach (ISteamCallResult cr in CallResults.ToArray())
					if (cr.TryDispatch(c.Key, c.Value)) break;
			var posted = s_posted.ToArray();
			s_posted.Clear();
			foreach (object p in posted)
				foreach (ISteamCallback cb in Callbacks.ToArray())
					cb.Dispatch(p);
		}

		internal static void Clear()
		{
			Callbacks.Clear();
			CallResults.Clear();
			s_completed.Clear();
			s_posted.Clear();
		}
	}
}
