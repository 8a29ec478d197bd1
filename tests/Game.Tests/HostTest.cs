using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Each test gets a fresh data folder and the host's own scene, and drives it with the host's typed lines.
	public abstract class HostTest : IDisposable
	{
		/// <summary>
		/// "N" gives 32 hex digits without hyphens; every test gets its own folder, deleted in
		/// Dispose.
		/// </summary>
		protected readonly string Data = Path.Combine(Path.GetTempPath(), "game_tests_" + Guid.NewGuid().ToString("N"));

		protected HostTest()
		{
			// Printed numbers and float.Parse then agree on "0.35" and "23500".
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Start();
		}

		// a new start of the player on the same data folder (what a new process starts from)
		protected void Start()
		{
			PhotonNetwork.offlineMode = false;
			Screen.SetResolution(1920, 1080, true);
			// Zeroed so input left by an earlier test or start does not move the player.
			foreach (string axis in new[] { "Horizontal", "Vertical", "Throttle", "Brake", "Steering", "Mouse X", "Mouse Y" }) {
				CrossPlatformInputManager.SetAxis(axis, 0);
			}
			Shell.Start(Data);
			// A new start brings a new scene; the cached controller would belong to the old one.
			lc = null;
		}

		// the scene's LevelController, looked up again after a new start or scene load
		LevelController lc;
		protected LevelController LC {
			get {
				// Unity's null check, so a destroyed controller is also looked up again.
				if (lc == null) {
					lc = (LevelController)Shell.One("LevelController");
				}
				return lc;
			}
		}

		// a new single-player game with the first starter tractor
		protected void NewGame()
		{
			Run("tap InterfaceController.LoadSPGame", "frames 40", "tap InterfaceController.SelectStartingTractor 0", "frames 20");
		}

		// buys at the dealership, with the options tapped (e.g. "DealershipSetTrailer True")
		protected T Buy<T>(string path, params string[] options) where T : Component
		{
			// The player must stand at the dealership for its panel to open.
			LC.Player.transform.position = LC.DLC.transform.position + Vector3.up;
			Run("frames 1", "tap InterfaceController.DealershipOpenClosePanel True", "tap InterfaceController.DealershipSelectEquipment " + path);
			// Options are tapped between selecting and purchasing; none gives an empty run.
			Run(options.Select(o => "tap InterfaceController." + o).ToArray());
			Run("tap InterfaceController.DealershipPurchase", "tap InterfaceController.DealershipOpenClosePanel False", "frames 2");
			// Bought equipment is the last in its list; the cast throws if T does not match that
			// list.
			return path.StartsWith("Vehicles") ? (T)(Component)LC.Vehicles.Last() : (T)(Component)LC.Implements.Last();
		}

		// drives the vehicle, chosen on the equipment map
		protected void Drive(VehicleController vc)
		{
			// IndexOf gives -1 for a vehicle not in LC.Vehicles.
			Run("tap LevelController.MapDriveVehicle " + LC.Vehicles.IndexOf(vc), "frames 3");
		}

		// moves a vehicle (and what is hitched to it) or an implement by the horizontal offset, as driving it there would
		protected void Move(Component c, Vector3 offset)
		{
			offset.y = 0;
			c.transform.position += offset;
			Run("frames 3");
		}

		// drives the vehicle (unless already driven), stands the implement with its hitch on the vehicle's hitch of its type and connects it
		protected void Hitch(VehicleController vc, ImplementController ic)
		{
			if (LC.current_vehicle != vc) {
				Drive(vc);
			}
			Transform hitch = vc.hitches[Array.IndexOf(vc.hitch_types, ic.hitch_type)];
			// Rotate before moving: rotating afterwards would carry ic.hitch off the vehicle's
			// hitch.
			ic.transform.rotation = vc.transform.rotation;
			ic.transform.position += hitch.position - ic.hitch.position;
			// both stay kinematic for 0.25 s after hitching
			Run("frames 1", "tap InterfaceController.ButtonConnectImplement", "frames 15");
			Assert.True(ic.is_connected);
		}

		// typed lines; returns what they printed
		protected string Run(params string[] lines)
		{
			// Each line's output, in order.
			return string.Concat(lines.Select(Shell.Run));
		}

		protected string Print(string path)
		{
			string s = Shell.Run("print " + path).Trim();
			// Output starting with "error:" fails the test with that text as the message.
			Assert.False(s.StartsWith("error:"), s);
			return s;
		}

		protected float Number(string path)
		{
			return float.Parse(Print(path), CultureInfo.InvariantCulture);
		}

		public void Dispose()
		{
			Engine.Clear();
			PhotonNetwork.Disconnect();	// a hosted room lives in this process: the next test starts with none
			try {
				// A folder that cannot be deleted does not fail the test.
				Directory.Delete(Data, true);
			} catch (IOException) {
			}
		}
	}
}
