/*
 * Runs the main menu's game start. Each of the three start buttons sets two mode flags, disables
 * input and asks the backend for a new game session with deck id 1. The reply callback reads those
 * flags, so they must be set before the request goes out. On a successful reply the callback
 * parses the JSON and picks a game mode; for custom mode it also uses the board name that was
 * typed in. It copies the rival data and game id into UserDataController, then opens the online
 * screen or fades to loading and enters the gameplay scene.
 */
using System;
using DG.Tweening;
using welvalin.core;
using welvalin.ui;
using welvalin.ui.View;
using welvalin.util;
using obsaren.API;
using obsaren.game;
using obsaren.UI.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MenuScreen_test : ScreenBase
{
    //Dto
    private BackEndManager.NewGameResponse responseObject;

    /// <summary>
    /// Set by the button handlers and read later in OnSendNewGameCompletedCallback to pick the
    /// mode; both false means standard single player.
    /// </summary>
    private bool onlineSelected = false;
    private bool custommodeselected = false;
    [SerializeField] TMP_InputField inputField;
    [SerializeField] GameObject popupGO;
    [SerializeField] TextMeshProUGUI infoTxt;



   

    /// <summary>
    /// Deck id of the most recent request, also copied to UserDataController in SendNewGameData.
    /// </summary>
    private int selectedDeckId;



    public void Init  ()
    {
        // Focuses the first navigable item and hides the popup, so the menu starts with a
        // selection and no overlay.
        navigation.SelectFirstItem();

        popupGO.SetActive(false);
        
       
    }

    public override void Destroy()
    {
        base.Destroy();       
    }

    

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        EnableControls();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        DisableControls();
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {       
        base.DisableControls();
    }


    /// <summary>
    /// Clears both flags, so the success callback takes the SINGLEPLAYER branch.
    /// </summary>
    private void PlayGameButton()
    {
        onlineSelected = false;
        custommodeselected = false;

        DisableControls();
        Debug.Log("play game button");

        //we need to call post new game to have a session active

           SendNewGameData(1);
       


    }

    /// <summary>
    /// Only the online flag is set, so the callback opens OnlineScreen_test instead of loading the
    /// gameplay scene.
    /// </summary>
    private void OnlineButton()
    {
        onlineSelected = true;
        custommodeselected = false;

        DisableControls();
        Debug.Log("online game button");

        //we need to call post new game to have a session active

        
        SendNewGameData(1);
        
    }

    void CheckSound(bool _value)
    {
        
    }


    /// <summary>
    /// The typed board name is stored before the request, because the success callback reads it
    /// back to choose between the tutorial modes and CUSTOM.
    /// </summary>
    private void CustomGame()
    {
        onlineSelected = false;
        custommodeselected = true;

        DisableControls();
        Debug.Log("play game button");

        //we need to call post new game to have a session active

       


        UserDataController.instance.customBoardToLoadName = inputField.text;
        SendNewGameData(1);
    }


    void SendNewGameData (int deckId)
    {
        selectedDeckId = deckId;
        // Persists the chosen deck on the shared user data before the backend call, so it is
        // already set when the reply arrives.
        UserDataController.instance.deckLocalSelected = selectedDeckId; //pers
       

        


        //we calculate   the new game response AFTER user makes deck selection
        //to get the correct faction

        BackEndManager.Instance.NewGame(deckId, OnSendNewGameCompletedCallback, OnErrorNoInternetCallback);



    }

    /// <summary>
    /// Controls come back only when the flag is true; a false value leaves the screen disabled.
    /// </summary>
    private void OnErrorNoInternetCallback(bool noInternet)
    {
        if (noInternet)
        {
            Debug.LogError("NO INTERNET WHEN ASKING FOR NEW GAME");
            EnableControls();
        }
    }


    private void OnSendNewGameCompletedCallback(string response)
    {
        Debug.Log("new game completed with response= " + response);

        // Reset first, so a response left over from an earlier request cannot pass the null check
        // below.
        responseObject = null; 

        // Malformed JSON is caught and logged, leaving responseObject null.
        try
        {
            responseObject = JsonUtility.FromJson<BackEndManager.NewGameResponse>(response);
        }
        catch (Exception)
        {
            Debug.Log("error not parsing json in select deck screen");
        }



        // Without a parsed response the method returns and controls stay disabled.
        if (responseObject == null)
        {
            Debug.Log("no internet to get a new game");

           



            return;
        }







        // Only a Success value of 1 goes on to set up the game; any other value logs and returns.
        if (responseObject.Success == 1)
        {

            //these are the modes that need a "new game"
            if (onlineSelected)
            {
                UserDataController.instance.setGameMode(E_GameMode.ONLINE, false);
            }
            else if(custommodeselected)
            {
                E_GameMode gm;

                // The typed name picks the mode: "0" to "4" map to TUTORIAL_0 to TUTORIAL_4. Any
                // other text maps to CUSTOM; for example "3" gives TUTORIAL_3, and "arena" or an
                // empty field gives CUSTOM.
                switch(UserDataController.instance.customBoardToLoadName.ToUpper())
                {

                    case "0":
                        gm = E_GameMode.TUTORIAL_0;
                        break;

                    case "1":
                        gm = E_GameMode.TUTORIAL_1;
                        break;

                    case "2":
                        gm = E_GameMode.TUTORIAL_2;
                        break;


                    case "3":
                        gm = E_GameMode.TUTORIAL_3;
                        break;

                    case "4":
                        gm = E_GameMode.TUTORIAL_4;
                        break;

                    default:
                        gm = E_GameMode.CUSTOM;
                        break;
                }

                UserDataController.instance.setGameMode(gm, false);
            }
            else //Standard single player
            {
                UserDataController.instance.setGameMode(E_GameMode.SINGLEPLAYER, false);
            }

            // Stored first, because the rival name, trophies, rank, avatar and game id below are
            // read back from this stored response.
            UserDataController.instance.newGameResponse = responseObject;


            UserDataController.instance.rivalName = UserDataController.instance.newGameResponse.UserRivalNickname;
            UserDataController.instance.rivalTrophies = UserDataController.instance.newGameResponse.UserRivalTrophies;
            UserDataController.instance.rivalRank = UserDataController.instance.newGameResponse.UserRivalRank;
            UserDataController.instance.rivalAvatarCard = UserDataController.instance.newGameResponse.UserRivalCardAvatar;

            UserDataController.instance.gameID = UserDataController.instance.newGameResponse.Id;



            // get player cards from faction player, avant del power check
            UserDataController.instance.playerCardsFaction = E_CardFaction.REBELLEGION;


            E_CardFaction rivalFaction = E_CardFaction.NEUTRAL;

            // Overwrites the NEUTRAL initial value with the faction parsed from the response's
            // rival faction string.
            rivalFaction = LogicController.GetFactionFromString(responseObject.FactionRival);

          

            UserDataController.instance.rivalCardsFaction = rivalFaction;

        }
        else
        {
            Debug.Log("NO VALID UUID or whatever");

            return;
        }



        //quick hack 

        if (onlineSelected)
        {
            // Passes EnableControls as the online screen's callback, so that screen can give input
            // back to this menu.
            var onlineScreen = Core.instance.screens.GetScreen<OnlineScreen_test>();
            onlineScreen.Init(EnableControls);
            onlineScreen.OpenScreen();

            DisableControls();
        }
         else
        {
            
            // Shows the localized loading text; LoadGame runs as the fade's completion callback.
            Core.instance.FadeInLoadingScreen(I2.Loc.ScriptLocalization.Get("UI/Cargando"), () => { LoadGame(); });

        }


    }


    private void LoadGame()
    {
        Debug.Log("load game");
        var gameplayScene = new GameplayScene();
        // Creates a fresh GameplayScene and hands it to Core to switch scenes.
        Core.instance.EnterNewScene(gameplayScene);
    }

    /// <summary>
    /// Disables input, updates the info text and takes the same loading-screen path as single
    /// player.
    /// </summary>
    void Pay()
    {
        DisableControls();
        infoTxt.text = "That's the spirit, I will let you play the game";
        Core.instance.FadeInLoadingScreen(I2.Loc.ScriptLocalization.Get("UI/Cargando"), () => { LoadGame(); });
    }
    /// <summary>
    /// Only changes the info text; no navigation or game start happens.
    /// </summary>
    void BtnBack()
    {
        infoTxt.text = "So, do you think I will let you escape without paying?, NO WAY BITCH!!";
    }


}
