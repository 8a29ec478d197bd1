/*
 * Handles button actions for the DLC and help panels, the dealership, selling equipment from the
 * map, buying fields and buildings, and the start menu, as part of the shared interface
 * controller. Most methods toggle a fixed group of GameObjects so that at most one sub-panel in
 * the group is active. They read and change level state held in LC: vehicle and implement lists,
 * money, cameras and multiplayer flags. Sales pay out through LC.AddMoney, then remove the item
 * from LC's list and destroy its networked object with Photon, while purchases only complete when
 * LC.SubtractMoney returns true. The start-menu methods set LC.playing_multiplayer and
 * PhotonNetwork.offlineMode before handing off to LC.LoadGame or to LC.MC's host and join calls.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Xml.Serialization;

public partial class InterfaceController : MonoBehaviour {
	
	/// <summary>
	/// Selects which DLC sub-panel is visible. -2 hides the DLC panel and all of its sub-panels,
	/// and -1 shows the DLC panel with every sub-panel hidden. 0 shows only the unlock-all panel,
	/// and 1 to 14 show only the equipment panel with the matching number. Any other value matches
	/// no branch and leaves every panel as it was.
	/// </summary>
	public void ShowDLCPanel(int i){
		if (i == -2){
			this.DLCPanel.SetActive(false);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == -1){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 0){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(true);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 1){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(true);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 2){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(true);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 3){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(true);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 4){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(true);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 5){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(true);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 6){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(true);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 7){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(true);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 8){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(true);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 9){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(true);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 10){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(true);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 11){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(true);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 12){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(true);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 13){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(true);
			this.EquipmentPanel14.SetActive(false);
		} else if (i == 14){
			this.DLCPanel.SetActive(true);
			this.EquipmentPanelUnlockAll.SetActive(false);
			this.EquipmentPanel1.SetActive(false);
			this.EquipmentPanel2.SetActive(false);
			this.EquipmentPanel3.SetActive(false);
			this.EquipmentPanel4.SetActive(false);
			this.EquipmentPanel5.SetActive(false);
			this.EquipmentPanel6.SetActive(false);
			this.EquipmentPanel7.SetActive(false);
			this.EquipmentPanel8.SetActive(false);
			this.EquipmentPanel9.SetActive(false);
			this.EquipmentPanel10.SetActive(false);
			this.EquipmentPanel11.SetActive(false);
			this.EquipmentPanel12.SetActive(false);
			this.EquipmentPanel13.SetActive(false);
			this.EquipmentPanel14.SetActive(true);
		}
	}
	
	/// <summary>
	/// Starts from the base cost, adds 10% of base cost (rounded) for two saved wheels and for a
	/// saved loader, adds flat amounts for the fuel-truck and seed/fert options, takes 80%, then
	/// removes a share based on age. Example: base 10000 with two wheels gives 10000 + 1000 =
	/// 11000, and 80% of that is 8800; age 180000 is 10% of 1,800,000, so 8800 - 880 = 7920, which
	/// lies inside the clamp range 5000..10000.
	/// </summary>
	public float VehicleSellPrice(VehicleController VC){
		float sell_price = VC.EO.base_cost;
		sell_price += VC.EO.saved_wheels == 2 ? Mathf.RoundToInt(0.1f * (VC.EO.base_cost)) : 0;
		sell_price += VC.EO.saved_loader  ? Mathf.RoundToInt(0.1f * (VC.EO.base_cost)) : 0;
		sell_price += VC.EO.saved_fuel_truck ? 1000 : 0;
		sell_price += VC.EO.saved_seedfert ? 5000 : 0;
		sell_price *= 0.8f;
		// The divisor 500*60*60 = 1,800,000 is the age at which the whole value is removed. Larger
		// ages make the result negative before the clamp.
		sell_price -= ((VC.age / (500f * 60f * 60f)) * sell_price);
		// The clamp keeps every result between half the base cost and the full base cost, so
		// options can never push the price above base cost and age can never drop it below half.
		sell_price = Mathf.Clamp(sell_price,(0.5f*VC.EO.base_cost),VC.EO.base_cost);
		return sell_price;
	}
	
	/// <summary>
	/// Uses the same formula as VehicleSellPrice, applied to an implement's EO and age, so both
	/// prices stay consistent. A change to one formula has to be copied to the other.
	/// </summary>
	public float ImplementSellPrice(ImplementController IC){
		float sell_price = IC.EO.base_cost;
		sell_price += IC.EO.saved_wheels == 2 ? Mathf.RoundToInt(0.1f * (IC.EO.base_cost)) : 0;
		sell_price += IC.EO.saved_loader  ? Mathf.RoundToInt(0.1f * (IC.EO.base_cost)) : 0;
		sell_price += IC.EO.saved_fuel_truck ? 1000 : 0;
		sell_price += IC.EO.saved_seedfert ? 5000 : 0;
		sell_price *= 0.8f;
		sell_price -= ((IC.age / (500f * 60f * 60f)) * sell_price);
		sell_price = Mathf.Clamp(sell_price,(0.5f*IC.EO.base_cost),IC.EO.base_cost);
		return sell_price;
	}
	
	/// <summary>
	/// Sells the equipment selected on the map: a vehicle when MapEquipmentViewType is 0, otherwise
	/// an implement. Money is added first, then the item is detached from everything it is linked
	/// to, removed from LC's list, destroyed over the network, and the map selection is advanced.
	/// </summary>
	public void SellVehicleMap(){
		// In multiplayer only the master client may sell. Single-player runs in Photon offline
		// mode, so it passes this check.
		if (LC.playing_multiplayer && !PhotonNetwork.isMasterClient){
			return;
		}
		if (this.MapEquipmentViewType == 0){
			// With an empty list there is nothing to index, so the call returns before
			// MapEquipmentSelectedIndex is used.
			if (LC.Vehicles.Count <= 0){
				return;
			}
			VehicleController VC = LC.Vehicles[this.MapEquipmentSelectedIndex];
			// In multiplayer the vehicle's PhotonView must also belong to this client; otherwise
			// nothing is paid or destroyed.
			if (LC.playing_multiplayer){
				if (!PhotonNetwork.isMasterClient || !VC.PV.isMine){
					return;
				}
			}
			LC.AddMoney(VehicleSellPrice(VC));
			// The player is taken out of the vehicle before it is destroyed, so LC.current_vehicle
			// does not point at a destroyed object.
			if (LC.current_vehicle == VC){
				LC.ExitVehicle();
			}
			if (VC.hired_worker){
				VC.DismissWorker();
			}
			// Each link (implement, trailer, tow rope) is released while the vehicle still exists,
			// so the connected objects are freed before PhotonNetwork.Destroy removes it.
			VC.DisconnectImplement(false);
			VC.DisconnectImplement(false);
			if (VC.is_attached_trailer){
				VC.AttachDetachToTrailer();
			}
			if (VC.is_towed){
				LC.DisconnectRope();
			}
			
			// Removing the controller from LC.Vehicles before destroying it keeps the list free of
			// destroyed entries. ButtonMapEquipmentNext(1) then moves the selection on, because
			// the removed index now refers to a different item or lies past the end.
			LC.Vehicles.Remove(VC);		
			
			PhotonNetwork.Destroy(VC.gameObject);
			ButtonMapEquipmentNext(1);
		} else {
			if (LC.Implements.Count <= 0){
				return;
			}
			ImplementController IC = LC.Implements[this.MapEquipmentSelectedIndex];
			if (LC.playing_multiplayer){
				if (!PhotonNetwork.isMasterClient || !IC.PV.isMine){
					return;
				}
			}
			// An implement whose EquipmentTag is null or shorter than two characters cannot be
			// sold, and the method returns before any money is added.
			if (IC.EO.EquipmentTag == null || (IC.EO.EquipmentTag != null && IC.EO.EquipmentTag.Length < 2)){
				return;
			}
			LC.AddMoney(ImplementSellPrice(IC));

			// The towing vehicle's hired worker is dismissed before the implement is unhooked,
			// matching the order used for vehicles.
			if (IC.connected_vehicle != null){
				if (IC.connected_vehicle.hired_worker){
					IC.connected_vehicle.DismissWorker();
				}
				IC.connected_vehicle.DisconnectImplement(false);
			}
			// A second implement also releases the trailer it is attached to. DisconnectTrailer is
			// then called on the implement itself before it is removed from LC.Implements and
			// destroyed.
			if (IC.is_second_implement && IC.connected_trailer != null){
				IC.connected_trailer.DisconnectTrailer();
			}
			IC.DisconnectTrailer();
			LC.Implements.Remove(IC);
			PhotonNetwork.Destroy(IC.gameObject);
			ButtonMapEquipmentNext(1);
		}
	}
	
	/// <summary>
	/// Opens or closes the dealership, but only when LC.DLC.showDealershipButton is set. Both
	/// directions start from a clean state: any preview object is destroyed, the chosen options are
	/// cleared, and every customization sub-panel is hidden.
	/// </summary>
	public void DealershipOpenClosePanel(bool open){
		if(!LC.DLC.showDealershipButton){
			return;
		}
		// Destroying the spawned preview and then calling Resources.UnloadUnusedAssets lets Unity
		// free assets that only the preview used.
		if (dealershipEquipmentSpawned != null){
			Destroy(dealershipEquipmentSpawned);
			Resources.UnloadUnusedAssets();
		}
		dealershipEquipmentSpawned = null;
		equipmentOptions = null;
		customizationColor.SetActive(false);
		customizationContainer.SetActive(false);
		customizationWheels.SetActive(false);
		customizationLoader.SetActive(false);
		customizationTruck.SetActive(false);
		customizationTrailer.SetActive(false);
		customizationTracks.SetActive(false);
		customizationPurchased.SetActive(false);
		// The dealership camera and the player camera are switched in opposite directions, so
		// exactly one of them renders. ResetCamera runs first, so the dealership view always opens
		// from its default position.
		DealershipPanel.SetActive(open);
		LC.DLC.ResetCamera();
		LC.DLC.camera.gameObject.SetActive(open);
		LC.PlayerCamera.SetActive(!open);
	}
	
	/// <summary>
	/// Queues a message under a key, with the display time stored in a parallel dictionary under
	/// the same key. A duplicate id is ignored, so the first message and time are kept and the two
	/// dictionaries stay in step.
	/// </summary>
	public void AddMessage(string id, string message, float time){
		if (!message_array_messages.ContainsKey(id)){
			message_array_messages.Add(id, message);
			message_array_times.Add(id, time);
		}
	}
	
	/// <summary>
	/// Shows the help section for index 0 to 5 and hides the other five. Index 6 hides all six, and
	/// any other value leaves them unchanged.
	/// </summary>
	public void HelpButtonMenuItem(int menu_item){
		if (menu_item == 0){
			HelpFarming.SetActive(true);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(false);
		} else if (menu_item == 1){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(true);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(false);
		} else if (menu_item == 2){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(true);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(false);
		} else if (menu_item == 3){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(true);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(false);
		} else if (menu_item == 4){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(true);
			HelpOther.SetActive(false);
		} else if (menu_item == 5){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(true);
		} else if (menu_item == 6){
			HelpFarming.SetActive(false);
			HelpAnimals.SetActive(false);
			HelpLogging.SetActive(false);
			HelpMarket.SetActive(false);
			HelpEquipment.SetActive(false);
			HelpOther.SetActive(false);
		}
	}
	
	/// <summary>
	/// Tries both a pending field purchase and a pending building purchase in one call. Either one
	/// may succeed on its own.
	/// </summary>
	public void PurchaseFieldBuilding(){
		// -1 marks no pending field. A valid index must be within LC.FieldControllers.
		if (this.PurchaseFieldIndex >= 0){
			if (LC.FieldControllers[this.PurchaseFieldIndex].is_purchased == false){
				// The purchase only completes when SubtractMoney returns true. On false the field
				// stays unpurchased and PurchaseFieldIndex keeps its value, so the same purchase
				// can be tried again.
				if (LC.SubtractMoney(LC.FieldControllers[this.PurchaseFieldIndex].purchase_price)){
					LC.FieldControllers[this.PurchaseFieldIndex].is_purchased = true;
					// Hiding purchase_transform removes the in-world purchase marker once the item
					// is owned. The index is then reset to -1 so a later call does not try the
					// same purchase again.
					LC.FieldControllers[this.PurchaseFieldIndex].purchase_transform.gameObject.SetActive(false);
					this.PurchaseFieldIndex = -1;
				}
			}
		}
		// Building indexes 0, 1 and 2 select LC.DFC, LC.HBC and LC.FLC. Any other value, including
		// -1, buys nothing.
		if (this.PurchaseBuildingIndex == 0){
			if (!LC.DFC.is_purchased){
				if (LC.SubtractMoney(LC.DFC.purchase_price)){
					LC.DFC.is_purchased = true;
					LC.DFC.purchase_transform.gameObject.SetActive(false);
					this.PurchaseBuildingIndex = -1;
				}
			}
		} else if (this.PurchaseBuildingIndex == 1){
			if (!LC.HBC.is_purchased){
				if (LC.SubtractMoney(LC.HBC.purchase_price)){
					LC.HBC.is_purchased = true;
					LC.HBC.purchase_transform.gameObject.SetActive(false);
					this.PurchaseBuildingIndex = -1;
				}
			}
		} else if (this.PurchaseBuildingIndex == 2){
			if (!LC.FLC.is_purchased){
				if (LC.SubtractMoney(LC.FLC.purchase_price)){
					LC.FLC.is_purchased = true;
					LC.FLC.purchase_transform.gameObject.SetActive(false);
					this.PurchaseBuildingIndex = -1;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the starting fleet for a new game. Every choice first gets the same two items, an ATV
	/// prefab and a header trailer, and choices 0 to 2 then add a different tractor plus a shared
	/// set of one more vehicle and four implements.
	/// </summary>
	public void SelectStartingTractor(int i){
		// Resources.Load returns null for a path that does not exist in a Resources folder, and
		// Instantiate would then fail, so these paths must match the project's assets exactly.
		GameObject temp_object = Instantiate(Resources.Load("Vehicles/FUSA_ATV",typeof(GameObject))) as GameObject;
		LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
		temp_object = Instantiate(Resources.Load("Implements/FUSA_Header_Trailer",typeof(GameObject))) as GameObject;
		LC.Implements.Add(temp_object.GetComponent<ImplementController>());
		// Any value other than 0, 1 or 2 skips this block and leaves only the ATV and header
		// trailer in the lists.
		if (i == 0){
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_IH1086",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_Case_2388",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			temp_object = Instantiate(Resources.Load("Implements/FUSA_3pt_Plow",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Grain_Wagon",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Case_Draper",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object = Instantiate(Resources.Load("Implements/FUSA_JD1590_Drill",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
		} else if (i == 1){
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_JD4455",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_Case_2388",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			// Choices 1 and 2 recolor every item after the tractor with SetColor(1) or
			// SetColor(2). Choice 0 keeps each prefab's own color, and the tractors are never
			// recolored.
			temp_object.GetComponent<VehicleController>().EO.SetColor(1);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_3pt_Plow",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(1);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Grain_Wagon",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(1);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Case_Draper",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(1);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_JD1590_Drill",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(1);
		} else if (i == 2){
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_Ford8630",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			temp_object = Instantiate(Resources.Load("Vehicles/FUSA_Case_2388",typeof(GameObject))) as GameObject;
			LC.Vehicles.Add(temp_object.GetComponent<VehicleController>());
			temp_object.GetComponent<VehicleController>().EO.SetColor(2);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_3pt_Plow",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(2);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Grain_Wagon",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(2);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_Case_Draper",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(2);
			temp_object = Instantiate(Resources.Load("Implements/FUSA_JD1590_Drill",typeof(GameObject))) as GameObject;
			LC.Implements.Add(temp_object.GetComponent<ImplementController>());
			temp_object.GetComponent<ImplementController>().EO.SetColor(2);
		}
		// After the fleet exists, the chooser is hidden, the player header and the first two
		// tutorial panels are shown, and the game is saved right away, so the chosen fleet is kept
		// if the app closes.
		choose_tractor_panel.SetActive(false);
		PlayerHeaderPanel.SetActive(true);
		TutorialPanels[0].SetActive(true);
		TutorialPanels[1].SetActive(true);
		LC.SaveGame();
	}
	
	public void ShowHideIAPPanel(bool show){
		iap_panel.SetActive(show);
	}
	
	/// <summary>
	/// Action 0 opens the cloud panel and starts a CloudOnce storage load, 1 closes it, 2 restores
	/// from the cloud and 3 saves to it. Any other value does nothing.
	/// </summary>
	public void CloudPanel(int action){
		if (action == 0){
			cloud_panel.SetActive(true);
			CloudOnce.Cloud.Storage.Load();
		} else if (action == 1){
			cloud_panel.SetActive(false);
		} else if (action == 2){
			LC.CloudRestore();
		} else if (action == 3){
			LC.CloudSave();
		}
	}
	
	/// <summary>
	/// Hides every tutorial panel, including the two that SelectStartingTractor turns on.
	/// </summary>
	public void CloseTutorials(){
		for (int i = 0; i < TutorialPanels.Length; i++){
			TutorialPanels[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// The ad flag is set and saved whichever button was pressed, so it persists even if the app
	/// closes afterwards.
	/// </summary>
	public void PUSAAd(bool close){
		PlayerPrefs.SetInt("PUSA2_AD",1);
		PlayerPrefs.Save();
		if (close){
			pusa2_ad_panel.SetActive(false);
		} else {
			// The store page is chosen from LC.build_platform. A platform with no matching branch
			// opens nothing, although the flag has already been saved.
			if (LC.build_platform == LevelController.BuildPlatform.Google){
				Application.OpenURL("market://details?id=com.fenmedex.pullingusa2");
			} else if (LC.build_platform == LevelController.BuildPlatform.Amazon){
				Application.OpenURL("amzn://apps/android?p=com.fenmedex.pullingusa2");
			} else if (LC.build_platform == LevelController.BuildPlatform.Apple){
				Application.OpenURL("itms-apps://itunes.apple.com/us/app/id0000000000");
			}
		}
	}
	
	/// <summary>
	/// Opens a fixed external page through Application.OpenURL, which hands it to the system's
	/// default handler.
	/// </summary>
	public void FBButton(){
		Application.OpenURL("http://www.facebook.com/fenmedexllc/");
	}
	
	/// <summary>
	/// Switches the start menu between main (0), host (1), join (2) and unlock-multiplayer (3),
	/// leaving one of them active. Other values change nothing.
	/// </summary>
	public void SMControl(int c){
		// Host and join are redirected to the unlock screen while LC.UnlockedMultiplayer is false,
		// so the multiplayer screens cannot be reached without it.
		if (c == 1 || c == 2){
			if (!LC.UnlockedMultiplayer){
				c = 3;
			}
		}
		if (c == 0){
			SM_Main.SetActive (true);
			SM_Host.SetActive (false);
			SM_Join.SetActive (false);
			SM_UnlockMP.SetActive (false);
		} else if (c == 1) {
			SM_Main.SetActive (false);
			SM_Host.SetActive (true);
			SM_Join.SetActive (false);
			SM_UnlockMP.SetActive (false);
		} else if (c == 2){
			SM_Main.SetActive (false);
			SM_Host.SetActive (false);
			SM_Join.SetActive (true);
			SM_UnlockMP.SetActive (false);
		} else if (c == 3){
			SM_Main.SetActive (false);
			SM_Host.SetActive (false);
			SM_Join.SetActive (false);
			SM_UnlockMP.SetActive (true);
		}
	}
	
	public void CloseGame(){
		// The Photon connection is closed before quitting so other players are not left connected
		// to a closed client. Application.Quit has no effect when running inside the Unity editor.
		if (LC.playing_multiplayer){
			PhotonNetwork.Disconnect();
		}
		Application.Quit();
	}
	
	public void LoadSPGame(){
		// LC.loading_game blocks repeated taps from starting a second load coroutine. It is set
		// before the coroutine starts.
		if (LC.loading_game){ return; }
		LC.loading_game = true;
		LC.playing_multiplayer = false;
		// Offline mode lets the Photon-based calls used elsewhere, such as PhotonNetwork.Destroy
		// and isMasterClient, run locally without a server.
		PhotonNetwork.offlineMode = true;
		StartCoroutine(LC.LoadGame());
	}
	
	public void HostMPGame(){
		// Names shorter than three characters are rejected with a status message, and no
		// multiplayer state is changed.
		if (HostGameNameInput.text.Length < 3){
			SM_Status.text = "Please Enter Name!";
			return;
		}
		LC.playing_multiplayer = true;
		PhotonNetwork.offlineMode = false;
		// The chosen name is written to PlayerPrefs under "PlayerName" so it persists between
		// sessions.
		PhotonNetwork.playerName = HostGameNameInput.text;
		PlayerPrefs.SetString("PlayerName",PhotonNetwork.playerName);
		PlayerPrefs.Save();
		// The host is identified by the stored "device_id" preference, upper-cased. If that key
		// was never set, PlayerPrefs.GetString returns an empty string.
		LC.MC.HostGame(PlayerPrefs.GetString("device_id").ToUpper());
	}
	
	public void JoinMPGame(){
		// The game ID must be exactly four characters. It is checked before the name, so a bad ID
		// is reported first.
		if (JoinGameIDInput.text.Length != 4){
			SM_Status.text = "Enter Correct Device ID!";
			return;
		}
		if (JoinGameNameInput.text.Length < 3){
			SM_Status.text = "Please Enter Name!";
			return;
		}
		LC.playing_multiplayer = true;
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.playerName = JoinGameNameInput.text;
		PlayerPrefs.SetString("PlayerName",PhotonNetwork.playerName);
		PlayerPrefs.Save();
		// The ID is upper-cased before joining, so a lower-case entry is sent in the same form
		// that HostMPGame uses for its ID.
		LC.MC.JoinGame(JoinGameIDInput.text.ToUpper());
	}
}
