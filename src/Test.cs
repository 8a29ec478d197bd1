/*
 * Builds a direction texture around a tracked transform. Trigger colliders stamp their yaw,
 * snapped to 15 degrees, into a 1024×1024 byte grid at four cells per unit over a 256-unit tile
 * starting at map_offset. Update copies the grid into rotation2 before starting a background
 * thread, so the thread reads a snapshot while stamping goes on. The thread resamples a 256×256
 * window centred on the transform into texture, builds a whole-tile marker map into texture2, and
 * then sets thread_done. Update then uploads both textures and resets the accumulated movement
 * used for the shader offset.
 */
using System;
using System.Threading;
using UnityEngine;




public class Test : MonoBehaviour {
	
	public Vector2 map_offset;
	
	public bool update = false;
	public bool thread_done = false;

	public Material mat;
	public Material far_mat;
	
	public Transform trans;
	private float trans_x;
	private float trans_z;
	private float trans_x_pos;
	private float trans_z_pos;
	
	/// <summary>
	/// Indices are x cell, z cell and channel. The channels hold sin and cos mapped to 0–255, plus
	/// a 255 marker for stamped cells. A yaw of 90 gives 255, 127, 255.
	/// </summary>
	private byte[,,] rotation = new byte[1024,1024,3];
	private byte[,,] rotation2 = new byte[1024,1024,3];
	
	public float angle;
	
	public Texture2D texture;
	public Texture2D texture2;
	private Color32 color;
	private Color32[] reset_color;
	private Color32[] new_color;
	private Color32[] new_color2;
	private Color32[,] colors;
	private Color32[,] colors2;
	
	public Collider[] triggers;
	
	public int x_u_min;
	public int x_u_max;
	public int z_u_min;
	public int z_u_max;
	
	public float mov_x;
	public float mov_z;
	
	public float prev_mov_x;
	public float prev_mov_z;
	
	public float update_timer;
	public float update_timer_limit;
	
	System.Threading.Thread GTThread; 
	
	public int offset_update_newtexture;
	// Use this for initialization
	void Start () 
	{
		mat = gameObject.GetComponent<MeshRenderer>().material;
		reset_color = texture.GetPixels32();
		new_color = new Color32[256*256];
		new_color2 = new Color32[256*256];
		colors = new Color32[256,256];
		colors2 = new Color32[256,256];
		
		trans_x = trans.position.x;
		trans_z = trans.position.z;
		prev_mov_x = trans_x;
		prev_mov_z = trans_z;
		
		color.b = 0;
		for(int j= 0; j < 256; j++)
		{
			for(int i= 0; i < 256; i++)
			{
				// Both values are for angle π: red is about 127 and green is 0.
				color.r = (byte)((Mathf.Sin(Mathf.PI)+1)*255*0.5f);
				color.g = (byte)((Mathf.Cos(Mathf.PI)+1)*255*0.5f);
				colors[i,j] = color;
				colors2[i,j] = Color.black;
			}
		}
		
		// Initial texture
		for(int j= 0; j < 1024; j++)
		{
			for(int i= 0; i < 1024; i++)
			{
				// Update colors
				rotation[i,j,0] = 128;
				// Starts near the encoding for yaw 0 (sin 0, cos 1) with the marker clear.
				rotation[i,j,1] = 255;
				rotation[i,j,2] = 0;
			}
		}
		
		// Update colors
		ConvertArrayColors();
		ConvertArrayColors2();
		
		texture.SetPixels32(new_color);
		texture2.SetPixels32(new_color2);
		texture.Apply();
		texture2.Apply();
	}
	
	// Update is called once per frame
	void Update ()
	{ 	
		update_timer += Time.deltaTime;
		
		// Entering the tile switches updating on. Leaving it switches updating off only once
		// thread_done is set.
		if (Camera.main.transform.position.x >= map_offset.x && Camera.main.transform.position.x < 256f + map_offset.x
			&& Camera.main.transform.position.z >= map_offset.y && Camera.main.transform.position.z < 256f + map_offset.y)
		{
			update = true;
		}
		else
		{
			if (thread_done)
			{
				update = false;
			}
		}
		
		
		if (!update)
		{
			gameObject.GetComponent<MeshRenderer>().material = far_mat;
		}
		else
		{
			gameObject.GetComponent<MeshRenderer>().material = mat;
		}
		
		x_u_min = 256;
		x_u_max = 0;
		z_u_min = 256;
		z_u_max = 0;
		
		
		
		foreach (Collider c in triggers)
		{
		
			// Snaps to the nearest 15 degrees; for example, 52 becomes 45.
			float trigger_angle = Mathf.Deg2Rad * Mathf.Round(c.transform.rotation.eulerAngles.y / 15)*15;
			
			float _x = c.bounds.center.x * 1.0f - map_offset.x;
			float _z = c.bounds.center.z * 1.0f - map_offset.y;
			
			// Walks the bounding box in 0.25 steps from rounded-up ends. A cell index is the
			// coordinate times 4, so x 10.25 is cell 41; points outside the tile are skipped.
			for (float x = RoundQuarter(_x - c.bounds.extents.x); x < RoundQuarter(_x + c.bounds.extents.x); x += 0.25f)
			{
				for (float z = RoundQuarter(_z - c.bounds.extents.z); z < RoundQuarter(_z + c.bounds.extents.z); z += 0.25f)
				{
					if (x < 256 && z < 256 && x >= 0 && z >= 0)
					{
						rotation[Mathf.RoundToInt(x*4), Mathf.RoundToInt(z*4), 0] = (byte)(255f*(Mathf.Sin(trigger_angle)+1f)*0.5f);
						rotation[Mathf.RoundToInt(x*4), Mathf.RoundToInt(z*4), 1] = (byte)(255f*(Mathf.Cos(trigger_angle)+1f)*0.5f);
						
						rotation[Mathf.RoundToInt(x*4), Mathf.RoundToInt(z*4), 2] = 255;
					}
				}	
			}
		}
		
		trans_x = trans.position.x - map_offset.x;
		trans_z = trans.position.z - map_offset.y;
		
		if (update)
		{
			if (thread_done)
			{
				thread_done = false;
				
				texture.SetPixels32(new_color);
				texture2.SetPixels32(new_color2);
				texture.Apply();
				texture2.Apply();
				
				prev_mov_x = trans_x;
				prev_mov_z = trans_z;
				
				mov_x = 0;
				mov_z = 0;
			}
			else
			{
				mov_x += trans_x - prev_mov_x;
				mov_z += trans_z - prev_mov_z;
				
				prev_mov_x = trans_x;
				prev_mov_z = trans_z;
				
				// A new job starts only after update_timer_limit and when no thread is alive.
				if (update_timer > update_timer_limit && (GTThread == null || !GTThread.IsAlive))
				{
					// The length is the element count, which equals the byte count for a byte
					// array, so the whole grid is copied.
					Buffer.BlockCopy(rotation, 0, rotation2, 0, rotation.Length);
					StartThread();
					update_timer = 0;
				}
			}
			
			// The shader offset comes from the position minus the movement accumulated since the
			// last upload, scaled by 1/64.
			mat.SetTextureOffset("_FieldDataTex", new Vector2(0.5f-Mathf.Abs(trans.position.x-mov_x)/64, 0.5f-Mathf.Abs(trans.position.z-mov_z)/64));
			if (offset_update_newtexture == 1)
			{
				offset_update_newtexture = 2;
			}
		}
	}
	
	void SetRotationPixels(int x, int z, float trans_x_pos, float trans_z_pos)
	{
		int x_pix = Mathf.Clamp((int)((128.0f-(trans_x_pos-x)*4)*4), 0, 1023);
		int z_pix = Mathf.Clamp((int)((128.0f-(trans_z_pos-z)*4)*4), 0, 1023);

		colors[x,z] = new Color32(rotation2[x_pix,z_pix,0],rotation2[x_pix,z_pix,1],colors[x,z].b,0);
	}
	
	private Color32[] ConvertColorArray()
	{
		Color32[] return_color = new Color32[(x_u_max - x_u_min) * (z_u_max - z_u_min)];
		for(int j= 0; j < (z_u_max - z_u_min); j++)
		{
			for(int i= 0; i < (x_u_max - x_u_min); i++)
			{
				return_color[j*(z_u_max - z_u_min)+i] = colors[i,j];
			}
		}
		
		return return_color;
	}
	
	private void ConvertArrayColors()
	{
		for(int j= 0; j < 256; j++)
		{
			for(int i= 0; i < 256; i++)
			{
				// Flattens column index i and row j into row-major order, j*256+i, as SetPixels32
				// expects.
				new_color[j*256+i] = colors[i,j];
			}
		}
	}
	
	private void ConvertArrayColors2()
	{
		for(int j= 0; j < 256; j++)
		{
			for(int i= 0; i < 256; i++)
			{
				new_color2[j*256+i] = colors2[i,j];
			}
		}
	}
	
	void StartThread()
	{
		GTThread = new System.Threading.Thread(GenerateTexture); 
			GTThread.Start();
	}
	
	public void OnApplicationQuit(){
		if(GTThread!=null){
			GTThread.Abort();
		}
	}
	
	void GenerateTexture ()
	{ 
		// Recalculate textures
		thread_done = false;
		
		// The position is fixed at thread start, and the whole window is sampled around it.
		trans_x_pos = trans_x;
		trans_z_pos = trans_z;
			
			for(int j= 0; j < 256; j++)
			{
				for(int i= 0; i < 256; i++)
				{
					int x = Mathf.RoundToInt(i - 128 + 512);
					int z = Mathf.RoundToInt(j - 128 + 512);
					
					// This simplifies to the transform's cell plus (i-128). With x at 100, cell
					// 400, pixels 0 to 255 read cells 272 to 527, about 32 units each way.
					x = Mathf.Clamp((int)(RoundQuarter(trans_x_pos)*4f - x + 512 + (i-128)*2f), 0, 1023);
					z = Mathf.Clamp((int)(RoundQuarter(trans_z_pos)*4f - z + 512 + (j-128)*2f), 0, 1023);
					
					colors[i,j].r = rotation2[x,z,0];
					colors[i,j].g = rotation2[x,z,1];
					colors[i,j].b = rotation2[x,z,2];
					// Samples the marker at every fourth cell, so texture2 covers the whole
					// 256-unit tile at one pixel per unit.
					colors2[i,j] = new Color32(rotation2[i*4,j*4,2],0,0,0);
				}
			}
			
			
			ConvertArrayColors();
			ConvertArrayColors2();
			
			// Set only after both arrays are filled, so the upload in Update sees complete data.
			// Update then moves offset_update_newtexture from 1 to 2.
			thread_done = true;
			
			offset_update_newtexture = 1;
	}
	
	private float RoundQuarter(float number)
	{
		// Rounds up to the next quarter: 3.1 becomes 3.25 and -3.1 becomes -3.0.
		return (Mathf.Ceil(number*4)/4);
	}
}
