/*
 * The start. Unity is the host that calls this code and no scene file is written, so this class
 * does the host's part: it registers a builder for each scene the code loads, loads the first one,
 * runs frames and reads commands, one a line, from standard input or from the file named as its
 * argument (see README.md).
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Start();
		using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In) {
			string line;
			while ((line = input.ReadLine()) != null) {
				if (!Execute(line.Trim()))
					return 0;
			}
		}
		Engine.Quit();
		return 0;
	}

	// Registers the scenes and loads the first one.
	public static void Start()
	{
		Engine.RegisterScene("Loader", BuildLoader);
		Engine.RegisterScene("Menu", () => {});
		Engine.RegisterScene("Game", () => {});
		Engine.LoadScene("Loader");
		Engine.Step();
	}

	// The first scene: the game's singletons, kept across scenes, then the scene the loader is asked for.
	static void BuildLoader()
	{
		Camera camera = new GameObject("Loader Camera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.gameObject.tag = "MainCamera";
		if (DataManager.Instance == null) {
			Device.InitDeviceData();
			Keep<DataManager>("DataManager");
			Keep<MainTimer>("MainTimer");
			Keep<GSManager>("GSManager");
			Keep<SessionManager>("SessionManager");
			Keep<SocialManager>("SocialManager");
			Keep<NewsManager>("NewsManager");
			Keep<AdManager>("AdManager");
			Keep<GameSoundManager>("SoundManager");
			MusicManager music = Keep<MusicManager>("MusicManager", typeof(AudioSource));
			music.musics = new[] { new MusicManager.MusicItem { name = "Level Complete", sound = Resources.Load<AudioClip>("Music/Level Complete") } };
		}
		SceneManager.LoadScene(SceneManager.GetSceneNameToLoad() ?? "Menu");
	}

	// A root object with the component, kept across scenes.
	static T Keep<T>(string name, params Type[] others) where T : Component
	{
		GameObject go = new GameObject(name, others);
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go.AddComponent<T>();
	}

	// Runs one command line; false after quit.
	public static bool Execute(string line)
	{
		string[] a = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return true;
		switch (a[0]) {
		case "tap":
			Vector2 p;
			if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p.x)
			    && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out p.y)) {
				Touch(p, p, 1);
			} else if (a.Length >= 2) {
				string name = line.Substring(line.IndexOf(' ') + 1).Trim();
				GameObject go = Engine.ActiveObjects().Find(o => o.name == name);
				Collider c = go ? go.GetComponent<Collider>() : null;
				Collider2D c2 = go ? go.GetComponent<Collider2D>() : null;
				if ((c == null && c2 == null) || Camera.main == null) {
					Console.WriteLine("tap: no active object with a collider named " + name);
				} else {
					p = Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : c2.bounds.center);
					Touch(p, p, 1);
				}
			}
			return true;
		case "swipe":
			float[] v = new float[4];
			for (int i = 0; i < 4; i++)
				if (a.Length != 5 || !float.TryParse(a[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) {
					Console.WriteLine("swipe: needs X1 Y1 X2 Y2");
					return true;
				}
			Touch(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), 6);
			return true;
		case "back":
			EventManager.PhysicalBackButtonPressed();
			Engine.Step();
			return true;
		case "wait":
			float s;
			if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
				Engine.Run(s);
			else
				Console.WriteLine("wait: needs seconds");
			return true;
		case "dump":
			Console.WriteLine("--- screen");
			foreach (GameObject go in Engine.ActiveObjects()) {
				if ((go.hideFlags & HideFlags.HideInHierarchy) != 0)
					continue;
				string path = go.name;
				for (Transform t = go.transform.parent; t != null; t = t.parent)
					path = t.name + "/" + path;
				TMPro.TextMeshPro text = go.GetComponent<TMPro.TextMeshPro>();
				Console.WriteLine(text != null && text.enabled ? path + ": " + text.text : path);
			}
			Console.WriteLine("---");
			return true;
		case "quit":
			Engine.Quit();
			return false;
		default:
			Console.WriteLine("Unknown command: " + line);
			return true;
		}
	}

	// A touch down at one screen point that moves to the other over some frames, then lifts.
	static void Touch(Vector2 from, Vector2 to, int frames)
	{
		EasyTouch.HostTouchStart(from);
		Engine.Step();
		for (int i = 1; i <= frames; i++) {
			EasyTouch.HostTouchMove(Vector2.Lerp(from, to, (float)i / frames));
			Engine.Step();
		}
		EasyTouch.HostTouchEnd(to);
		Engine.Step();
	}
}
