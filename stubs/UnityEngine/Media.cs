// Stand-in for the Unity engine: rendering, audio, animation, screen and quality settings as plain
// state (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; color = source.color; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material instance;
		/// <summary>This renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get { if (instance == null) { instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial); sharedMaterial = instance; } return instance; }
			set { instance = value; sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPositions(Vector3[] points) { for (int i = 0; i < Math.Min(points.Length, positions.Length); i++) positions[i] = points[i]; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];
		/// <summary>A copy of the mesh's vertices, as Unity hands out; set it to change the mesh.</summary>
		public Vector3[] vertices { get { return (Vector3[])points.Clone(); } set { points = (Vector3[])value.Clone(); } }
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public void Clear() { points = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		/// <summary>
		/// Does nothing, unlike Unity, which recomputes the mesh bounds from its vertices.
		/// </summary>
		public void RecalculateBounds() { }
		/// <summary>
		/// Does nothing, so normals stay as last assigned, unlike Unity, which computes them from
		/// the triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, unlike Unity, whose getter first duplicates a shared
		/// mesh so edits stay on this filter.
		/// </summary>
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		/// <summary>
		/// Takes the first tagged object with a Camera, enabled or not; Unity's Camera.main
		/// considers only enabled cameras.
		/// </summary>
		public static Camera main { get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
	}

	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		/// <summary>A blank placeholder clip of the given length.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float level = 1f;
		public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
		public float pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
		public bool loop, mute, playOnAwake;
		public AudioRolloffMode rolloffMode;
		[NonSerialized] bool playing, paused;
		[NonSerialized] float position;
		internal static readonly List<AudioSource> all = new List<AudioSource>();

		public AudioSource() { all.Add(this); }
		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = clip == null ? 0 : Mathf.Clamp(value, 0, clip.length); } }
		public void Play() { playing = true; paused = false; }
		public void Stop() { playing = false; paused = false; position = 0; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }

		/// <summary>Playing sources advance with real (unscaled) time; at the clip's end they loop or stop.</summary>
		internal static void Advance(float dt)
		{
			all.RemoveAll(a => a.destroyed);
			foreach (AudioSource a in all)
			{
				if (!a.isPlaying || a.clip == null || !a.gameObject.activeInHierarchy) continue;
				a.position += dt * Math.Abs(a.pitch);
				if (a.position < a.clip.length) continue;
				if (a.loop && a.clip.length > 0) a.position %= a.clip.length;
				else a.Stop();
			}
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		/// <summary>
		/// Fixed at 1280 by 720 unless the host writes them; Unity reports the real screen or
		/// window size.
		/// </summary>
		public static int width = 1280, height = 720;
	}
	public static class QualitySettings { public static int antiAliasing; }
}
