// A button setting of a scene or prefab: when the object wakes, its control's event calls the
// handler (void OnX(exUIEvent)) on the target script. Being a component, it is copied with the
// prefab and points at the copy's script.
using UnityEngine;

public class Binding : MonoBehaviour
{
	public MonoBehaviour target;
	public string handler;
	public string evt;

	void Awake()
	{
		System.Reflection.MethodInfo m = Scene.Handler(target.GetType(), handler);
		GetComponent<exUIControl>().AddEventListener(evt, (exUIEvent e) => m.Invoke(target, new object[] { e }));
	}
}
