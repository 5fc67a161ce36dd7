// Stand-in for the Unity engine (not a rebuild): game objects, components, behaviours and the
// messages between them, as the scripts in src/ use them. Player.cs drives their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's objects for the scripts; unlike Unity, which runs Awake as soon as
	/// AddComponent adds an active behaviour, Refresh here runs Awake, OnEnable and OnDisable only
	/// after Player has played a frame.
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		public static Object FindObjectOfType(Type type)
		{
			return Player.Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public string name;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			Player.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name)
		{
			return Player.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Player.Refresh();
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Player.Refresh();
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (GameObject child in Player.objects.Where(o => o.transform.parent == transform).ToList())
				child.SetActiveRecursively(value);
			SetActive(value);
		}

		/// <summary>Calls the named method, public or not, on every behaviour of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				bool found;
				Player.Invoke(behaviour, methodName, value, out found);
				received |= found;
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
		public Collider collider { get { return gameObject.GetComponent<Collider>(); } }

		public void SendMessage(string methodName, object value = null)
		{
			gameObject.SendMessage(methodName, value);
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles;
		public Transform parent;
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; Player.Refresh(); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		public void StartCoroutine(IEnumerator routine)
		{
			Player.StartRoutine(this, routine, null);
		}

		public void StartCoroutine(string methodName, object value = null)
		{
			Player.StartRoutine(this, Player.Invoke(this, methodName, value) as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Player.routines.RemoveAll(r => r.owner == this && r.name == methodName);
		}
	}

	public class PropertyAttribute : Attribute { }

	public class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}

	/// <summary>
	/// The type is ignored here: AddComponent does not add it, unlike Unity, which adds the
	/// required component along with this one.
	/// </summary>
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
