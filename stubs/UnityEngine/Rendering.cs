// Stand-in for Unity's rendering, audio and animation components (no engine here, nothing is drawn): holders that keep what the code sets, plus a pinhole Camera and real texture/mesh storage.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, float> s_globals = new Dictionary<string, float>();
		/// <summary>
		/// Any name gives a shader in this stub: an unknown name creates one and caches it. Unity's
		/// Shader.Find returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name }; return s; }
		public static void SetGlobalFloat(string name, float v) { s_globals[name] = v; }
		public static float GetGlobalFloat(string name) => s_globals.TryGetValue(name, out float f) ? f : 0;
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; m_props = new Dictionary<string, object>(source.m_props); }
		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.m_props = new Dictionary<string, object>(m_props);
			return m;
		}
		T Get<T>(string n, T def) => m_props.TryGetValue(n, out object v) && v is T t ? t : def;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetFloat(string n, float v) { m_props[n] = v; }
		public float GetFloat(string n) => Get(n, 0f);
		public void SetColor(string n, Color v) { m_props[n] = v; }
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetTexture(string n, Texture t) { m_props[n] = t; }
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 v) { m_props[n + "_offset"] = v; }
		public Vector2 GetTextureOffset(string n) => Get(n + "_offset", Vector2.zero);
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width => m_width;
		public int height => m_height;
	}

	// RGBA32 pixels; coordinates outside the texture wrap (Unity's default repeat mode).
	public class Texture2D : Texture
	{
		Color32[] m_px;
		public Texture2D(int width, int height) { m_width = width; m_height = height; m_px = new Color32[width * height]; }
		internal override Object CloneAsset() { Texture2D t = (Texture2D)base.CloneAsset(); t.m_px = (Color32[])m_px.Clone(); return t; }
		int Index(int x, int y) => ((y % m_height + m_height) % m_height) * m_width + (x % m_width + m_width) % m_width;
		public Color GetPixel(int x, int y) => m_px[Index(x, y)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_px[y * m_width + x] = c; }
		public Color[] GetPixels() => Array.ConvertAll(m_px, c => (Color)c);
		public void SetPixels(Color[] c) { for (int i = 0; i < m_px.Length && i < c.Length; i++) m_px[i] = c[i]; }
		public void SetPixels(int x, int y, int w, int h, Color[] c) { for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) m_px[(y + j) * m_width + x + i] = c[j * w + i]; }
		public Color32[] GetPixels32() => (Color32[])m_px.Clone();
		public void SetPixels32(Color32[] c) { Array.Copy(c, m_px, Math.Min(c.Length, m_px.Length)); }
		public void SetPixels32(int x, int y, int w, int h, Color32[] c) { for (int j = 0; j < h; j++) Array.Copy(c, j * w, m_px, (y + j) * m_width + x, w); }
		/// <summary>
		/// The body is empty in this stub because the pixels above are already the stored texture.
		/// In Unity, Apply uploads pending SetPixel(s) changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object { }

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		List<int[]> m_tris = new List<int[]> { new int[0] };
		public Bounds bounds;
		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_tris = new List<int[]>(m_tris);
			return m;
		}
		public int vertexCount => m_vertices.Length;
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])value.Clone(); } }
		public int[] triangles
		{
			get { var l = new List<int>(); foreach (int[] t in m_tris) l.AddRange(t); return l.ToArray(); }
			set { m_tris = new List<int[]> { (int[])value.Clone() }; }
		}
		public int subMeshCount
		{
			get { return m_tris.Count; }
			set { while (m_tris.Count < value) m_tris.Add(new int[0]); if (value >= 1 && m_tris.Count > value) m_tris.RemoveRange(value, m_tris.Count - value); }
		}
		public void SetTriangles(int[] t, int submesh) { if (submesh >= m_tris.Count) subMeshCount = submesh + 1; m_tris[submesh] = (int[])t.Clone(); }
		public void SetTriangles(List<int> t, int submesh) { SetTriangles(t.ToArray(), submesh); }
		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetNormals(List<Vector3> v) { m_normals = v.ToArray(); }
		/// <summary>
		/// Only channels 0 and 1 are stored, and any other channel is ignored without an error.
		/// Unity's SetUVs accepts channels 0 through 7.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_uv = uvs.ToArray(); else if (channel == 1) m_uv2 = uvs.ToArray(); }
		public void Clear() { m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0]; m_tris = new List<int[]> { new int[0] }; bounds = default; }
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = default; return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[m_vertices.Length];
			foreach (int[] t in m_tris)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		[NonSerialized] bool m_own;
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_own = false; } }
		// like Unity, the first read of .mesh gives this filter its own copy
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) { m_mesh = new Mesh(); m_own = true; }
				else if (!m_own) { m_mesh = (Mesh)m_mesh.CloneAsset(); m_own = true; }
				return m_mesh;
			}
			set { m_mesh = value; m_own = true; }
		}
	}

	public class Renderer : Component
	{
		internal bool m_enabled = true;
		Material[] m_materials = new Material[0];
		[NonSerialized] bool m_own;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		// like Unity, the first read of .material(s) gives this renderer its own copies
		void Own()
		{
			if (m_own) return;
			m_own = true;
			for (int i = 0; i < m_materials.Length; i++)
				if (m_materials[i] != null) { Material m = (Material)m_materials[i].CloneAsset(); m.name = m_materials[i].name + " (Instance)"; m_materials[i] = m; }
		}
		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_own = false; }
		}
		public Material[] materials { get { Own(); return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); m_own = true; } }
		public Material material
		{
			get { Own(); return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_own = true; }
		}
		internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = m.bounds;
				Matrix4x4 w = transform.localToWorldMatrix;
				Bounds b = new Bounds(w.MultiplyPoint3x4(lb.min), Vector3.zero);
				for (int i = 0; i < 8; i++) b.Encapsulate(w.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? lb.min.x : lb.max.x, (i & 2) == 0 ? lb.min.y : lb.max.y, (i & 4) == 0 ? lb.min.z : lb.max.z)));
				return b;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		internal override Mesh BoundsMesh => sharedMesh;
	}

	// A pinhole camera: fieldOfView is vertical, the aspect is the screen's.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Cameras)
					if (!c.m_destroyed && c.m_enabled && !c.m_go.m_asset && c.m_go.activeInHierarchy && c.m_go.tag == "MainCamera") return c;
				return null;
			}
		}

		float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * TanHalf * aspect * v.z, (v.y * 2 - 1) * TanHalf * v.z, v.z);
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * TanHalf * aspect) * 0.5f + 0.5f) * Screen.width, (l.y / (z * TanHalf) * 0.5f + 0.5f) * Screen.height, l.z);
		}
	}

	public class Light : Behaviour { }
	public class LensFlare : Behaviour
	{
		public float brightness = 1;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes => m_bytes;
		public string text => Encoding.UTF8.GetString(m_bytes);
		public override string ToString() => text;
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		[NonSerialized] bool m_playing;
		public bool isPlaying => m_playing;
		/// <summary>
		/// Only a flag is set: no clip is played, and isPlaying stays true until Stop or
		/// deactivation. In Unity, a non-looping source stops reporting isPlaying when its clip
		/// ends.
		/// </summary>
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		internal override void OnActivated(bool active) { if (active && playOnAwake && m_enabled) Play(); else if (!active) m_playing = false; }
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1;
		public int layer;
		public bool enabled;
		/// <summary>
		/// The body is empty, so mixing transforms have no effect in this stub. Unity limits the
		/// state to that transform, and to its children when recursive is true.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive = true) { }
	}
	public class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		/// <summary>
		/// Any name gives a state here, because an unknown name creates one on first read. Unity's
		/// indexer returns null for a name with no clip.
		/// </summary>
		public AnimationState this[string name] { get { if (!m_states.TryGetValue(name, out AnimationState s)) m_states[name] = s = new AnimationState { name = name }; return s; } }
		public bool isPlaying { get { foreach (AnimationState s in m_states.Values) if (s.enabled) return true; return false; } }
		/// <summary>
		/// Always returns true in this stub, even for a name with no clip. Unity's Play returns
		/// false when the animation cannot be played.
		/// </summary>
		public bool Play(string name) { this[name].enabled = true; return true; }
		public void Stop() { foreach (AnimationState s in m_states.Values) s.enabled = false; }
	}
	public class Animator : Behaviour
	{
		public float speed = 1;
		[NonSerialized] Dictionary<string, object> m_params = new Dictionary<string, object>();
		public string state { get; private set; }
		T Get<T>(string n) => m_params.TryGetValue(n, out object v) && v is T t ? t : default;
		public void SetBool(string n, bool v) { m_params[n] = v; }
		public bool GetBool(string n) => Get<bool>(n);
		public void SetFloat(string n, float v) { m_params[n] = v; }
		public float GetFloat(string n) => Get<float>(n);
		/// <summary>
		/// The trigger is stored as a plain true and is never reset, because no transitions run
		/// here. Unity consumes a trigger when a transition uses it.
		/// </summary>
		public void SetTrigger(string n) { m_params[n] = true; }
		public void Play(string stateName) { state = stateName; }
	}

	public class LODGroup : Component
	{
		public bool enabled = true;
		public int forcedLOD { get; private set; } = -1;
		public void ForceLOD(int index) { forcedLOD = index; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10, startSpeed = 5, startLifetime = 5;
		public Color startColor = Color.white;
		public bool playOnAwake = true;
		[NonSerialized] bool m_playing;
		public bool isPlaying => m_playing;
		public bool isStopped => !m_playing;
		/// <summary>
		/// The count is 1 while playing and 0 otherwise, because no particles are simulated. Unity
		/// reports the number of live particles.
		/// </summary>
		public int particleCount => m_playing ? 1 : 0;
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_playing = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_playing = false; }
		internal override void OnActivated(bool active) { m_playing = active && playOnAwake; }

		// While playing, colliders overlapping a collider on the particle system's own object are reported to it.
		internal static void CollisionStep()
		{
			foreach (ParticleSystem ps in Engine.Particles.ToArray())
			{
				if (ps.m_destroyed || !ps.m_playing || ps.m_go.m_asset || !ps.m_go.activeInHierarchy) continue;
				var own = new List<Bounds>();
				foreach (Collider c in ps.m_go.GetComponents<Collider>()) if (c.m_enabled) own.Add(c.bounds);
				if (own.Count == 0) continue;
				foreach (Collider c in Engine.Colliders.ToArray())
				{
					if (c.m_destroyed || !c.m_enabled || c.m_go == ps.m_go || c.m_go.m_asset || !c.m_go.activeInHierarchy) continue;
					Bounds b = c.bounds;
					if (own.Exists(o => o.Intersects(b))) Engine.SendMessage(ps.m_go, "OnParticleCollision", c.m_go, true);
					if (ps.m_destroyed || !ps.m_go.activeInHierarchy) break;
				}
			}
		}
	}
}
