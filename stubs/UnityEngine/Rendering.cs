// Stand-in for the Unity engine: what draws (renderers, meshes, materials, textures). Nothing is
// drawn here; they keep what the scripts set and give it back.
using System.Collections.Generic;

namespace UnityEngine
{
	// a blank texture is 4x4, as the engine's plain white one
	public class Texture : Object
	{
		public int width { get; internal set; } = 4;
		public int height { get; internal set; } = 4;
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	// nothing is drawn here, so what a texture reads from the screen stays blank
	public class Texture2D : Texture
	{
		public Texture2D() {}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY) {}
		public void Apply() {}
	}

	public class RenderTexture : Texture
	{
		// the texture that rendering and ReadPixels use, null for the screen
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		int _renderQueue = -1;

		internal Material() {}

		public Material(Shader shader) {
			this.shader = shader;
		}

		public Material(Material source) {
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		// the shader's queue until one of its own is set
		public int renderQueue {
			get { return _renderQueue >= 0 ? _renderQueue : (shader != null ? shader.renderQueue : Shader.GEOMETRY_QUEUE); }
			set { _renderQueue = value; }
		}
		public Color color { get { return get("_Color", Color.white); } set { _properties["_Color"] = value; } }
		public Texture mainTexture { get { return get<Texture>("_MainTex", null); } set { _properties["_MainTex"] = value; } }

		public void SetTexture(string propertyName, Texture texture) { _properties[propertyName] = texture; }
		public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }

		public void CopyPropertiesFromMaterial(Material mat) {
			shader = mat.shader;
			_renderQueue = mat._renderQueue;
			foreach (KeyValuePair<string, object> p in mat._properties) _properties[p.Key] = p.Value;
		}

		T get<T>(string key, T fallback) {
			object v;
			return _properties.TryGetValue(key, out v) ? (T)v : fallback;
		}
	}

	public struct BoneWeight
	{
	}

	public class Mesh : Object
	{
		readonly List<int[]> _triangles = new List<int[]> { new int[0] };

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public int vertexCount { get { return vertices.Length; } }
		// no blend shapes come with a mesh made here
		public int blendShapeCount { get { return 0; } }

		public int subMeshCount {
			get { return _triangles.Count; }
			set {
				while (_triangles.Count < value) _triangles.Add(new int[0]);
				if (_triangles.Count > value) _triangles.RemoveRange(value, _triangles.Count - value);
			}
		}

		public void MarkDynamic() {}
		// empties the vertex data and every submesh's triangles
		public void Clear() {
			vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0];
			uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; boneWeights = new BoneWeight[0];
			for (int i = 0; i < _triangles.Count; i++) _triangles[i] = new int[0];
		}
		public int[] GetTriangles(int submesh) { return (int[])_triangles[submesh].Clone(); }
		public void SetTriangles(int[] triangles, int submesh) { _triangles[submesh] = (int[])triangles.Clone(); }

		internal Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices) {
					min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
					max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

		// the object's own mesh: a copy of the shared one, made on first use
		public Mesh mesh {
			get {
				if (_mesh == null) _mesh = new Mesh { name = name };
				return _mesh;
			}
		}
	}

	public class Renderer : Component
	{
		Material[] _sharedMaterials = new Material[0];
		bool _instanced;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }

		public Material sharedMaterial {
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set { _sharedMaterials = new Material[] { value }; _instanced = false; }
		}

		// the renderer's own copies of its materials, made on first use
		public Material[] materials {
			get {
				if (!_instanced) {
					for (int i = 0; i < _sharedMaterials.Length; i++) {
						if (_sharedMaterials[i] != null) _sharedMaterials[i] = new Material(_sharedMaterials[i]) { name = _sharedMaterials[i].name + " (Instance)" };
					}
					_instanced = true;
				}
				return (Material[])_sharedMaterials.Clone();
			}
			set { _sharedMaterials = (Material[])value.Clone(); _instanced = true; }
		}

		public Material material {
			get {
				if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[] { new Material() };
				Material[] m = materials;
				return m[0];
			}
			set { materials = new Material[] { value }; }
		}

		// the world box around the object's mesh
		public Bounds bounds {
			get {
				MeshFilter f = gameObject.GetComponent<MeshFilter>();
				SkinnedMeshRenderer s = this as SkinnedMeshRenderer;
				Mesh mesh = s != null ? s.sharedMesh : (f != null ? f.sharedMesh : null);
				Bounds b = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				return new Bounds(transform.localToWorldMatrix.MultiplyPoint3x4(b.center), Vector3.Scale(b.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> _blendShapeWeights = new Dictionary<int, float>();

		// serialised, as the engine keeps it: a placeholder renderer holds a blank mesh
		[SerializeField] Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		public void SetBlendShapeWeight(int index, float value) { _blendShapeWeights[index] = value; }
	}
}
