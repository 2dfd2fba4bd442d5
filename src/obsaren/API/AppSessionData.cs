/*
 * Per-session counters and flags with no behaviour of their own; every int starts at zero, and the
 * class is marked serializable for Unity.
 */
namespace obsaren.API
{
    using System;
    using UnityEngine;
    using welvalin.util;
    using welvalin.core;

    [Serializable]
    public class AppSessionData
    {
        #region Public Properties

        public int onboardingCollectionPhase;
        public int promoShowStatus;
        public int exitPackOpenScreen;
        public int purchaseOnSession;
        public int exitStoreScreen;

        #endregion
        #region public methods
        #endregion

    } //AppSessionData
}
