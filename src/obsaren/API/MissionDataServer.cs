/*
 * Serializable mission records: MissionDataServer and MissionAnimationPendingDataServer declare
 * the same fields, including target, progression and previous progression, and gold, pack and card
 * rewards, while PendingPackData carries only an Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.API
{
    [Serializable]
    public class MissionDataServer
    {
        public int Id;
        public int MissionId;
        public string Mission = string.Empty;
        public string I2Name = string.Empty;
        public string I2Description = string.Empty;
        public int Active;
        public int ActivationTimestamp;
        public int Target;
        public int Progression;
        public int ProgressionPrev;
        public int Gold;
        public int Packs;
        public int PackType;
        public int Order;
        public List<CardDataServer> Cards = new List<CardDataServer>();
    }

    /// <summary>
    /// Repeats MissionDataServer's fields one for one, but neither class derives from the other, so
    /// a field added to one is not picked up by the other.
    /// </summary>
    [Serializable]
    public class MissionAnimationPendingDataServer
    {
        public int Id;
        public int MissionId;
        public string Mission = string.Empty;
        public string I2Name = string.Empty;
        public string I2Description = string.Empty;
        public int Active;
        public int ActivationTimestamp;
        public int Target;
        public int Progression;
        public int ProgressionPrev;
        public int Gold;
        public int Packs;
        public int PackType;
        public int Order;
        public List<CardDataServer> Cards = new List<CardDataServer>();
    }

    [Serializable]
    public class PendingPackData
    {
        public int Id;
    }
}
