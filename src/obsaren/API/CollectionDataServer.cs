/*
 * Serializable record pairing an Id string with Quantity and New counts.
 */
using System;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class CollectionDataServer
    {
        public string Id = string.Empty;
        public int Quantity;
        public int New;
    }
}
