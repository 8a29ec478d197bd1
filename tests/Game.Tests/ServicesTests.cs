/*
 * Exercises the tornado, cloud backup and restore, the money-recovery web request, hosting and
 * joining multiplayer games, RPC handlers and the scene's helper scripts. Each test drives the
 * game with Run commands and then checks game state or printed values. Results that arrive late,
 * such as a web answer or painted texture pixels, are awaited by stepping single frames with short
 * sleeps in between, as FramesUntil does. Two tests change shared state and undo it in finally:
 * the recovery test points Engine.WebServer at a local HttpListener and restores it, and the
 * hosting test clears the engine and disconnects PhotonNetwork.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Tornado, cloud backup, money recovery, multiplayer, scene scripts.
	public class ServicesTests : HostTest
	{

		// frames until the game's log shows the text (a web request answers on its own thread)
		string FramesUntil(string text)
		{
			string log = string.Empty;
			// The whole log is gathered and returned even when the text never shows up, so callers
			// still assert on it. The loop gives up after 200 rounds, each a 10 ms sleep plus one
			// frame, which is about 2 s of waiting.
			for (int i = 0; i < 200 && !log.Contains(text); i++) {
				Thread.Sleep(10);
				log += Run("frames 1");
			}
			return log;
		}

		[Fact]
		public void J44_TheTornadoMovesAndLiftsTheBodiesItOverlaps()
		{
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Transform tornado = Shell.One("TornadoController").transform;
			GameObject bale = (GameObject)Resources.Load("FUSA_Round_Bale_Hay");
			// Both bales start 4 units ahead of the tornado in z and 0.75 above it. This one is in
			// line with the tornado; the other is 16 units to the side.
			Transform inPath = UnityEngine.Object.Instantiate(bale, tornado.position + new Vector3(0, 0.75f, 4), Quaternion.identity).transform;
			Transform beside = UnityEngine.Object.Instantiate(bale, tornado.position + new Vector3(16, 0.75f, 4), Quaternion.identity).transform;
			float z = tornado.position.z, top = 0;
			string log = string.Empty;
			// 15 rounds of 10 frames is 150 frames. The highest y the in-line bale reaches is
			// kept, because it may fall again before the end.
			for (int i = 0; i < 15; i++) {
				log += Run("frames 10");
				top = Mathf.Max(top, inPath.position.y);
			}
			// Over those 150 frames the tornado must advance 6 units in z, checked to one decimal.
			Assert.Equal(z + 6, tornado.position.z, 1);
			Assert.True(top > 26.5f, "top " + top);
			Assert.True(Quaternion.Angle(Quaternion.identity, inPath.rotation) > 10);
			// The side bale must end at 25.75 with no rotation, so it was neither lifted nor
			// turned.
			Assert.Equal(25.75f, beside.position.y, 2);
			Assert.Equal(Quaternion.identity, beside.rotation);
			// the ground under it has no Rigidbody: no trigger message, no error
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void J46_CloudBackupCopiesTheSaveFilesAndRestoreIsRefusedWhileSignedOut()
		{
			NewGame();
			// Both variables are emptied first, so the equality checks below prove that the backup
			// wrote them.
			CloudOnce.CloudVariables.PlayerMoney = CloudOnce.CloudVariables.vehicles = string.Empty;
			string log = Run("tap InterfaceController.CloudPanel 0", "tap InterfaceController.CloudPanel 3", "frames 1");
			Assert.Contains("Backed up to cloud", log);
			Assert.Contains("MessagePanelText: \"Saved To Cloud\"", Run("screen"));
			// Each backed-up variable must hold the Base64 text of its save file's bytes, read
			// straight from the data folder.
			Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Data, "PlayerMoney"))), CloudOnce.CloudVariables.PlayerMoney);
			Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Data, "vehicles.txt"))), CloudOnce.CloudVariables.vehicles);
			// FieldsOwned is stored as a comma-separated list of 16 values, not as Base64.
			Assert.Equal("0,0,0,0,0,1,1,0,0,0,0,0,0,0,0,0", CloudOnce.CloudVariables.FieldsOwned);
			Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Data, "SquareBalesHay.txt"))), CloudOnce.CloudVariables.SquareBalesHay);

			// The controller instance is kept so the test can show that the refused restore did
			// not reload the game.
			LevelController lc = LC;
			// The money drops from 25000 to 24000 locally. A restore would bring back the
			// backed-up 25000.
			Run("tap LevelController.SubtractMoney 1000");
			Assert.Contains("Not Restored", Run("tap InterfaceController.CloudPanel 2", "frames 2", "tap InterfaceController.CloudPanel 1"));
			Assert.Same(lc, LC);
			// The money is still 24000, so nothing was written over the local change.
			Assert.Equal("24000", Print("LevelController.PlayerMoney"));
		}

		[Fact]
		public void J47_TheMoneyRecoveryRequestFindsNoServerAndTheGameGoesOn()
		{
			NewGame();
			// The request goes out after dt 0.5 × 8 frames (4 s of game time). With no server to
			// answer, FramesUntil waits for the failure line.
			string log = Run("dt 0.5", "frames 8") + FramesUntil("No connection: ");
			Assert.Contains("No connection: ", log);
			Assert.DoesNotContain("Money Added", log);
			Assert.Equal("25000", Print("LevelController.PlayerMoney"));
			Assert.True(LC.game_loaded);
		}

		[Fact]
		public void TheRecoveryServersAnswerAddsThatMoneyAndSavesANumberOnly()
		{
			// Port 0 makes the OS pick a free port. The probe listener is stopped right away so
			// the HttpListener can claim that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener server = new HttpListener();
			server.Prefixes.Add("http://localhost:" + port + "/");
			server.Start();
			List<string> asked = new List<string>();
			// Two answers are queued: 1500 for the recovery request made on the new game, then 0
			// for the request started by ConnectToServer.
			Queue<string> answers = new Queue<string>(new[] { "1500", "0" });
			// GetContext blocks until a request comes in. server.Close in finally makes it throw,
			// and the catch ends the thread quietly. IsBackground keeps the thread from holding
			// the process open if it is still waiting.
			Thread serve = new Thread(() => {
				try {
					while (answers.Count > 0) {
						HttpListenerContext c = server.GetContext();
						// The request paths are added under a lock because the test thread reads
						// the list while this thread fills it.
						lock (asked) {
							asked.Add(c.Request.Url.PathAndQuery);
						}
						byte[] b = Encoding.UTF8.GetBytes(answers.Dequeue());
						c.Response.OutputStream.Write(b, 0, b.Length);
						c.Response.Close();
					}
				} catch (Exception) {
					// closed by the test
				}
			}) { IsBackground = true };
			serve.Start();
			// The previous server address is kept and restored in finally, so later tests do not
			// talk to this local server.
			string old = Engine.WebServer;
			Engine.WebServer = "http://localhost:" + port;
			try {
				NewGame();
				string log = Run("dt 0.5", "frames 8") + FramesUntil("Money Added");
				Assert.Contains("Money Added: 1500", log);
				Assert.Contains("Saving Game", log);
				// The first request carries the stored device id as its query. The next line
				// checks that the id is four characters long.
				Assert.Equal("/game_requests/fusa2_helper.php?device=" + PlayerPrefs.GetString("device_id"), asked[0]);
				Assert.Equal(4, PlayerPrefs.GetString("device_id").Length);
				// 25000 + 1500 = 26500. The same total is saved to PlayerPrefs as a float under
				// PlayerMoneyBackup.
				Assert.Equal("26500", Print("LevelController.PlayerMoney"));
				Assert.Equal(26500f, PlayerPrefs.GetFloat("PlayerMoneyBackup"));
				Assert.Contains("MessagePanelText: \"Money Recovered\"", Run("frames 1", "screen"));

				// "0" adds nothing
				Run("tap LevelController.ConnectToServer", "frames 11");
				// Up to 100 × 10 ms are spent waiting for the second request to reach the server.
				// The extra 50 ms lets its answer arrive before the frames below are run.
				for (int i = 0; i < 100 && asked.Count < 2; i++) {
					Thread.Sleep(10);
				}
				Thread.Sleep(50);
				Assert.DoesNotContain("Money Added", Run("frames 2"));
				// Exactly two requests were made: one on the new game and one on the tap.
				Assert.Equal(2, asked.Count);
				Assert.Equal("26500", Print("LevelController.PlayerMoney"));
			} finally {
				Engine.WebServer = old;
				server.Close();
			}
		}

		[Fact]
		public void J48_HostingMakesAMasterRoomThatLoadsSavesAndSyncs()
		{
			try {
				Host();
			} finally {
				// the room lives in the static Photon stand-in: leave it with the scene gone
				Engine.Clear();
				PhotonNetwork.Disconnect();
			}
		}

		void Host()
		{
			// A two-letter name is refused before any connection is made, and multiplayer stays
			// off.
			Run("tap InterfaceController.SMControl 1", "type InterfaceController.HostGameNameInput Al", "tap InterfaceController.HostMPGame");
			Assert.Contains("SM_Status: \"Please Enter Name!\"", Run("screen"));
			Assert.False(LC.playing_multiplayer);

			Run("type InterfaceController.HostGameNameInput Alice", "tap InterfaceController.HostMPGame", "frames 40");
			// The accepted name produces a room in which this player is master and PhotonNetwork
			// is out of offline mode.
			Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode);
			Assert.True(LC.playing_multiplayer && LC.game_loaded);
			Assert.Equal("Alice", PlayerPrefs.GetString("PlayerName"));
			// The player's capsule shows the host's name through its TextMeshLookat, and its first
			// child is inactive.
			GameObject capsule = LC.MC.PlayerCapsule;
			Assert.Equal("Alice", capsule.GetComponent<TextMeshLookat>().tm.text);
			Assert.False(capsule.transform.GetChild(0).gameObject.activeSelf);

			Assert.Contains("Saving Game", Run("tap InterfaceController.SelectStartingTractor 1", "frames 20"));
			Assert.True(File.Exists(Path.Combine(Data, "vehicles.txt")));
			// After the tractor is chosen, the capsule is placed at the player's position.
			Assert.Equal(LC.Player.transform.position, capsule.transform.position);

			// the master's field sync timer wraps at 2 s, the weather's at 10 s; autosave at 600 s
			LC.autosave_timer = 599.5f;
			// dt 0.25 × 10 frames is 2.5 s of game time, which carries the timer from 599.5 past
			// 600 and triggers the save.
			Assert.Contains("Saving Game", Run("dt 0.25", "frames 10"));
			Assert.InRange(LC.MC.weather_timer, 3f, 4f);
			// The two timers start together and the field timer wraps every 2 s. So after 3–4 s
			// the field timer sits about 2 s below the weather timer, with up to 0.3 s allowed for
			// frame steps.
			Assert.InRange(LC.MC.weather_timer - LC.MC.field_timer, 2f, 2.3f);
		}

		[Fact]
		public void J48_JoiningAGameThatIsNotHereFailsAndGoesBackOffline()
		{
			Run("tap InterfaceController.SMControl 2", "type InterfaceController.JoinGameIDInput AB1", "type InterfaceController.JoinGameNameInput Bob",
				"tap InterfaceController.JoinMPGame");
			// "AB1" fails the device-id check, while "abcd" on the next try passes it. A
			// two-letter name is then refused, as in hosting.
			Assert.Equal("Enter Correct Device ID!", Print("InterfaceController.SM_Status.text"));
			Run("type InterfaceController.JoinGameIDInput abcd", "type InterfaceController.JoinGameNameInput Bo", "tap InterfaceController.JoinMPGame");
			Assert.Equal("Please Enter Name!", Print("InterfaceController.SM_Status.text"));
			Assert.False(PhotonNetwork.connectedAndReady);

			// No game with id abcd exists, so the join fails after "Joining Game...". The game
			// returns to offline mode and the start menu, and the name "Bob" is still stored in
			// PlayerPrefs.
			string log = Run("type InterfaceController.JoinGameNameInput Bob", "tap InterfaceController.JoinMPGame", "frames 5");
			Assert.Contains("Joining Game...", log);
			Assert.Equal("Failed to Join: Game does not exist", Print("InterfaceController.SM_Status.text"));
			Assert.False(LC.playing_multiplayer);
			Assert.True(PhotonNetwork.offlineMode);
			Assert.False(LC.game_loaded);
			Assert.Contains("StartMenuPanel", Run("screen"));
			Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));

			// A failed join does not block single-player: it loads and offers the starting
			// tractor.
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.True(LC.game_loaded && !LC.playing_multiplayer);
			Assert.True(LC.IC.choose_tractor_panel.activeSelf);
		}

		[Fact]
		public void RpcsRoutedToTheLocalPlayerRunTheirHandlers()
		{
			// not yet connected: nothing is routed to a master, and the handler pays only on the master
			PhotonView mc = LC.MC.photonView;
			float before = LC.PlayerMoney;
			mc.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.MasterClient, 300f);
			mc.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.All, 300f);
			Assert.Equal(before, LC.PlayerMoney);

			// After NewGame this player is master. The MasterClient call reaches it and the Others
			// call, which leaves out the sender, does not: 25000 − 300 = 24700.
			NewGame();
			mc.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.MasterClient, 300f);
			mc.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.Others, 300f);
			Assert.Equal("24700", Print("LevelController.PlayerMoney"));

			// SyncWoodsTree with 1 and 3 hides tree 3 of the first woods. With 2 and 99 the index
			// is out of range, and the second woods keeps all its trees.
			mc.RPC("SyncWoodsTree", PhotonTargets.All, 1, 3);
			mc.RPC("SyncWoodsTree", PhotonTargets.All, 2, 99);
			Assert.False(LC.WoodsOneLogTreesRoot.GetChild(3).gameObject.activeSelf);
			Assert.True(LC.WoodsOneLogTreesRoot.GetChild(2).gameObject.activeSelf);
			Assert.All(Enumerable.Range(0, LC.WoodsTwoLogTreesRoot.childCount), i => Assert.True(LC.WoodsTwoLogTreesRoot.GetChild(i).gameObject.activeSelf));

			// field 5's growth, packed and compressed as SendFieldData does, lands in field 9 sent to this player
			FieldController from = LC.FieldControllers[5], to = LC.FieldControllers[9];
			from.growth_data[30, 40, 0] = 4000;
			// Layer 0 of the growth data is copied into a 256×256 ushort grid. BlockCopy then
			// turns it into 256 × 256 × 2 = 131072 bytes, which is the payload shape these checks
			// compress.
			ushort[,] grid = new ushort[256, 256];
			for (int x = 0; x < 256; x++) {
				for (int z = 0; z < 256; z++) {
					grid[x, z] = from.growth_data[x, z, 0];
				}
			}
			byte[] raw = new byte[256 * 256 * 2];
			Buffer.BlockCopy(grid, 0, raw, 0, raw.Length);
			byte[] packed = MultiplayerController.Compress(raw);
			// The grid is almost all one value, so it must shrink below a tenth of its size. The
			// round trip through Decompress must give back the same bytes.
			Assert.True(packed.Length < raw.Length / 10);
			Assert.Equal(raw, MultiplayerController.Decompress(packed));
			// Sending to PhotonNetwork.player delivers the RPC to this same player, so field 9
			// takes on field 5's growth.
			to.photonView.RPC("SendFieldDataGrowth", PhotonNetwork.player, packed);
			Assert.Equal(4000, to.growth_data[30, 40, 0]);
			Assert.Equal(from.growth_data[100, 100, 0], to.growth_data[100, 100, 0]);

			// a partial update writes its cells; one off the field is skipped
			to.photonView.RPC("SendFieldDataPartial", PhotonNetwork.player, new[] { new Vector2(7, 8), new Vector2(300, 8) },
				new byte[] { 1, 2, 3, 4 }, new byte[] { 50, 0, 0, 0 }, new byte[] { 60, 0, 0, 0 }, new byte[] { 70, 0, 0, 0 }, new byte[] { (byte)FieldController.CropType.wheat, 0 });
			// Each cell gets two growth bytes, combined low byte first: 1 + 2 × 256 = 0x0201. The
			// bytes 3 and 4 meant for the cell at x = 300, which lies off the 256-wide grid, are
			// dropped.
			Assert.Equal(0x0201, to.growth_data[7, 8, 0]);
			// The first byte of each remaining array goes to the cell: 50 to layer 4, 60 to layer
			// 8, 70 to layer 3, and the crop byte to foliage_type.
			Assert.Equal(50, to.growth_data[7, 8, 4]);
			Assert.Equal(60, to.growth_data[7, 8, 8]);
			Assert.Equal(70, to.growth_data[7, 8, 3]);
			Assert.Equal(FieldController.CropType.wheat, to.foliage_type[7, 8]);
		}

		[Fact]
		public void J49_TheFieldScriptsMirrorEditAndPaintTheFieldData()
		{
			// FieldInfoCube stands over field 6's cell (44, 88)
			FieldInfoCube cube = (FieldInfoCube)Shell.One("FieldInfoCube");
			FieldController f6 = LC.FieldControllers[6];
			// Layer 3 of the cell is set before a frame runs, and the cube reports it as moisture.
			f6.growth_data[44, 88, 3] = 77;
			Run("frames 1");
			Assert.Equal("(44.0, 88.0)", Print("FieldInfoCube.location"));
			Assert.Same(f6, cube.FC);
			Assert.Equal(77, cube.moisture);
			cube.cropType_change = FieldController.CropType.wheat;
			cube.growth_stage_change = 3;
			cube.change = true;
			Run("frames 1");
			// The cube clears change once it has written its crop and growth stage. Only its own
			// cell (44, 88) changes, not the neighbour at x = 45.
			Assert.False(cube.change);
			Assert.Equal(FieldController.CropType.wheat, f6.foliage_type[44, 88]);
			Assert.Equal(3, f6.growth_data[44, 88, 1]);
			Assert.Equal(FieldController.CropType.none, f6.foliage_type[45, 88]);
			// cropType is read back from the field one frame after the write.
			Run("frames 1");
			Assert.Equal(FieldController.CropType.wheat, cube.cropType);
			// the whole field: its workable cells, not the grass around them
			cube.cropType_change = FieldController.CropType.soybeans;
			cube.entire_field = cube.change = true;
			Run("frames 1");
			// Cell (200, 30) is inside the workable area and takes soybeans; cell (5, 30) at the
			// field's edge does not.
			Assert.Equal(FieldController.CropType.soybeans, f6.foliage_type[200, 30]);
			Assert.NotEqual(FieldController.CropType.soybeans, f6.foliage_type[5, 30]);

			// FieldElevationTest: the sphere sits on the ground under the wheel, raised by the heightmap
			FieldElevationTest elevation = (FieldElevationTest)Shell.One("FieldElevationTest");
			// A white heightmap pixel at (100, 100), under the wheel, puts the sphere at y = 25.2.
			elevation.heightmap.SetPixel(100, 100, Color.white);
			Run("frames 1");
			Assert.Equal(25.2f, elevation.sphere.position.y, 3);
			// over a field away from the origin it reads that field's own cell under the wheel
			elevation.field = f6;
			elevation.field_offset = f6.map_offset;
			f6.foliage_type[54, 98] = FieldController.CropType.none;
			elevation.wheel.position = new Vector3(310, 25.5f, 610);
			elevation.heightmap.SetPixel(54, 98, Color.white);
			Run("frames 1");
			Assert.Equal(25.2f, elevation.sphere.position.y, 3);

			// TextureCreator filled its texture with the rotation colour (45 degrees)
			Color c = ((TextureCreator)Shell.One("TextureCreator")).field_texture.GetPixel(300, 200);
			Assert.Equal(0.854f, c.r, 2);
			Assert.Equal(0.854f, c.g, 2);

			// Test (tile 0, while the camera is on it) and Test1 paint a trigger around the player into their textures
			Test test = (Test)Shell.One("Test");
			Test1 test1 = (Test1)Shell.One("Test1");
			GameObject mark = new GameObject("Mark");
			BoxCollider box = mark.AddComponent<BoxCollider>();
			box.size = new Vector3(4, 1, 4);
			mark.transform.position = new Vector3(110, 25, 95);
			mark.transform.rotation = Quaternion.Euler(0, 90, 0);
			test.triggers = test1.triggers = new Collider[] { box };
			LC.Player.transform.position = new Vector3(100, 26, 100);
			LC.Player.transform.rotation = Quaternion.Euler(0, 90, 0);
			// Painting can take several frames. The loop runs up to 300 frames, sleeping 5 ms
			// before each, until test.texture2 is red at (110, 95) and test1.texture2 is green at
			// (168, 108). The asserts after it check exact values.
			for (int i = 0; i < 300 && (test.texture2.GetPixel(110, 95).r < 0.9f || test1.texture2.GetPixel(168, 108).g < 0.9f); i++) {
				Thread.Sleep(5);
				Run("frames 1");
			}
			Assert.True(test.update);
			Assert.Equal(new Color32(255, 0, 0, 0), (Color32)test.texture2.GetPixel(110, 95));
			// Pixels away from the trigger keep their fill colours, which differ between the two
			// scripts and between each script's two textures.
			Assert.Equal(new Color32(0, 0, 0, 0), (Color32)test.texture2.GetPixel(10, 10));
			Assert.Equal(new Color32(255, 127, 255, 0), (Color32)test.texture.GetPixel(168, 108));
			Assert.Equal(new Color32(128, 255, 0, 0), (Color32)test.texture.GetPixel(20, 20));
			Assert.Equal(new Color32(0, 255, 0, 0), (Color32)test1.texture2.GetPixel(168, 108));
			// Test1 keeps the player's heading there, whole degrees (90)
			Assert.Equal(new Color32(255, 127, 255, 0), (Color32)test1.texture.GetPixel(168, 108));
			Assert.Equal(new Color32(255, 0, 0, 0), (Color32)test1.texture2.GetPixel(20, 20));
		}

		[Fact]
		public void TheSceneMachineryTurnsFollowsDumpsAndSmooths()
		{
			Transform rotator = Shell.One("Rotator").transform, wheel = Shell.One("Steering_Wheel").transform;
			TextMeshLookat look = (TextMeshLookat)Shell.One("TextMeshLookat");
			TrackAnimator ta = (TrackAnimator)Shell.One("TrackAnimator");
			AugerLineup auger = (AugerLineup)Shell.One("AugerLineup");
			BucketController bucket = (BucketController)Shell.One("BucketController");
			HydraulicController hc = (HydraulicController)Shell.One("HydraulicController");
			ta.left_suspension.wheel.currentRPM = 45;
			ta.right_suspension.wheel.currentRPM = 30;
			Transform bin = new GameObject("Bin").transform;
			bin.position = auger.auger_end.position + new Vector3(4, -1, 0);
			auger.bin_top = bin;
			bucket.bucket_fill = 500;
			bucket.bucket_tip.rotation = Quaternion.Euler(30, 0, 0);
			// dt 0.1 × 10 frames is 1 s of game time for all the scripts below.
			Run("dt 0.1", "frames 10");

			// In that second the rotator turns 30.6° and the steering wheel a tenth of that,
			// 3.06°.
			Assert.Equal(30.6f, rotator.eulerAngles.y, 1);
			Assert.Equal(3.06f, wheel.eulerAngles.y, 1);
			Vector3 toCamera = (Camera.main.transform.position - look.tm.transform.position).normalized;
			// The text's forward points almost straight away from the camera, with a dot product
			// below −0.99.
			Assert.True(Vector3.Dot(look.tm.transform.forward, toCamera) < -0.99f);

			// the tracks scroll and their wheels turn with the wheels under the suspensions
			Assert.Equal(4.5f, ta.left_speed, 3);
			Assert.Equal(3f, ta.right_speed, 3);
			Assert.Equal(ta.left_speed, ((TrackWheels)Shell.One("TrackWheels")).left_speed);
			Assert.Equal(0.5f, ta.track_material.GetFloat("_Tracks"), 2);
			Assert.Equal(45f, Quaternion.Angle(Quaternion.identity, ta.track_wheels[0].localRotation), 1);

			// the auger turns toward a bin in reach and lets go of one out of reach
			Assert.Same(bin, auger.bin_top);
			// The bin is 4 units out and 1 down from the auger end. It is kept, and the base turns
			// more than 20° toward it. Moving it 30 units further releases it.
			Assert.True(auger.distance < 8 && auger.auger_base.eulerAngles.y > 20, auger.distance + " " + auger.auger_base.eulerAngles);
			bin.position += new Vector3(30, 0, 0);
			Run("frames 1");
			Assert.Null(auger.bin_top);

			// a tipped bucket with a load dumps it
			Assert.True(bucket.dumping && bucket.bucket_ps.isPlaying && bucket.bd_texture.gameObject.activeSelf);
			bucket.bucket_fill = 0;
			Run("frames 1");
			// Once the load is 0, dumping stops and both its particle system and its texture are
			// turned off.
			Assert.False(bucket.dumping || bucket.bucket_ps.isPlaying || bucket.bd_texture.gameObject.activeSelf);

			// hydraulics go out over time, in at once
			Assert.InRange(hc.progress[0], 0.5f, 0.99f);
			// ForceIn sets progress to 1 within two frames and returns the first transform to
			// identity.
			hc.ForceIn();
			Run("frames 2");
			Assert.Equal(1f, hc.progress[0], 3);
			Assert.Equal(Quaternion.identity, hc.transforms[0].localRotation);

			// SmoothFilter: a raised centre of a four-triangle fan goes to its neighbours' mean (Laplacian), a third of the way with HC
			Mesh m = new Mesh { vertices = new[] { Vector3.up, new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(1, 0, 1), new Vector3(-1, 0, 1) } };
			m.triangles = new[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 1 };
			Vector3[] lap = SmoothFilter.laplacianFilter(m.vertices, m.triangles);
			// The centre's neighbours are the four corners, and their mean is y = 0. Corner (−1,
			// 0, −1) has the centre and two corners as neighbours, so its mean is (0, 1/3, 0).
			Assert.Equal(Vector3.zero, lap[0]);
			Assert.Equal(new Vector3(0, 1 / 3f, 0), lap[1]);
			// Run on the original vertices twice, HC puts the centre at y = 1/3. Run with the
			// Laplacian output as the previous pass, it puts the centre at 1/6.
			Assert.Equal(1 / 3f, SmoothFilter.hcFilter(m.vertices, m.vertices, m.triangles, 0.5f, 0.5f)[0].y, 4);
			// HC weighs in the previous pass: from the Laplacian result it is pulled back less
			Assert.Equal(1 / 6f, SmoothFilter.hcFilter(m.vertices, lap, m.triangles, 0.5f, 0.5f)[0].y, 4);
		}
	}
}
