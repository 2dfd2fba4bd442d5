/*
 * Serializable news entry summary; SubNewsCount starts at 1 while the other numbers start at 0.
 */
using System;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class ItemNewsMini
    {
        public int ID;
        public string Date = string.Empty;
        public bool isUnread;
        public int TotalNewsCount;
        public int SubNewsCount = 1;
    }
}
