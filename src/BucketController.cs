/*
 * Tracks a loader bucket's tilt, fill and forward speed each frame. From these it sets the dumping
 * and moving_fwd flags, drives a particle effect from fill changes, and places a fill texture
 * between its empty and full poses. bucket_fill is only read here.
 */
using UnityEngine;

public class BucketController : MonoBehaviour {
	public ImplementController IC;
	public Rigidbody bucket_rb;
	public Transform bucket_tip;
	public Collider bucket_trig;
	public float bucket_size;
	public float bucket_fill;
	public float bucket_angle;
	public float bucket_speed;
	public Vector3 bdf_pos;
	public Vector3 bdf_scale;
	public Vector3 bde_pos;
	public Vector3 bde_scale;
	public Transform bd_texture;
	public bool moving_fwd;
	public bool dumping;
	public ParticleSystem bucket_ps;
	public float fill_multiplier = 1f;

	private float prev_bucket_fill;

	void Start() {
		if (bd_texture) {
			if (bucket_fill < 1f) {
				bd_texture.gameObject.SetActive(false);
			} else {
				bd_texture.gameObject.SetActive(true);
			}
			// bucket_fill/bucket_size is the fill fraction, which Lerp clamps to 0–1; fill 3 of
			// size 6 puts the texture halfway between its empty and full poses.
			bd_texture.localPosition = Vector3.Lerp(bde_pos, bdf_pos, bucket_fill/bucket_size);
	        bd_texture.localScale = Vector3.Lerp(bde_scale, bdf_scale, bucket_fill/bucket_size);
		}
	}

	// Essential Functions

	void Update(){
		// Without a rigidbody the whole update is skipped, so the flags and texture keep their
		// last values.
		if (bucket_rb == null) {
			return;
		}
        // Ranges from 0 to 180 degrees; above 110 with any fill counts as dumping.
        bucket_angle = Vector3.Angle(bucket_tip.transform.forward, Vector3.up);
        if (bucket_ps)
            bucket_ps.emissionRate = Mathf.Abs(prev_bucket_fill - bucket_fill) * 05 * 150f;

        prev_bucket_fill = bucket_fill;

		if (bucket_angle > 110 && bucket_fill > 0) {
            dumping = true;
            // Play is called only when stopped, so a running effect is not restarted every frame.
            if (bucket_ps && bucket_ps.isStopped)
                bucket_ps.Play();
		} else {
            dumping = false;
            if(bucket_ps)
                bucket_ps.Stop();
		}

        if (bd_texture) {
			if (bucket_fill < 1f) {
				bd_texture.gameObject.SetActive(false);
			} else {
				bd_texture.gameObject.SetActive(true);
			}
	        bd_texture.localPosition = Vector3.Lerp(bde_pos, bdf_pos, bucket_fill/bucket_size);
	        bd_texture.localScale = Vector3.Lerp(bde_scale, bdf_scale, bucket_fill/bucket_size);
	     }
		// Velocity along this object's local z; above 0.25 counts as moving forward.
		bucket_speed = transform.InverseTransformDirection(bucket_rb.velocity).z;	    	
		if (bucket_speed > 0.25f) {
			moving_fwd = true;
		} else {
			moving_fwd = false;
		}
	}
}
