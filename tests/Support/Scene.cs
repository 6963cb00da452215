using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the objects a scene or prefab would hold: a script on a named object, its empty reference
/// fields wired to child objects named after the fields, as the editor would have saved them.
/// </summary>
public static class Scene
{
	public static T Add<T>(string name, Component parent = null) where T : Component
	{
		return (T)Add(typeof(T), name, parent == null ? null : parent.gameObject);
	}

	public static Component Add(Type type, string name, GameObject parent, int depth = 2)
	{
		GameObject go = Child(name, parent);
		Component c = go.AddComponent(type);
		if (depth > 0) Wire(c, depth);
		return c;
	}

	public static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>Each empty GameObject, Transform or Component field of a game script gets a child; a picture
	/// gets no address until the script gives it one.</summary>
	public static void Wire(Component c, int depth = 2)
	{
		if (c.GetType().Assembly.GetName().Name != "Game") return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(c) as UnityEngine.Object != null) continue;
			if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(f.Name, c.gameObject));
			else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(f.Name, c.gameObject).transform);
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) {
				Component child = Add(f.FieldType, f.Name, c.gameObject, depth - 1);
				if (child is UIInput) Add<UILabel>("Label", child).text = f.Name;
				if (child is WebImageDisplay) ((WebImageDisplay)child).imageUrl = "";
				f.SetValue(c, child);
			}
		}
	}

	/// <summary>A registered prefab: an asset built from T on an object named after the prefab.</summary>
	public static T Prefab<T>(string name, Action<T> build = null) where T : Component
	{
		T script = null;
		Host.RegisterPrefab(name, () => {
			script = Add<T>(name);
			if (build != null) build(script);
			return script.gameObject;
		});
		return script;
	}
}
