/*
 * Generic pool that keeps prebuilt objects in a linked list. The constructor fills it with count
 * objects from the supplied factory. Request takes from the front, and Return pushes back onto the
 * front.
 */
using UnityEngine;

public class ObjectPool<T> where T : class {

	private System.Collections.Generic.LinkedList<T> objects = new System.Collections.Generic.LinkedList<T>();
	private ObjectConstructor constructor;

	public ObjectPool (ObjectConstructor constructor, int count) {
		this.constructor = constructor;
		for (int i = 0; i < count; i++) {
			AddElement();
		}
	}

	public int Count {
		get {
			return objects.Count;
		}
	}

	private void AddElement () {
		objects.AddLast(constructor());
	}

	/// <summary>
	/// Returned objects go to the front, so the most recently returned one is handed out next.
	/// </summary>
	public void Return (T obj) {
		objects.AddFirst(obj);
	}

	/// <summary>
	/// Never calls the constructor; once the pool is empty it yields null until something is
	/// returned.
	/// </summary>
	public T Request () {
		var node = objects.First;
		if (node != null) {
			objects.RemoveFirst();
			return node.Value;
		}
		else {
			return null;
		}
	}

	public delegate T ObjectConstructor ();
}
