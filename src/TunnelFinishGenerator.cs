/*
 * Builds the finish-line band once in Start from the tunnel's ring size and count, placed at the
 * finish line found by the obstacle generator. It fills vertex, UV, colour and index arrays sized
 * up front, then wraps them in a mesh with its own filter and renderer. GenerateLights writes
 * through the next_ counters, so Start must size the arrays and reset the counters before calling
 * it.
 */
using UnityEngine;

public class TunnelFinishGenerator : MonoBehaviour
{
	public GameObject Tunnel;
	public GameObject Obstacles;
	public Material Material;

	private float ring_height = 100.0f;
	private float ring_radius;
	private int ring_segment_count;
	private float ring_offset;

	private TunnelGenerator _TunnelGenerator;
	private ObstacleGenerator _ObstacleGenerator;

	private Vector3[] vertices;
	private Vector2[] uvs;
	private Color32[] colours;
	private int[] indices;

	private int next_v = 0;
	private int next_uv = 0;
	private int next_c = 0;
	private int next_index = 0;

	private void GenerateLights()
	{
		float next_y = ring_offset;
		// Dividing by count minus one puts the last vertex at 2π, on top of the first, so the UV
		// seam gets its own vertex.
		float angle_step = (Mathf.PI * 2.0f) / (ring_segment_count-1);
		float angle = 0.0f;

		// Two stacked bands of two rings each, and the second band's top ring repeats the first
		// band's bottom ring at the same height.
		for ( int j=0 ; j<2 ; j++ )
		{
			Color32 col = _TunnelGenerator.GetTunnelSegmentColour(next_y);
			Vector3 pos1 = _TunnelGenerator.GetTunnelSegmenCentre(next_y);
			Vector3 pos2 = _TunnelGenerator.GetTunnelSegmenCentre(next_y - ring_height);
			float radx = _TunnelGenerator.GetTunnelSegmenRadius(next_y, true);
			float rad1 = ring_radius;
			float rad2 = ring_radius;

			angle = 0.0f;
			for ( int i=0 ; i<ring_segment_count ; i++ )
			{
				float x = rad1 * Mathf.Sin(angle) + pos1.x;
				float z = rad2 * Mathf.Cos(angle) + pos1.z;

				vertices[next_v++] = new Vector3(x, next_y, z);
				// Grey, with alpha taken from the tunnel colour at the band's top.
				colours[next_c++] = new Color32(128,128,128, col.a);

				angle += angle_step;
			}

			next_y -= ring_height;
			angle = 0.0f;
			for ( int i=0 ; i<ring_segment_count ; i++ )
			{
				float x = rad1 * Mathf.Sin(angle) + pos2.x;
				float z = rad2 * Mathf.Cos(angle) + pos2.z;

				vertices[next_v++] = new Vector3(x, next_y, z);
				colours[next_c++] = new Color32(128,128,128, col.a);

				angle += angle_step;
			}
		}

		float x_step = 0.0f;
		for ( int j=0 ; j<2 ; j++ )
		{
			// U runs from 0 to 8 around each ring, and v runs from 0 at the top ring to 4 at the
			// bottom.
			float uv_step = 8.0f / (ring_segment_count-1);
			x_step = 0.0f;
			for ( int i=0 ; i<ring_segment_count ; i++ )
			{
				uvs[next_uv++] = new Vector2(x_step, 0.0f);
				x_step += uv_step;
			}

			x_step = 0.0f;
			for ( int i=0 ; i<ring_segment_count ; i++ )
			{
				uvs[next_uv++] = new Vector2(x_step, 4.0f);
				x_step += uv_step;
			}
		}

		int first = 0;
		for ( int sqr=0 ; sqr<2 ; sqr++ )
		{
			// Each quad between ring vertices i and i+1 becomes two triangles with the vertices
			// below at +ring_segment_count.
			for ( int i=0 ; i<(ring_segment_count-1) ; i++ )
			{
				indices[next_index++] = first + 0;
				indices[next_index++] = first + 1;
				indices[next_index++] = first + 1 + ring_segment_count;
				indices[next_index++] = first + 0;
				indices[next_index++] = first + 1 + ring_segment_count;
				indices[next_index++] = first + 0 + ring_segment_count;
				first++;
			}
			// After the loop first is n-1, so adding n+1 skips the band's lower ring and lands on
			// 2n, the next band's top ring.
			first += ring_segment_count+1 ;
		}
	}

	private void GenerateMesh()
	{
		Mesh mesh = new Mesh();
		mesh.name = "tunnel_finish";
		mesh.Clear();

		// Vertices are set before triangles so Unity can check the indices against the vertex
		// count.
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = indices;
		mesh.colors32 = colours;

		MeshFilter meshfilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		meshfilter.mesh = mesh;

		MeshRenderer mr = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		mr.material = Material;
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;
	}

	private void Start()
	{
		_TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();
		_ObstacleGenerator = Obstacles.GetComponent<ObstacleGenerator>();

		ring_segment_count = _TunnelGenerator.RingSementCount;
		ring_radius = _TunnelGenerator.RingRadius-0.5f;
		// The finish ring index times the ring height gives a negative y, from which the band is
		// built downwards.
		ring_offset = -_ObstacleGenerator.FindFinishLine() * _TunnelGenerator.RingHeight;

		// For 16 segments, 4 rings of 16 give 64 vertices, and 2 bands of 15 quads at 6 indices
		// give 180 indices.
		int l_vert_count = ring_segment_count * 2 * 2;
		int l_index_count = (ring_segment_count-1) * 6 * 2;
		vertices = new Vector3[l_vert_count];
		uvs = new Vector2[l_vert_count];
		colours = new Color32[l_vert_count];
		indices = new int[l_index_count];

		next_v = 0;
		next_uv = 0;
		next_c = 0;
		next_index = 0;

		GenerateLights();
		GenerateMesh();
	}
}
