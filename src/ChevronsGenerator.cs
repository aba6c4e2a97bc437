/*
 * Builds one static mesh of lit quads that follow the tunnel's path, one quad per ring, reading
 * centres, radii and colours from the sibling TunnelGenerator. Start sizes the arrays from the
 * tunnel's ring counts. GenerateChevrons fills vertices, colours, UVs and indices through the
 * shared next_* cursors, and GenerateMesh hands them to new MeshFilter and MeshRenderer
 * components. Each quad spans two neighbouring ring segments and moves one segment further round
 * per ring, so successive quads wind around the wall.
 */
using UnityEngine;

public class ChevronsGenerator : MonoBehaviour {

	public GameObject Tunnel;
	public Material Material;
	public float AddLighting = 200.0f;
	TunnelGenerator _TunnelGenerator;



	int ring_count;
	int ring_segment_count;
	
	float ring_offset = 20.0f;
	float ring_height = 10.0f;
	float ring_spacing = 90.0f;
	
	Vector3[] vertices ;
	Vector2[] uvs;
	Color32[] colours;
	int[] indices;
	
	int next_v = 0;
	int next_uv = 0;
	int next_c = 0;
	int next_index = 0;


    private void GenerateChevrons()
	{
		Color32 colour;
		Vector3 centre;
		Vector3 centre2;

		float length = ring_offset;
		// Step per segment, with one full turn spread over ring_segment_count - 1 steps, e.g. 17
		// segments give 2π/16; ring_segment_count must exceed 1.
		float angle = Mathf.PI*2.0f / (ring_segment_count -1) ;

		float a = 0;

		int segment = 0;
			for (int i = 0; i < ring_count; i++)
			{
				colour = _TunnelGenerator.GetTunnelSegmentColour(length);
			centre = _TunnelGenerator.GetTunnelSegmenCentre(length);
			centre2 = _TunnelGenerator.GetTunnelSegmenCentre(length - ring_height);
				float r = _TunnelGenerator.GetTunnelSegmenRadius(length, true  );
            float r2 = _TunnelGenerator.GetTunnelSegmenRadius(length - ring_height, true);
            // Pulls both edges 1.5 units inside the tunnel radius.
            r -= 1.5f;
			r2 -= 1.5f;

            // Brightens each channel by AddLighting and clamps at 255; with the default 200, a
            // channel of 40 becomes 240 and 100 becomes 255.
            colour .r= colour.r + AddLighting > 255 ? (byte)255 : (byte) (colour.r + AddLighting);
			colour .g= colour.g + AddLighting > 255 ? (byte)255 : (byte) (colour.g + AddLighting);
			colour .b= colour.b + AddLighting > 255 ? (byte)255 : (byte) (colour.b + AddLighting);
				
				a = segment * angle;
				
				// Two vertices per edge, at the current segment angle and at the next one.
				for (int k = 0; k < 2; k++)
				{
					float x = r * Mathf.Sin(a) + centre.x;
                float z = r * Mathf.Cos(a)  + centre.z;

                vertices[next_v++] = new Vector3(x, length, z);

					colours[next_c++] = new Color32(colour.r, colour.g, colour.b, colour.a);
					






                a += angle;

				}
			
			// The bottom edge sits 50 units below the top edge.
			length -= 50;

			
			a = segment * angle;
                for (int k = 0; k < 2; k++)
                {
                    float x = r2 * Mathf.Sin(a) + centre2.x;
					float z = r2 * Mathf.Cos(a)  + centre2.z;
					vertices[next_v++] = new Vector3(x, length, z);
					colours[next_c++] = new Color32(colour.r, colour.g, colour.b, colour.a);

                    a += angle;
				}

			segment++;
            // Subtracting ring_height - 50, that is -40, moves back up 40. After the spacing step
            // the next ring's top edge ends up ring_height + ring_spacing, 100 units, below this
            // one.
            length -= (ring_height-50);             // rising/falling
			// Wraps the segment index after one full turn of angle, so the winding restarts.
			if (segment >= ring_segment_count -1)
			{
				segment = 0;
			}
				length -= ring_spacing;
            
			}
		// do the UVs
			for (int i = 0; i < ring_count ; i++)
			{
			// Every quad gets the same UVs: the top edge at v 0, the bottom edge at v 1.
			uvs[next_uv++] = new Vector2(0, 0.0f);
			uvs[next_uv++] = new Vector2(1, 0.0f);
			
			uvs[next_uv++] = new Vector2(0, 1);
			uvs[next_uv++] = new Vector2(1, 1);
	
			}

		
			// Within each quad the vertices run top-left, top-right, bottom-left, bottom-right,
			// giving triangles (0,1,3) and (0,3,2). idx then advances by 4 to the next quad; the
			// inner k loop runs once.
			int idx = 0;
			for (int i = 0; i < ring_count; i++)
			{
				for (int k = 0; k < 1; k++)
				{
					indices[next_index++] = idx;
					indices[next_index++] = idx + 1;
					indices[next_index++] = idx + 1 + 2;
					indices[next_index++] = idx;
					indices[next_index++] = idx + 1 + 2;
					indices[next_index++] = idx + 2;
					idx++;
				}
				
				idx += 3;
			}


    
    }

	private void GenerateMesh()
	{


        Mesh mesh = new Mesh();
		mesh.name = "tunnel_chevrons";
		mesh.Clear ();
		
		mesh.vertices = vertices; 
		mesh.uv = uvs;
		// Vertices are assigned before triangles because Unity checks the indices against the
		// current vertex count.
		mesh.triangles = indices;
		mesh.colors32 = colours;
		
		MeshFilter mf = (MeshFilter) this.gameObject.AddComponent(typeof(MeshFilter));
		mf.mesh = mesh;
		
		MeshRenderer mr = (MeshRenderer) this.gameObject.AddComponent(typeof(MeshRenderer));
		mr.material = Material;
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;		

	}

    
	// Use this for initialization
	void Start () {
		
		_TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();
		
		ring_segment_count = _TunnelGenerator.RingSementCount;
		ring_count = _TunnelGenerator.RingCount;
		
		// Four vertices and six indices (two triangles) per ring; these sizes must match exactly
		// what GenerateChevrons writes.
		int vertex_count = ring_count * 4;
		int index_count = ring_count * 6;
		
		vertices = new Vector3[vertex_count];

         uvs = new Vector2[vertex_count];
		colours = new Color32[vertex_count];
		
		indices = new int[index_count];


		// Cursors reset so GenerateChevrons writes from the start of each array.
		next_v = 0;
		next_uv = 0;
		next_c = 0;
		next_index = 0;

		// GenerateMesh reads the arrays, so it must run after GenerateChevrons has filled them.
		GenerateChevrons();
    	GenerateMesh();

        
	}
	

	
}
