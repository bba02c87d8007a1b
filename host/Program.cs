// The start: the Unity player's part. Builds the first scene, runs the frames and takes typed
// commands on standard input (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Start();
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
				break;
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		return 0;
	}

	// Registers the scenes and prefabs and loads the first scene, whose Game object starts the rest.
	public static void Start()
	{
		Scenes.Register();
		Engine.LoadScene("Game");
		Engine.Frame();
	}

	public static void Run(string _line)
	{
		string[] a = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return;
		switch (a[0])
		{
			case "wait":
				Engine.Run(float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "press":
				Press(a[1], a.Length > 2 ? a[2] : null);
				Engine.Frame();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
				Engine.Frame();
				break;
			case "drag":
				Drag(int.Parse(a[1]), int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]));
				break;
			case "pause":
			case "resume":
				Engine.Broadcast("OnApplicationPause", a[0] == "pause");
				Engine.Frame();
				break;
			case "look":
				Look(a.Length > 1 ? a[1] : null);
				break;
			case "board":
				PrintBoard();
				break;
			default:
				Console.WriteLine("unknown command: " + a[0]);
				break;
		}
	}

	// A tap on the button at _path, or on the button the scene bound to the handler of the script
	// at _path; refused, on one line, when a player could not tap it.
	static void Press(string _path, string _handler)
	{
		GameObject go = Find(_path);
		if (go == null)
			throw new Exception("nothing at " + _path);
		exUIControl button = _handler == null ? go.GetComponent<exUIButton>() : null;
		string evt = "onClick";
		if (_handler != null)
			foreach (Binding b in go.GetComponentsInChildren<Binding>(true))
				if (b.target.gameObject == go && b.handler == _handler)
				{
					button = b.GetComponent<exUIControl>();
					evt = b.evt;
				}
		if (button == null)
			throw new Exception("no " + (_handler ?? "button") + " at " + _path);
		string why = !exUIMng.inst.enabled ? "UI input is off" : !button.activeInHierarchy ? "inactive" : !Shown(button.transform) ? "out of view" : null;
		if (why != null)
			Console.WriteLine("not pressed (" + why + "): " + PathOf(button.transform));
		else if (evt == "onClick")
			button.Press();
		else
			button.Send(evt, new exUIEvent());
	}

	// GameObject.Find, where a part "name#n" takes the n-th active child of that name.
	public static GameObject Find(string _path)
	{
		if (!_path.Contains("#"))
			return GameObject.Find(_path);
		Transform cur = null;
		foreach (string part in _path.Trim('/').Split('/'))
		{
			string[] p = part.Split('#');
			int n = p.Length > 1 ? int.Parse(p[1]) : 0;
			List<Transform> kids = new List<Transform>();
			if (cur == null)
				foreach (GameObject root in Engine.Roots())
					kids.Add(root.transform);
			else
				for (int i = 0; i < cur.childCount; i++)
					kids.Add(cur.GetChild(i));
			cur = kids.FindAll(t => t.name == p[0] && t.gameObject.activeSelf).ElementAtOrDefault(n);
			if (cur == null)
				return null;
		}
		return cur.gameObject;
	}

	static void Drag(int _r1, int _c1, int _r2, int _c2)
	{
		Board board = GameStage.inst.board;
		Vector3 from = Camera.main.WorldToScreenPoint(board.GridCenter(_r1, _c1));
		Vector3 to = Camera.main.WorldToScreenPoint(board.GridCenter(_r2, _c2));
		for (int i = 0; i <= 10; i++)
		{
			Input.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
			Engine.Frame();
		}
		Input.SetMouse(to, false);
		Engine.Frame();
	}

	// What the renderer would show: the panels in view and the text of every visible font.
	static void Look(string _path)
	{
		List<string> panels = new List<string>();
		foreach (GameObject root in Engine.Roots())
			foreach (exUIPanel p in root.GetComponentsInChildren<exUIPanel>())
				if (p.gameObject.activeInHierarchy && Shown(p.transform))
					panels.Add(p.name);
		Console.WriteLine("panels: " + string.Join(", ", panels));
		IEnumerable<GameObject> tops = _path == null ? Engine.Roots() : new GameObject[] { Find(_path) };
		if (tops.Contains(null))
			return;
		foreach (GameObject top in tops)
			foreach (exSpriteFont f in top.GetComponentsInChildren<exSpriteFont>())
				if (f.enabled && f.gameObject.activeInHierarchy && !string.IsNullOrEmpty(f.text) && Shown(f.transform))
					Console.WriteLine("  " + PathOf(f.transform) + ": " + f.text);
	}

	// Panels hide by moving out of the world (x or y beyond 1500).
	static bool Shown(Transform _t)
	{
		Vector3 p = _t.position;
		return Mathf.Abs(p.x) < 1500 && Mathf.Abs(p.y) < 1500;
	}

	static string PathOf(Transform _t)
	{
		return _t.parent == null ? "/" + _t.name : PathOf(_t.parent) + "/" + _t.name;
	}

	static void PrintBoard()
	{
		Board board = GameStage.inst.board;
		for (int r = board.maxRow - 1; r >= 0; r--)
		{
			string row = r + ":";
			for (int c = 0; c < board.maxCol; c++)
				row += " " + Cell(board.GetGrid(r, c));
			Console.WriteLine(row);
		}
	}

	static string Cell(Grid _grid)
	{
		string attr = _grid.attr == GridAttr.None ? "" : _grid.attr.ToString().Substring(0, 1).ToLower();
		Item it = _grid.owner;
		if (it == null)
			return (attr + "..").PadRight(5);
		string s = it.isCoin ? "C" + ((Coin)it).level : it.isBlocker ? "B" + (int)((Blocker)it).blockerType : "D";
		if (it.armorType != ArmorType.None)
			s += it.armorType.ToString().Substring(0, 1) + it.armorLevel;
		if (it.iceState != Item.IceState.None)
			s += "i";
		return (attr + s).PadRight(5);
	}
}
