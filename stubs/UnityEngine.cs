// Stand-in for the Unity engine: only the members that GameLogic and the example host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public static List<GameObject> Scene = new();
		public string name;

		/// <summary>
		/// Removes a GameObject from Scene at once, whereas Unity waits until the end of the frame;
		/// a component passed here is not removed, unlike in Unity.
		/// </summary>
		public static void Destroy(Object a_object) => Scene.Remove(a_object as GameObject);

		// A copy of a prefab: name, tag and a new component of each type.
		public static Object Instantiate(Object a_original)
		{
			GameObject original = (GameObject)a_original;
			GameObject copy = new(original.name) { tag = original.tag };
			original.Components.ForEach(c => copy.AddComponent(c.GetType()));
			Scene.Add(copy);
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag;
		public Transform transform = new();
		public List<Component> Components = new();

		public GameObject(string a_name) => name = a_name;
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		// Adds what [RequireComponent] names first.
		public Component AddComponent(Type a_type)
		{
			// Required components are added even when already present, whereas Unity adds only
			// missing ones.
			a_type.GetCustomAttributes<RequireComponent>().ToList().ForEach(r => AddComponent(r.type));
			Component component = (Component)Activator.CreateInstance(a_type);
			component.gameObject = this;
			Components.Add(component);
			return component;
		}

		// Calls the named method, public or private, on each component that has it.
		public void SendMessage(string a_method, object a_value = null)
		{
			foreach (Component component in Components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(a_method,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { a_value });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public AudioSource audio => GetComponent<AudioSource>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component;

	public class Transform
	{
		public Vector3 position;
	}

	// AddForce and AddTorque act for one physics step of 0.02 s on a mass of 1.
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;

		public void AddForce(float a_x, float a_y, float a_z) => velocity += 0.02f * new Vector3(a_x, a_y, a_z);
		public void AddTorque(Vector3 a_torque) => angularVelocity += 0.02f * a_torque;
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class AudioSource : Component
	{
		public static List<string> Played = new();
		public float volume = 1.0f;

		/// <summary>
		/// Only records the clip's name; Unity plays the clip from a temporary object at the
		/// position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip a_clip, Vector3 a_position) => Played.Add(a_clip.name);
	}

	public class Font : Object;

	public class Texture : Object;

	public class AudioClip : Object;

	public class RequireComponent(Type a_type) : Attribute
	{
		public Type type = a_type;
	}

	public static class Physics
	{
		// Gravity moves each body; one falling through a trigger's height enters it.
		public static void Simulate(float a_step)
		{
			GameObject[] triggers = Object.Scene.Where(o => o.GetComponent<Collider>()?.isTrigger == true).ToArray();
			foreach (GameObject body in Object.Scene.ToArray().Where(o => o.rigidbody != null))
			{
				float from_y = body.transform.position.y;
				body.rigidbody.velocity.y -= 9.81f * a_step;
				body.transform.position += a_step * body.rigidbody.velocity;
				foreach (GameObject trigger in triggers)
				{
					float y = trigger.transform.position.y;
					if (from_y > y && body.transform.position.y <= y)
					{
						trigger.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
					}
				}
			}
		}

		// Hits the first body within 1 unit of the ray.
		public static bool Raycast(Ray a_ray, out RaycastHit a_hit)
		{
			a_hit = new();
			foreach (GameObject body in Object.Scene.Where(o => o.rigidbody != null))
			{
				Vector3 off = body.transform.position + -1.0f * a_ray.origin;
				Vector3 d = a_ray.direction;
				off += -(off.x * d.x + off.y * d.y + off.z * d.z) * d;
				if (off.x * off.x + off.y * off.y + off.z * off.z <= 1.0f)
				{
					a_hit.rigidbody = body.rigidbody;
					return true;
				}
			}
			return false;
		}
	}

	// Looks along z at x from -10 to 10, the screen's bottom at y = -4.
	public class Camera
	{
		public static Camera main = new();

		private static float scale => Screen.width / 20.0f;

		public Ray ScreenPointToRay(Vector2 a_position)
			=> new(new(a_position.x / scale - 10.0f, a_position.y / scale - 4.0f, -10.0f), new(0.0f, 0.0f, 1.0f));
		public Vector3 WorldToScreenPoint(Vector3 a_position)
			=> new((a_position.x + 10.0f) * scale, (a_position.y + 4.0f) * scale, a_position.z + 10.0f);
	}

	public static class Screen
	{
		public static int width = 640, height = 960;
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	// Set by the host for one frame.
	public static class Input
	{
		public static List<Touch> Touches = new();
		public static List<KeyCode> Keys = new();

		public static int touchCount => Touches.Count;
		public static Touch GetTouch(int a_index) => Touches[a_index];
		public static bool GetKey(KeyCode a_key) => Keys.Contains(a_key);
	}

	public static class Application
	{
		public static bool HasQuit;

		/// <summary>
		/// Only sets the flag the host loop checks, whereas Unity's Quit ends the player.
		/// </summary>
		public static void Quit() => HasQuit = true;
	}

	// Each call adds one line to what this OnGUI pass drew.
	public static class GUI
	{
		public static List<string> Drawn = new();
		// The host's click this frame; a button that takes it uses it up.
		public static Vector2? Click;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new();
		public static Color contentColor;

		public static void DrawTextureWithTexCoords(Rect a_position, Texture a_image, Rect a_tex_coords)
			=> Drawn.Add("image " + a_tex_coords + " at " + a_position + " turned " + matrix.angle.ToString("0.###"));

		public static void Label(Rect a_position, string a_text) => Drawn.Add("label " + a_text + " at " + a_position);

		/// <summary>
		/// The style is ignored here, whereas Unity draws the button with it.
		/// </summary>
		public static bool Button(Rect a_position, string a_text, GUIStyle a_style)
		{
			Drawn.Add("button at " + a_position);
			if (Click.HasValue && a_position.Contains(Click.Value))
			{
				Click = null;
				return true;
			}
			return false;
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// The pivot is ignored and only the angle adds up, whereas Unity rotates the GUI matrix
		/// about that point.
		/// </summary>
		public static void RotateAroundPivot(float a_angle, Vector2 a_pivot) => GUI.matrix.angle += a_angle;
	}

	// Holds only a rotation, in degrees; identity is none.
	public record struct Matrix4x4(float angle)
	{
		public static readonly Matrix4x4 identity;
	}

	public class GUISkin
	{
		public Font font;
		public GUIStyle label = new();
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
	}

	public enum TextAnchor
	{
		MiddleCenter
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static readonly Color white = new(1.0f, 1.0f, 1.0f, 1.0f);
	}

	public static class Mathf
	{
		public static float Sin(float a_f) => (float)Math.Sin(a_f);
		public static float Cos(float a_f) => (float)Math.Cos(a_f);
	}

	public static class Random
	{
		private static System.Random generator = new();

		public static int Range(int a_min, int a_max) => generator.Next(a_min, a_max);
		public static float Range(float a_min, float a_max) => a_min + (float)generator.NextDouble() * (a_max - a_min);

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1.0f, 1.0f), angle = Range(0.0f, 6.2831855f), r = (float)Math.Sqrt(1.0f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
	}

	public record struct Vector2(float x, float y);

	public record struct Vector3(float x, float y, float z)
	{
		public static readonly Vector3 zero;

		public static Vector3 operator +(Vector3 a_a, Vector3 a_b) => new(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z);
		public static Vector3 operator *(float a_f, Vector3 a_v) => new(a_f * a_v.x, a_f * a_v.y, a_f * a_v.z);
	}

	public record struct Rect(float x, float y, float width, float height)
	{
		public Vector2 center => new(x + 0.5f * width, y + 0.5f * height);
		public bool Contains(Vector2 a_point) => a_point.x >= x && a_point.x < x + width && a_point.y >= y && a_point.y < y + height;
		public override string ToString() => $"({x:0.###}, {y:0.###}, {width:0.###}, {height:0.###})";
	}

	public record struct Touch(Vector2 position, TouchPhase phase);

	public enum TouchPhase
	{
		Began
	}

	public enum KeyCode
	{
		Escape
	}

	public record struct Ray(Vector3 origin, Vector3 direction);

	public struct RaycastHit
	{
		public Rigidbody rigidbody;
	}
}
