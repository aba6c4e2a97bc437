/*
 * Builds the tunnel's obstacle bridges as one combined mesh, with a separate box collider object
 * per bridge, and records a type and y position for every ring so other code can look them up by
 * height. Start sizes the vertex, uv, colour and index arrays from the ring count, then
 * GeneratePlatforms walks the rings: section_types decides how the bridge angle changes from ring
 * to ring, and GeneratePlatform writes each bridge into the shared arrays through the next_*
 * cursors. GenerateMesh then hands the filled arrays to a Mesh on this object. In multiplayer,
 * sizes, offsets and random angles come from a fixed table instead of Random, so both clients
 * build the same layout.
 */
using UnityEngine;

public class ObstacleGenerator : MonoBehaviour
{
	public GameObject	Tunnel;
	public Material		Material;

	/// <summary>
	/// Flat buffers shared by every GeneratePlatform call; each bridge adds 12 vertices, 12 uvs, 12
	/// colours and 18 indices.
	/// </summary>
	private Vector3[] vertices;
	private Vector2[] uvs;
	private int[]	indices;
	private Color32[] colours;
	/// <summary>
	/// Write cursors into those buffers; next_vert_index is the number of the first vertex of the
	/// next face and is used to build triangle indices.
	/// </summary>
	private int		next_v;
	private int		next_uv;
	private int		next_c;
	private int		next_index;
	private int		next_vert_index;

	/// <summary>
	/// y of the ring being filled; starts at 0 and drops by spawn_range_y per ring.
	/// </summary>
	private float	spawn_y;
	private TunnelGenerator	_TunnelGenerator;
	private int		max_platforms;
	public int		DoubleSectionSpacing = 16;
	/// <summary>
	/// Indexed by ring: each ring's y and its type, 0 for an empty chamber ring, 1 for a bridge, 2
	/// for the final rings.
	/// </summary>
	private float[]	platform_positions;
	private byte[]	platform_types;
	private int		MultiplayerRandomIndex;

	/// <summary>
	/// Pairs of turn type and ring count. For example 0, 10 raises the angle by 40 degrees after
	/// each of nine rings; on the tenth the next pair is loaded without a turn. The table wraps
	/// when used up.
	/// </summary>
	private byte[]	section_types = new byte[]
	{
		0, 10, 1, 10, 2, 10, 3, 10, 3, 10, 2, 10, 1, 10, 0, 10, 2, 20, 3, 10, 3, 10, 2, 20, 2, 20
	};

	/// <summary>
	/// Base bridge half-depths for successive quarters of the tunnel: with 200 rings, ring 120 uses
	/// index 120*4/200 = 2, giving 18 plus a variation of up to 5.
	/// </summary>
	public float[]	Sizes = new float[]
		{ 10, 15, 18, 20 };
	
	public float[]	SizeVariations = new float[]
		{ 5, 5, 5, 5};
	
	// Hardcoded random values for multiplayer. Must match Android and IOS
	private float[] MultiplayerRandom = new float[]
		{ 0.35f, 0.0f, 0.6f, 0.48f, 0.33f, 0.25f, 0.1f, 0.05f, 0.65f, 0.12f, 0.9f, 0.8f, 0.15f, 0.67f, 0.75f, 0.2f, 0.5f, 0.45f, 0.23f, 0.7f, 0.4f, 0.85f, 0.3f, 0.55f, 0.95f };
	
	private static float spawn_range_x = 20f;
	private static float spawn_range_z = 20f;
	/// <summary>
	/// Ring spacing in y; GetPlatformPosition and GetPlatformType divide by it to turn a height
	/// into a ring index.
	/// </summary>
	private static float spawn_range_y = 100f;

	/// <summary>
	/// Bridge thickness at ring 0; it grows in a straight line to double at the last ring, and by
	/// half that growth for a crossing bridge.
	/// </summary>
	private static float base_height = 15f;

	/// <summary>
	/// Returns the x position of the platform for the player to land on, given the y position
	/// </summary>
	/// <returns>The platform position.</returns>
	/// <param name="y">The y coordinate.</param>
	public float GetPlatformPosition( float y )
	{
		// y is negative down the tunnel: y = -250 gives ring 2, and heights past the last ring
		// clamp to it.
		int index = (int)(-y / spawn_range_y);
		if ( index >= _TunnelGenerator.RingCount )
		{
			index = _TunnelGenerator.RingCount - 1;
		}
		
		return	platform_positions[index];
	}
	public int GetPlatformType( float y )
	{
		int index = (int)(-y / spawn_range_y);
		if ( index >= _TunnelGenerator.RingCount )
		{
			index = _TunnelGenerator.RingCount - 1;
		}
		
		return	platform_types[index];
	}
	/// <summary>
	/// Returns the first ring typed final, or -1 if none; with the last nine rings marked that is
	/// RingCount - 9.
	/// </summary>
	public int FindFinishLine()
	{
		for ( int n=0;n<platform_types.Length;n++ )
		{
			if ( platform_types[n] == 2 )
			{
				return	n;
			}
		}
		return	-1;
	}
	/// <summary>
	/// Adds offset to the local x and z, rotates about the y axis by angle radians, then adds
	/// centre; y is passed through, since the caller has already applied offset.y.
	/// </summary>
	private Vector3 Rotate( float x, float y, float z, float angle, Vector3 offset, Vector3 centre )
	{
		x = x + offset.x;
		z = z + offset.z;
		Vector3 new_pos = new Vector3();
		new_pos.x = (x * Mathf.Cos( angle )) - ((z) * Mathf.Sin( angle )) + centre.x;
		new_pos.z = (x * Mathf.Sin( angle )) + ((z) * Mathf.Cos( angle )) + centre.z;
		new_pos.y = y;
		return new_pos;
	}
	
	private void GeneratePlatform( int segment_index, float size_x, float size_y, float size_z, float angle, Vector3 offset, Vector3 centre )
	{
		// offset.y becomes the bridge top relative to the ring centre; the bottom y2 is size_y
		// below it.
		offset.y += centre.y;
		float x1 = -size_x;
		float x2 = size_x;
		float y1 = offset.y;
		float y2 = offset.y - size_y;
		float z1 = size_z;
		float z2 = -size_z;
		
		float angle_rad = angle * 2 * Mathf.PI / 360;	// Deg to Rads
		
		// The colour is sampled at the bridge's bottom height.
		Color32 colour = _TunnelGenerator.GetTunnelSegmentColour( y2 );
		
		// Construct two triangles per plane for the top and 2 sides.
		vertices[next_v++] = Rotate( x1, y1, z1, angle_rad, offset, centre );	// Top
		vertices[next_v++] = Rotate( x2, y1, z1, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x2, y1, z2, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x1, y1, z2, angle_rad, offset, centre );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );

		vertices[next_v++] = Rotate( x2, y1, z1, angle_rad, offset, centre );	// Side 1
		vertices[next_v++] = Rotate( x1, y1, z1, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x1, y2, z1, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x2, y2, z1, angle_rad, offset, centre );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		// The lower edge vertices of each side get half brightness, so the sides shade darker
		// towards the bottom.
		colours[next_c++] = new Color32( (byte)(colour.r >> 1), (byte)(colour.g >> 1), (byte)(colour.b >> 1), colour.a );
		colours[next_c++] = new Color32( (byte)(colour.r >> 1), (byte)(colour.g >> 1), (byte)(colour.b >> 1), colour.a );

		vertices[next_v++] = Rotate( x1, y1, z2, angle_rad, offset, centre );	// Side 2
		vertices[next_v++] = Rotate( x2, y1, z2, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x2, y2, z2, angle_rad, offset, centre );
		vertices[next_v++] = Rotate( x1, y2, z2, angle_rad, offset, centre );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( colour.r, colour.g, colour.b, colour.a );
		colours[next_c++] = new Color32( (byte)(colour.r >> 1), (byte)(colour.g >> 1), (byte)(colour.b >> 1), colour.a );
		colours[next_c++] = new Color32( (byte)(colour.r >> 1), (byte)(colour.g >> 1), (byte)(colour.b >> 1), colour.a );

		// Each face gets 4 uvs and the triangles (0,1,2) and (0,2,3) counted from its first
		// vertex; the v range scales with size_z/size_x so the texture keeps its proportions.
		for ( int n=0;n<3;n++ )
		{
			// Two triangles per side
			uvs[next_uv++] = new Vector2( 0, 0 );
			uvs[next_uv++] = new Vector2( 2, 0 );
			uvs[next_uv++] = new Vector2( 2, size_z / size_x * 2 );
			uvs[next_uv++] = new Vector2( 0, size_z / size_x * 2 );
			
			indices[next_index++] = next_vert_index;
			indices[next_index++] = next_vert_index + 1;
			indices[next_index++] = next_vert_index + 2;
			indices[next_index++] = next_vert_index;
			indices[next_index++] = next_vert_index + 2;
			indices[next_index++] = next_vert_index + 3;
			
			next_vert_index += 4;
		}
		
		// Create a collider
		GameObject collider_object = new GameObject( "collider" + segment_index );
		collider_object.transform.position = new Vector3( 0.0f, y1, 0.0f );
		// The angle is negated because a positive Unity yaw turns the other way from the x/z
		// rotation in Rotate.
		collider_object.transform.rotation = Quaternion.Euler( 0f, -angle, 0 );
		BoxCollider collider = (BoxCollider)collider_object.AddComponent( typeof( BoxCollider ) );
		collider.transform.position = new Vector3( centre.x, centre.y, centre.z );
		collider.center = new Vector3( -offset.x, (y2 - y1)/2, offset.z );
		// size_x and size_z are half-extents, so the box is twice each.
		collider.size = new Vector3( size_x * 2, size_y, size_z * 2 );
	}

	private float GetRandomRange( float start, float end )
	{
		// Uses a random iterator instead of random() for multiplayer. This is to ensure each client generates the same sequence of numbers
		if ( !GameManager.MultiplayerController.GameInProgress )
		{
			return	Random.Range( start, end );
		}
		else
		{
			// This isnt random, just random looking, but it is deterministic, so the same sequence of random
			// numbers happens on both m/c (as long as enough numbers are added to the array)
			MultiplayerRandomIndex++;
			if ( MultiplayerRandomIndex >= MultiplayerRandom.Length )
			{
				MultiplayerRandomIndex = 0;
			}
			// For example, start 0, end 360 and a table value of 0.25 give 90.
			return	start + (MultiplayerRandom[MultiplayerRandomIndex] * (end - start));
		}
	}
	
	// Iterates down the tunnel creating obstacle spinning bridge hazards
	private void GeneratePlatforms()
	{
		MultiplayerRandomIndex = 0;		// Always reset so reinit/multiplayer games start at the same point
		// Ring spacing, subtracted from spawn_y after each ring.
		float next_y = spawn_range_y;
		spawn_y = 0;
		
		int		next_element_gap = 1;
		int		load_chamber_frequency = 0;

		int		node_index = 0;
		// The table holds pairs, so there are half as many nodes as entries.
		int		node_count = section_types.Length >> 1;
		byte	type = section_types[ node_index << 1 ];
		byte	type_duration = section_types[ (node_index << 1) + 1 ];
		float	angle = 0;
		
		for ( int n=0;n<_TunnelGenerator.RingCount;n++ )
		{
			float offset = 0;
			
			// Record the actual horizontal position of the platform so the player controller can force the player to land on it
			int index = (int)(-spawn_y / spawn_range_y);
			// The last nine rings get only the final type and no geometry.
			if ( n >( _TunnelGenerator.RingCount - 10 ) )
			{
				platform_types[index] = 2;		// Final platform
			}
			else if ( load_chamber_frequency == _TunnelGenerator.ChamberDistance )
			{
				load_chamber_frequency = 0;
			}
			else
			{
				float platform_size;
				int sz_index = n * Sizes.Length / _TunnelGenerator.RingCount;
				int szv_index = n * SizeVariations.Length / _TunnelGenerator.RingCount;
				platform_size = Sizes[sz_index] + GetRandomRange( 0, SizeVariations[szv_index] );
				// Clamped to between 25% and 60% of the ring radius.
				if ( platform_size < _TunnelGenerator.RingRadius * 0.25f )
				{
					platform_size = _TunnelGenerator.RingRadius * 0.25f;
				}
				if ( platform_size > _TunnelGenerator.RingRadius * 0.6f )
				{
					platform_size = _TunnelGenerator.RingRadius * 0.6f;
				}
				
				Vector3 ring_centre = _TunnelGenerator.GetTunnelSegmenCentre( spawn_y );
				// The bridge half-length is 1.2 times the segment radius, so it reaches past the
				// wall.
				float ring_radius = _TunnelGenerator.GetTunnelSegmenRadius( spawn_y, true ) * 1.2f;
				GeneratePlatform( n, ring_radius, base_height + (((float)n / _TunnelGenerator.RingCount) * base_height), platform_size, angle, new Vector3( 0,
				                                                                                                                    0,
				                                                                                                                    GetRandomRange (0, spawn_range_z)), ring_centre);

				// The gap counter also counts chamber and final rings. With spacing 16 it reaches
				// 16 at ring 15, which then gets a second bridge turned 90 degrees and 0.5 lower;
				// if that ring is a chamber, the next bridge ring gets it.
				if ( next_element_gap >= DoubleSectionSpacing )
				{
					GeneratePlatform( n, ring_radius, base_height + (((float)n / _TunnelGenerator.RingCount) * base_height * 0.5f), platform_size, angle + 90,  new Vector3( 0,
					                                                                                                                           -0.5f,
					                                                                                                                           GetRandomRange (0, spawn_range_z)), ring_centre);

					next_element_gap = 0;
				}
				platform_types[index] = 1;
			}
			
			platform_positions[index] = spawn_y;
			
			load_chamber_frequency++;
			next_element_gap++;
			// Moves down to the next ring.
			spawn_y -= next_y;
			
			// The turn for the current section type applies after every ring except the one that
			// loads the next pair.
			type_duration--;
			if ( type_duration == 0 )
			{
				node_index++;
				if ( node_index >= node_count )
				{
					node_index = 0;
				}
				type = section_types[ node_index << 1 ];
				type_duration = section_types[ (node_index << 1) + 1 ];
			}
			else
			{
				switch( type )
				{
				case 0:
					angle +=40;
					break;
				case 1:
					angle -=40;
					break;
				case 2:
					angle = GetRandomRange(0, 360);
					break;
				// Alternates between 0 and 90 degrees on each ring.
				case 3:
					if ( angle != 0 )
					{
						angle = 0;
					}
					else
					{
						angle = 90;
					}
					break;
				}
			}
		}
	}
	private void GenerateMesh()
	{
		Mesh mesh = new Mesh();
		mesh.name = "obstacles";
	
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = indices;
		mesh.colors32 = colours;
		
		// Normals come from the triangles, so unused index slots, left at 0, add no visible faces.
		mesh.RecalculateNormals();
		
		MeshFilter filter = (MeshFilter)(gameObject.AddComponent(typeof(MeshFilter)));
		filter.mesh = mesh;
		MeshRenderer renderer = (MeshRenderer)(gameObject.AddComponent(typeof(MeshRenderer)));
		renderer.material = Material;

		// Shadows are cast and received only in high-res mode.
		if ( GameManager.HighRes )
		{
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			renderer.receiveShadows = true;
		}
		else
		{
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows = false;
		}
	}

	// Use this for initialization
	void Start ()
	{
		Random.seed = 0;	// For multiplayer - must match on both m/c
		_TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();

		// Mesh capacity follows the same counts GeneratePlatforms uses; if they drift apart the
		// arrays overflow. Chambers only come before the last nine rings.
		int loaded_chambers = (_TunnelGenerator.RingCount - 10) / _TunnelGenerator.ChamberDistance;
		int double_sections = _TunnelGenerator.RingCount / DoubleSectionSpacing;
		// For example, 200 rings, a chamber distance of 10 and spacing 16 give 19 chambers and 12
		// doubles, so 200 - 19 + 12 - 9 = 184, plus one is 185 bridges.
		max_platforms = _TunnelGenerator.RingCount - loaded_chambers + double_sections - 9;
		max_platforms++;	// Add one for the finish line

		// 4 vertices times 3 faces per bridge, and 6 indices per face.
		vertices = new Vector3[4 * 3 * (max_platforms)];
		uvs = new Vector2[4 * 3 * (max_platforms)];
		indices = new int[6 * 3 * (max_platforms)];
		colours = new Color32[4 * 3 * (max_platforms)];
		platform_positions = new float[_TunnelGenerator.RingCount];
		platform_types = new byte[_TunnelGenerator.RingCount];

		next_v = 0;
		next_uv = 0;
		next_c = 0;
		next_index = 0;
		next_vert_index = 0;

		// GeneratePlatforms must fill the arrays before GenerateMesh reads them.
		GeneratePlatforms();
		GenerateMesh();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
