/*
 * Fills a 512×512 area once with one colour for rotation_value, sin and cos mapped to 0–1 with
 * blue at 1; 90 gives red 1 and green 0.5.
 */
using UnityEngine;




public class TextureCreator : MonoBehaviour {
	
	public Texture2D field_texture;
	
	private Color rot_color;
	public float rotation_value;
	
	// Use this for initialization
	void Start () 
	{
		for(int i= 0;i< 512;i++)
		{
			for(int j= 0;j< 512;j++)
			{
				rot_color.r = (Mathf.Sin(Mathf.Deg2Rad*rotation_value)+1)*0.5f;
				rot_color.g = (Mathf.Cos(Mathf.Deg2Rad*rotation_value)+1)*0.5f;
				rot_color.b = 1;
				
				
				field_texture.SetPixel(i,j,rot_color);
				
				
			}
		}
		field_texture.Apply();
	}
	
	// Update is called once per frame
	void Update ()
	{ 
		
		
	}
	
	
}
