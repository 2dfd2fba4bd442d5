/*
 * Nested serializable types describe a forced board layout for both sides, shaped for JSON. The
 * root pairs each side's faction string with a CardsObject. That object holds a leader id, a list
 * of named fields that each carry card entries, and a deck with its own card entries. Each Cards
 * entry is a quantity and an id string.
 */
using System.Collections.Generic;
using obsaren.game;
using UnityEngine;

[System.Serializable]
public class ForcedBoardData
{

    [System.Serializable]
    public class CardsForcedFromJson
    {
        public string FactionClient;
        public CardsObject CardsLocal;
        public string FactionRival;
        public CardsObject CardsRival;
    }

    [System.Serializable]
    public class CardsObject
    {
        public string Leader = string.Empty;
        public List<Fields> Fields = new List<Fields>();
        public Deck Deck;
    }

    [System.Serializable]
    public class Fields
    {
        public string Name;
        public List<Cards> Cards = new List<Cards>();
    }
    [System.Serializable]
    public class Cards
    {
        public int Quantity;
        public string NewId = string.Empty;
    }

    [System.Serializable]
    public class Deck
    {
        public List<Cards> Cards = new List<Cards>();
    }
}
