// Stand-in for Unity's camera, resources, player prefs, sound, particles, text and renderers
// (UnityEngine), which cannot run here. Sound, particles and drawing are kept as state only; each
// sound played writes one log line naming the clip and its container.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking down the z axis.</summary>
	public class Camera : Behaviour
	{
		float? fixedAspect;

		public float orthographicSize = 5;
		public Color backgroundColor;

		public static Camera main { get { return (Camera)Host.FindAll(typeof(Camera)).FirstOrDefault(c => c.tag == "MainCamera"); } }

		public float aspect
		{
			get { return fixedAspect ?? (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		public void ResetAspect() { fixedAspect = null; }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string name, string text)
		{
			this.name = name;
			this.text = text;
		}
	}

	/// <summary>Reads TextAssets from the Resources folder beside the build output.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();

		static TextAsset Asset(string file)
		{
			TextAsset asset;
			if (!loaded.TryGetValue(file, out asset))
				loaded[file] = asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
			return asset;
		}

		public static Object Load(string path)
		{
			string file = Path.Combine(Host.ResourcesPath, path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			string found = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file));
			return found == null ? null : Asset(found);
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Host.ResourcesPath, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(Asset).ToArray();
		}

		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Keys kept in a file whose path the host sets, written on each change.</summary>
	public static class PlayerPrefs
	{
		internal static string path = "playerprefs.txt";
		internal static Dictionary<string, string> values;

		static Dictionary<string, string> Values()
		{
			if (values == null) {
				values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
			}
			return values;
		}

		static void Set(string key, string value)
		{
			Values()[key] = value;
			Save();
		}

		static string Get(string key) { string v; return Values().TryGetValue(key, out v) ? v : null; }

		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { float v; return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value.Replace("\n", " ")); }

		public static void DeleteAll()
		{
			Values().Clear();
			Save();
		}

		public static void Save() { File.WriteAllLines(path, Values().Select(p => p.Key + "\t" + p.Value)); }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A blank placeholder clip: a name and a length, no samples.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		static readonly List<KeyValuePair<AudioSource, AudioClip>> played = new List<KeyValuePair<AudioSource, AudioClip>>();
		float start = -1, oneShotUntil = -1;

		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public int priority = 128;

		public bool isPlaying
		{
			get { return go.activeInHierarchy && enabled && (start >= 0 && clip != null && (loop || Time.time < start + clip.length) || Time.time < oneShotUntil); }
		}

		public void Play() { PlayDelayed(0); }

		public void PlayDelayed(float delay)
		{
			if (Start(clip)) start = Time.time + delay;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (Start(oneShot)) oneShotUntil = Mathf.Max(oneShotUntil, Time.time + oneShot.length);
		}

		public void Stop() { start = oneShotUntil = -1; }

		bool Start(AudioClip c)
		{
			if (c == null || !enabled || !go.activeInHierarchy) return false;
			played.Add(new KeyValuePair<AudioSource, AudioClip>(this, c));
			return true;
		}

		/// <summary>At the end of the frame, once the scripts have put each new source in its container.</summary>
		internal static void Flush()
		{
			foreach (var p in played) {
				Transform container = p.Key.transform.parent ?? p.Key.transform;
				Host.Log("Sound: " + p.Value.name + " (" + (p.Key ? container.name : "destroyed") + ")");
			}
			played.Clear();
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public int particleCount { get; private set; }

		public void Emit(int count) { particleCount += count; }
		public void Clear() { particleCount = 0; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Vector2 mainTextureScale = Vector2.one;

		/// <summary>A blank placeholder material.</summary>
		public Material(string name) { this.name = name; }

		public Material(Material source) : this(source.name)
		{
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			mainTextureScale = source.mainTextureScale;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color c) { colors[propertyName] = c; }
	}

	public class Renderer : Component
	{
		bool ownMaterial;

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;

		/// <summary>The renderer's own copy of its material, made on first access.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
				ownMaterial = true;
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = true;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Count) SetVertexCount(index + 1);
			positions[index] = position;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Animator : Behaviour
	{
		internal string state;

		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
	}

	public static class QualitySettings
	{
		static int level = 3;

		public static int vSyncCount = 1;
		public static int antiAliasing;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class GUI
	{
		/// <summary>True in the OnGUI of the frame the mouse is released inside the rectangle.</summary>
		public static bool Button(Rect position, string text)
		{
			return Input.guiClick.HasValue && position.Contains(Input.guiClick.Value);
		}
	}
}
