// Example host: plays the engine's part on the stand-ins, driven by the README's commands.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// Thirty frames per game second, so each Frame advances Time.time by this step, and "wait 0.5"
	/// runs Math.Round(0.5 / FRAME) = 15 frames.
	/// </summary>
	private const float FRAME = 1.0f / 30.0f;

	// Builds the scene from nothing and starts it with one frame.
	public static GameObject Load()
	{
		// The scene, played sounds, quit flag and clock are static, so each load resets them or an
		// earlier run's state would show through.
		Object.Scene.Clear();
		AudioSource.Played.Clear();
		Application.HasQuit = false;
		Time.time = 0.0f;
		GameObject game = new("Game");
		// The game is a trigger at y = -5, below the camera's bottom edge at -4, so
		// Physics.Simulate reports each body that falls past that height.
		game.transform.position = new(0.0f, -5.0f, 0.0f);
		game.AddComponent<Collider>().isTrigger = true;
		game.AddComponent<AudioSource>();
		GameLogic logic = game.AddComponent<GameLogic>();
		// Prefabs are never added to Scene, so they are not updated, simulated or listed by look;
		// only Instantiate's copies are.
		logic.Fruits = [Prefab("Apple", "Fruit"), Prefab("Pear", "Fruit")];
		logic.Bads = [Prefab("Bomb", "Bad")];
		logic.GoodClip = new() { name = "good" };
		logic.BadClip = new() { name = "bad" };
		Object.Scene.Add(game);
		game.SendMessage("Start");
		Frame();
		return game;
	}

	private static GameObject Prefab(string a_name, string a_tag)
	{
		GameObject prefab = new(a_name) { tag = a_tag };
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<Collider>();
		return prefab;
	}

	public static void Frame()
	{
		Time.deltaTime = FRAME;
		Time.time += FRAME;
		// Copies of Scene are iterated so handlers can add or destroy objects mid-frame; input is
		// cleared only after OnGUI, so a click or key lasts exactly one frame.
		Object.Scene.ToList().ForEach(o => o.SendMessage("Update"));
		Physics.Simulate(FRAME);
		GUI.Drawn.Clear();
		Object.Scene.ToList().ForEach(o => o.SendMessage("OnGUI"));
		GUI.Click = null;
		Input.Touches.Clear();
		Input.Keys.Clear();
	}

	// A click for the GUI and a touch that begins there, from the top-left.
	public static void Tap(float a_x, float a_y)
	{
		GUI.Click = new(a_x, a_y);
		// Touches count y from the bottom, so a tap at (320, 764) becomes a touch at (320, 196) on
		// the 960-pixel screen.
		Input.Touches.Add(new(new(a_x, Screen.height - a_y), TouchPhase.Began));
		Frame();
	}

	public static void Main()
	{
		GameObject game = Load();
		string line;
		// An empty line splits to one empty word and, like any unknown command, matches no case.
		while (!Application.HasQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split();
			switch (words[0])
			{
			case "tap":
				Tap(float.Parse(words[1]), float.Parse(words[2]));
				break;
			case "key":
				Input.Keys.Add(Enum.Parse<KeyCode>(words[1]));
				Frame();
				break;
			case "wait":
				for (int i = (int)Math.Round(float.Parse(words[1]) / FRAME); i > 0; i--)
				{
					Frame();
				}
				break;
			case "look":
				GUI.Drawn.ForEach(Console.WriteLine);
				Console.WriteLine("sounds: " + string.Join(" ", AudioSource.Played));
				Console.WriteLine("music volume: " + game.GetComponent<AudioSource>().volume);
				// Screen y is flipped back to top-left, so the printed numbers can be fed straight
				// to tap.
				foreach (GameObject item in Object.Scene.Where(o => o.rigidbody != null))
				{
					Vector3 at = Camera.main.WorldToScreenPoint(item.transform.position);
					Console.WriteLine($"{item.tag} at {at.x:0} {Screen.height - at.y:0}");
				}
				break;
			}
		}
		Console.WriteLine(Application.HasQuit ? "The game quit." : "End of input.");
	}
}
