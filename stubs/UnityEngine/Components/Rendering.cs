// Stand-in for UnityEngine's rendering objects (Renderer, Material, Shader, Texture, Font, TextMesh, particles, lines, GUI elements): state only, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _shared = new Material[0];
		int _instTag;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		/// <summary>
		/// This is true whenever the renderer is enabled and its object is active. Unity instead
		/// reports whether some camera actually sees the renderer.
		/// </summary>
		public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// The bounds are a box centred on the transform with lossyScale as its size, not the
		/// mesh's world bounds as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return _shared.Length > 0 ? _shared[0] : null; }
			set { if (_shared.Length == 0) _shared = new Material[1]; else _shared = (Material[])_shared.Clone(); _shared[0] = value; _instTag = 0; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])_shared.Clone(); }
			set { _shared = value == null ? new Material[0] : (Material[])value.Clone(); _instTag = 0; }
		}
		// First access makes an instance copy owned by this renderer, as in Unity.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; _instTag = Owned.Tag(this); }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])_shared.Clone(); }
			set { sharedMaterials = value; _instTag = Owned.Tag(this); }
		}

		void Instance()
		{
			if (_instTag == Owned.Tag(this)) return;
			_instTag = Owned.Tag(this);
			if (_shared.Length == 0) _shared = new Material[] { null };
			Material[] m = new Material[_shared.Length];
			for (int i = 0; i < m.Length; i++)
			{
				m[i] = _shared[i] == null ? new Material() : new Material(_shared[i]);
				m[i].name = (_shared[i] == null ? "Default-Material" : _shared[i].name) + " (Instance)";
			}
			_shared = m;
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class Shader : Object
	{
		public Shader() { }
		/// <summary>
		/// A new shader is returned for any name, unlike Unity, which gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Shader shader;
		public int renderQueue = 2000;

		public Material() { name = "Material"; }
		public Material(Shader shader) { this.shader = shader; name = "Material"; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public bool HasProperty(string propertyName)
		{
			// This checks only properties that have been set on this material. Unity checks the
			// shader's declared properties.
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public Texture() { width = 1; height = 1; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	// A movie plays for duration seconds of unscaled time (the host may set DefaultDuration or duration).
	public class MovieTexture : Texture
	{
		public static float DefaultDuration = 5f;
		float played, startedAt;
		bool running;

		public float duration = DefaultDuration;
		public bool loop;
		public AudioClip audioClip;
		public bool isReadyToPlay { get { return true; } }

		float Elapsed { get { return played + (running ? Time.realtimeSinceStartup - startedAt : 0f); } }

		public bool isPlaying
		{
			get
			{
				if (running && !loop && Elapsed >= duration) { running = false; played = 0f; }
				return running;
			}
		}
		public void Play()
		{
			if (isPlaying) return;
			running = true;
			startedAt = Time.realtimeSinceStartup;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			played = Elapsed;
			running = false;
		}
		public void Stop() { running = false; played = 0f; }
	}

	public class Font : Object
	{
		public Material material;
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float offsetZ;
		public float tabSize = 4f;
		public bool richText = true;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Color color = Color.white;
	}

	[RequireComponent(typeof(ParticleRenderer))]
	public class ParticleEmitter : Component
	{
		List<float> alive = new List<float>();
		int _tag;

		public bool enabled = true;
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public float emitterVelocityScale = 0.05f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		public bool useWorldSpace = true;

		// Particles alive now (those from Emit calls whose energy has not run out).
		public int particleCount
		{
			get
			{
				Own();
				float now = Time.time;
				alive.RemoveAll(t => t <= now);
				return alive.Count;
			}
		}

		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }
		public void Emit(int count)
		{
			Own();
			for (int i = 0; i < count; i++) alive.Add(Time.time + Random.Range(minEnergy, maxEnergy));
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			Own();
			// Only the energy is kept. Position, velocity, size and colour are ignored here,
			// unlike Unity, which spawns a particle with them.
			alive.Add(Time.time + energy);
		}
		public void ClearParticles() { Own(); alive.Clear(); }

		void Own() { if (Owned.Moved(this, ref _tag)) alive = new List<float>(); }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true;

		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[count];
			System.Array.Copy(positions, p, System.Math.Min(count, positions.Length));
			positions = p;
		}
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) throw new System.IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
			positions[index] = position;
		}
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
		public bool autodestruct;
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public Material material;
		public int fontSize;
		public FontStyle fontStyle;
		public float lineSpacing = 1f;
		public bool richText = true;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Vector2 pixelOffset;
		public Color color = Color.white;
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}
}
