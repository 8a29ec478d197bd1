/*
 * Animates tank tracks in one of two modes chosen by uv_tracks. In clip mode, Start plays the
 * "Left" and "Right" animations, each limited to its own track transform, and Update sets their
 * playback speed from left_speed and right_speed, which TrackWheels writes each frame. In UV mode,
 * Update turns each suspension wheel's currentRPM into a wrapped scroll offset for the track
 * material and spins the road wheels.
 */
using UnityEngine;


public class TrackAnimator : MonoBehaviour 
{	
	public Animation anim;
	public Transform left_track;
	public Transform right_track;
	public float left_speed;
	public float right_speed;
	public bool uv_tracks = false;
	public bool get_mat = false;
	public bool independent = false;
	public int mat_index = 0;
	public SkinnedMeshRenderer mesh;
	public Transform[] track_wheels;
	public Transform[] track_wheels_right;
	public float[] track_wheels_multiplier;
	public float[] track_wheels_multiplier_right;

	//these two work together
	float uv_scroll_position = 0f;
	float uv_scroll_position_right = 0f;
	public float uv_scroll_speed;

	public float speed_multiplier = 1f;
	public Material track_material;

	public Suspension left_suspension;
	public Suspension right_suspension;

	public Vector3 track_rot_dir = Vector3.forward;




	void Start () 
	{
		if(uv_tracks == false)
		{
			// Separate layers let both clips keep playing, since playing a clip stops the others
			// on its layer.
			anim["Left"].layer = 0;
			anim["Right"].layer = 1;
			anim["Left"].AddMixingTransform(left_track, true);
			anim["Right"].AddMixingTransform(right_track, true);
			anim.Play("Left");
			anim.Play("Right");
		}
		else
		{
			if(get_mat == true)
			{
				// mat_index must be a valid index into the mesh's materials.
				track_material = mesh.materials[mat_index];
			}
		}
	}

	void Update () 
	{
		if(uv_tracks == true)
		{
			// These are per-frame amounts (RPM times frame time), and they overwrite anything
			// TrackWheels wrote.
			left_speed = left_suspension.wheel.currentRPM * Time.deltaTime;
			right_speed = right_suspension.wheel.currentRPM * Time.deltaTime;

			uv_scroll_position += left_speed * uv_scroll_speed;
			uv_scroll_position_right += right_speed * uv_scroll_speed;

			if(uv_scroll_position > 1f || uv_scroll_position < -1f)
			{
				// Removing the whole part keeps the fraction: 2.3 becomes 0.3 and -1.7 becomes
				// -0.7.
				uv_scroll_position -= (int)uv_scroll_position; 
			}
			if(uv_scroll_position_right > 1f || uv_scroll_position_right < -1f)
			{
				uv_scroll_position_right -= (int)uv_scroll_position_right; 
			}

			uv_scroll_position = Mathf.Clamp(uv_scroll_position, -1f, 1f);
			uv_scroll_position_right = Mathf.Clamp(uv_scroll_position_right, -1f, 1f);

			if(track_material)
			{
			// When not independent, only the left offset drives the shared "_Tracks" property.
			if(independent == true)
			{
				track_material.SetFloat("_TracksLeft", uv_scroll_position);
				track_material.SetFloat("_TracksRight", uv_scroll_position_right);
			}
			else
				track_material.SetFloat("_Tracks", uv_scroll_position);
			}

			for(int i = 0; i < track_wheels.Length; ++i)
			{
				// Each multiplier array must be at least as long as its wheel array.
				track_wheels[i].Rotate(track_rot_dir, left_speed * track_wheels_multiplier[i], Space.Self);
			}
			for(int i = 0; i < track_wheels_right.Length; ++i)
			{
				track_wheels_right[i].Rotate(track_rot_dir, right_speed * track_wheels_multiplier_right[i], Space.Self);
			}
		}
		else
		{
			anim["Left"].speed = left_speed * speed_multiplier;
			anim["Right"].speed = right_speed * speed_multiplier;
		}
	}
}
