/*
 * Runs two-player Photon matchmaking. Connect either moves an existing connection on to the lobby
 * or room, or connects with settings; the PUN callbacks then carry control from master server to
 * lobby to room. A non-empty room name joins or creates a hidden named room; otherwise a random
 * room is joined, or one is created when none is free. Room custom properties serve as a shared
 * flag channel: SetRoomProperties raises one flag, and the properties-changed callback consumes
 * Player2Ready and GameReadyToPlay once each. Results reach callers only through the public Action
 * fields.
 */
using UnityEngine;
using System.Collections;
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class OnlineMenusPhoton : Photon.PunBehaviour
{
	/// <summary>
	/// Empty means random matchmaking; non-empty means join-or-create a hidden room with this exact
	/// name.
	/// </summary>
	public string customRoomName
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Cleared by each Connect and filled in OnJoinedRoom; rooms made after a failed random join
	/// get a server-assigned name here.
	/// </summary>
	public string roomNameId
	{
		get;
		private set;
	}
	
	public bool isMasterClient
	{
		get
		{
			return PhotonNetwork.isMasterClient;
		}
	}
	
	/// <summary>
	/// These strings are used as room custom property keys; Player2Ready and GameReadyToPlay are
	/// watched in OnPhotonCustomRoomPropertiesChanged.
	/// </summary>
	[HideInInspector]
	public string Player1Ready = "Player1Ready";
	
	[HideInInspector]
	public string Player2Ready = "Player2Ready";
	
	[HideInInspector]
	public string ErrorConnection = "ErrorConnection";
	
	[HideInInspector]
	public string GameReadyToPlay = "GameReadyToPlay";
	
	/// <summary>
	/// Set by Connect and invoked on every disconnect, including the one LeaveRoom causes.
	/// </summary>
	private System.Action            OnErrorConnecting;
	public  System.Action<string>    On2PlayerOnRoom, On1PlayerOnRoom, OnPlayer2Ready;
	public  System.Action            OnLoadGame, OnPlayerDisconnected;
	public  System.Action<string>    OnConnectionInfo;
	
	public bool inRoom;
	
	/// <summary>
	/// Picks the next step from the connection state: connected but outside the lobby joins the
	/// lobby and OnJoinedLobby continues; disconnected connects and OnConnectedToMaster continues.
	/// </summary>
	public void Connect(System.Action onerrorConnecting)
	{
		OnErrorConnecting = onerrorConnecting;
		
		this.roomNameId 		= string.Empty;
		this.customRoomName 	= string.Empty;
		
		// With auto-join off, the lobby is entered only through the explicit JoinLobby calls here
		// and in OnConnectedToMaster.
		PhotonNetwork.autoJoinLobby = false;
		// PUN counts this in seconds, so the connection survives two minutes with the app in the
		// background.
		PhotonNetwork.BackgroundTimeout = 120;
		
		// Players are named by their session UUID, which is also what OnPhotonPlayerDisconnected
		// logs.
		PhotonNetwork.playerName =  welvalin.util.Singleton<UserDataController>.instance.userData.sessionUUID;
		Debug.Log("username= "+PhotonNetwork.playerName);
        if(OnConnectionInfo != null)
            OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/UserConnected"));
		
		if(PhotonNetwork.connected)
		{
			Debug.Log("photon connected and joining lobby");
			if(!PhotonNetwork.insideLobby)
			{
				Debug.Log("joining lobby");
				PhotonNetwork.JoinLobby();
			}
			else {
			
				if(!string.IsNullOrEmpty(customRoomName))
				{
					 Debug.Log("joined room dev");
					
					PhotonNetwork.JoinOrCreateRoom(customRoomName, new RoomOptions() {IsVisible = false, MaxPlayers = 2, PlayerTtl = 60000}, null);
				}
				else
				{
					Debug.Log("joined lobby, looking for random room");
					PhotonNetwork.JoinRandomRoom();
				}
			}
		}
		else
			PhotonNetwork.ConnectUsingSettings("Hexos 0.1");
	}
	
	/// <summary>
	/// Both players must pass the same name, because the room is created invisible and random joins
	/// cannot find it; PlayerTtl 35000 holds a dropped player's slot for 35 seconds.
	/// </summary>
	public void Connect(System.Action onerrorConnecting, string withRoomName)
	{
		OnErrorConnecting = onerrorConnecting;
		
		this.roomNameId 		= string.Empty;
		this.customRoomName 	= withRoomName;
		
		PhotonNetwork.autoJoinLobby = false;
		PhotonNetwork.BackgroundTimeout = 120;
		
		PhotonNetwork.playerName =  welvalin.util.Singleton<UserDataController>.instance.userData.sessionUUID;
        if(OnConnectionInfo != null)
            OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/UserConnected"));
		
		if(PhotonNetwork.connected)
		{
			if(!PhotonNetwork.insideLobby)
				PhotonNetwork.JoinLobby();
			else {
			
				if(!string.IsNullOrEmpty(customRoomName))
				{
					 Debug.Log("joined room dev");
					
					PhotonNetwork.JoinOrCreateRoom(customRoomName, new RoomOptions() {IsVisible = false, MaxPlayers = 2, PlayerTtl = 35000}, null);
				}
				else
				{
					Debug.Log("joined lobby, looking for random room");
					PhotonNetwork.JoinRandomRoom();
				}
			}
		}
		else
			PhotonNetwork.ConnectUsingSettings("Hexos 0.1");
	}
	
	/// <summary>
	/// Setting a key to null deletes it from the room; this requires being in a room.
	/// </summary>
	public void RemoveRoomProperties(string propertyName)
	{
		Hashtable mPlayerProperties = new Hashtable();
        mPlayerProperties.Add(propertyName, null);
        PhotonNetwork.room.SetCustomProperties(mPlayerProperties, null, false);
	}
	
	string oldProperty = string.Empty;
	/// <summary>
	/// Each call keeps only one flag raised by this client: calling with "A" and then "B" sends
	/// A=null, then B=true.
	/// </summary>
	public void SetRoomProperties(string propertyName)
	{
		if(!string.IsNullOrEmpty(oldProperty))
		{
			Hashtable mPlayerProperties1 = new Hashtable();
	        mPlayerProperties1.Add(oldProperty, null);
	        PhotonNetwork.room.SetCustomProperties(mPlayerProperties1, null, false);
		}
		
		oldProperty = propertyName;
		
		Hashtable mPlayerProperties = new Hashtable();
        mPlayerProperties.Add(propertyName, true);
        PhotonNetwork.room.SetCustomProperties(mPlayerProperties, null, true);
	}
	
	/// <summary>
	/// Needed because auto-join is off; without it the flow stops at the master server.
	/// </summary>
	public override void OnConnectedToMaster ()
	{
		base.OnConnectedToMaster ();
		Debug.Log("on connected to master");
		PhotonNetwork.JoinLobby();
	}
	
	public override void OnConnectedToPhoton ()
	{
		Debug.Log("on connected to photon");
	}
	
	public override void OnDisconnectedFromPhoton ()
	{
		if(OnErrorConnecting != null)
			OnErrorConnecting();
	}
	
	/// <summary>
	/// Both room paths continue in OnJoinedRoom, or in OnPhotonRandomJoinFailed when no random room
	/// is free.
	/// </summary>
	public override void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby");
		if(!string.IsNullOrEmpty(customRoomName))
		{
				Debug.Log("joined room dev");
				
				PhotonNetwork.JoinOrCreateRoom(customRoomName, new RoomOptions() {IsVisible = false, MaxPlayers = 2, PlayerTtl = 35000}, null);
		}
		else
		{
			Debug.Log("joined lobby, looking for random room");
        	PhotonNetwork.JoinRandomRoom();
		}
	}
	
	public override void OnLeftLobby ()
	{
		base.OnLeftLobby ();				
	}
	
	public override void OnPhotonRandomJoinFailed (object[] codeAndMsg)
	{		
		RoomOptions rop = new RoomOptions();
		rop.MaxPlayers = 2;
		rop.PlayerTtl = 35000;
		
		// A null name lets the server name the room; it stays visible so the next random join
		// finds it, and MaxPlayers 2 keeps others out once it is full.
		PhotonNetwork.CreateRoom(null, rop, null);
	}
	
	/// <summary>
	/// On2PlayerOnRoom fires only on the client whose join makes the count 2; the client already in
	/// the room instead gets OnPhotonPlayerConnected.
	/// </summary>
	public override void OnJoinedRoom ()
	{
		inRoom = true;
		
		roomNameId = PhotonNetwork.room.Name;
		
        if(OnConnectionInfo != null)
            OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/JoinRoom"));
		
		if (PhotonNetwork.isMasterClient)
		{
			if (On1PlayerOnRoom != null)
				On1PlayerOnRoom(PhotonNetwork.room.Name);
		}
		
		if (PhotonNetwork.room.PlayerCount == 2) 
		{
            if(OnConnectionInfo != null)
                OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/RivalConnected"));
			
			if (On2PlayerOnRoom != null)
				On2PlayerOnRoom(PhotonNetwork.room.Name);
        }
	}
	
	public override void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        // When the master sees a second player join, it receives WaitingRival and then
        // RivalConnected right after.
        if(PhotonNetwork.isMasterClient && OnConnectionInfo != null)
           OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/WaitingRival"));
		
		if (PhotonNetwork.room.PlayerCount == 2 && OnConnectionInfo != null) 
           OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/RivalConnected"));
	}
	
	public override void OnMasterClientSwitched (PhotonPlayer newMasterClient)
	{
		base.OnMasterClientSwitched (newMasterClient);
		Debug.Log("on master client changed");
	}
	
	/// <summary>
	/// Latches that make each flag trigger its event at most once per instance.
	/// </summary>
	bool step2, step3;
	public override void OnPhotonCustomRoomPropertiesChanged (Hashtable propertiesThatChanged)
	{
		// Reads the full room properties, not just the changed keys, so a still-set flag is seen
		// on any change; clearing it fires this callback again, where value is then null.
		object value = PhotonNetwork.room.CustomProperties[Player2Ready];
		
		if (value != null && value.Equals (true) && !step2) {
			Hashtable mPlayerProperties = new Hashtable();
	        mPlayerProperties.Add(Player2Ready, null);
	        PhotonNetwork.room.SetCustomProperties(mPlayerProperties, null, false);
						
			step2 = true;
				
			if(OnConnectionInfo != null)
				OnConnectionInfo(I2.Loc.ScriptLocalization.Get("Online/LetsGo"));
			
			if (OnPlayer2Ready != null)
				OnPlayer2Ready(PhotonNetwork.room.Name);			
		}
		
		value = PhotonNetwork.room.CustomProperties[GameReadyToPlay];
		
		if (value != null && value.Equals (true) && !step3) 
		{		
			Hashtable mPlayerProperties = new Hashtable();
			mPlayerProperties.Add(GameReadyToPlay, null);
			PhotonNetwork.room.SetCustomProperties(mPlayerProperties, null, false);
			step3 = true;
			if(OnLoadGame != null)
				OnLoadGame();
		}
	}
	
    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        Debug.Log("OnPhotonPlayerDisconnected() " + other.NickName);
		
		if(OnPlayerDisconnected != null)
			OnPlayerDisconnected();
    }
	
	/// <summary>
	/// The inRoom guard makes repeated calls no-ops; the final Disconnect also reaches
	/// OnErrorConnecting through OnDisconnectedFromPhoton.
	/// </summary>
	public void LeaveRoom()
	{		
		if(inRoom)
		{
			inRoom = false;
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.LeaveLobby();
			PhotonNetwork.Disconnect();
		}
	}
}
