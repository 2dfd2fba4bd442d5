/*
 * Serializable match record for two users, holding each side's trophies and round totals, a
 * Finished field, and one value per round for rounds one to three.
 */
using System;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class GamesStatus
    {
        public int Id;
        public string User1 = string.Empty;
        public string User2 = string.Empty;
        public int User1Trophies;
        public int User2Trophies;
        public int Finished;

        public int User1Rounds;
        public int User2Rounds;

        public int User1Round1;
        public int User1Round2;
        public int User1Round3;

        public int User2Round1;
        public int User2Round2;
        public int User2Round3;
    }
}
