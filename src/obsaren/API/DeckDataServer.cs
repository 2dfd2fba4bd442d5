/*
 * Serializable deck record with its faction, hero and name, whose card list holds CardDataServer
 * entries that pair a card Id with a Quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class DeckDataServer
    {
        public int Id;
        public int FactionId;
        public string Hero = string.Empty;
        public string FactionEnum = string.Empty;
        public string Name = string.Empty;
        public List<CardDataServer> Cards = new List<CardDataServer>();
    }

    [Serializable]
    public class CardDataServer
    {
        public string Id = string.Empty;
        public int Quantity;
    }
}
