/*
 * Manages the Photon link for a match. Init subscribes PhotonEventCallback to
 * PhotonNetwork.OnEventCall and records the local player number, and SendData raises events
 * reliably to a chosen receiver group. Incoming events are routed by E_ActionCodes. SYNC_INIT_GAME
 * and SYNC_TURNS are handshakes counted here, while every other code passes its Hashtable payload
 * to OnNetworkEventReceived. A connection failure and the other player leaving are reported
 * through separate callbacks, both gated on the IS_ONLINE_GAME global. Destroy unsubscribes,
 * disconnects and clears those globals.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System;

public class OnlinePhoton : Photon.PunBehaviour
{
    /// <summary>
    /// Each value goes out as the raw Photon event code, and the receiver casts the byte back, so
    /// both clients must share these numbers.
    /// </summary>
    public enum E_ActionCodes : byte
    {
        SYNC_INIT_GAME = 0,
        CARD_PLAYED = 1,
        CARD_ATTACK = 2,
        ENDBOUT = 3,
        CARD_PLAYED_WITH_TARGETS = 4,
        HEROPOWER = 5,
        END_GAME = 6,
        CARD_PLAYED_WITH_NO_INSTRUCTION = 7,
        SYNC_TURNS = 8,
        CARD_TARGET_ATTACK = 9,
        ATTRIBUTE_TARGET = 10,
        REPOSITION_TARGET = 11,
        CLONE_TARGET = 12,
        TRANSFORM_TARGET = 13,
        TRANSFORM_FROM_TARGET = 14,
        NONE = 15

    }

    public Action OnDisconnected; //this is in case the rival quit the game before the game finishes

    public Action OnDisconnectedByNetWorkError;

    public Action<ExitGames.Client.Photon.Hashtable, E_ActionCodes> OnNetworkEventReceived;

    public Action OnTurnReady;

    public Action<int, int> OnSyncReady;

    /// <summary>
    /// -1 until Init supplies the local player number.
    /// </summary>
    int _whoOnline = -1;
    int _totalPeopleSynced = 0;
    int _turnSynced = 0;


    bool _player1SyncReceived = false;
    bool _player2SyncReceived = false;


    RaiseEventOptions raiseEventOptions = new RaiseEventOptions();

    public int GetWhoOnline()
    {
        return _whoOnline;
    }


    void Awake()
    {
        // The object survives scene loads, so it has to be released through Destroy.
        DontDestroyOnLoad(gameObject);
    }

    public void Init(int whoonline)
    {
        // Call once; each call adds another subscription, and each event would then be handled
        // twice.
        PhotonNetwork.OnEventCall += this.PhotonEventCallback;
        PhotonNetwork.BackgroundTimeout = 60;
        _whoOnline = whoonline;
    }


    public void Destroy()
    {
        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, false);
        Globals.AddValue(E_GlobalsToCheck.RIVAL_DISCONNECTED, false);

        PhotonNetwork.OnEventCall -= this.PhotonEventCallback;
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        // The object is destroyed after a 0.1 s delay.
        GameObject.Destroy(gameObject, 0.1f);
    }

    //in case the user lost connection
    public override void OnConnectionFail(DisconnectCause cause)
    {
        base.OnConnectionFail(cause);
        if (Globals.CheckForValue(E_GlobalsToCheck.IS_ONLINE_GAME)) //meaning it is initializes and it is actualling playing / not in the menu or in the game
        {
            LogGenerator.Log("-----");
            LogGenerator.Log("---ONLINE PHOTON, OnConnectionFail  " + Time.timeSinceLevelLoad);
            // A network failure is not counted as the rival quitting, so RIVAL_DISCONNECTED stays
            // false here.
            Globals.AddValue(E_GlobalsToCheck.RIVAL_DISCONNECTED, false);
            

            if (OnDisconnectedByNetWorkError != null)
            {
                OnDisconnectedByNetWorkError();
            }
        }
        // Both flags are cleared whether or not a game was running.
        Globals.AddValue(E_GlobalsToCheck.IS_ONLINE_GAME, false);
        Globals.AddValue(E_GlobalsToCheck.RIVAL_DISCONNECTED, false);
    }

    //in case the user quit
    public override void OnPhotonPlayerDisconnected(PhotonPlayer newPlayer)
    {
        if (Globals.CheckForValue(E_GlobalsToCheck.IS_ONLINE_GAME)) //meaning it is initializes and it is actualling playing / not in the menu or in the game
        {
            LogGenerator.Log("-----");
            LogGenerator.Log("---ONLINE PHOTON, OnPhotonPlayerDisconnected  " + Time.timeSinceLevelLoad);
            // Unlike a connection failure, this leaves IS_ONLINE_GAME set.
            Globals.AddValue(E_GlobalsToCheck.RIVAL_DISCONNECTED, true);

            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }
    }

    public void SendData(ExitGames.Client.Photon.Hashtable hash, byte code, ReceiverGroup receiverGroup)
    {
        // The options object is shared, so each call overwrites the receiver group; the true
        // argument sends the event reliably.
        raiseEventOptions.Receivers = receiverGroup;
        PhotonNetwork.RaiseEvent(code, hash, true, raiseEventOptions);
    }



    void PhotonEventCallback(byte code, object content, int senderid)
    {
        E_ActionCodes codeaction = (E_ActionCodes)code;
        LogGenerator.Log("---ONLINE PHOTON, event incoming with senderid= " + senderid + " AND MY WHOONLINE IS " + _whoOnline + " and code is " + codeaction.ToString() + " with time= " + Time.timeSinceLevelLoad);
        switch (codeaction)
        {

            case E_ActionCodes.NONE:
                break;

            case E_ActionCodes.SYNC_INIT_GAME:
                // Every SYNC_INIT_GAME event is counted, capped at 2. The count goes to
                // OnSyncReady on every event, and the handler decides when sync is complete.
                _totalPeopleSynced++;

                if (_totalPeopleSynced >= 2)
                {
                    _totalPeopleSynced = 2;
                }
                if (OnSyncReady != null)
                {
                    OnSyncReady(_whoOnline, _totalPeopleSynced);
                }
                break;


            case E_ActionCodes.SYNC_TURNS:

                LogGenerator.Log("-----");
                LogGenerator.Log("-----");
                LogGenerator.Log("---ONLINE PHOTON, sync turn with sender id= " + senderid + " " + Time.timeSinceLevelLoad);

                // The master client is player 1 and the other sender player 2, whatever actor
                // numbers the room gave them; each is counted once per turn, so repeats from one
                // side cannot complete the sync alone.
                if (senderid == PhotonNetwork.masterClient.ID && !_player1SyncReceived)
                {
                    _player1SyncReceived = true;
                    _turnSynced++;
                }

                if (senderid != PhotonNetwork.masterClient.ID && !_player2SyncReceived)
                {
                    _player2SyncReceived = true;
                    _turnSynced++;
                }

                LogGenerator.Log("---ONLINE PHOTON, sync turn with total sync= " + _turnSynced + " " + Time.timeSinceLevelLoad);

                // Once both sides are seen, the counter and both flags reset so the next turn's
                // sync starts fresh.
                if (_turnSynced >= 2)
                {
                    _turnSynced = 0;
                    _player1SyncReceived = false;
                    _player2SyncReceived = false;
                    LogGenerator.Log("----ONLINE PHOTON, perfectly synced, send callback " + Time.timeSinceLevelLoad);
                    LogGenerator.Log("-----");
                    LogGenerator.Log("-----");
                    if (OnTurnReady != null)
                    {
                        OnTurnReady();
                    }
                }
                break;

            default:
                ExitGames.Client.Photon.Hashtable result = new ExitGames.Client.Photon.Hashtable();
                // The content must be a Hashtable, or the cast throws; a null content is passed on
                // as null.
                result = (ExitGames.Client.Photon.Hashtable)content;
                if (OnNetworkEventReceived != null)
                {
                    OnNetworkEventReceived(result, codeaction);
                }
                break;
        }
    }

}
