// Stand-in for Unity's scene objects: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform and CanvasGroup. Every GameObject has a RectTransform, and Destroy acts at
// once.
namespace UnityEngine
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Only the bool conversion treats a destroyed object as missing; o == null stays false for it
	/// here, unlike Unity, which overloads == for this.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		public string name;

		/// <summary>False for null and for a destroyed object.</summary>
		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		public static void Destroy(Object o)
		{
			if (o != null)
				o.OnDestroy();
		}

		/// <summary>
		/// Destroying a component only marks it: it is never taken out of its GameObject's list, so
		/// GetComponent keeps returning it, whereas Unity removes it.
		/// </summary>
		internal virtual void OnDestroy()
		{
			destroyed = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			AddComponent(typeof(RectTransform));
			Engine.objects.Add(this);
			if (components != null)
				foreach (var type in components)
					AddComponent(type);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && components.Count > 0)
				return transform;
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (var component in components)
				if (component is T)
					return component as T;
			return null;
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name)
		{
			foreach (var o in Engine.objects)
				if (o.name == name && o.activeInHierarchy)
					return o;
			return null;
		}

		internal override void OnDestroy()
		{
			if (destroyed)
				return;
			base.OnDestroy();
			for (int i = transform.childCount - 1; i >= 0; i--)
				Destroy(transform.GetChild(i).gameObject);
			transform.SetParent(null, false);
			foreach (var component in components)
				component.destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine.owner == this)
				routine.done = true;
		}

		public void StopAllCoroutines()
		{
			Engine.StopAll(this);
		}
	}

	public class Transform : Component
	{
		private readonly List<Transform> children = new List<Transform>();
		public Vector3 position;

		public Transform parent { get; private set; }

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// worldPositionStays is ignored and position never changes, whereas Unity keeps the world
		/// position when it is true.
		/// </summary>
		public void SetParent(Transform value, bool worldPositionStays)
		{
			if (parent != null)
				parent.children.Remove(this);
			parent = value;
			if (value != null)
				value.children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			parent.children.Remove(this);
			parent.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			parent.children.Remove(this);
			parent.children.Add(this);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>The size from the parent's size, the anchors and sizeDelta; position is left out.</summary>
		public Rect rect
		{
			get
			{
				var size = sizeDelta;
				var parentRect = parent as RectTransform;
				if (parentRect != null)
				{
					var area = parentRect.rect;
					size.x += area.width * (anchorMax.x - anchorMin.x);
					size.y += area.height * (anchorMax.y - anchorMin.y);
				}
				return new Rect(0, 0, size.x, size.y);
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
	}
}
