/*
 * Serializable per-faction record holding faction identifiers and GamesPlayedIA and GamesWonIA
 * counters.
 */
using System;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class GamesFactionData
    {
        public int FactionId;
        public string Faction = string.Empty;
        public string FactionEnum = string.Empty;
        public int GamesPlayedIA;
        public int GamesWonIA;
    }
}
