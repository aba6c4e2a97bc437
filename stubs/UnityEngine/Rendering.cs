// Stand-in for the game engine's rendering and audio types (UnityEngine, UnityEngine.Rendering):
// they keep their data; nothing is drawn or heard.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine
{
	public class Material : Object
	{
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv;
		public int[] triangles;
		public Color32[] colors32;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; uv = null; triangles = null; colors32 = null; }
		/// <summary>
		/// Does nothing in this stub, where Unity recomputes the mesh's normals from its vertices
		/// and triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Component
	{
		public Material material;
		public bool receiveShadows;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode;
	}

	public class Light : Behaviour
	{
		public Color color;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
