// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): the scene and its frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Stand-in only (not in Unity): runs the scene one frame at a time, as the Unity player would.
	/// </summary>
	public static class Player
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<Component> sComponents = new List<Component>();
		private static readonly List<Object> sDestroyQueue = new List<Object>();
		private static readonly Dictionary<Type, MethodInfo[]> sMethods = new Dictionary<Type, MethodInfo[]>();
		private static readonly string[] sNames = { "Awake", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI", "OnDestroy" };
		private const int cAwake = 0, cStart = 1, cFixedUpdate = 2, cUpdate = 3, cLateUpdate = 4, cOnGUI = 5, cOnDestroy = 6;

		/// <summary>
		/// One frame. line: KeyCode names held this frame and click:&lt;label&gt; tokens, space separated.
		/// </summary>
		public static void Frame(string line)
		{
			Input.setLine_(line);
			run_(cStart);
			run_(cFixedUpdate);
			Physics2D.step_();
			run_(cUpdate);
			run_(cLateUpdate);
			run_(cOnGUI);
			while (sDestroyQueue.Count > 0)
			{
				var obj = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				destroyNow_(obj);
			}
		}

		/// <summary>
		/// Destroys every scene object (with OnDestroy) and clears input.
		/// </summary>
		public static void Reset()
		{
			foreach (var go in sObjects.ToArray()) destroyNow_(go);
			sObjects.Clear();
			sComponents.Clear();
			sDestroyQueue.Clear();
			Input.reset_();
			Random.sRandom = new System.Random(0);
		}

		private static void run_(int phase)
		{
			foreach (var c in sComponents.ToArray())
			{
				if (c.mDestroyed || !c.mAwoken || !c.mGameObject.activeSelf) continue;
				if (phase == cStart)
				{
					if (c.mStarted) continue;
					c.mStarted = true;
				}
				else if (!c.mStarted) continue;
				call_(c, phase);
			}
		}

		private static void call_(Component c, int phase)
		{
			var type = c.GetType();
			if (!sMethods.TryGetValue(type, out var methods))
			{
				methods = sNames.Select(n => find_(type, n)).ToArray();
				sMethods.Add(type, methods);
			}
			if (methods[phase] == null) return;
			try
			{
				methods[phase].Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				// Like Unity: the exception is reported and the other components go on.
				Debug.LogException(e.InnerException);
			}
		}

		// The most-derived declaration wins, private ones included (as Unity calls them).
		private static MethodInfo find_(Type type, string name)
		{
			for (var t = type; t != null && t.Assembly != typeof(Player).Assembly; t = t.BaseType)
			{
				var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}

		internal static void awake_(Component c)
		{
			if (c.mAwoken || c.mDestroyed) return;
			c.mAwoken = true;
			call_(c, cAwake);
		}

		internal static void destroyLater_(Object obj)
		{
			if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj);
		}

		internal static void destroyNow_(Object obj)
		{
			if (obj.mDestroyed) return;
			if (obj is GameObject go)
			{
				destroyComponents_(go.mComponents.ToArray());
				go.mDestroyed = true;
				sObjects.Remove(go);
			}
			else if (obj is Transform t)
			{
				destroyNow_(t.gameObject);
			}
			else if (obj is Component c)
			{
				destroyComponents_(new[] { c });
				c.mGameObject.mComponents.Remove(c);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		private static void destroyComponents_(Component[] list)
		{
			foreach (var c in list)
			{
				if (c.mAwoken && !c.mDestroyed) call_(c, cOnDestroy);
			}
			foreach (var c in list)
			{
				c.mDestroyed = true;
				sComponents.Remove(c);
			}
		}
	}
}
