using System;
using System.Linq;
using UnityEngine;
using Xunit;
using CT = FieldController.CropType;

namespace Game.Tests
{
	// Forage harvest, snow work, hired worker, GPS line, crop duster, foliage mesh.
	// Field 6 (purchased, workable inside 16..240) lies at x 256..512, z 512..768; vehicles are set down there facing +z and driven.
	public class FieldServiceTests : HostTest
	{
		/// <summary>
		/// Field 6 is the only bought bare field here, so every cell index below is world minus
		/// (256, 512).
		/// </summary>
		FieldController F6 { get { return LC.FieldControllers[6]; } }

		VehicleController Vehicle(string name)
		{
			return LC.Vehicles.First(v => v.name.Contains(name));
		}

		// sets the vehicle down on field 6 cell (x, z) heading yaw and drives it from the map
		void Drive(VehicleController vc, int x, int z, float yaw)
		{
			// Field 6's origin is (256, 512), so cell (x, z) maps to world (256 + x, 512 + z); y
			// 25 sets the vehicle down from above the ground.
			vc.transform.position = new Vector3(256 + x, 25, 512 + z);
			vc.transform.rotation = Quaternion.Euler(0, yaw, 0);
			// The map drives a vehicle by its index in LC.Vehicles; the frames let it settle and
			// take the controls.
			Run("tap LevelController.MapDriveVehicle " + LC.Vehicles.IndexOf(vc), "frames 5");
		}

		// sets a layer of field 6's cells x0..x1, z0..z1 (inclusive), and their crop when given
		void Cells(int x0, int x1, int z0, int z1, int layer, ushort value, CT? crop = null)
		{
			for (int x = x0; x <= x1; x++) {
				for (int z = z0; z <= z1; z++) {
					// Layers used here are 0 growth, 1 stage, 2 percent, 3 snow and 4 fertilizer.
					F6.growth_data[x, z, layer] = value;
					if (crop != null) {
						F6.foliage_type[x, z] = crop.Value;
					}
				}
			}
		}

		/// <summary>
		/// Walks all 256 × 256 cells, including the border outside the workable 16..240.
		/// </summary>
		int Count(Func<int, int, bool> cell)
		{
			int n = 0;
			for (int x = 0; x < 256; x++) {
				for (int z = 0; z < 256; z++) {
					n += cell(x, z) ? 1 : 0;
				}
			}
			return n;
		}

		[Fact]
		public void J18_AForageHarvesterCutsRipeCornIntoTheSilageWagonBesideIt()
		{
			NewGame();
			VehicleController fh = Buy<VehicleController>("Vehicles/FUSA_Forage_Harvester");
			HayEquipmentController header = Buy<HayEquipmentController>("Implements/FUSA_Forage_Header");
			TrailerController wagon = Buy<TrailerController>("Implements/FUSA_Silage_Wagon");
			// Stage 3 is ripe corn, as the forage test below shows.
			Cells(100, 140, 30, 90, 1, 3, CT.corn);
			Cells(100, 140, 30, 90, 0, 30000);
			Drive(fh, 120, 20, 0);
			Hitch(fh, header);
			// lowered and running, but no silage wagon within reach: it cuts nothing
			Run("tap InterfaceController.ButtonRaiseLower", "tap InterfaceController.ButtonActivate", "dt 0.1", "tap InterfaceController.UpdateThrottle 1", "frames 40");
			// Both must be zero: an empty wagon and not one cell cut.
			Assert.Equal(0, wagon.storage + Count((x, z) => F6.foliage_type[x, z] == CT.harvested_corn));

			// a wagon alongside: the corn goes into it as silage
			wagon.transform.position = fh.transform.position + new Vector3(-6, 0, 0);
			Run("frames 30");
			Assert.True(wagon.storage > 500 && wagon.crop_type == CT.silage && header.forage_wagon == wagon);
			// With no fertilizer set, each cut cell yields 10 silage, so the load is ten times the
			// cut cells.
			Assert.Equal(wagon.storage, Count((x, z) => F6.foliage_type[x, z] == CT.harvested_corn) * 10);
			// The cell now under the harvester in its own column has been cut.
			Assert.Equal(CT.harvested_corn, F6.foliage_type[120, (int)fh.transform.position.z - 512]);
			// Column 110 lies outside the header's width and keeps its corn.
			Assert.Equal(CT.corn, F6.foliage_type[110, 45]);
		}

		// One 0.5 m box over a cell: FieldAction works that cell once.
		Vector2 ActOn(FieldController fc, int x, int z, FieldController.ActionType action, CT crop)
		{
			// The box is half a metre square, so it falls inside one cell and FieldAction works
			// only that cell.
			GameObject box = new GameObject("Box");
			box.transform.position = new Vector3(fc.map_offset.x + x, 25, fc.map_offset.y + z);
			BoxCollider c = box.AddComponent<BoxCollider>();
			c.size = new Vector3(0.5f, 1, 0.5f);
			c.isTrigger = true;
			Vector2 result = fc.FieldAction(action, crop, c);
			// The box is destroyed at once so it cannot touch later calls or physics.
			UnityEngine.Object.DestroyImmediate(box);
			return result;
		}

		[Fact]
		public void ForageTakesRipeCornByItsStageAndHayMoundsByTheirFertilizer()
		{
			NewGame();
			var corn = FieldController.ActionType.forage_corn;
			var hay = FieldController.ActionType.forage_hay;
			// corn by stage (young, ripe, dry) with 4 fertilizer: nothing, 10 + 4, 5 + 4
			int[] got = new[] { 2, 3, 4 }.Select(stage => {
				// The same cell is reset to corn each round, since a harvest leaves it
				// harvested_corn.
				Cells(50, 50, 50, 50, 1, (ushort)stage, CT.corn);
				Cells(50, 50, 50, 50, 4, 4);
				return (int)ActOn(F6, 50, 50, corn, CT.corn).x;
			}).ToArray();
			// Ripe gives 10 + 4 = 14 and dry gives 5 + 4 = 9.
			Assert.Equal(new[] { 0, 14, 9 }, got);
			Assert.Equal(CT.harvested_corn, F6.foliage_type[50, 50]);
			// a dry hay mound: the corn header leaves it, the hay pickup takes its fertilizer and leaves hay; ripe corn is no hay
			Cells(60, 60, 60, 60, 4, 7, CT.hay_mound_dry);
			Cells(70, 70, 70, 70, 1, 3, CT.corn);
			// Results are the corn header on the dry mound, the hay pickup on it (its fertilizer
			// 7) and the hay pickup on ripe corn.
			Assert.Equal(new[] { 0f, 7f, 0f }, new[] { ActOn(F6, 60, 60, corn, CT.corn).x, ActOn(F6, 60, 60, hay, CT.hay).x, ActOn(F6, 70, 70, hay, CT.hay).x });
			Assert.Equal(CT.hay, F6.foliage_type[60, 60]);
			// a field not bought gives nothing
			FieldController f7 = LC.FieldControllers[7];
			f7.foliage_type[50, 50] = CT.corn;
			f7.growth_data[50, 50, 1] = 3;
			// Only fields 5 and 6 start bought, so field 7 yields nothing even with ripe corn.
			Assert.Equal(0, ActOn(f7, 50, 50, corn, CT.corn).x);
		}

		[Fact]
		public void J19_InWinterTheTruckBladePushesTheSnowOffTheCellsItCrosses()
		{
			NewGame();
			VehicleController truck = Vehicle("FUSA_SSD");
			SnowPlowController blade = Buy<SnowPlowController>("Implements/FUSA_Snow_Blade");
			// A winter month, when the blade and layer 3 snow are in play.
			LC.weather.monthCounter = 11;
			// Layer 3 holds 140 here; 40 is what a cleared cell holds.
			Cells(100, 140, 30, 90, 3, 140);
			Drive(truck, 120, 14, 0);
			Hitch(truck, blade);

			// raised, it rides over the snow
			Run("tap InterfaceController.ButtonRaiseLower", "dt 0.1", "tap InterfaceController.UpdateThrottle 0.6", "frames 20", "tap InterfaceController.UpdateThrottle 0.35", "frames 10");
			Assert.True(blade.raised);
			// Every cell must still be 140 inside the rectangle or 40 outside it.
			Assert.Equal(0, Count((x, z) => F6.growth_data[x, z, 3] != 140 && F6.growth_data[x, z, 3] != 40));

			// lowered, it clears a strip and heaps the snow ahead of it
			int start = (int)blade.transform.position.z - 512;
			Run("tap InterfaceController.ButtonRaiseLower", "tap InterfaceController.UpdateThrottle 0.6", "frames 30");
			int end = (int)blade.transform.position.z - 512;
			Assert.True(!blade.raised && end > start + 8);
			// Cells near the start, which the blade may only partly cover, are skipped, as is
			// anything below z 31 where no snow lay. Column 110 is outside the blade and keeps its
			// 140.
			for (int z = Math.Max(start + 2, 31); z < end; z++) {
				Assert.Equal(40, F6.growth_data[120, z, 3]);
				Assert.Equal(140, F6.growth_data[110, z, 3]);
			}
			// The pushed snow heaps in the few cells just ahead of where the blade stopped.
			Assert.True(Enumerable.Range(end, 4).Max(z => F6.growth_data[120, z, 3]) > 140);
		}

		[Fact]
		public void TheRearBlowerThrowsSnowAsideOnlyLoweredAndReversingAndTheLoaderBucketFillsAndDumps()
		{
			NewGame();
			SnowPlowController blower = Buy<SnowPlowController>("Implements/FUSA_Snow_Blower");
			VehicleController loader = Buy<VehicleController>("Vehicles/FUSA_Loader_Tractor");
			SnowPlowController bucket = Buy<SnowPlowController>("Implements/FUSA_Loader_Bucket");
			VehicleController tractor = Vehicle("IH1086");
			LC.weather.monthCounter = 11;
			// Snow ends at z 79 and the tractor stands at 90, so only backing up brings the blower
			// onto it.
			Cells(100, 140, 30, 79, 3, 140);
			Drive(tractor, 120, 90, 0);
			Hitch(tractor, blower);
			// Throttle 0 backs the tractor up. While the blower is raised, nothing may change.
			Run("tap InterfaceController.ButtonActivate", "dt 0.1", "tap InterfaceController.UpdateThrottle 0", "frames 40");
			Assert.True(blower.is_active && blower.raised);
			Assert.Equal(0, Count((x, z) => F6.growth_data[x, z, 3] != 140 && F6.growth_data[x, z, 3] != 40));
			Run("tap InterfaceController.ButtonRaiseLower", "tap InterfaceController.UpdateThrottle 0.35", "frames 10", "tap InterfaceController.UpdateThrottle 0", "frames 30");
			// One cell ahead of the blower's position is inside the cleared row.
			int z0 = (int)blower.transform.position.z - 512 + 1;
			Assert.True(!blower.raised && z0 < 78);
			// three cells cleared under the blower, thrown 8 and 12 m to its right
			Assert.Equal(new ushort[] { 140, 40, 40, 40, 140 }, Enumerable.Range(118, 5).Select(x => F6.growth_data[x, z0, 3]));
			// Columns 128 and 132 are 8 and 12 m to the right of column 120.
			Assert.True(F6.growth_data[128, z0, 3] > 140 && F6.growth_data[132, z0, 3] > 140);

			Cells(100, 140, 30, 90, 3, 140);
			// Stops the tractor before the loader takes over.
			Run("tap InterfaceController.UpdateThrottle 0.35");
			Drive(loader, 120, 20, 0);
			Hitch(loader, bucket);
			// level, the bucket pushes; tipped back 22 degrees it fills up
			Run("tap InterfaceController.UpdateThrottle 1", "frames 30");
			Assert.Equal(0, bucket.storage);
			Assert.True(Count((x, z) => F6.growth_data[x, z, 3] > 140) > 0);
			Run("axis Bucket 1", "frames 5", "axis Bucket 0", "frames 30");
			// 3000 is what a full bucket holds.
			Assert.Equal(3000, bucket.storage);
			// arm up, then tipped forward past 60 degrees: it dumps on the cells under its edge
			Run("axis Loader 1", "frames 10", "axis Loader 0");
			// Counted before dumping, so the dump must add cells at 240 on top of whatever the
			// pushing already made.
			int full = Count((x, z) => F6.growth_data[x, z, 3] == 240);
			Assert.Equal(3000, bucket.storage);
			Run("axis Bucket 1", "frames 25", "axis Bucket 0");
			Assert.True(bucket.storage < 3000);
			Assert.True(Count((x, z) => F6.growth_data[x, z, 3] == 240) > full);
		}

		[Fact]
		public void J20_AHiredWorkerPlowsTheFieldForAWageUntilDismissed()
		{
			NewGame();
			VehicleController tractor = Vehicle("IH1086");
			ImplementController plow = LC.Implements.First(i => i.name.Contains("Plow"));
			// Clears the whole workable ground to harvested so the plow has work everywhere.
			Cells(16, 239, 16, 239, 0, 0, CT.harvested);
			// With no passes generated, the edges parent holds 4 children; generated points are
			// added under it and removed again on dismissal.
			Transform edges = F6.WaypointBottom.parent;

			// on the road beyond the field's edge nobody can be hired
			Drive(tractor, 253, 100, 0);
			Hitch(tractor, plow);
			Assert.DoesNotContain("buttonHireWorker", Run("screen", "tap InterfaceController.ButtonHireWorker", "frames 2"));
			Assert.True(!tractor.hired_worker && edges.childCount == 4);

			// Back inside the workable ground, so the hire button must reappear.
			tractor.transform.position = new Vector3(256 + 100, 25, 512 + 40);
			float money = LC.PlayerMoney;
			Assert.Contains("buttonHireWorker", Run("frames 3", "screen"));
			Run("tap InterfaceController.ButtonHireWorker", "dt 0.1", "frames 50");
			// a pass per plow width from the tractor to the right edge, each with its bottom, top and headland point
			Assert.Equal(4 + 3 * 55, edges.childCount);
			Assert.Equal("GenTop0_FUSA_IH1086(Clone)", tractor.GetComponent<FollowAI>().target.name);
			Assert.True(tractor.hired_worker && plow.is_active && tractor.transform.position.z > 512 + 55);
			Assert.True(Count((x, z) => x >= 16 && x < 240 && z >= 16 && z < 240 && F6.foliage_type[x, z] == CT.none) > 50);
			// The wage so far is 100 / 60 × 5 ≈ 8.33, compared to one decimal.
			Assert.Equal(money - 100f / 60 * 5, LC.PlayerMoney, 1);

			Run("tap InterfaceController.ButtonHireWorker", "frames 20");
			Assert.True(!tractor.hired_worker && !plow.is_active && edges.childCount == 4);
			// Dismissed, nothing more is charged.
			Assert.Equal(money - 100f / 60 * 5, LC.PlayerMoney, 1);

			// where the top edge ends short of the bottom edge, the last pass has only its bottom point: along the field and across it
			F6.WaypointTop.GetChild(21).SetParent(null);
			F6.WaypointRight.GetChild(21).SetParent(null);
			Run("tap InterfaceController.ButtonHireWorker", "frames 2");
			// A remainder of 1 means the last pass has only its bottom point.
			Assert.True(tractor.hired_worker && (edges.childCount - 4) % 3 == 1);
			Run("tap InterfaceController.ButtonHireWorker", "frames 2");
			// Turned 90 degrees, the passes run across the field, so the right edge is the
			// shortened one.
			tractor.transform.rotation = Quaternion.Euler(0, 90, 0);
			Run("tap InterfaceController.ButtonHireWorker", "frames 2");
			Assert.True(tractor.hired_worker && (edges.childCount - 4) % 3 == 1);
		}

		[Fact]
		public void AHiredWorkerRaisesTheImplementToTurnOnTheHeadland()
		{
			NewGame();
			VehicleController tractor = Vehicle("IH1086");
			ImplementController plow = LC.Implements.First(i => i.name.Contains("Plow"));
			// Starting near the top edge at z 215 puts the end of the first pass close.
			Drive(tractor, 100, 215, 0);
			Hitch(tractor, plow);
			Run("tap InterfaceController.ButtonHireWorker", "dt 0.1", "frames 70");
			// past the top of the pass it turns towards the headland point with the plow up
			Assert.True(tractor.GetComponent<FollowAI>().target.name.StartsWith("GenMid1_") && !tractor.HydraulicA.go_out);
			Run("frames 100");
			Assert.True(tractor.GetComponent<FollowAI>().target.name.StartsWith("GenBottom1_") && tractor.HydraulicA.go_out);
			// It comes back down the next pass facing -z.
			Assert.InRange(tractor.transform.forward.z, -1f, -0.9f);
		}

		[Fact]
		public void J21_TheGPSLineRunsAcrossTheFieldAlongTheVehiclesHeading()
		{
			NewGame();
			VehicleController tractor = Vehicle("IH1086");
			Transform line = LC.GetComponent<GPSLine>().line;
			Drive(tractor, 100, 40, 0);
			Assert.False(line.gameObject.activeSelf);
			Assert.Contains("buttonGPS: button", Run("screen"));
			Run("tap InterfaceController.ButtonGPS");
			// It is centred on the vehicle's x and the field's middle z (512 + 128 = 640), facing
			// +z.
			Assert.True(line.gameObject.activeSelf && line.position == new Vector3(356, 25, 640) && line.rotation == Quaternion.identity);
			// 256 spans the whole field.
			Assert.Equal(256, line.localScale.z, 3);

			// turned 60 degrees right: from the bottom edge to the right edge through the vehicle
			tractor.transform.rotation = Quaternion.Euler(0, 60, 0);
			Run("tap InterfaceController.ButtonGPS");
			// The line's two ends, half its length either side of its centre.
			Vector3 from = line.position - line.forward * line.localScale.z / 2, to = line.position + line.forward * line.localScale.z / 2;
			// At 60 degrees it runs from the bottom edge (z 512) to the right edge (x 512).
			Assert.Equal(512, from.z, 2);
			Assert.Equal(512, to.x, 2);
			Assert.Equal(60, line.eulerAngles.y, 2);
			// A zero cross product puts the vehicle on the line.
			Assert.Equal(0, Vector3.Cross(line.forward, tractor.transform.position - from).magnitude, 2);
		}

		[Fact]
		public void J22_AHiredCropDusterChargesFliesTheFieldAndFertilizesItAndAPlaneFliesOverAtRandom()
		{
			NewGame();
			Cells(16, 239, 16, 239, 4, 0);
			CropDuster plane = LC.CropDusterPlane;
			Run("tap InterfaceController.CropDusterService 6", "frames 1");
			// Money is charged at once and the plane shows.
			Assert.True(LC.PlayerMoney == 23000 && plane.gameObject.activeSelf);
			Run("dt 0.1", "frames 20");
			// After 2 s of game time the plane is at z 608 (512 + 16 + 80), short of cell z 100
			// (world 612), which is still undusted.
			Assert.Equal(512 + 16 + 80, plane.transform.position.z, 2);
			Assert.Equal(0, F6.growth_data[100, 100, 4]);
			Run("frames 40");
			Assert.False(plane.gameObject.activeSelf);
			// Each dusted cell is marked 2 in layer 6 and holds fertilizer 10.
			Assert.Equal(Count((x, z) => F6.growth_data[x, z, 6] == 2), Count((x, z) => F6.growth_data[x, z, 4] == 10));

			// a field not bought is flown but not dusted
			Run("tap InterfaceController.CropDusterService 7", "frames 70");
			Assert.True(!plane.gameObject.activeSelf && LC.FieldControllers[7].growth_data[100, 100, 4] == 0);

			CropDuster flyover = LC.CropDusterPlaneFlyover;
			Assert.False(flyover.gameObject.activeSelf);
			// A timer just above zero starts the flyover within the next frames.
			LC.CropDusterPlaneFlyoverTimer = 0.05f;
			Run("frames 5");
			Vector3 a = flyover.points.GetChild(0).position, b = flyover.points.GetChild(1).position, p = flyover.transform.position;
			Assert.True(flyover.gameObject.activeSelf && p != a);
			// The distances add up only when p lies on the segment from a to b.
			Assert.Equal(Vector3.Distance(a, b), Vector3.Distance(a, p) + Vector3.Distance(p, b), 2);
			Run("frames 320");
			Assert.True(!flyover.gameObject.activeSelf && flyover.transform.position == b);
		}

		// frames until done (the foliage is built on its own thread)
		void Until(Func<bool> done)
		{
			// Capped at 200 frames so a mesh that never comes fails rather than hangs.
			for (int i = 0; i < 200 && !done(); i++) {
				Run("frames 1");
			}
			Assert.True(done());
		}

		[Fact]
		public void J23_TheFoliageMeshIsBuiltFromTheCropsNearTheCameraAndFollowsThem()
		{
			NewGame();
			FoliageCreator foliage = F6.GetComponentInChildren<FoliageCreator>();
			LC.Player.transform.position = new Vector3(256 + 120, 26, 512 + 20);
			Run("frames 10");
			// With no crops near the camera the renderer stays off.
			Assert.False(foliage.mr.enabled);

			// young corn ahead: a quad of 4 vertices per visible cell, near ones transparent, far ones opaque
			Cells(110, 130, 20, 60, 1, 1, CT.corn);
			Cells(110, 130, 20, 60, 2, 300);
			// Two submeshes hold the near transparent quads and the far opaque ones.
			Until(() => foliage.mr.enabled && foliage.mf.sharedMesh.subMeshCount == 2);
			Mesh mesh = foliage.mf.sharedMesh;
			// Each quad is 4 vertices and 2 triangles (6 indices).
			Assert.True(mesh.vertexCount > 40 && mesh.vertexCount % 4 == 0 && mesh.triangles.Length == mesh.vertexCount / 4 * 6);
			// Vertices are in field-local coordinates, so they stay within the crop rectangle
			// 110..130, 20..60.
			Assert.True(mesh.vertices.All(v => v.x >= 110 && v.x <= 130 && v.z >= 20 && v.z <= 60));

			// harvested with straw mounds on every second cell: a mound submesh of their heaps, no crop quads
			Cells(110, 130, 20, 60, 1, 0, CT.harvested);
			for (int x = 110; x <= 130; x += 2) {
				for (int z = 20; z <= 60; z += 2) {
					F6.foliage_type[x, z] = CT.straw_mound;
					F6.growth_data[x, z, 1] = 1;
				}
			}
			// A mound heap is 5 vertices and 4 triangles (12 indices).
			Until(() => foliage.mf.sharedMesh.subMeshCount == 1 && foliage.mf.sharedMesh.vertexCount % 5 == 0 && foliage.mf.sharedMesh.vertexCount > 0);
			Assert.Equal(foliage.mf.sharedMesh.vertexCount / 5 * 12, foliage.mf.sharedMesh.triangles.Length);

			// all gone: nothing to draw
			Cells(110, 130, 20, 60, 1, 0, CT.none);
			Until(() => !foliage.mr.enabled);
		}
	}
}
