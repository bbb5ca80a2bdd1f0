// Stand-in for the Unity engine's rendering, audio, input and editor drawing (UnityEngine), which
// no registry serves: plain state that can be read back, with only the members the project's
// scripts call. Nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public int anisoLevel;
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true, bool linear = false)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public Color GetPixel(int x, int y) { return pixels[x + y * width]; }
		public Color32[] GetPixels32() { return System.Array.ConvertAll(pixels, c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { pixels = System.Array.ConvertAll(colors, c => (Color)c); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Apply does nothing here because the pixels already live in the array that GetPixel
		/// reads; Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	public class Renderer : Component
	{
		/// <summary>
		/// The material getter hands back this shared material itself, so edits reach every
		/// renderer that shares it; Unity's getter gives the renderer its own copy.
		/// </summary>
		public Material sharedMaterial;
		/// <summary>The renderer's material, made on first use when there is none.</summary>
		public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material()); } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Camera : Behaviour
	{
		public float near = 0.3f, far = 1000, depth, fieldOfView = 60;
		public int cullingMask = ~0;
		public int pixelWidth = 640, pixelHeight = 480;

		/// <summary>Its settings and its transform's pose become the other camera's.</summary>
		public void CopyFrom(Camera other)
		{
			near = other.near;
			far = other.far;
			depth = other.depth;
			fieldOfView = other.fieldOfView;
			cullingMask = other.cullingMask;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float h = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			var local = new Vector3((position.x / pixelWidth * 2 - 1) * h * pixelWidth / pixelHeight, (position.y / pixelHeight * 2 - 1) * h, 1);
			return new Ray(transform.position, transform.TransformDirection(local));
		}
	}

	public class ParticleEmitter : Component
	{
		public Vector3 localVelocity;
		public float minEmission;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float pitch = 1, volume = 1;
		/// <summary>Stand-in: how often a sound was started.</summary>
		public int plays;
		public void Play() { plays++; }
		public void PlayOneShot(AudioClip clip) { plays++; }
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	/// <summary>Records what is drawn in the frame.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static List<Vector3[]> lines = new List<Vector3[]>();
		public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new[] { from, to }); }
		/// <summary>
		/// Spheres are not recorded here, unlike DrawLine, so Gizmos.lines holds only lines; Unity
		/// draws both.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Records the labels of the frame.</summary>
	public static class GUILayout
	{
		public static List<string> labels = new List<string>();
		public static void Label(string text) { labels.Add(text); }
	}

	public enum KeyCode { None, A, D, G, H, S, W, Keypad0, UpArrow, DownArrow, RightArrow, LeftArrow }

	/// <summary>Reads a device state that the host or a test sets.</summary>
	public static class Input
	{
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		public static bool[] mouseButtons = new bool[3];
		public static Vector3 mousePosition;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
		internal static void EndFrame() { lastKeys = new HashSet<KeyCode>(keys); }
	}
}
