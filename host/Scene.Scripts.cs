// Stand-in for the game's Unity scene (not in this repository): the host builds it in code.
using UnityEngine;
using Tellafen.ScreenShooter;

namespace Host
{
	// One of each of the scene's small scripts, on the home tile, with what each reads.
	public static partial class Scene
	{
		/// <summary>
		/// Builds one holder root and hangs one instance of each small scene script under it,
		/// filling the references each reads from the LevelController or from new children,
		/// textures and materials. Build calls it after Player and Fields, so LC.Player and
		/// LC.FieldControllers are already set; earlier, those reads would throw on null. Root
		/// creates the holder inactive, so none of these components wake until Build activates the
		/// roots at its end, after the UI is built and Fill has run over every component.
		/// </summary>
		static void SceneScripts(LevelController LC)
		{
			// Child places each object by world position, so many of the children below share this
			// exact point rather than an offset from it.
			GameObject s = Root("SceneScripts", 280, G, 280);

			Child(s, "FieldInfoCube", 300, G, 600).AddComponent<FieldInfoCube>().LC = LC;

			GameObject fe = Child(s, "FieldElevationTest", 100, G, 100);
			FieldElevationTest elevation = fe.AddComponent<FieldElevationTest>();
			// Field 0 is the tile at map offset (0, 0), spanning 0 to 256 m, so it covers this
			// test object at (100, 100).
			elevation.field = LC.FieldControllers[0];
			elevation.wheel = Child(fe, "Wheel", 100, G + 0.5f, 100).transform;
			elevation.sphere = Child(fe, "Sphere", 100, G, 100).transform;
			elevation.heightmap = new Texture2D(256, 256) { name = "heightmap" };
			elevation.uv_scale = 1;
			elevation.displacement = 0.2f;

			GameObject tc = Child(s, "TextureCreator", 280, G, 280);
			tc.AddComponent<TextureCreator>().field_texture = new Texture2D(512, 512) { name = "field_texture" };
			// GetComponent returns the TextureCreator added just above, since it is the only one
			// on this object.
			tc.GetComponent<TextureCreator>().rotation_value = 45;

			GameObject t0 = Child(s, "Test", 280, G, 280);
			Renderer(t0);
			Test test = t0.AddComponent<Test>();
			test.texture = new Texture2D(256, 256) { name = "texture" };
			test.texture2 = new Texture2D(256, 256) { name = "texture2" };
			test.trans = LC.Player.transform;
			test.update_timer_limit = 1;
			GameObject t1 = Child(s, "Test1", 280, G, 280);
			Renderer(t1);
			Test1 test1 = t1.AddComponent<Test1>();
			test1.texture = new Texture2D(256, 256) { name = "texture" };
			test1.texture2 = new Texture2D(256, 256) { name = "texture2" };
			test1.trans = LC.Player.transform;
			test1.update_timer_limit = 1;
			test1.update = true;	// nothing in the code sets it: the scene ticks it

			Child(s, "SmoothFilter", 280, G, 280).AddComponent<SmoothFilter>();
			Child(s, "Rotator", 280, G + 3, 280).AddComponent<Rotator>().Angles = new Vector3(0, 30, 0);
			GameObject tm = Child(s, "TextMeshLookat", 280, G + 3, 282);
			tm.AddComponent<TextMeshLookat>().tm = tm.AddComponent<TextMesh>();
			Child(s, "Steering_Wheel", 280, G + 2, 284).AddComponent<Steering_Wheel>();

			// tracks scrolled by the rpm of the wheels under two suspensions
			GameObject tr = Child(s, "TrackAnimator", 290, G, 280);
			// Each Wheel is parented under its own Suspension; TrackAnimator and TrackWheels below
			// are handed the same two suspensions.
			Suspension left = Child(tr, "LeftSuspension", 289, G, 280).AddComponent<Suspension>();
			Child(left.gameObject, "LeftWheel", 289, G, 280).AddComponent<Wheel>();
			Suspension right = Child(tr, "RightSuspension", 291, G, 280).AddComponent<Suspension>();
			Child(right.gameObject, "RightWheel", 291, G, 280).AddComponent<Wheel>();
			TrackAnimator ta = tr.AddComponent<TrackAnimator>();
			ta.uv_tracks = true;
			ta.left_suspension = left;
			ta.right_suspension = right;
			ta.uv_scroll_speed = 0.1f;
			ta.track_material = Mat("track_material");
			ta.track_wheels = new[] { Child(tr, "TrackWheelLeft", 289, G + 0.5f, 281).transform };
			ta.track_wheels_multiplier = new[] { 1f };
			ta.track_wheels_right = new[] { Child(tr, "TrackWheelRight", 291, G + 0.5f, 281).transform };
			ta.track_wheels_multiplier_right = new[] { 1f };
			TrackWheels tw = tr.AddComponent<TrackWheels>();
			tw.left_suspension = left;
			tw.right_suspension = right;
			tw.ta = ta;

			GameObject al = Child(s, "AugerLineup", 295, G + 2, 280);
			AugerLineup auger = al.AddComponent<AugerLineup>();
			auger.auger_base = al.transform;
			auger.auger_tube = Child(al, "AugerTube", 295, G + 2.5f, 280).transform;
			// AugerEnd is parented under the tube rather than the base, so it moves with the tube;
			// it sits 1.5 m above the tube and 5 m along z.
			auger.auger_end = Child(auger.auger_tube.gameObject, "AugerEnd", 295, G + 4, 285).transform;

			GameObject bu = Child(s, "BucketController", 300, G + 1, 280);
			BucketController bucket = bu.AddComponent<BucketController>();
			bucket.bucket_rb = bu.AddComponent<Rigidbody>();
			// Kinematic, so gravity and collisions do not move the bucket's body while it carries
			// the trigger box.
			bucket.bucket_rb.isKinematic = true;
			bucket.bucket_tip = Child(bu, "BucketTip", 300, G + 1, 281).transform;
			bucket.bucket_trig = Box(bu, new Vector3(2, 1, 1), true);
			bucket.bd_texture = Child(bu, "BucketDirt", 300, G + 1, 280).transform;
			bucket.bucket_ps = Child(bu, "BucketDust", 300, G + 1, 281).AddComponent<ParticleSystem>();
			bucket.bucket_size = 1000;
			bucket.bdf_scale = Vector3.one;

			GameObject hy = Child(s, "HydraulicController", 305, G + 1, 280);
			HydraulicController hc = hy.AddComponent<HydraulicController>();
			// Each array here holds one entry, for the single Arm.
			hc.transforms = new[] { Child(hy, "Arm", 305, G + 1, 281).transform };
			hc.in_angles = new[] { Vector3.zero };
			hc.out_angles = new[] { new Vector3(45, 0, 0) };
			hc.speed = new[] { 1f };
			hc.cylinder = new[] { Child(hy, "Cylinder", 305, G + 1, 280).transform };
			hc.pivot_lookat = new[] { Child(hy, "Pivot", 305, G + 2, 281).transform };
			hc.go_out = true;

			Child(s, "MudTrailerTrigger", 310, G + 1, 280).AddComponent<MudTrailerTrigger>();

			// Placed 0.5 m up, half its 1 m box, so its bottom is at G, exactly the top of the
			// Ground box centred at G - 0.5 with height 1.
			GameObject bale = Child(s, "BaleLogMP", 315, G + 0.5f, 280);
			bale.AddComponent<PhotonView>();
			Box(bale, Vector3.one, false);
			// Non-kinematic, so once the root is activated the bale falls under gravity and rests
			// on the ground.
			bale.AddComponent<Rigidbody>();
			bale.AddComponent<BaleLogMP>();
		}
	}
}
