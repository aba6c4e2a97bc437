/*
 * Builds a procedural tunnel mesh once in Start. The tunnel is a stack of rings running down
 * negative y, each a circle of vertices. Each ring's centre sways on sine bends, and its radius
 * follows a per-Mode table plus periodic eightfold chambers. GenerateTunnel fills shared vertex,
 * UV, colour and index arrays through write cursors, then GenerateMesh hands them to a new Mesh.
 * The public getters interpolate between the two rings around a given y using these arrays, so
 * they work only after Start.
 */
using UnityEngine;

public class TunnelGenerator : MonoBehaviour {

		public Material Material;
	

		/// <summary>
		/// Per-vertex arrays of RingCount*RingSementCount entries; ring r starts at index
		/// r*RingSementCount, which is how the getters find a ring's first vertex.
		/// </summary>
		Vector3[] vertices;
		Vector2[] uvs;
		Color32[] colours;
		int[] indices;



		/// <summary>
		/// Write cursors, reset in Start and never rewound, so each fill can run only once per
		/// allocation.
		/// </summary>
		int next_v;
		int next_uv;
		int next_c;
		int next_index;

		/// <summary>
		/// Selects the radius profile, the colour fill and the max_radius entry; values outside 0–9
		/// fill no colours, leaving them all zero.
		/// </summary>
		public int Mode = 2;
		

		public int RingCount = 1000;
		/// <summary>
		/// Vertices per ring, at least 2 since angles step by 2π/(RingSementCount-1); the last
		/// vertex lands at 2π on top of the first, so the seam gets its own UV column.
		/// </summary>
		public int RingSementCount = 9;

		public float RingRadius = 50;
		public float RingHeight = 100;
		/// <summary>
		/// Every ChamberDistance-th ring (5, 10, 15 and so on with the default) has its base radius
		/// scaled by 8 in GenerateTunnel.
		/// </summary>
		public int ChamberDistance = 5;

	    public float _BendX;
	    public float _BendZ;
		public float _BendXRadius = 50;
		public float _BendZRadius = 10;
		public Light _TunnelLightPrefab;

		Vector3[] track_center;
		float[]   track_radius;

		byte[] track_colours = { 255,0,0,255,  0,255,0,255, 0,0,255,255, 
			255,0,255,255, 0,255,255,255, 255,255,0,255, 255,0,255,255,
			255,64,64,255,  64,255,64,255, 64,64,255,255, 
			255,64,255,255, 64,255,255,255, 255,255,64,255, 255,64,255,255 };

		/// <summary>
		/// Colour tables read by GenerateColoursFromTable in groups of four bytes: red, green,
		/// blue, then how many rings the colour lasts; they loop when exhausted.
		/// </summary>
		byte[] section_types1 = {
			0,0,128,1,	0,0,255,1,	0,0,128,1,
			0,128,0,1, 	0,255,0,1,	0,128,0,1,
			128,0,0,1,	255,0,0,1,	128,0,0,1,
			128,128,0,1,255,255,0,1,128,128,0,1,
			0,128,128,1,0,255,255,1,0,128,128,1,
			128,0,128,1,255,0,255,1,128,0,128,1 };
		byte[] section_types2 = {
			0,0,128,1,	0,0,0,1,	0,0,255,1,	0,0,0,1,
			0,0,128,1,	0,0,0,1,
			0,128,0,1,	0,0,0,1,	0,255,0,1,	0,0,0,1,	0,128,0,1,
			0,0,0,1,
			128,0,0,1,	0,0,0,1,	255,0,0,1,	0,0,0,1,	128,0,0,1,
			0,0,0,1,
			128,128,0,1,0,0,0,1,	255,255,0,1,0,0,0,1,128,128,0,1,
			0,0,0,1,
			0,128,128,1,0,0,0,1,	0,255,255,1,0,0,0,1, 0,128,128,1,
			0,0,0,1,
			128,0,128,1,0,0,0,1,	255,0,255,1,0,0,0,1, 128,0,128,1,
			0,0,0,1 };
		byte[] section_types3 = { // more stripes
			0,0,255,1, 0,0,0,1, 0,0,255,1, 0,0,0,1,
			0,0,255,1, 0,0,0,1, 0,0,255,1, 0,0,0,1,
			150,150,255,1, 0,0,0,1, 150,150,255,1, 0,0,0,1,
			150,150,255,1, 0,0,0,1,
			100,200,255,1, 64,64,128, 1, 0,0,128, 1, 255,128,255, 1
			};
		byte[] section_types4 = {  // rainbow
			143,0,255,1, 255,127,0,1, 255,0,0,1,
			0,0,0,1, 143,0,255,1, 0,0,0,1,
			143,0,255,1, 0,0,0,1, 143,0,255,1, 0,0,0,1,
			143,0,255,1, 0,0,0,1, 255,127,0,1, 0,0,0,1,
			255,127,0,1, 0,0,0,1, 255,127,0,1, 0,0,0,1,
			255,127,0,1, 0,0,0,1, 255,0,0,1, 0,0,0,1,
			255,0,0,1, 0,0,0,1, 255,0,0,1, 0,0,0,1, 
			255,0,0,1, 0,0,0,1}; 
		byte[] section_types5 = {
			255,0,0,1, 0,0,0,1, 255,127,0,1, 0,0,0,1, 255,255,0,1, 0,0,0,1,
			0,255,0,1, 0,0,0,1, 0,0,255,1, 0,0,0,1, 75,0,130,1, 0,0,0,1,
			143,0,255,1, 0,0,0,1,
			255,0,0,1, 255,127,0,1, 255,255,0,1, 0,255,0,1, 0,0,255,1, 75,0,130,1,
			143,0,255,1
			}; 
		byte[] section_types6 = {
			159,0,255,1, 0,0,0,1, 159,0,255,1, 0,0,0,1, 
			159,0,255,1, 0,0,0,1, 159,0,255,1, 0,0,0,1,
			159,0,255,1, 0,0,0,1, 159,0,255,1, 75,0,130,1,
			0,0,255,1, 0,0,128,1, 0,0,255,1, 0,0,128,1,
			0,0,255,1}; 
		byte[] section_types7 = {
			0,0,0,1,128,255,128,1, 0,0,0,1,
			128,255,128,1, 0,0,0,1, 128,255,128,1,
			0,0,0,1, 255,0,0,1, 0,0,0,1,
			255,0,0,1, 0,0,0,1, 255,0,0,1, 0,0,0,1,
			0,0,255,1, 0,0,0,1, 0,0,255,1, 0,0,0,1,
			0,0,255,1}; 
		byte[] section_types8 = {
			0,0,0,1,255,0,0,1, 0,0,0,1,
			128,0,64,1, 0,0,0,1,
			255,150,0,1, 255,100,0,1, 0,0,0,1,
			128,0,0,1, 255,0,0,1,
			255,200,0,1, 0,0,0,1,
			255,128,0,1, 128,0,0,1, 255,0,0,1,
			0,0,0,1,
			255,100,0,1, 255,150,0,1, 0,0,0,1,
			255,0,0,1, 0,0,0,1, 255,0,0,1, 0,0,0,1,
			255,0,0,1, 0,0,0,1, 255,0,0,1, 0,0,0,1,
			255,0,0,1,0,0,0,1, 255,0,0,1, 255,0,255,1}; 

		byte[] section_types9 = {
			0,0,100,1,
			0,200,155,1,
			0,0,100,2,
			0,200,155,2}; 
		/// <summary>
		/// Radius tables read by GenerateTunnel in pairs: an offset added to RingRadius, then a
		/// ring count cast to byte; they loop when exhausted.
		/// </summary>
		float[] section_radius1 = {0,20,20,1}; 
		float[] section_radius2 = {0,16,20,3};
		float[] section_radius3 = {0,20,20,1,  0, 1,20,2,  0,1,20,3,  0,1}; 
		float[] section_radius4 = {0,10,50,1};  
		float[] section_radius5 = {0,8,50,2};  
		float[] section_radius6 = {0,10,10,2,  0,10,20,2,  0,10,30,2,0,10,40,2};
		float[] section_radius7 = {10,1,0,1, 10,1,0,1, 10,1,0,1, 20,3,0,10,30,5,0,10}; 
		float[] section_radius8 = {0,20,50,4,0,10,25,4};  
		float[] section_radius9 = {0,2,0,2,0,2,0,2}; 


		/// <summary>
		/// Indexed by Mode-1 for Modes 1 to 8; Mode 0 reads Mode 1's entry and Mode 9 Mode 8's.
		/// </summary>
		float[] max_radius = {20,5,5,5,5,10,10,5 }; 
		




	/// <summary>
	/// Linearly interpolates between the centre of the ring containing y and the next one; y is 0
	/// at the mouth and falls downward, and both indices are clamped so the last ring returns its
	/// own centre.
	/// </summary>
	public Vector3 GetTunnelSegmenCentre(float y) {

		int RingIndex = (int)(-y/RingHeight);
		if (RingIndex < 0) RingIndex = 0;
		if (RingIndex > RingCount-1) RingIndex = RingCount-1;
		int RingNextIndex = RingIndex+1;
		if (RingNextIndex > RingCount-1) RingNextIndex = RingCount-1;

		float offset_x = track_center[RingNextIndex].x - track_center[RingIndex].x;
		float offset_y = track_center[RingNextIndex].y - track_center[RingIndex].y;
		float offset_z = track_center[RingNextIndex].z - track_center[RingIndex].z;
		// Fraction through the ring from an integer remainder, so sub-unit y is dropped: with
		// RingHeight 100, y = -250 gives RingIndex 2 and u = 50/100 = 0.5; a positive y gives a
		// negative remainder and so a negative u.
		float u = (int)(-y) % (int)RingHeight / RingHeight;

		return new Vector3(track_center[RingIndex].x + offset_x * u,
		                    track_center[RingIndex].y + offset_y * u,
		                    track_center[RingIndex].z + offset_z * u);

	}

	public float GetTunnelSegmenRadius(float y,bool interpolate = true) {

		int RingIndex = (int)(-y/RingHeight);
		if (RingIndex < 0) RingIndex = 0;
		if (RingIndex > RingCount-1) RingIndex = RingCount-1;
		if (!interpolate) return track_radius[RingIndex];
		int RingNextIndex = RingIndex+1;
		if (RingNextIndex > RingCount-1) RingNextIndex = RingCount-1;

		float radius = track_radius[RingNextIndex] - track_radius[RingIndex];
		float u = (int)(-y) % (int)RingHeight / RingHeight;

		return track_radius[RingIndex] + radius * u;
		
	}

	public float GetTunnelSegmenMaxRadius() {
		return RingRadius + max_radius[Mathf.Clamp(Mode-1, 0, max_radius.Length-1)];
	}

	/// <summary>
	/// True when the unblended radius differs by more than RingRadius from the ring one RingHeight
	/// above. With defaults and equal offsets, a 400 chamber ring beside a 50 ring differs by 350,
	/// so both the chamber ring and the ring after it report true. Ring 0 compares with itself and
	/// gives false.
	/// </summary>
	public bool IsChamber(float y) {
		float radius = GetTunnelSegmenRadius(y,false);
		float prev_radius = GetTunnelSegmenRadius(y-RingHeight,false);
		if (Mathf.Abs(radius - prev_radius) > RingRadius) {
			return true;
		}
		return false;
	} 

	/// <summary>
	/// Blends the colours of the first vertex of this ring and of the next, with the same u as the
	/// other getters; every fill here gives all vertices of a ring one colour, so the first stands
	/// for the ring.
	/// </summary>
	public Color32 GetTunnelSegmentColour(float y) {
		

		int RingIndex = (int)(-y/RingHeight);
		if (RingIndex < 0) RingIndex = 0;
		if (RingIndex > RingCount-1) RingIndex = RingCount-1;
		int RingNextIndex = RingIndex+1;
		if (RingNextIndex > RingCount-1) RingNextIndex = RingCount-1;

		RingIndex *= RingSementCount;
		RingNextIndex *= RingSementCount;

		float cr = colours[RingNextIndex].r - colours[RingIndex].r;
		float cg = colours[RingNextIndex].g - colours[RingIndex].g;
		float cb = colours[RingNextIndex].b - colours[RingIndex].b;

		float u = (int)(-y) % (int)RingHeight / RingHeight;

		return new Color32((byte)(colours[RingIndex].r + cr * u),
		                   (byte)(colours[RingIndex].g + cg * u),
		                   (byte)(colours[RingIndex].b + cb * u),
		                   255);
		
	}

	/// <summary>
	/// Interpolates the z of each ring's first vertex, which sits at angle 0, that is, ring radius
	/// plus centre z; the result therefore includes the _BendZ sway, unlike GetTunnelSegmenRadius.
	/// </summary>
	public float GetTunnelRadius(float y) {

		int RingIndex = (int)(-y/RingHeight);
		if (RingIndex < 0) RingIndex = 0;
		if (RingIndex > RingCount-1) RingIndex = RingCount-1;
		int RingNextIndex = RingIndex+1;
		if (RingNextIndex > RingCount-1) RingNextIndex = RingCount-1;

		RingIndex *= RingSementCount;
		RingNextIndex *= RingSementCount;
		float radius = vertices[RingNextIndex].z - vertices[RingIndex].z;
		float u = (int)(-y) % (int)RingHeight / RingHeight;



		return Mathf.Abs(vertices[RingIndex].z + radius * u);
		
	}

	/// <summary>
	/// One colour per ring, repeated on every vertex; the integer Random.Range excludes its upper
	/// bound, so channels run 0 to 254.
	/// </summary>
	void GenerateColoursRandom() {

		for (int ring = 0;ring < RingCount;ring++) {

			byte r = (byte)Random.Range(0,255);
			byte g = (byte)Random.Range(0,255);
			byte b = (byte)Random.Range(0,255);

			for (int segment = 0; segment < RingSementCount;segment++) {
				colours[next_c++] = new Color32(r,g,b,255);
			}
		}
	}

	void GenerateColoursFromTable(byte[] section_types) {

		float y = 0;

		int  section = 0;
		int  num_sections = section_types.Length >> 2;

		byte r = section_types[section << 2];
		byte g = section_types[(section << 2) + 1];
		byte b = section_types[(section << 2) + 2];
		byte a = 255;
		byte radius = section_types[(section << 2) + 3];

		for (int ring = 0;ring < RingCount;ring++) {
			

			// The counter drops before the ring is coloured, so the first section covers one ring
			// fewer than its count and later sections exactly their count; with all counts 1, as
			// in section_types1, ring 0 already uses the second section.
			radius--;
			if (radius == 0) {
				section++;
				if (section >= num_sections) section = 0;
				r = section_types[section << 2];
				g = section_types[(section << 2) + 1];
				b = section_types[(section << 2) + 2];
				radius = section_types[(section << 2) + 3];
			}

			for (int segment = 0; segment < RingSementCount;segment++) {
				colours[next_c++] = new Color32(r,g,b,a);
			}

			// Only with GameManager.HighRes and a prefab set: one light per ring on the y axis, 20
			// above the ring's y, not following the bend.
			if (GameManager.HighRes && _TunnelLightPrefab != null) {
				Vector3 eye = new Vector3(0,y + 20,0);
				Quaternion rotation = Quaternion.Euler(0.0f,0,0.0f);
				Light light = Instantiate(_TunnelLightPrefab,eye,rotation) as Light;
				light.color = new Color(r/50,g/50,b/50);
			}
			y -= RingHeight;
		}
	}

	/// <summary>
	/// Scales each float table entry by a brightness ramp across consecutive vertices, ignoring
	/// ring boundaries: alpha climbs 0, 50 … 250, wraps to 0 once past 255, and each wrap flips
	/// switch_a between rising and falling ramps.
	/// </summary>
	void GenerateColoursRimFromTable(float[] section_types) {

		int  section = 0;
		int  num_sections = section_types.Length >> 2;

		float r = section_types[section << 2];
		float g = section_types[(section << 2) + 1];
		float b = section_types[(section << 2) + 2];
		byte  radius = (byte)section_types[(section << 2) + 3];

	
		float distance = 0;
		int   switch_a = 0;
		float alpha = 0;
		
		for (int ring = 0;ring < RingCount;ring++) {

			byte r1;
			byte g1;
			byte b1;
			byte a = 255;

			radius--;
			if (radius == 0) {
				section++;
				if (section >= num_sections) section = 0;
				r = section_types[section << 2];
				g = section_types[(section << 2) + 1];
				b = section_types[(section << 2) + 2];
				radius = (byte)section_types[(section << 2) + 3];
			}

			for (int segment = 0; segment < RingSementCount;segment++) {
				
				if (switch_a == 0) {
					r1 = (byte)(alpha * r);
					g1 = (byte)(alpha * g);
					b1 = (byte)(alpha * b);
				} else {
					r1 = (byte)((255.0f - alpha) * r);
					g1 = (byte)((255.0f - alpha) * g);
					b1 = (byte)((255.0f - alpha) * b);
				}
				alpha += 50;
				if (alpha > 255) {
					alpha = 0;
					switch_a ++;
					if (switch_a > 1) switch_a = 0;
				}
				colours[next_c++] = new Color32(r1,g1,b1,a);
			}
		}
	}

	/// <summary>
	/// Mode 2–9 map to their own radius tables; Mode 0, 1 and any other value use section_radius1.
	/// </summary>
	float[] GetRadiusSectionRadius() {
		switch (Mode) {
		case 2: return section_radius2;
		case 3: return section_radius3;
		case 4: return section_radius4;
		case 5: return section_radius5;
		case 6: return section_radius6;
		case 7: return section_radius7;
		case 8: return section_radius8;
		case 9: return section_radius9;
		default:return section_radius1;
		}
	}

	/// <summary>
	/// Fills track data and vertices ring by ring, then UVs, then colours by Mode, then indices;
	/// all arrays must already be allocated at full size by Start.
	/// </summary>
	void GenerateTunnel() {

		float track_y = 0;
		float step = Mathf.PI * 2 / (RingSementCount - 1);
		float offset = 0;

		int ChamberCounter = 0; 

		int  section = 0;
		float[] section_radius = GetRadiusSectionRadius();
		int num_sections = section_radius.Length;
		byte section_offset = (byte)section_radius[section + 1];
		float RingRadiusOffset = section_radius[section];

		for (int ring = 0;ring < RingCount;ring++) {

			float track_x = Mathf.Sin(track_y * _BendX) * _BendXRadius;
			float track_z = Mathf.Sin(track_y * _BendZ) * _BendZRadius;

			track_center[ring].x = track_x;
			track_center[ring].y = track_y;
			track_center[ring].z = track_z;

			offset = 0;

			float ring_radius_x = RingRadius;
			float ring_radius_z = RingRadius;
			// Chamber rings scale the base radius by 8 (50 to 400 by default) and restart the
			// count; since the counter is incremented after the reset, the next chamber comes
			// ChamberDistance rings later.
			if (ChamberCounter == ChamberDistance) {
				ring_radius_x *= 8.0f;
				ring_radius_z *= 8.0f;
				ChamberCounter = 0;
			}

			// Byte countdown of rings left in the current radius section, with the same one-short
			// first section as GenerateColoursFromTable.
			section_offset--;
			if (section_offset == 0) {
				section += 2;
				if (section >= num_sections) section = 0;
				section_offset = (byte)section_radius[section + 1]; 
				RingRadiusOffset = section_radius[section];
			}

			if (ChamberCounter != ChamberDistance) {
				ring_radius_x += RingRadiusOffset;
				ring_radius_z += RingRadiusOffset;
				
			}

			track_radius[ring] = ring_radius_x;

			for (int segment = 0; segment < RingSementCount;segment++) {
				// Sin for x and Cos for z put angle 0 at +z from the centre, which GetTunnelRadius
				// relies on.
				float x = ring_radius_x * Mathf.Sin(offset) + track_x;
				float z = ring_radius_z * Mathf.Cos(offset) + track_z;
				vertices[next_v++] = new Vector3(x,track_y, z);
				offset += step;
			}
			track_y -= RingHeight;
			ChamberCounter ++;
		}
		


		float u;
		float v = 0;
		float uv_step_v = 2;
		float uv_width;
	

		for (int ring = 0;ring < RingCount;ring++) {
			u = 0;
			uv_width = 4.0f/ (RingSementCount-1) ;
			uv_width = 1;
			for (int segment = 0; segment < RingSementCount;segment++) {
				uvs[next_uv] = new Vector2(u,v);
				next_uv++;
				u += uv_width;
			}
			// v alternates 0, 2, 0, 2 by ring: after ring 1 it reaches 4, exceeds 2 and resets; u
			// is just the segment index.
			v += uv_step_v;
			if (v > uv_step_v) v = 0;

		}

		switch (Mode) {
		case 0:
			GenerateColoursRandom();
			break;
		case 1:
			GenerateColoursFromTable(section_types1);
			break;
		case 2:
			GenerateColoursFromTable(section_types2);
			break;
		case 3:
			GenerateColoursFromTable(section_types3);
			break;
		case 4:
			GenerateColoursFromTable(section_types4);
			break;
		case 5:
			GenerateColoursFromTable(section_types5);
			break;
		case 6:
			GenerateColoursFromTable(section_types6);
			break;
		case 7:
			GenerateColoursFromTable(section_types7);
			break;
		case 8:
			GenerateColoursFromTable(section_types8);
			break;
		case 9:
			GenerateColoursFromTable(section_types9);
			break;
		}

		int index = 0;
		
		// For each quad, index is this ring's vertex, index+1 its neighbour and
		// index+RingSementCount the matching vertex of the next ring; six indices form two
		// triangles sharing the index to index+1+RingSementCount diagonal.
		for (int ring = 0;ring < RingCount - 1;ring++) {
			for (int segment = 0; segment < RingSementCount - 1; segment++) {
				
				indices[next_index] = index;
				next_index++;
				indices[next_index] = index + 1;
				next_index++;
				indices[next_index] = index + 1 + RingSementCount;
				next_index++;
				indices[next_index] = index + RingSementCount;
				next_index++;
				indices[next_index] = index;
				next_index++;
				indices[next_index] = index + 1 + RingSementCount;
				next_index++;
				index ++;
			}
			// The inner loop advanced index by RingSementCount-1, so this step moves to the next
			// ring's first vertex and no quad starts at the seam vertex.
			index ++;
		}
	}

	/// <summary>
	/// Attaches a new Mesh via newly added MeshFilter and MeshRenderer, so this GameObject should
	/// have neither; shadows are received only in HighRes and never cast.
	/// </summary>
	void GenerateMesh() {

		Mesh mesh = new Mesh();
		mesh.name = "tunnel";

		mesh.Clear();
		// Unity's default 16-bit index format limits a mesh to 65535 vertices; defaults produce 9
		// × 1000 = 9000.
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = indices;
		mesh.colors32 = colours;
		
		mesh.RecalculateNormals();

		MeshFilter mf = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		mf.mesh = mesh;

		MeshRenderer mr = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		mr.material = Material;
		if (GameManager.HighRes) {
			mr.receiveShadows = true;
		} else {
			mr.receiveShadows = false;
		}
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}
	
	// Use this for initialization
	void Start () {
	
		// The second value counts indices, six per quad, giving 8 × 999 × 6 = 47952 with defaults.
		int num_vertices = RingSementCount * RingCount;
		int total_vertices = (RingSementCount - 1) * (RingCount - 1) * 6;
		
		vertices = new Vector3[num_vertices];
		uvs = new Vector2[num_vertices];
		colours = new Color32[num_vertices];
		indices = new int[total_vertices];
		track_center = new Vector3[RingCount];
		track_radius = new float[RingCount];

		next_v = 0;
		next_uv = 0;
		next_c = 0;
		next_index = 0;

		GenerateTunnel();
	
		GenerateMesh();

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
