// Stand-in for the Unity engine (not a rebuild): maths, time, input set by the host, touch rays onto
// box colliders, application services, logging and on-screen text, as the scripts in src/ call them.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0f, 1f);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (float)Math.Sqrt((a - b).sqrMagnitude);
		}
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) { return min + value * (max - min); }
		/// <summary>The upper end excluded.</summary>
		public static int Range(int min, int max) { return generator.Next(min, max); }
		public static float value { get { return generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }
	}

	public static class Time
	{
		/// <summary>
		/// Time advances only with Player.frame at a fixed 60 frames a second, unlike Unity's
		/// clock, which follows real frame times.
		/// </summary>
		public static float time { get { return Player.frame / 60f; } }
		public static float deltaTime { get { return 1 / 60f; } }
	}

	public struct AccelerationEvent
	{
		public Vector3 acceleration;
		public float deltaTime;
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum KeyCode { A }

	/// <summary>Set by the host: the finger (mouse button 0), a key let go, the accelerometer events of
	/// the next frame and the orientation.</summary>
	public static class Input
	{
		public static bool touching;
		public static KeyCode? keyReleased;
		public static Vector3 mousePosition { get; set; }
		public static AccelerationEvent[] accelerationEvents { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }
		static bool held, wasHeld;

		/// <summary>
		/// The button number is ignored: every mouse button reads the one finger.
		/// </summary>
		public static bool GetMouseButton(int button) { return held; }
		public static bool GetMouseButtonDown(int button) { return held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return !held && wasHeld; }
		public static bool GetKeyUp(KeyCode key) { return keyReleased == key; }

		internal static void Begin()
		{
			wasHeld = held;
			held = touching;
		}

		internal static void End()
		{
			keyReleased = null;
			accelerationEvents = new AccelerationEvent[0];
		}

		internal static void Reset()
		{
			touching = held = wasHeld = false;
			mousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Portrait;
			End();
		}
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType(typeof(Camera)) as Camera; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			// The ray is just the screen point; unlike Unity, no camera projection or direction is
			// applied.
			return new Ray { origin = position };
		}
	}

	public class Collider : Behaviour { }

	/// <summary>A box in screen units around its object's localPosition + center; a smaller z is nearer.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center, size;
	}

	public static class Physics
	{
		/// <summary>
		/// Instead of casting through 3D space, this picks, among enabled active boxes holding the
		/// point in x and y, the one whose centre z is lowest.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			Vector3 p = ray.origin;
			hit = new RaycastHit
			{
				collider = Player.Components.OfType<BoxCollider>()
					.Where(b => b.enabled && b.gameObject.activeInHierarchy)
					.Select(b => new { b, c = b.transform.localPosition + b.center })
					.Where(o => Math.Abs(p.x - o.c.x) <= o.b.size.x / 2 && Math.Abs(p.y - o.c.y) <= o.b.size.y / 2)
					.OrderBy(o => o.c.z).Select(o => o.b).FirstOrDefault()
			};
			return hit.collider != null;
		}
	}

	[Flags]
	public enum UserAuthorization { WebCam = 1, Microphone = 2 }

	public class AsyncOperation { }

	public class WaitForEndOfFrame { }

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Application
	{
		/// <summary>A folder that the host names.</summary>
		public static string persistentDataPath { get; set; }

		/// <summary>Prints the address; opens nothing.</summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("open: " + url);
		}

		/// <summary>Granted.</summary>
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			return new AsyncOperation();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("error: " + message); }
	}

	public static class GL
	{
		/// <summary>How many plugin events were issued.</summary>
		public static int issued;

		public static void IssuePluginEvent(int eventID) { issued++; }
	}

	public struct Rect
	{
		/// <summary>
		/// All arguments are dropped, unlike Unity's Rect, which keeps them.
		/// </summary>
		public Rect(float x, float y, float width, float height) { }
	}

	public static class GUI
	{
		/// <summary>
		/// Nothing is drawn and the position is ignored; the text is collected in Player.labels.
		/// </summary>
		public static void Label(Rect position, string text) { Player.labels.Add(text); }
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class Material : Object { }

	public enum WrapMode { Default, Once, Loop, ClampForever }

	public enum FFTWindow { BlackmanHarris }
}
