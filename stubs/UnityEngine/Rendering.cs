// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter, Mesh and Gizmos (engine not rebuilt): nothing is
// drawn; the values are kept for the scripts that read them.
namespace UnityEngine {
	public partial class Renderer : Component {
		bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public Material material, sharedMaterial;
		Material[] mats;
		public Material[] materials { get { return mats ?? (material != null ? new[] { material } : new Material[0]); } set { mats = value; material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public bool isVisible { get { return enabledValue && gameObject.activeInHierarchy; } }
		public bool castShadows, receiveShadows;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public partial class MeshRenderer : Renderer {}

	public partial class MeshFilter : Component {
		public Mesh mesh, sharedMesh;
	}

	public partial class Mesh : Object {
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public Vector4[] tangents = new Vector4[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public int subMeshCount = 1;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
		public void RecalculateBounds() {
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() {}
		public void SetTriangles(int[] t, int submesh) { triangles = t; }
		public int[] GetTriangles(int submesh) { return triangles; }
		public void MarkDynamic() {}
		public void Optimize() {}
	}

	public static partial class Gizmos {
		public static Color color;
		public static Matrix4x4 matrix;
		public static void DrawWireCube(Vector3 center, Vector3 size) {}
		public static void DrawCube(Vector3 center, Vector3 size) {}
		public static void DrawLine(Vector3 from, Vector3 to) {}
	}
}
