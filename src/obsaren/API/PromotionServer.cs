/*
 * Serializable promotion record whose Package starts as a new BackEndManager.StorePackageItem
 * rather than null.
 */
using System;

namespace obsaren.API
{
    [Serializable]
    public class PromotionServer
    {
        public int Active;
        public int ShowAfterLose;
        public BackEndManager.StorePackageItem Package = new BackEndManager.StorePackageItem();
    }
}
