/*
 * Builds, once in Start, a mesh of short coloured bands lining the tunnel made by the
 * TunnelGenerator on Tunnel. GenerateLights walks down from y = 20, sampling that generator's
 * colour, centre and radius, and emits two rings 10 apart for each lit band. It then writes UVs
 * and indices only for the bands actually emitted, and GenerateMesh attaches the result. It reads
 * TunnelGenerator's arrays, so that component's Start must run first.
 */
using UnityEngine;

public class TunnelLightsGenerator : MonoBehaviour {

	public GameObject Tunnel;
	public Material Material;


	float ring_offset = 20;
	float ring_height = 10;
	float ring_spacing = 90;
	public float AddLighting = 200;

	TunnelGenerator _TunnelGenerator;
	int ring_count;
	int ring_segment_count;

	Vector3[] vertices;
	Vector2[] uvs;
	Color32[] colours;
	int[] indices;

	int next_v;
	int next_uv;
	int next_c;
	int next_index;


	void GenerateLights() {
		

		float y = ring_offset;
		float step = Mathf.PI * 2 / (ring_segment_count - 1);
		float offset = 0;

		float chamber_radius = 200;
		if (_TunnelGenerator.Mode == 2) chamber_radius = 20;

		int NumRings = 0;

		// A skipped step moves y down 10; a band moves it 100 (10 band plus 90 spacing), so lit
		// bands sit one default RingHeight apart.
		for (int ring = 0;ring < ring_count;ring++) {


			Color32 colour = _TunnelGenerator.GetTunnelSegmentColour(y);
			Vector3 center = _TunnelGenerator.GetTunnelSegmenCentre(y);
			Vector3 next_center = _TunnelGenerator.GetTunnelSegmenCentre(y - ring_height);
			// Radii are pulled in by 1.5 so the band sits just inside the tunnel wall.
			float outer_radius = _TunnelGenerator.GetTunnelSegmenRadius(y) - 1.5f;
			float inner_radius = _TunnelGenerator.GetTunnelSegmenRadius(y - ring_height) - 1.5f;
			
			// Skipped when wider than twice RingRadius, as chambers are, or when all three
			// channels fall below chamber_radius, here a colour threshold: 200, or 20 in Mode 2.
			if (outer_radius > _TunnelGenerator.RingRadius * 2 || (colour.r < chamber_radius && colour.g < chamber_radius && colour.b < chamber_radius)) { /// no light
				y -= ring_height;
				continue;
			} 

				// Brightens with a clamp: r = 128 plus 200 gives 328, stored as 255.
				colour.r = (byte)((colour.r + AddLighting) > 255 ? 255 : colour.r + AddLighting);
				colour.g = (byte)((colour.g + AddLighting) > 255 ? 255 : colour.g + AddLighting);
				colour.b = (byte)((colour.b + AddLighting) > 255 ? 255 : colour.b + AddLighting);

				NumRings ++;
				
				offset = 0;
				
				for (int segment = 0; segment < ring_segment_count;segment++) {
					float x = outer_radius * Mathf.Sin(offset) + center.x;
					float z = outer_radius * Mathf.Cos(offset) + center.z;
					vertices[next_v++] = new Vector3(x,y,z);
					colours[next_c++] = new Color32(colour.r,colour.g,colour.b,colour.a);
					offset += step;
				}


				y -= ring_height;
				offset = 0;

				for (int segment = 0; segment < ring_segment_count;segment++) {
					float x = inner_radius * Mathf.Sin(offset) + next_center.x;
					float z = inner_radius * Mathf.Cos(offset) + next_center.z;
					vertices[next_v++] = new Vector3(x,y,z);
					colours[next_c++] = new Color32(colour.r,colour.g,colour.b,colour.a);
					offset += step;
				}
			
			y -= ring_spacing;
		}
		
		float u;
		float uv_width;

		for (int ring = 0;ring < NumRings;ring++) {
			u = 0;
			uv_width = 1;
			for (int segment = 0; segment < ring_segment_count;segment++) {
				uvs[next_uv] = new Vector2(u,0);
				next_uv++;
				u += uv_width;
			}
	
			u = 0;
			for (int segment = 0; segment < ring_segment_count;segment++) {
				uvs[next_uv] = new Vector2(u,1); 
				next_uv++;
				u += uv_width;
			}
		}

		int index = 0;
		
		for (int ring = 0;ring < NumRings;ring++) {
			for (int segment = 0; segment < ring_segment_count - 1; segment++) {
				
				indices[next_index] = index;
				next_index++;
				indices[next_index] = index + 1;
				next_index++;
				indices[next_index] = index + 1 + ring_segment_count;
				next_index++;
				indices[next_index] = index;
				next_index++;
				indices[next_index] = index + 1 + ring_segment_count;
				next_index++;
				indices[next_index] = index + ring_segment_count;
				next_index++;
				index ++;
			}
			// The inner loop advanced index by ring_segment_count-1; adding ring_segment_count+1
			// skips the band's second ring and lands on the next band's first vertex.
			index += ring_segment_count + 1;
		}

	}
	
	void GenerateMesh() {
		
		Mesh mesh = new Mesh();
		mesh.name = "tunnel_lights";
		

		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = indices;
		mesh.colors32 = colours;
		
		
		MeshFilter mf = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		mf.mesh = mesh;
		
		MeshRenderer mr = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		mr.material = Material;
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;
	}
	// Use this for initialization
	void Start () {

		_TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();
		ring_segment_count = _TunnelGenerator.RingSementCount;
		ring_count = _TunnelGenerator.RingCount;

		// Sized for a band at every ring; unused tail vertices stay zero and unused index slots
		// form degenerate triangles on vertex 0.
		int total_vertices = ring_segment_count * ring_count * 2;
		int total_indices = (ring_segment_count - 1) * ring_count * 6;
		
		vertices = new Vector3[total_vertices];
		uvs = new Vector2[total_vertices];
		colours = new Color32[total_vertices];
		indices = new int[total_indices]; 
		
		next_v = 0;
		next_uv = 0;
		next_c = 0;
		next_index = 0;
		
		GenerateLights();
		GenerateMesh();
	}
}
