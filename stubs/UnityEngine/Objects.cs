// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): objects and components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { HideInHierarchy = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		internal bool mDestroyed;
		private string mName = "";
		internal virtual Object nameHolder_() => this;
		public string name { get => nameHolder_().mName; set => nameHolder_().mName = value; }
		public HideFlags hideFlags { get; set; }

		// A destroyed object compares equal to null and converts to false, as in Unity.
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.mDestroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj) { if (obj) Player.destroyLater_(obj); }
		public static void DestroyImmediate(Object obj) { if (obj) Player.destroyNow_(obj); }
		/// <summary>
		/// Does nothing; Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		// The prefabs that Resources.Load gives are empty GameObjects: a copy is a new, empty one in the scene.
		public static GameObject Instantiate(GameObject original) => new GameObject(original.name + "(Clone)");

		/// <summary>
		/// Searches only live components on active GameObjects, so asking for GameObject gives an
		/// empty array; Unity finds GameObjects too.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Player.sComponents.Where(c => !c.mDestroyed && c.gameObject.activeSelf).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		private bool mActive = true;
		public Transform transform { get; }
		public int layer { get; set; }
		public bool activeSelf => mActive;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform();
			transform.mGameObject = this;
			mComponents.Add(transform);
			if (inScene) Player.sObjects.Add(this);
		}

		/// <summary>
		/// Only activation does anything here: it wakes components not yet awoken. Unity also calls
		/// OnEnable and OnDisable, which this stub never calls.
		/// </summary>
		public void SetActive(bool value)
		{
			if (mActive == value) return;
			mActive = value;
			if (value)
			{
				foreach (var c in mComponents.ToArray()) Player.awake_(c);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			Player.sComponents.Add(c);
			if (mActive) Player.awake_(c);
			return c;
		}

		public Component GetComponent(Type type) => mComponents.FirstOrDefault(c => !c.mDestroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken, mStarted;
		internal override Object nameHolder_() => mGameObject;
		public GameObject gameObject => mGameObject;
		public Transform transform => mGameObject.transform;
		public T GetComponent<T>() => mGameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}
}
