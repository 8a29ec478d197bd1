/*
 * Keeps a Photon multiplayer session of the farm world in step between a master client and the
 * other players. HostGame and JoinGame set a mode flag and connect, and the connection callbacks
 * then create or join the room, start loading and spawn a networked capsule for the local player.
 * While in a room, each non-master client sends its camera position every frame. The master uses
 * those positions to choose per-field data updates, hands ownership of trailers, attached views
 * and nearby logs to the right player, and rebroadcasts time, weather and field purchases on a
 * timer. A newly joined player gets a one-off full state push after five seconds, and log spawning
 * and tree removal are routed through the master.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Ionic.Zlib;
using System.IO;
using UnityEngine.UI;

public class MultiplayerController : MonoBehaviour
{
    /// <summary>
    /// Passed to ConnectUsingSettings as the game version, for both hosting and joining.
    /// </summary>
    public string multiplayer_version;
    public PhotonView photonView;
    public LevelController LC;
    public GameObject PlayerCapsule;
    /// <summary>
    /// Room name for both host and join, and also the lobby name when hosting; HostGame or JoinGame
    /// sets it before connecting.
    /// </summary>
    private string device_id_to_join;
    /// <summary>
    /// Exactly one of these is true after HostGame or JoinGame; OnConnectedToMaster reads them to
    /// decide between creating and joining.
    /// </summary>
    private bool hosting_game, joining_game;

    /// <summary>
    /// Seconds counted on the master since the last field round and the last weather broadcast;
    /// each resets to zero once it exceeds its matching length.
    /// </summary>
    public float field_timer, weather_timer;
    public float field_timer_length, weather_timer_length;

    /// <summary>
    /// Float copy of PhotonNetwork.time, refreshed each frame only while connected, in a room and
    /// playing multiplayer; otherwise it keeps its last value.
    /// </summary>
    public static float network_time;

    /// <summary>
    /// Master-side record of each other player's last reported camera position, keyed by Photon
    /// player ID, with coordinates clamped in SyncPosWithMaster.
    /// </summary>
    private Dictionary<int, Vector3> PlayersLocations = new Dictionary<int, Vector3>();
    /// <summary>
    /// Field index (0 to 15) each other player was in at the previous field round; comparing it
    /// with the current field picks a partial or a full update.
    /// </summary>
    private Dictionary<int, int> PlayersLatestField = new Dictionary<int, int>();
    /// <summary>
    /// Per-field lists of player IDs, rebuilt every field round; the sixteen slots match the 4 by 4
    /// grid from GetFieldNumber.
    /// </summary>
    private List<int>[] FieldsFullUpdate = new List<int>[16];
    private List<int>[] FieldsPartialUpdate = new List<int>[16];
    /// <summary>
    /// Reused buffer of each field's purchased flag, filled just before every SyncWeather send.
    /// </summary>
    private bool[] fields_owned_array = new bool[16];

    private void Start()
    {
        // With lobby auto-join off, connecting stops at the master server, so OnConnectedToMaster
        // handles the room step directly.
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.UsePrefabCache = false;
        // The lists are created once here; Update only clears and refills them, so they must exist
        // before the first field round.
        for (int x = 0; x < FieldsFullUpdate.Length; x++)
        {
            FieldsFullUpdate[x] = new List<int>();
            FieldsPartialUpdate[x] = new List<int>();
        }
    }

    private void Update()
    {
        // All syncing runs only when connected, inside a room and in multiplayer mode; the Offline
        // room created in OnConnectedToMaster fails the last test.
        if(PhotonNetwork.connectedAndReady && PhotonNetwork.inRoom && LC.playing_multiplayer)
        {
            network_time = (float)PhotonNetwork.time;
            // Keeps the networked capsule on the local player; it stays null until OnJoinedRoom
            // spawns it.
            if (PlayerCapsule)
                PlayerCapsule.transform.position = LC.Player.transform.position;
            if (PhotonNetwork.isMasterClient)
            {
                field_timer += Time.deltaTime;
                // Field round: a player whose field matches their previous one is queued for a
                // partial update, and a player who changed fields for a full one. Example: a
                // player recorded in field 5 who now reports (600, 20, 100) maps to 4*2+0 = 8, so
                // goes into FieldsFullUpdate[8], and 8 becomes their latest field.
                if(field_timer > field_timer_length)
                {
                    field_timer = 0f;
                    for(int x=0; x < FieldsFullUpdate.Length; x++)
                    {
                        FieldsFullUpdate[x].Clear();
                        FieldsPartialUpdate[x].Clear();
                    }
                    for (int x=0; x < PhotonNetwork.otherPlayers.Length; x++)
                    {
                        // Players with no stored position are skipped; both dictionaries are
                        // filled and emptied together, so the PlayersLatestField lookup has a key
                        // whenever this check passes.
                        if (PlayersLocations.ContainsKey(PhotonNetwork.otherPlayers[x].ID))
                        {
                            if(PlayersLatestField[PhotonNetwork.otherPlayers[x].ID] == GetFieldNumber(PlayersLocations[PhotonNetwork.otherPlayers[x].ID]))
                                FieldsPartialUpdate[GetFieldNumber(PlayersLocations[PhotonNetwork.otherPlayers[x].ID])].Add(PhotonNetwork.otherPlayers[x].ID);
                            else
                                FieldsFullUpdate[GetFieldNumber(PlayersLocations[PhotonNetwork.otherPlayers[x].ID])].Add(PhotonNetwork.otherPlayers[x].ID);
                            
                            PlayersLatestField[PhotonNetwork.otherPlayers[x].ID] 
                                            = GetFieldNumber(PlayersLocations[PhotonNetwork.otherPlayers[x].ID]);
                        }
                    }
                    // Each field controller sends at most twice per round, once to the partial
                    // list with both flags false and once to the full list with both true; empty
                    // lists send nothing.
                    for(int x=0; x < LC.FieldControllers.Length; x++)
                    {
                        if (FieldsPartialUpdate[x].Count > 0)
                            LC.FieldControllers[x].SendFieldData(FieldsPartialUpdate[x].ToArray(), false, false);
                        if (FieldsFullUpdate[x].Count > 0)
                            LC.FieldControllers[x].SendFieldData(FieldsFullUpdate[x].ToArray(), true, true);
                    }
                }
                // Runs every master frame. A vehicle flagged is_attached_trailer that the master
                // owns, that nobody is driving, and whose attached_to_trailer view belongs to
                // another player is handed to that player.
                for (int x = 0; x < LC.Vehicles.Count; x++)
                {
                    if(LC.Vehicles[x].is_attached_trailer && LC.Vehicles[x].PV.isMine && !LC.Vehicles[x].is_driving && !LC.Vehicles[x].attached_to_trailer.PV.isMine)
                    {
                        LC.Vehicles[x].PV.TransferOwnership(LC.Vehicles[x].attached_to_trailer.PV.ownerId);
                    }
                }
                // Every view in an implement's attached_PVs is given the implement's owner
                // whenever the two differ.
                for(int x=0; x < LC.Implements.Count; x++)
                {
                    if (LC.Implements[x].attached_PVs.Count > 0)
                    {
                        for(int i=0; i < LC.Implements[x].attached_PVs.Count; i++)
                        {
                            if(LC.Implements[x].PV.owner != LC.Implements[x].attached_PVs[i].owner)
                                LC.Implements[x].attached_PVs[i].TransferOwnership(LC.Implements[x].PV.owner);
                        }
                    }
                    // A log grapple on a vehicle with is_mp_driven set takes ownership of any
                    // small, medium or large log whose position lies within 2 units of the
                    // grapple.
                    if (LC.Implements[x].equipment_type == ImplementController.EquipmentType.log_grapple 
                        && LC.Implements[x].connected_vehicle != null && LC.Implements[x].connected_vehicle.is_mp_driven)
                    {
                        for(int i=0; i < LC.SmallLogs.Count; i++)
                        {
                            if(Vector3.Distance(LC.Implements[x].transform.position, LC.SmallLogs[i].position) < 2f)
                            {
                                PhotonView temp_pv = LC.SmallLogs[i].GetComponent<PhotonView>();
                                if (temp_pv.owner != LC.Implements[x].PV.owner)
                                    temp_pv.TransferOwnership(LC.Implements[x].PV.owner);
                            }
                        }
                        for (int i = 0; i < LC.MediumLogs.Count; i++)
                        {
                            if (Vector3.Distance(LC.Implements[x].transform.position, LC.MediumLogs[i].position) < 2f)
                            {
                                PhotonView temp_pv = LC.MediumLogs[i].GetComponent<PhotonView>();
                                if (temp_pv.owner != LC.Implements[x].PV.owner)
                                    temp_pv.TransferOwnership(LC.Implements[x].PV.owner);
                            }
                        }
                        for (int i = 0; i < LC.LargeLogs.Count; i++)
                        {
                            if (Vector3.Distance(LC.Implements[x].transform.position, LC.LargeLogs[i].position) < 2f)
                            {
                                PhotonView temp_pv = LC.LargeLogs[i].GetComponent<PhotonView>();
                                if (temp_pv.owner != LC.Implements[x].PV.owner)
                                    temp_pv.TransferOwnership(LC.Implements[x].PV.owner);
                            }
                        }
                    }
                }

                // Every weather_timer_length seconds the master pushes the game clock, yearly
                // weather tables, day speed, moisture, snow level and field purchase flags to all
                // other clients.
                weather_timer += Time.deltaTime;
                if(weather_timer > weather_timer_length)
                {
                    weather_timer = 0;
                    for (int x = 0; x < 16; x++)
                    {
                        fields_owned_array[x] = LC.FieldControllers[x].is_purchased;
                    }
                    photonView.RPC("SyncWeather", PhotonTargets.Others, LC.weather.yearCounter, LC.weather.monthCounter, 
                        LC.weather.dayCounter, LC.weather.hourCounter, LC.weather.minuteCounter, LC.weather.UWF.YearWeather, 
                        LC.weather.UWF.YearWeatherAfternoon, LC.daySpeed, LC.globalMoisture, LC.globalCropMoisture, LC.shader_snow_level, fields_owned_array);
                }
            }
            else
            {
                // Sent every frame; the master clamps the camera position and stores it for the
                // field rounds.
                photonView.RPC("SyncPosWithMaster", PhotonNetwork.masterClient, Camera.main.transform.position);
            }
        }
    }

    /// <summary>
    /// Only records the mode and room name and starts the connection; the room is created later in
    /// OnConnectedToMaster.
    /// </summary>
    public void HostGame(string id)
    {
        hosting_game = true;
        joining_game = false;
        device_id_to_join = id;
        PhotonNetwork.ConnectUsingSettings(multiplayer_version);
    }

    /// <summary>
    /// Same as HostGame but marks joining, so OnConnectedToMaster joins an existing room named id
    /// instead of creating one.
    /// </summary>
    public void JoinGame(string id)
    {
        hosting_game = false;
        joining_game = true;
        device_id_to_join = id;
        PhotonNetwork.ConnectUsingSettings(multiplayer_version);
    }

    /// <summary>
    /// In multiplayer mode the stored flags pick hosting or joining; otherwise a room named Offline
    /// is created.
    /// </summary>
    void OnConnectedToMaster()
    {
        if(LC.playing_multiplayer)
        {
            Debug.Log("Connected To Master Server");
            if (hosting_game)
            {
                // Hosting uses JoinOrCreateRoom, so a host whose room already exists enters it.
                // The room holds four players, keeps a dropped player's slot for 15000 ms, and is
                // removed as soon as it is empty.
                RoomOptions MPOptions = new RoomOptions();
                MPOptions.MaxPlayers = 4;
                MPOptions.PlayerTtl = 15000;
                MPOptions.EmptyRoomTtl = 0;
                TypedLobby lobby = new TypedLobby();
                lobby.Name = device_id_to_join;
                lobby.Type = LobbyType.Default;
                Debug.Log("Hosting Game...");
                LC.IC.SM_Status.text = "Hosting Game...";
                PhotonNetwork.JoinOrCreateRoom(device_id_to_join, MPOptions, lobby);
            }
            else if (joining_game)
            {
                Debug.Log("Joining Game...");
                LC.IC.SM_Status.text = "Joining Room...";
                PhotonNetwork.JoinRoom(device_id_to_join);
            }
        }
        else
        {
            Debug.Log("Started Offline Game");
            PhotonNetwork.CreateRoom("Offline");
        }
    }

    /// <summary>
    /// Failing to reach Photon drops back to single-player: multiplayer mode is cleared and PUN
    /// offline mode is switched on, with the cause shown in the status text.
    /// </summary>
    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Failed to Connect: " + cause);
        LC.IC.SM_Status.text = "Failed to Connect: " + cause;
        LC.playing_multiplayer = false;
        PhotonNetwork.offlineMode = true;
    }

    /// <summary>
    /// codeAndMsg holds the error code at index 0 and the message at index 1; the client
    /// disconnects and falls back to offline mode as on a connection failure.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log(codeAndMsg[0] + "|" + codeAndMsg[1]);
        LC.IC.SM_Status.text = "Failed to Join: " + codeAndMsg[1].ToString();
        PhotonNetwork.Disconnect();
        LC.playing_multiplayer = false;
        PhotonNetwork.offlineMode = true;
    }

    /// <summary>
    /// Rooms joined outside multiplayer mode, such as the Offline room, do nothing here. Loading
    /// starts as a coroutine, then the local player's networked capsule is spawned, with its
    /// renderer and first child hidden on this client.
    /// </summary>
    void OnJoinedRoom()
    {
        if (!LC.playing_multiplayer) return;
        LC.IC.SM_Status.text = "Joined, Loading Game...";
        
        StartCoroutine(LC.LoadGame());
        PlayerCapsule = PhotonNetwork.Instantiate("PlayerCapsule",
            LC.Player.transform.position, Quaternion.identity, 0);
        PlayerCapsule.GetComponent<MeshRenderer>().enabled = false;
        PlayerCapsule.transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the master tracks players: a new player is placed at the fixed start point, which
    /// rounds to x 297 and z 331 and so lies in field 4*1+1 = 5, and their full state push is
    /// scheduled. Because position and latest field start out equal, their first field round is
    /// partial unless a position in another field arrives first.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (!LC.playing_multiplayer) return;
        if (newPlayer != PhotonNetwork.player)
        {
            Debug.Log("Player Joined: " + newPlayer.name);
            if (PhotonNetwork.isMasterClient)
            {
                if (!PlayersLocations.ContainsKey(newPlayer.ID))
                    PlayersLocations.Add(newPlayer.ID, new Vector3(296.761f, 26f, 331.376f));
                if (!PlayersLatestField.ContainsKey(newPlayer.ID))
                    PlayersLatestField.Add(newPlayer.ID, GetFieldNumber(new Vector3(296.761f, 26f, 331.376f)));
                StartCoroutine(InitialConnectSync(newPlayer));
            }
        }
    }

    /// <summary>
    /// Runs on every client, but only the master ever fills these dictionaries.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (PlayersLocations.ContainsKey(player.ID))
            PlayersLocations.Remove(player.ID);
        if (PlayersLatestField.ContainsKey(player.ID))
            PlayersLatestField.Remove(player.ID);
        Debug.Log("Player Left: " + player.name);
    }

    /// <summary>
    /// This and the next two handlers quit the application: a lost connection, a new master client
    /// or leaving the room all end the session.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogError("Connection Failed: " + cause);
        Application.Quit();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Application.Quit();
    }

    void OnLeftRoom()
    {
        Application.Quit();
    }

    /// <summary>
    /// Master-only push to one new player after a 5 second wait, in this order: clock, weather and
    /// field flags, implement connections, vehicle and implement equipment options, tree flags for
    /// both woods, then the host's DLC flags. Every RPC here targets newPlayer only.
    /// </summary>
    public IEnumerator InitialConnectSync(PhotonPlayer newPlayer)
    {
        yield return new WaitForSeconds(5f);
        for (int x = 0; x < 16; x++)
        {
            fields_owned_array[x] = LC.FieldControllers[x].is_purchased;
        }
        photonView.RPC("SyncWeather", newPlayer, LC.weather.yearCounter, LC.weather.monthCounter,
               LC.weather.dayCounter, LC.weather.hourCounter, LC.weather.minuteCounter, LC.weather.UWF.YearWeather,
               LC.weather.UWF.YearWeatherAfternoon, LC.daySpeed, LC.globalMoisture, LC.globalCropMoisture, LC.shader_snow_level, fields_owned_array);
        
        // Only vehicles with a connected implement are sent, as pairs of view IDs that
        // ConnectImplementMultiplayer resolves on the receiver.
        for (int x = 0; x < LC.Vehicles.Count; x++)
        {
            if (LC.Vehicles[x].connected_implement != null)
                photonView.RPC("ConnectImplementMultiplayer", newPlayer, LC.Vehicles[x].PV.viewID, LC.Vehicles[x].connected_implement.PV.viewID);
        }
        
        for (int x = 0; x < LC.Vehicles.Count; x++)
        {
            photonView.RPC("SyncVehicleEO", newPlayer, LC.Vehicles[x].PV.viewID, LC.Vehicles[x].EO.saved_color, 
                LC.Vehicles[x].EO.saved_wheels, LC.Vehicles[x].EO.saved_loader, LC.Vehicles[x].EO.saved_fuel_truck, LC.Vehicles[x].EO.saved_tracks);
        }

        for (int x = 0; x < LC.Implements.Count; x++)
        {
            photonView.RPC("SyncImplementEO", newPlayer, LC.Implements[x].PV.viewID, LC.Implements[x].EO.saved_color, 
                LC.Implements[x].EO.saved_seedfert, LC.Implements[x].EO.saved_tracks);
        }

        // Tree state is the activeSelf of each child of the two woods roots in child order;
        // SyncWoods applies it by index, and only when the receiver has the same child count.
        bool[] woods_bool = new bool[LC.WoodsOneLogTreesRoot.GetChildCount()];
        for(int x=0; x < woods_bool.Length; x++) 
            woods_bool[x] = LC.WoodsOneLogTreesRoot.GetChild(x).gameObject.activeSelf;
        bool[] woods_bool2 = new bool[LC.WoodsTwoLogTreesRoot.GetChildCount()];
        for (int x = 0; x < woods_bool2.Length; x++)
            woods_bool2[x] = LC.WoodsTwoLogTreesRoot.GetChild(x).gameObject.activeSelf;
        photonView.RPC("SyncWoods", newPlayer, woods_bool, woods_bool2);
        // Unset DLC keys read as 1; the receiver compares these flags with its own in MatchDLC.
        photonView.RPC("MatchDLC", newPlayer, PlayerPrefs.GetInt("dlc1", 1), PlayerPrefs.GetInt("dlc2", 1), PlayerPrefs.GetInt("dlc3", 1), 
            PlayerPrefs.GetInt("dlc4", 1), PlayerPrefs.GetInt("dlc5", 1), PlayerPrefs.GetInt("dlc6", 1), PlayerPrefs.GetInt("dlc7", 1), 
            PlayerPrefs.GetInt("dlc8", 1), PlayerPrefs.GetInt("dlc9", 1), PlayerPrefs.GetInt("dlc10", 1), PlayerPrefs.GetInt("dlc11", 1),
            PlayerPrefs.GetInt("dlc12", 1), PlayerPrefs.GetInt("dlc13", 1), PlayerPrefs.GetInt("dlc14", 1), PlayerPrefs.GetInt("dlcall", 1));
    }

    /// <summary>
    /// Sends one item's equipment options to every other client after 5 seconds; is_vehicle picks
    /// whether the view ID comes from EO.VC or EO.IC.
    /// </summary>
    public IEnumerator DealershipSyncEO(bool is_vehicle, EquipmentOptions EO)
    {
        yield return new WaitForSeconds(5f);
        if(is_vehicle)
            photonView.RPC("SyncVehicleEO", PhotonTargets.Others, EO.VC.PV.viewID, EO.saved_color,
                EO.saved_wheels, EO.saved_loader, EO.saved_fuel_truck, EO.saved_tracks);
        else
            photonView.RPC("SyncImplementEO", PhotonTargets.Others, EO.IC.PV.viewID, EO.saved_color,
                EO.saved_seedfert, EO.saved_tracks);
    }

    #region RPC Functions

    [PunRPC]
    void SyncPosWithMaster(Vector3 position, PhotonMessageInfo info)
    {
        // Positions from senders not registered by OnPhotonPlayerConnected are dropped. Clamping x
        // and z to 0..1023 keeps GetFieldNumber within 0..15: 1023/1024*4 is about 3.996, which
        // floors to 3, so the far corner is field 15.
        if (PlayersLocations.ContainsKey(info.sender.ID))
            PlayersLocations[info.sender.ID] = new Vector3(Mathf.Clamp(position.x, 0f, 1023f),
                                                        Mathf.Clamp(position.y, 0f, 200f), 
                                                        Mathf.Clamp(position.z, 0f, 1023f));
    }

    /// <summary>
    /// Received from the master. Hour and minute are also written as the start time before
    /// LoadTime, and ChangeSeason runs after moisture and snow are in place; fields_array is read
    /// for 16 entries.
    /// </summary>
    [PunRPC]
    void SyncWeather(int Year, int Month, int Day, int Hour, int Minute, int[] YearWeather, int[] YearWeatherAfternoon, 
        float day_speed, float GlobalMoisture, float GlobalCropMoisture, float ShaderSnowLevel, bool[] fields_array)
    {
        LC.weather.yearCounter = Year;
        LC.weather.monthCounter = Month;
        LC.weather.dayCounter = Day;
        LC.weather.hourCounter = Hour;
        LC.weather.minuteCounter = Minute;
        LC.weather.UWF.YearWeather = YearWeather;
        LC.weather.UWF.YearWeatherAfternoon = YearWeatherAfternoon;
        LC.weather.startTimeMinute = Minute;
        LC.weather.startTimeHour = Hour;
        LC.weather.LoadTime();
        LC.daySpeed = day_speed;
        LC.globalMoisture = GlobalMoisture;
        LC.globalCropMoisture = GlobalCropMoisture;
        LC.shader_snow_level = ShaderSnowLevel;
        LC.ChangeSeason();
        for (int x = 0; x < 16; x++)
        {
            LC.FieldControllers[x].is_purchased = fields_array[x];
        }
    }

    [PunRPC]
    void SyncWoods(bool[] woods_one, bool[] woods_two)
    {
        // Each array is applied only if its length equals the local root's child count; a mismatch
        // leaves that woods untouched apart from the log line.
        Debug.Log("Trying to sync woods init");
        if(woods_one.Length == LC.WoodsOneLogTreesRoot.GetChildCount())
        {
            Debug.Log("Sync woods one: " + woods_one.Length);
            for (int x = 0; x < woods_one.Length; x++)
            {
                LC.WoodsOneLogTreesRoot.GetChild(x).gameObject.SetActive(woods_one[x]);
            }
        }
        if(woods_two.Length == LC.WoodsTwoLogTreesRoot.GetChildCount())
        {
            Debug.Log("Sync woods two: " + woods_two.Length);
            for (int x = 0; x < woods_two.Length; x++)
            {
                LC.WoodsTwoLogTreesRoot.GetChild(x).gameObject.SetActive(woods_two[x]);
            }
        }
    }

    [PunRPC]
    void ConnectImplementMultiplayer(int vehicle_id, int implement_id)
    {
        // Looks up the vehicle and implement by view ID. An unmatched vehicle leaves x at the list
        // count, so the indexing throws and the catch logs vehicle_id; an unmatched implement ends
        // the same way. Vehicles with no hitches are left unconnected.
        try
        {
            int x = 0;
            for (; x < LC.Vehicles.Count; x++)
            {
                if (LC.Vehicles[x].PV.viewID == vehicle_id)
                    break;
            }
            if (LC.Vehicles[x].hitches == null || LC.Vehicles[x].hitches.Length == 0)
                return;
            int y = 0;
            for (; y < LC.Implements.Count; y++)
            {
                if (LC.Implements[y].PV != null && LC.Implements[y].PV.viewID == implement_id)
                    break;
            }
            LC.Vehicles[x].ConnectImplement(LC.Implements[y], true);
        }
        catch
        {
            Debug.Log(vehicle_id);
        }
    }

    [PunRPC]
    void DisconnectImplementMultiplayer(int vehicle_id)
    {
        // Here an unknown vehicle ID is checked and ignored rather than caught.
        int x = 0;
        for (; x < LC.Vehicles.Count; x++)
        {
            if (LC.Vehicles[x].PV.viewID == vehicle_id)
                break;
        }
        if (x < LC.Vehicles.Count)
            LC.Vehicles[x].DisconnectImplement(true);
    }

    /// <summary>
    /// Applies to the first vehicle with the given view ID and restarts its equipment setup as a
    /// coroutine run by this component; unknown IDs are ignored.
    /// </summary>
    [PunRPC]
    void SyncVehicleEO(int vehicle_id, int color, int wheels, bool loader, bool fuel_truck, bool tracks)
    {
        for (int x = 0; x < LC.Vehicles.Count; x++)
        {
            if (LC.Vehicles[x].PV.viewID == vehicle_id)
            {
                LC.Vehicles[x].EO.saved_color = color;
                LC.Vehicles[x].EO.saved_wheels = wheels;
                LC.Vehicles[x].EO.saved_loader = loader;
                LC.Vehicles[x].EO.saved_fuel_truck = fuel_truck;
                LC.Vehicles[x].EO.saved_tracks = tracks;
                StartCoroutine(LC.Vehicles[x].EO.Initialize());
                break;
            }
        }
    }

    /// <summary>
    /// Same as SyncVehicleEO but for implements, with only colour, seed/fert and tracks options.
    /// </summary>
    [PunRPC]
    void SyncImplementEO(int implement_id, int color, bool seed_fert, bool tracks)
    {
        for (int x = 0; x < LC.Implements.Count; x++)
        {
            if (LC.Implements[x].PV.viewID == implement_id)
            {
                LC.Implements[x].EO.saved_color = color;
                LC.Implements[x].EO.saved_seedfert = seed_fert;
                LC.Implements[x].EO.saved_tracks = tracks;
                StartCoroutine(LC.Implements[x].EO.Initialize());
                break;
            }
        }
    }

    /// <summary>
    /// Only the master's copy deducts money; on other clients the call has no effect.
    /// </summary>
    [PunRPC]
    void ClientPurchaseFuelFertSeed(float value)
    {
        if (PhotonNetwork.isMasterClient)
            LC.SubtractMoney(value);
    }

    [PunRPC]
    void MatchDLC(int dlc1, int dlc2, int dlc3, int dlc4, int dlc5, int dlc6, int dlc7, int dlc8, int dlc9, int dlc10, int dlc11, 
                                int dlc12, int dlc13, int dlc14, int dlcall)
    {
        // The check is skipped when the local dlcall flag is 1, its default, or in a debug build.
        // Otherwise a pack is listed as missing when the sender has it, or all packs, and the
        // local flag for it is 0. Example: sender dlc3 = 1 and dlc7 = 1 with local dlc3 and dlc7
        // both 0 gives "Pack 3, Pack 7". A non-empty list shows the mismatch panel and the loading
        // image.
        if (PlayerPrefs.GetInt("dlcall", 1) == 1 || Debug.isDebugBuild) return;
        List<int> dlc_not_found = new List<int>();
        if (dlcall == 1 || dlc1 == 1)
            if (PlayerPrefs.GetInt("dlc1", 1) == 0)
                dlc_not_found.Add(1);
        if (dlcall == 1 || dlc2 == 1)
            if (PlayerPrefs.GetInt("dlc2", 1) == 0)
                dlc_not_found.Add(2);
        if (dlcall == 1 || dlc3 == 1)
            if (PlayerPrefs.GetInt("dlc3", 1) == 0)
                dlc_not_found.Add(3);
        if (dlcall == 1 || dlc4 == 1)
            if (PlayerPrefs.GetInt("dlc4", 1) == 0)
                dlc_not_found.Add(4);
        if (dlcall == 1 || dlc5 == 1)
            if (PlayerPrefs.GetInt("dlc5", 1) == 0)
                dlc_not_found.Add(5);
        if (dlcall == 1 || dlc6 == 1)
            if (PlayerPrefs.GetInt("dlc6", 1) == 0)
                dlc_not_found.Add(6);
        if (dlcall == 1 || dlc7 == 1)
            if (PlayerPrefs.GetInt("dlc7", 1) == 0)
                dlc_not_found.Add(7);
        if (dlcall == 1 || dlc8 == 1)
            if (PlayerPrefs.GetInt("dlc8", 1) == 0)
                dlc_not_found.Add(8);
        if (dlcall == 1 || dlc9 == 1)
            if (PlayerPrefs.GetInt("dlc9", 1) == 0)
                dlc_not_found.Add(9);
        if (dlcall == 1 || dlc10 == 1)
            if (PlayerPrefs.GetInt("dlc10", 1) == 0)
                dlc_not_found.Add(10);
        if (dlcall == 1 || dlc11 == 1)
            if (PlayerPrefs.GetInt("dlc11", 1) == 0)
                dlc_not_found.Add(11);
        if (dlcall == 1 || dlc12 == 1)
            if (PlayerPrefs.GetInt("dlc12", 1) == 0)
                dlc_not_found.Add(12);
        if (dlcall == 1 || dlc13 == 1)
            if (PlayerPrefs.GetInt("dlc13", 1) == 0)
                dlc_not_found.Add(13);
        if (dlcall == 1 || dlc14 == 1)
            if (PlayerPrefs.GetInt("dlc14", 1) == 0)
                dlc_not_found.Add(14);
        if (dlc_not_found.Count > 0)
        {
            string result = string.Empty;
            // The separator is left off the last entry, so the text never ends with a comma.
            for(int x=0; x < dlc_not_found.Count; x++)
            {
                if (x == dlc_not_found.Count - 1)
                    result += "Pack " + dlc_not_found[x].ToString();
                else
                    result += "Pack " + dlc_not_found[x].ToString() + ", ";
            }
            LC.IC.MultiplayerMatchDLCPanelText.text = result;
            LC.IC.MultiplayerMatchDLCPanel.SetActive(true);
            LC.IC.loading_image.SetActive(true);
        }
    }

    #endregion

    #region Additional Functions

    /// <summary>
    /// Returns a complete gzip stream of raw. The gzip stream leaves the memory stream open, so
    /// disposing it, which writes the final block and trailer, still lets ToArray read the memory
    /// stream.
    /// </summary>
    public static byte[] Compress(byte[] raw)
    {
        using (MemoryStream memory = new MemoryStream())
        {
            using (GZipStream gzip = new GZipStream(memory,
            CompressionMode.Compress, true))
            {
                gzip.Write(raw, 0, raw.Length);
            }
            return memory.ToArray();
        }
    }

    /// <summary>
    /// Reverses Compress by reading 4096-byte chunks until Read returns 0, so output of any length
    /// is collected.
    /// </summary>
    public static byte[] Decompress(byte[] gzip)
    {
        // Create a GZIP stream with decompression mode.
        // ... Then create a buffer and write into while reading from the GZIP stream.
        using (GZipStream stream = new GZipStream(new MemoryStream(gzip),
            CompressionMode.Decompress))
        {
            const int size = 4096;
            byte[] buffer = new byte[size];
            using (MemoryStream memory = new MemoryStream())
            {
                int count = 0;
                do
                {
                    count = stream.Read(buffer, 0, size);
                    if (count > 0)
                    {
                        memory.Write(buffer, 0, count);
                    }
                }
                while (count > 0);
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// Splits the 1024 by 1024 world into a 4 by 4 grid: index = 4 * floor(x/256) + floor(z/256)
    /// after rounding. Example: (296.761, 26, 331.376) rounds to 297 and 331, giving 4*1 + 1 = 5.
    /// Only coordinates within 0..1023 give indexes 0..15.
    /// </summary>
    public int GetFieldNumber(Vector3 position)
    {
        return (4 * Mathf.FloorToInt(Mathf.Round(position.x) / 1024f * 4f)) + 
            Mathf.FloorToInt(Mathf.Round(position.z) / 1024f * 4f);
    }

    /// <summary>
    /// After 2 seconds the master creates the networked log at the local log's position, rotation
    /// and scale. A non-master sends the request and destroys its local log 0.3 seconds later if it
    /// still exists. The master destroys its own at once and spawns directly; reading the transform
    /// afterwards works because Unity's Destroy takes effect only after the current frame's update.
    /// </summary>
    public IEnumerator MPSpawnLog(GameObject spawned_log, int log_type, int woods_num, int tree_index)
    {
        yield return new WaitForSeconds(2f);
        if (!PhotonNetwork.isMasterClient)
            photonView.RPC("MasterSpawnLog", PhotonTargets.MasterClient,
                woods_num, tree_index, log_type, spawned_log.transform.position, spawned_log.transform.rotation, spawned_log.transform.localScale);
        else
        {
            Destroy(spawned_log);
            MasterSpawnLog(woods_num, tree_index, log_type, spawned_log.transform.position, spawned_log.transform.rotation, spawned_log.transform.localScale);
        }
        yield return new WaitForSeconds(0.3f);
        if (!PhotonNetwork.isMasterClient && spawned_log!=null)
            Destroy(spawned_log);
    }

    [PunRPC]
    void MasterSpawnLog(int woods_num, int tree_index, int log_type, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        // log_type 0 is small, 1 medium and any other value large; each new log joins the LC list
        // that the grapple ownership loop scans.
        GameObject spawned_log;
        if (log_type == 0)
        {
            spawned_log = PhotonNetwork.Instantiate("FUSA_Small_Log", pos, rot, 0);
            LC.SmallLogs.Add(spawned_log.transform);
        }
        else if (log_type == 1)
        {
            spawned_log = PhotonNetwork.Instantiate("FUSA_Medium_Log", pos, rot, 0);
            LC.MediumLogs.Add(spawned_log.transform);
        }
        else
        {
            spawned_log = PhotonNetwork.Instantiate("FUSA_Large_Log", pos, rot, 0);
            LC.LargeLogs.Add(spawned_log.transform);
        }
        // Instantiate takes only position and rotation, so scale is set afterwards. The tree is
        // then hidden on other clients by RPC and on the master by a direct call, since
        // PhotonTargets.Others skips the sender.
        spawned_log.transform.localScale = scale;
        photonView.RPC("SyncWoodsTree", PhotonTargets.Others, woods_num, tree_index);
        SyncWoodsTree(woods_num, tree_index);
    }

    [PunRPC]
    void SyncWoodsTree(int woods_num, int tree_index)
    {
        // Only hides trees, never shows them again; a woods_num other than 1 or 2, or an index at
        // or past the child count, does nothing.
        if(woods_num == 1 && tree_index < LC.WoodsOneLogTreesRoot.GetChildCount())
        {
            LC.WoodsOneLogTreesRoot.GetChild(tree_index).gameObject.SetActive(false);
        }
        if (woods_num == 2 && tree_index < LC.WoodsTwoLogTreesRoot.GetChildCount())
        {
            LC.WoodsTwoLogTreesRoot.GetChild(tree_index).gameObject.SetActive(false);
        }
    }

    #endregion

}
