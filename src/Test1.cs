/*
 * Uses the same thread-and-upload cycle on a 256×256 grid at one cell per unit. Triggers stamp the
 * tracked transform's yaw, rounded to a degree, and clear the marker channel to 0. The background
 * thread writes each grid cell near the transform into a 4×4 block of texture pixels through
 * SetRotationPixels. It also colours texture2 red for unmarked cells and green for stamped ones.
 * When not updating, the shader offset still follows the transform, but in whole-unit steps.
 */
using System.Threading;
using UnityEngine;




public class Test1 : MonoBehaviour {
	
	public bool update = false;
	public bool thread_done = false;
	
	private Material mat;
	
	public Transform trans;
	private float trans_x;
	private float trans_z;
	private float trans_x_pos;
	private float trans_z_pos;
	
	/// <summary>
	/// One cell per world unit; the channels are sin, cos and a marker that is 255 until stamped.
	/// </summary>
	private byte[,,] rotation = new byte[256,256,3];
	private byte[,,] rotation2 = new byte[256,256,3];
	
	public float angle;
	
	public Texture2D texture;
	public Texture2D texture2;
	private Color32 color;
	private Color32[] reset_color;
	private Color32[] new_color;
	private Color[] new_color2;
	private Color32[,] colors;
	private Color[,] colors2;
	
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
		new_color2 = new Color[256*256];
		colors = new Color32[256,256];
		colors2 = new Color[256,256];
		
		trans_x = trans.position.x;
		trans_z = trans.position.z;
		prev_mov_x = trans_x;
		prev_mov_z = trans_z;
		
		color.b = 255;
		for(int j= 0; j < 256; j++)
		{
			for(int i= 0; i < 256; i++)
			{
				// rotation2 is still all zero here, so the first texture has zero red and green.
				rotation[i,j,2] = 255;
				SetRotationPixels(i,j,trans_x,trans_z);
			}
		}
		
		ConvertArrayColors();
		texture.SetPixels32(new_color);
		texture.Apply();
	}
	
	// Update is called once per frame
	void Update ()
	{ 	
		update_timer += Time.deltaTime;
		
		x_u_min = 256;
		x_u_max = 0;
		z_u_min = 256;
		z_u_max = 0;
		
		
		
		foreach (Collider c in triggers)
		{
			int _x = Mathf.RoundToInt(c.bounds.center.x*1);
			int _z = Mathf.RoundToInt(c.bounds.center.z*1);
			
			// Uses half the extent, rounded up. An extent of 3 gives 2, so cells _x-2 to _x+1 are
			// covered.
			for (int x = _x - Mathf.CeilToInt(c.bounds.extents.x/2); x < _x + Mathf.CeilToInt(c.bounds.extents.x/2); x++)
			{
				for (int z = _z - Mathf.CeilToInt(c.bounds.extents.z/2); z < _z + Mathf.CeilToInt(c.bounds.extents.z/2); z++)
				{
					if (x < 256 && z < 256 && x >= 0 && z >= 0)
					{
						// Update colors
						rotation[x,z,0] = (byte)(255*(Mathf.Sin(Mathf.Deg2Rad*Mathf.Round(trans.rotation.eulerAngles.y))+1)*0.5f);
						rotation[x,z,1] = (byte)(255*(Mathf.Cos(Mathf.Deg2Rad*Mathf.Round(trans.rotation.eulerAngles.y))+1)*0.5f);
						
						rotation[x,z,2] = 0;
					}
				}	
			}
		}
		
		trans_x = trans.position.x;
		trans_z = trans.position.z;
		
		if (update)
		{
			if (thread_done)
			{
				thread_done = false;
				texture.SetPixels32(new_color);
				// colors2 holds float Color values, so SetPixels is used instead of SetPixels32.
				texture2.SetPixels(new_color2);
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
				
				if (update_timer > update_timer_limit && (GTThread == null || !GTThread.IsAlive))
				{
					System.Buffer.BlockCopy(rotation, 0, rotation2, 0, rotation.Length);
					StartThread();
					update_timer = 0;
				}
			}
			
			mat.SetTextureOffset("_FieldDataTex", new Vector2(0.5f-Mathf.Abs(trans.position.x-mov_x)/64, 0.5f-Mathf.Abs(trans.position.z-mov_z)/64));
			if (offset_update_newtexture == 1)
			{
				offset_update_newtexture = 2;
			}
		}
		else
		{
			mov_x += trans_x - prev_mov_x;
			mov_z += trans_z - prev_mov_z;
			
			prev_mov_x = trans_x;
			prev_mov_z = trans_z;
			
			// Whole-unit floors make the texture shift in 1/64 steps while updating is off.
			mat.SetTextureOffset("_FieldDataTex", new Vector2(0.5f-Mathf.FloorToInt(trans.position.x-mov_x)/64f, 0.5f-Mathf.FloorToInt(trans.position.z-mov_z)/64f));

		}
	}
	
	void SetRotationPixels(int x, int z, float trans_x_pos, float trans_z_pos)
	{
		// A cell 10 units below the transform at x 100 maps to pixel 88 and fills pixels 86 to 89.
		// The clamp bound of 256 is exclusive, so indices stay inside the array.
		int x_pix = (int)(128.0f-(trans_x_pos-x)*4);
		int z_pix = (int)(128.0f-(trans_z_pos-z)*4);
		for (int i = Mathf.Clamp(x_pix-2, 0, 256); i < Mathf.Clamp(x_pix+2, 0, 256); i++)
		{
			for (int j = Mathf.Clamp(z_pix-2, 0, 256); j < Mathf.Clamp(z_pix+2, 0, 256); j++)
			{
				// Red and green come from the snapshot; blue keeps the value GenerateTexture wrote
				// just before this call.
				colors[i,j] = new Color32(rotation2[x,z,0],rotation2[x,z,1],colors[i,j].b,0);
				if (rotation[x,z,2] == 255)
				{
					colors2[i,j] = new Color(1,0,0,0);
				}
				else if (rotation[x,z,2] == 0)
				{
					colors2[i,j] = new Color(0,1,0,0);
				}
			}
		}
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
		if (GTThread != null)
		{
			GTThread.Abort();
		}
	}
	
	void GenerateTexture ()
	{ 
		// Recalculate textures
		thread_done = false;
		
		trans_x_pos = trans_x;
		trans_z_pos = trans_z;
			
		for(int j= 0; j < 256; j++)
		{
			for(int i= 0; i < 256; i++)
			{
				
				// Copies the snapshot marker into blue before the block fill reuses it.
				colors[i,j].b = rotation2[i,j,2];
				SetRotationPixels(i,j,trans_x_pos,trans_z_pos);
			}
		}
		ConvertArrayColors();
		ConvertArrayColors2();
		
		thread_done = true;
		
		offset_update_newtexture = 1;
	}

}
