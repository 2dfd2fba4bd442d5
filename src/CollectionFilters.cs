/*
 * Acts as the collection panel's filter bar: init stores the owner's callbacks, and each button
 * handler forwards to one of them. The faction dropdown reports user changes through
 * changeFactionPage. The public changeFaction(int) sets the dropdown silently, by clearing
 * changePage around the assignment. BtnFilter2 opens CollectionFiltersScreen on the array stored
 * by setCardsToFilter, so that method should run first. The screen's result comes back through
 * AfterFilter, which re-enables controls before passing the list on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionFilters : MonoBehaviour
{
    private Action disableControls;
    private Action enableControls;
    private Action backButton;
    private Action craftingButton;
    private Action filterButtonPressed;
    private Action<int> changeFactionPage;
    private Action<List<obsaren.game.CardsDDBBDataStructure>> filterResult;

    [SerializeField] private GameObject createCardButton;
    [SerializeField] private GameObject cardCountObject;
    [SerializeField] private Dropdown factionSelector;
    [SerializeField] private Text cardsCount;

    private obsaren.game.CardsDDBBDataStructure[] cardsToFilter;

    /// <summary>
    /// True except during changeFaction(int), so a value set by code does not call
    /// changeFactionPage.
    /// </summary>
    private bool changePage = true;

    public void init(Action _onCrafting, Action _onBackButton, Action _disableControls, Action _enableControls, Action _filterButtonPressed, Action<List<obsaren.game.CardsDDBBDataStructure>> _afterFilter, Action<int> _changeFaction)
    {
        disableControls = _disableControls;
        enableControls = _enableControls;
        backButton = _onBackButton;
        craftingButton = _onCrafting;
        filterButtonPressed = _filterButtonPressed;
        changeFactionPage = _changeFaction;
        filterResult = _afterFilter;

        // Each init call adds one more listener; CleanUp removes every listener at once.
        factionSelector.onValueChanged.AddListener(delegate
        {
            changeFaction(factionSelector);
        });

        listingDecksState();
    }
    public void CleanUp()
    {
        factionSelector.onValueChanged.RemoveAllListeners();
    }
    public void setCardsToFilter(obsaren.game.CardsDDBBDataStructure[] cards)
    {
        // Copies the array so later edits to the caller's array leave the filter input unchanged;
        // a null argument throws at cards.Length.
        cardsToFilter = new obsaren.game.CardsDDBBDataStructure[cards.Length];
        cards.CopyTo(cardsToFilter, 0);
    }

    private void changeFaction(Dropdown target)
    {
        Debug.Log("changeFaction");
        if (changePage)
        {
            changeFactionPage(target.value);
        }
    }

    private void listingDecksState()
    {
        createCardButton.SetActive(true);
    }

    public void setFactions(List<string> values)
    {
        factionSelector.ClearOptions();

        List<Dropdown.OptionData> propertyOptions = new List<Dropdown.OptionData>();

        for (int i = 0; i < values.Count; i++)
        {
            // Options are added straight to the list rather than through AddOptions, so the
            // caption is set by hand below.
            factionSelector.options.Add(new Dropdown.OptionData(values[i]));
        }


        // Needs at least one value; an empty list throws here after the options were cleared.
        factionSelector.captionText.text = values[0];
    }

    /// <summary>
    /// For example, changeFaction(2) moves the dropdown to index 2; the listener runs but skips
    /// changeFactionPage because changePage is false until the assignment ends.
    /// </summary>
    public void changeFaction(int faction)
    {
        changePage = false;
        factionSelector.value = faction;
        changePage = true;
    }

    private void showDeckState()
    {
        createCardButton.SetActive(false);
    }

    public void changeState(CollectionState _state)
    {
        if (_state == CollectionState.Collection)
        {
            listingDecksState();
        }
        else if (_state == CollectionState.insideDeck)
        {
            showDeckState();
        }
    }

    public void BtnBack()
    {
        backButton();
    }
    public void DdCardPanelLeft()
    {

    }
    public void BtnFilter2()
    {
        // Controls stay disabled until the screen calls enableControls on close or AfterFilter
        // runs.
        filterButtonPressed();
        disableControls();

        CollectionFiltersScreen screen = welvalin.core.Core.instance.screens.GetScreen<CollectionFiltersScreen>();
        // Passes the stored copy, which is null if setCardsToFilter was never called.
        screen.Init(enableControls, AfterFilter, cardsToFilter);
        screen.OpenScreen();
    }
    private void AfterFilter(List<obsaren.game.CardsDDBBDataStructure> result)
    {
        enableControls();
        filterResult(result);
    }
    public void BtnCrafting()
    {
        Debug.Log("Pressed crafting button");
        // Hidden before the callback runs; it comes back only on init or on changeState to
        // Collection.
        createCardButton.SetActive(false);
        craftingButton();
    }

    public void updateCardCount(int value)
    {
    }
}
