// The Unity player's scene loader, in short: makes objects at paths, fills the null serialized
// fields as the loader would, and binds buttons to the handlers a scene names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Makes "/a/b/c" (missing parts are made empty) and adds the components.
	public static GameObject Make(string _path, params Type[] _types)
	{
		// "/a/b" is trimmed and split to [a, b]. The loop walks or creates each level and leaves
		// go on the last one.
		string[] parts = _path.Trim('/').Split('/');
		Transform parent = null;
		GameObject go = null;
		for (int i = 0; i < parts.Length; i++)
		{
			// Roots are matched by name among Engine.Roots and deeper parts with Transform.Find.
			// The first object with a name is reused, so a repeated Make adds its types to that
			// same object again.
			Transform t = parent == null ? FindRoot(parts[i]) : parent.Find(parts[i]);
			go = t != null ? t.gameObject : new GameObject(parts[i]);
			if (t == null && parent != null)
			{
				go.transform.parent = parent;
				go.transform.localPosition = Vector3.zero;
			}
			parent = go.transform;
		}
		foreach (Type type in _types)
			go.AddComponent(type);
		return go;
	}

	static Transform FindRoot(string _name)
	{
		foreach (GameObject go in Engine.Roots())
			if (go.name == _name)
				return go.transform;
		return null;
	}

	// Fills every null serialized field of every component under _go, as the loader does.
	public static void Fill(GameObject _go)
	{
		foreach (Component c in _go.GetComponents<Component>())
			FillObject(c, c.transform, 0);
		for (int i = 0; i < _go.transform.childCount; i++)
			Fill(_go.transform.GetChild(i).gameObject);
	}

	static void FillObject(object _obj, Transform _owner, int _depth)
	{
		// The loop walks the type and its bases and stops at UnityEngine types, so fields declared
		// by the engine are never filled.
		for (Type t = _obj.GetType(); t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				// A field counts as serialized when it is public or marked SerializeField, and is
				// neither NonSerialized nor readonly.
				if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					continue;
				object v = f.GetValue(_obj);
				// Value-type fields box to non-null and are always kept. Set fields are kept too,
				// except that a plain serializable class value has its own fields filled in turn.
				if (v is UnityEngine.Object ? (UnityEngine.Object)v != null : v != null)
				{
					if (!(v is UnityEngine.Object) && f.FieldType.IsClass && f.FieldType.IsSerializable && f.FieldType != typeof(string) && !(v is IEnumerable))
						FillObject(v, _owner, _depth);
					continue;
				}
				f.SetValue(_obj, Create(f.FieldType, f.Name, _owner, _depth));
			}
		}
	}

	static object Create(Type _type, string _name, Transform _owner, int _depth)
	{
		if (_type == typeof(string))
			return "";
		if (_type.IsArray)
			return Array.CreateInstance(_type.GetElementType(), 0);
		if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(_type);
		if (_type == typeof(GameObject))
			return Child(_owner, _name);
		if (typeof(Component).IsAssignableFrom(_type))
		{
			// Depth counts component fields followed through new children. Past 2, further
			// component fields stay null, which ends chains of scripts referring to scripts.
			if (_type.IsAbstract || _depth > 2)
				return null;
			// For example, a null exSpriteFont field named title gives a child "title" of the
			// owner carrying that component, which is then filled at depth + 1.
			GameObject child = Child(_owner, _name);
			Component c = child.GetComponent(_type) ?? child.AddComponent(_type);
			FillObject(c, child.transform, _depth + 1);
			return c;
		}
		if ((typeof(ScriptableObject).IsAssignableFrom(_type) && _type.Assembly == typeof(Game).Assembly) || _type.IsAbstract || _type.IsInterface || typeof(Delegate).IsAssignableFrom(_type))
			return null;
		if (typeof(UnityEngine.Object).IsAssignableFrom(_type))
		{
			UnityEngine.Object art = (UnityEngine.Object)Activator.CreateInstance(_type);
			art.name = _name;
			return art;
		}
		// Plain classes need a parameterless constructor, and their fields are filled with the
		// same owner and depth as the field holding them.
		if (_type.IsClass && _type.IsSerializable && _type.GetConstructor(Type.EmptyTypes) != null)
		{
			object o = Activator.CreateInstance(_type);
			FillObject(o, _owner, _depth);
			return o;
		}
		return null;
	}

	static GameObject Child(Transform _owner, string _name)
	{
		Transform t = _owner.Find(_name);
		if (t != null)
			return t.gameObject;
		GameObject go = new GameObject(_name);
		go.transform.parent = _owner;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static MethodInfo Handler(Type _type, string _name)
	{
		for (Type t = _type; t != null; t = t.BaseType)
		{
			// Only a method taking one exUIEvent matches. Base types are searched in turn, and
			// null is returned when none declares it.
			MethodInfo m = t.GetMethod(_name, Fields | BindingFlags.DeclaredOnly, null, new Type[] { typeof(exUIEvent) }, null);
			if (m != null)
				return m;
		}
		return null;
	}
}
