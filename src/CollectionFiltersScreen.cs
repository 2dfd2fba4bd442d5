/*
 * Shows a card filter screen that narrows a card array by rarity toggles and an expansion
 * dropdown. Init stores the close and result callbacks and the cards, but only the first call
 * resets the toggles and fills the dropdown, so choices carry over between openings. BtnFilter
 * keeps cards whose rarity toggle is on and, unless "All" is chosen, whose expansion name matches.
 * An empty result shows an alert and leaves the screen open. A non-empty one goes to OnFilterDone
 * before the screen closes. BtnFilterReset restores the defaults and returns every card.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using welvalin.core;
using System;
using System.Linq;
using System.Collections.Generic;
using I2.Loc;
using welvalin.util;



public class CollectionFiltersScreen : ScreenBase
{
    private Action<List<obsaren.game.CardsDDBBDataStructure>> OnFilterDone;

    /// <summary>
    /// Set once, on the first Init; later Init calls only refresh callbacks and cards.
    /// </summary>
    private bool isConfigured = false;
    private bool isAnimationEnded = false;
    [SerializeField] private Toggle[] slotToggle;
    [SerializeField] private Dropdown expansionDropdown;
    [SerializeField] private Dropdown cardPower;
    [SerializeField] private InputField search;
    [SerializeField] private Toggle available;

    [SerializeField] private obsaren.game.CardsDDBBDataStructure[] cardsReceived;
    [SerializeField] private CollectionBigCardGrid grid;

    [Header("Audio")]
    [SerializeField] private AudioClip buttonActionFalse;
    [SerializeField] private AudioClip buttonsFilters;

    public void Init(Action onCloseCallback, Action<List<obsaren.game.CardsDDBBDataStructure>> onFilterCallback, obsaren.game.CardsDDBBDataStructure[] _cardsReceived)
    {
        OnScreenCloseDone = onCloseCallback;
        OnFilterDone = onFilterCallback;
        isAnimationEnded = false;

        cardsReceived = _cardsReceived;
        navigation.SelectFirstItem();
        if (!isConfigured)
        {
            isConfigured = true;

            for (int i = 0; i < slotToggle.Length; i++)
            {
                slotToggle[i].isOn = true;
            }

            expansionDropdown.ClearOptions();

            List<string> propertyOptions = new List<string>();
            propertyOptions.Add(ScriptLocalization.Get("UI/All"));
            // Starts at 1 because index 0 of the dropdown is the localized "All" entry; with three
            // enum values the options are "All" and the names of the second and third.
            for (int i = 1; i < Enum.GetValues(typeof(E_GameExpansions)).Length; i++)
            {
                propertyOptions.Add(Enum.GetValues(typeof(E_GameExpansions)).GetValue(i).ToString());
            }
            
            expansionDropdown.AddOptions(propertyOptions);
            expansionDropdown.value = 0;
        }
    }

    public override void EnableControls()
    {
        base.EnableControls();
        isAnimationEnded = true;
    }
    public override void DisableControls()
    {
        base.DisableControls();
    }

    protected override void OnOpenFinished()
    {
        Singleton<SoundsGamePool>.instance.PlaySound(buttonsFilters);
        base.OnOpenFinished();
        EnableControls();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        // Cleared once close handling is done; the next Init sets it again.
        OnScreenCloseDone = null;
        DisableControls();
    }

    private void BtnBack()
    {
        Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse);

        grid.enableAllParticles();

        DisableControls();
        CloseScreen();
    }

    private void BtnFilter()
    {
        List<int> trues = new List<int>();
        List<int> falses = new List<int>();

        for (int i = 0; i < slotToggle.Length; i++)
        {
            // Toggle i stands for rarity id i + 1; with four toggles and the second off, trues
            // holds 1, 3 and 4.
            if (slotToggle[i].isOn)
            {
                trues.Add(i + 1);
            }
            else
            {
                falses.Add(i + 1);
            }
        }

        int[] realTrues = trues.ToArray();

        List<obsaren.game.CardsDDBBDataStructure> result = new List<obsaren.game.CardsDDBBDataStructure>();
        for (int i = 0; i < cardsReceived.Count(); i++)
        {
            bool add = false; 
            // Tema expansion
            if (!expansionDropdown.value.Equals(0))
            {
                if (expansionDropdown.captionText.text.ToString() != cardsReceived[i].ExpansionEnum)
                {
                    continue;
                }
            }

            // A card is kept only if its RarityId is among the checked ids, so turning every
            // toggle off always yields an empty result.
            for (int j = 0; j < realTrues.Length; j++)
            {
                if (realTrues[j] == cardsReceived[i].RarityId)
                {
                    add = true;
                    break;
                }
            }
            if (add)
            {
                result.Add(cardsReceived[i]);
            }
        }
        if (result.Count() == 0)
        {
            Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse);

            AlertData datos = new AlertData(ScriptLocalization.Get("UI/CollectionFilterNoResultsHeader"), ScriptLocalization.Get("UI/CollectionFilterNoResultsHeader"), ScriptLocalization.Get("UI/CollectionFilterNoResultsText"), ScriptLocalization.Get("UI/Back"));

            AlertScreen screen = Core.instance.screens.GetScreen<AlertScreen>();
            // EnableControls is the alert's close callback, so the filter screen becomes usable
            // again afterwards.
            screen.Init(new System.Action(EnableControls), datos);
            screen.OpenScreen();
        }
        else
        {
            Singleton<SoundsGamePool>.instance.PlaySound(buttonsFilters);

            // The result is handed over before closing; the caller gets the list even though this
            // screen then shuts.
            OnFilterDone(result);
            DisableControls();
            CloseScreen();
        }
    }
    private void BtnFilterReset()
    {
        // Every received card is returned, whatever the toggles and dropdown held before the
        // reset.
        List<obsaren.game.CardsDDBBDataStructure> result = new List<obsaren.game.CardsDDBBDataStructure>();
        for (int i = 0; i < slotToggle.Length; i++)
        {
            slotToggle[i].isOn = true;
        }
        expansionDropdown.value = 0;
       

        for (int i = 0; i < cardsReceived.Count(); i++)
        {
            result.Add(cardsReceived[i]);
        }

        Singleton<SoundsGamePool>.instance.PlaySound(buttonsFilters);

        OnFilterDone(result);
        DisableControls();
        CloseScreen();
    }
}
