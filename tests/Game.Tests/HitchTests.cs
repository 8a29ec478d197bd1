using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Hitch and unhitch, second implement, transport trailer, tow rope; flatbed straps, header trailer; then hitch type matching.
	// A new game holds the pickup truck the game spawns (Vehicles 0) and the first starter kit: ATV 1, tractor 2, combine 3;
	// Implements: header trailer 0 (with the draper on it), plow 1, grain wagon 2, draper 3, drill 4.
	public class HitchTests : HostTest
	{
		VehicleController Truck { get { return LC.Vehicles[0]; } }
		VehicleController Atv { get { return LC.Vehicles[1]; } }
		VehicleController Tractor { get { return LC.Vehicles[2]; } }
		VehicleController Combine { get { return LC.Vehicles[3]; } }

		// moves a vehicle (with what it holds) or an implement by the offset, as driving it there would
		void Place(Component c, Vector3 offset)
		{
			c.transform.position += offset;
			Run("frames 3");
		}

		// the vehicle, driven, backs its hitch of the implement's type onto the implement's hitch, and the hitch button is touched
		void BackOnto(VehicleController vc, ImplementController ic)
		{
			Drive(vc);
			// Array.IndexOf gives -1 when the vehicle has no hitch of the implement's type, and
			// hitches[-1] throws, so call this only for matching pairs.
			Vector3 to = ic.hitch.position - vc.hitches[Array.IndexOf(vc.hitch_types, ic.hitch_type)].position;
			// Only the horizontal part is used so the vehicle stays on the ground; a `to` of (2,
			// 0.4, -3) moves it by (2, 0, -3).
			Place(vc, new Vector3(to.x, 0, to.z));
			// both stay kinematic for 0.25 s after hitching
			Run("tap InterfaceController.ButtonConnectImplement", "frames 15");
			Assert.Same(ic, vc.connected_implement);
		}

		// full throttle (and steering) for some frames, then the brake and the sliders back: the vehicle stands
		void Go(float steering, int frames)
		{
			// Steering 1 turns, 0.5 runs straight; throttle 0.35 and steering 0.5 put the sliders
			// back so the next step starts from a standing vehicle.
			Run("tap InterfaceController.UpdateThrottle 1", "tap InterfaceController.UpdateSteering " + steering, "frames " + frames,
				"tap InterfaceController.UpdateThrottle 0", "frames 20", "tap InterfaceController.UpdateThrottle 0.35", "tap InterfaceController.UpdateSteering 0.5", "frames 20");
		}

		/// <summary>
		/// World metres; the tests read under 0.05 as "on each other".
		/// </summary>
		static float Gap(Transform a, Transform b)
		{
			return Vector3.Distance(a.position, b.position);
		}

		// where c stands in the frame of `on`
		static Vector3 On(Component on, Component c)
		{
			// Stays the same while the carrier moves only if c rides with it: a point 2 m behind
			// the flatbed's origin reads z = -2 wherever the flatbed goes.
			return on.transform.InverseTransformPoint(c.transform.position);
		}

		[Fact]
		public void J08_HitchedWagonAndSecondImplementFollowTheTractor_UnhitchedTheyStay()
		{
			NewGame();
			// The cast throws if the new game's implement order changes.
			TrailerController wagon = (TrailerController)LC.Implements[2];
			ImplementController drill = LC.Implements[4];
			BackOnto(Tractor, wagon);
			Assert.True(wagon.is_connected);
			// the drill's hitch meets the wagon's hitch: the second hitch button shows
			Place(Tractor, drill.hitch.position - wagon.wagon_hitch.position);
			Assert.Same(drill, wagon.nearby_trailer);
			Assert.Contains("buttonConnectSecondHitch", Run("screen"));
			Run("tap InterfaceController.ButtonConnectSecondImplement", "frames 2");
			Assert.Same(drill, wagon.connected_trailer);
			Assert.True(drill.is_second_implement);

			Vector3 start = drill.transform.position;
			// Heading over 20° and more than 3 m travelled prove a real turn, under which both
			// joints must hold.
			Go(1, 60);
			Assert.True(Vector3.Distance(start, drill.transform.position) > 3);
			Assert.True(Tractor.transform.eulerAngles.y > 20);
			Assert.True(Gap(Tractor.hitches[0], wagon.hitch) < 0.05f);
			Assert.True(Gap(wagon.wagon_hitch, drill.hitch) < 0.05f);

			// let go while driving: the wagon rolls to rest and stays
			Run("tap InterfaceController.UpdateThrottle 1", "frames 20", "tap InterfaceController.ButtonDisconnectImplement", "frames 250");
			Assert.Null(Tractor.connected_implement);
			Assert.Null(wagon.connected_vehicle);
			Vector3 left = wagon.transform.position;
			Go(0.5f, 60);
			// Over 2 m shows the tractor drove away; under 0.01 m shows the wagon did not follow.
			Assert.True(Gap(Tractor.hitches[0], wagon.hitch) > 2);
			Assert.True(Vector3.Distance(left, wagon.transform.position) < 0.01f);
			// the drill stays on the wagon's hitch
			Assert.True(Gap(wagon.wagon_hitch, drill.hitch) < 0.05f);
		}

		[Fact]
		public void J08_AVehicleDrivenOntoTheFlatbedAndAttachedRidesOnIt_DetachedItStays()
		{
			NewGame();
			TrailerController flat = Buy<TrailerController>("Implements/FUSA_Flatbed");
			BackOnto(Truck, flat);
			// the ATV up on the deck: its trailer check meets the flatbed's trailer trigger
			Place(Atv, flat.transform.TransformPoint(0, 1, -2) - Atv.transform.position);
			Drive(Atv);
			Assert.Equal(flat.gameObject, Atv.nearby_trailer);
			Assert.Contains("buttonAttachTrailer", Run("screen"));
			Run("tap InterfaceController.ButtonAttachTrailer", "frames 2");
			Assert.True(Atv.is_attached_trailer);
			Assert.Same(flat, Atv.attached_to_trailer);

			// Taken after attaching and before the truck moves.
			Vector3 onDeck = On(flat, Atv), start = Atv.transform.position;
			Drive(Truck);
			Go(1, 60);
			Assert.True(Vector3.Distance(onDeck, On(flat, Atv)) < 0.05f);
			Assert.True(Vector3.Distance(start, Atv.transform.position) > 3);

			Drive(Atv);
			// The same button detaches when tapped again.
			Run("tap InterfaceController.ButtonAttachTrailer", "frames 2");
			Assert.False(Atv.is_attached_trailer);
			Vector3 left = Atv.transform.position;
			Drive(Truck);
			Go(0.5f, 40);
			Assert.True(Vector3.Distance(left, Atv.transform.position) < 0.05f);
		}

		[Fact]
		public void J08_TowRopeBetweenTwoTowPointsPullsTheOtherVehicle_UntiedItStays()
		{
			NewGame();
			// the ATV parked behind the tractor; the player ties the ATV's front tow point to the tractor's back one
			Place(Atv, new Vector3(300, 25, 331) - Atv.transform.position);
			// Standing 1 m beside a tow point offers the rope; the first tap sets tp1, the second
			// tp2.
			LC.Player.transform.position = Atv.tow_points[1].transform.position + Vector3.left;
			Run("frames 2");
			Assert.True(LC.show_connect_rope);
			Run("tap InterfaceController.ButtonTowRope");
			LC.Player.transform.position = Tractor.tow_points[0].transform.position + Vector3.left;
			Run("frames 2", "tap InterfaceController.ButtonTowRope", "frames 2");
			Assert.Same(Atv.tow_points[1], LC.tp1);
			Assert.Same(Tractor.tow_points[0], LC.tp2);
			Assert.True(LC.show_disconnect_rope);
			// The rope length at tying; while towed the gap must stay within 0.6 m of it.
			float rope = Gap(LC.tp1.transform, LC.tp2.transform);

			Drive(Tractor);
			Go(0.5f, 80);
			Assert.True(Atv.is_towed);
			Assert.True(Atv.transform.position.z > 335);
			Assert.True(Math.Abs(Gap(LC.tp1.transform, LC.tp2.transform) - rope) < 0.6f);

			// untied on foot at a tied point: the ATV stays
			Run("tap InterfaceController.ButtonExitVehicle", "frames 2");
			LC.Player.transform.position = Tractor.tow_points[0].transform.position + Vector3.left;
			Run("frames 2", "tap InterfaceController.ButtonTowRope", "frames 2");
			Assert.Null(LC.tp1);
			Vector3 left = Atv.transform.position;
			Drive(Tractor);
			Go(0.5f, 40);
			Assert.False(Atv.is_towed);
			Assert.True(Vector3.Distance(left, Atv.transform.position) < 0.05f);
		}

		T Spawn<T>(string path, Vector3 at) where T : Component
		{
			// GetComponent<T> returns null if the prefab has no T.
			return PhotonNetwork.Instantiate(path, at, Quaternion.identity, 0).GetComponent<T>();
		}

		[Fact]
		public void J11_FlatbedStrapsABaleALogAnImplementAndAVehicleDrivenUpItsRamp_ReleasedTheyStay()
		{
			NewGame();
			TrailerController flat = Buy<TrailerController>("Implements/FUSA_Flatbed");
			BackOnto(Truck, flat);
			// An empty deck offers no strap button.
			Assert.DoesNotContain("buttonAttachDetachObject", Run("screen"));
			// a bale (as the baler leaves it), a log (as the chainsaw leaves it) and the plow, up on the deck
			Transform bale = Spawn<Transform>("FUSA_Round_Bale_Hay", flat.transform.TransformPoint(0, 1.75f, -3));
			Transform log = Spawn<Transform>("FUSA_Large_Log", flat.transform.TransformPoint(0, 1.4f, 0));
			// Listed with the level as the baler and chainsaw leave them, not just spawned.
			LC.RoundBalesHay.Add(bale);
			LC.LargeLogs.Add(log);
			ImplementController plow = LC.Implements[1];
			// Rotated first, so the plow lies lengthwise on the deck.
			plow.transform.rotation = flat.transform.rotation;
			Place(plow, flat.transform.TransformPoint(0, 1, 2.5f) - plow.transform.position);
			Assert.Contains("buttonAttachDetachObject", Run("screen"));
			Run("tap InterfaceController.ButtonAttachDetachObject", "frames 2");
			// An array comparison, so the order bale, log, plow is checked too.
			Assert.Equal(new[] { bale.gameObject, log.gameObject, plow.gameObject }, flat.attached_objects);
			Assert.True(plow.is_attached_trailer);

			Vector3[] onDeck = { On(flat, bale), On(flat, log), On(flat, plow) };
			Vector3 start = flat.transform.position;
			Go(1, 60);
			Assert.True(Vector3.Distance(start, flat.transform.position) > 3);
			Assert.True(Vector3.Distance(onDeck[0], On(flat, bale)) < 0.05f);
			Assert.True(Vector3.Distance(onDeck[1], On(flat, log)) < 0.05f);
			Assert.True(Vector3.Distance(onDeck[2], On(flat, plow)) < 0.05f);

			Run("tap InterfaceController.ButtonAttachDetachObject", "frames 2");
			Assert.Empty(flat.attached_objects);
			// Releasing clears the joints as well as the object list.
			Assert.Empty(flat.attachment_FJs);
			Assert.False(plow.is_attached_trailer);
			Vector3 left = bale.position;
			Go(0.5f, 60);
			Assert.True(Vector3.Distance(onDeck[0], On(flat, bale)) > 2);
			// Only x and z are compared: the bale may drop as the deck leaves it.
			Assert.True(new Vector2(left.x - bale.position.x, left.z - bale.position.z).magnitude < 0.05f);

			// the ATV, set behind the ramp, drives up it and stands on the deck; the truck's strap button holds it, and the truck tows it along
			Atv.transform.rotation = flat.transform.rotation;
			// Aligned with the flatbed and 9 m behind its origin, so driving straight takes the
			// ramp.
			Place(Atv, flat.transform.TransformPoint(0, 0, -9) - Atv.transform.position);
			Drive(Atv);
			Run("tap InterfaceController.UpdateThrottle 0.7", "frames 150", "tap InterfaceController.UpdateThrottle 0", "frames 30", "tap InterfaceController.UpdateThrottle 0.35");
			// Local z from -4 to 3 is on the deck, not on the ramp or past the front.
			Assert.InRange(On(flat, Atv).z, -4, 3);
			// About 1 m above the flatbed's origin, to 2 decimal places.
			Assert.Equal(flat.transform.position.y + 1, Atv.transform.position.y, 2);
			Drive(Truck);
			Run("tap InterfaceController.ButtonAttachDetachObject", "frames 2");
			Assert.True(Atv.is_attached_trailer);
			Vector3 onBed = On(flat, Atv);
			start = Atv.transform.position;
			Go(1, 60);
			Assert.True(Vector3.Distance(start, Atv.transform.position) > 3);
			Assert.True(Vector3.Distance(onBed, On(flat, Atv)) < 0.05f);
			Run("tap InterfaceController.ButtonAttachDetachObject", "frames 2");
			Assert.False(Atv.is_attached_trailer);
			Assert.Empty(flat.attached_objects);
		}

		[Fact]
		public void J11_HeaderTrailerCarriesTheDraper_GivesItToTheCombineAndTakesItBackUnhitched()
		{
			NewGame();
			TrailerController ht = (TrailerController)LC.Implements[0];
			HeaderController draper = (HeaderController)LC.Implements[3];
			// A new game starts with the draper joined to the header trailer.
			Assert.Same(draper.attachment_rb, ht.TrailerHeaderJoint.connectedBody);
			// the ATV pulls the header trailer: the draper rides on it
			BackOnto(Atv, ht);
			Vector3 onTrailer = On(ht, draper), start = draper.transform.position;
			Go(0.5f, 60);
			Assert.True(Vector3.Distance(start, draper.transform.position) > 2);
			Assert.True(Vector3.Distance(onTrailer, On(ht, draper)) < 0.05f);

			// the combine comes to the draper side on and hitches it: the trailer lets it go
			Combine.transform.rotation = draper.transform.rotation;
			BackOnto(Combine, draper);
			// `== null` uses Unity's equality, which is also true for a destroyed joint;
			// Assert.Null would not see that.
			Assert.True(ht.TrailerHeaderJoint == null);
			start = draper.transform.position;
			Go(0.5f, 60);
			Assert.True(Vector3.Distance(start, draper.transform.position) > 2);
			Assert.True(Gap(Combine.hitches[0], draper.hitch) < 0.05f);

			// back at the trailer the draper is unhitched: the trailer takes it onto its rest
			Place(Combine, ht.header_trailer_alignment.position - draper.transform.position);
			Run("tap InterfaceController.ButtonDisconnectImplement", "frames 2");
			Assert.Null(Combine.connected_implement);
			Assert.Same(draper.attachment_rb, ht.TrailerHeaderJoint.connectedBody);
			// Under 0.01 m: the trailer snaps the draper onto its rest.
			Assert.True(Gap(ht.header_trailer_alignment, draper.transform) < 0.01f);
		}

		[Fact]
		public void HitchTypes_OnlyAHitchOfTheImplementsTypeInReachTakesIt()
		{
			NewGame();
			ImplementController plow = LC.Implements[1];
			TrailerController wagon = (TrailerController)LC.Implements[2];
			// nothing in reach: the button does nothing
			Drive(Tractor);
			Run("tap InterfaceController.ButtonConnectImplement", "frames 2");
			Assert.Null(Tractor.connected_implement);
			// the truck has no three point hitch: its tongue hitch on the plow's hitch does not take it
			Drive(Truck);
			// hitches[0] taken directly: a lookup by the plow's type would be -1 on the truck.
			Vector3 to = plow.hitch.position - Truck.hitches[0].position;
			Place(Truck, new Vector3(to.x, 0, to.z));
			Assert.Null(Truck.nearby_implement);
			Assert.DoesNotContain("buttonConnectImplement", Run("screen"));
			Run("tap InterfaceController.ButtonConnectImplement", "frames 2");
			Assert.Null(Truck.connected_implement);
			Assert.Null(plow.connected_vehicle);
			// 20 m off, out of the plow's reach before the tractor comes.
			Place(Truck, new Vector3(0, 0, 20));
			// the tractor's three point hitch a metre short of the plow's: not yet; on it: offered
			Drive(Tractor);
			to = plow.hitch.position - Tractor.hitches[1].position;
			// hitches[1] is the tractor's three point hitch; +1 leaves it one metre short along z.
			Place(Tractor, new Vector3(to.x, 0, to.z + 1));
			Assert.Null(Tractor.nearby_implement);
			Place(Tractor, new Vector3(0, 0, -1));
			Assert.Same(plow, Tractor.nearby_implement);
			// a wagon takes a tongue implement as its second, not a three point one
			Place(Tractor, new Vector3(0, 0, 10));
			BackOnto(Tractor, wagon);
			// Moves the plow so its hitch sits exactly on the wagon's hitch.
			Place(plow, wagon.wagon_hitch.position - plow.hitch.position);
			Assert.Null(wagon.nearby_trailer);
			Run("tap InterfaceController.ButtonConnectSecondImplement", "frames 2");
			Assert.Null(wagon.connected_trailer);
		}
	}
}
