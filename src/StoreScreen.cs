using System;
using System.Collections.Generic;
using DG.Tweening;
using welvalin;
using welvalin.ui;
using welvalin.util;
using I2.Loc;
using obsaren.API;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Action = System.Action;


public class StoreScreen : ScreenBase
{
    [SerializeField]
    private ParticleSystem Sand1;
    [SerializeField]
    private ParticleSystem Sand2;
    [SerializeField]
    private ParticleSystem Sand3;
    [SerializeField]
    private ParticleSystem Sand4;

    [SerializeField]
    private GameObject GoldCounter;
    [SerializeField]
    private GameObject DustCounter;
    [SerializeField]
    private GameObject DescriptionText;

    [SerializeField]
    private GameObject ViewPurchaseWait;
    [SerializeField]
    private GameObject ViewPurchaseConfirmed;
    [SerializeField]
    private GameObject CircleAnimated;
    [SerializeField]
    private GameObject LoadingCircle;
    [SerializeField]
    private ParticleSystem CrashCircle;

    [SerializeField]
    private ParticleSystem packAnimation1;
    [SerializeField]
    private ParticleSystem packAnimation2;
    [SerializeField]
    private ParticleSystem packAnimation3;
    [SerializeField]
    private ParticleSystem packAnimation4;
    [SerializeField]
    private ParticleSystem packAnimation5;
    [SerializeField]
    private GameObject CounterPacks;

    [SerializeField]
    private Button BtnConfirmPack;
    [SerializeField]
    private Button BtnContinuePurchase;
    [SerializeField]
    private GameObject TextButtonContinuePurchase;

    [SerializeField]
    private Image PromoImageWWW;

    [SerializeField]
    private GameObject ButtonPack;
    [SerializeField]
    private RectTransform gridPacks;

    [SerializeField]
    private GameObject alertStore;

    [SerializeField]
    private Button ButtonBack;

    [SerializeField]
    private Image iconButtonConfirmBuy;
    
    [SerializeField]
    private Image backgroundCurrencty;

    [SerializeField]
    private TextMeshProUGUI priceButtonConfirmBuy;
    [SerializeField]
    private TextMeshProUGUI TextLabelButtonConfirm;
    [SerializeField]
    private TextMeshProUGUI TextLabelButtonConfirmOnboarding;

    [SerializeField]
    private PackTypeItem[] PackTypeItems;

    private string storeI2 = "Store_Test";
    private List<BtnPackItem> PacksList = new List<BtnPackItem>();
    private BackEndManager.StorePackages listPackages;
    private bool isPromo = false;
    private int numTimesRetry = 3;
    private bool waitingConfirm;
    private E_GameExpansions packsCached;
    private PopupInfoScreen popupScreen;
    private ParticleSystem animationPack;
    private string imagesPacks = "UI/Store/PacksImages/PacksImage_id";
    private string animationImages = "UI/Missions/icon-packs-";
    private string packSelectorImages = "UI/Store/PackSelectorImages/icon-2packs-";

    private int updateNumPacksCounter = 0;
    private float timeWaiting;
    private bool transactionInProgress = false;
    private int retryCount = 0;
    private Product[] products;

    private bool packOnboardingPressed = false;
    private int packSelectedId;
    private int defaultPackSelected = 3;
    private string packSelectedIdString = string.Empty;
    private int countNumPacksSelected;
    private int goldPackSelected;
    private string realPricePack = string.Empty;
    private int realPricePackInt;
    private string realCurrency = string.Empty;
    private BtnPackItem btnPackTouched;
    private string finalReceipt = string.Empty;

    [Header("Audio")]
    [SerializeField]
    private AudioClip NumbersCounter;

    [SerializeField]
    private AudioClip buttonActionFalse;
    [SerializeField]
    private AudioClip buttonActionTrue;
    [SerializeField]
    private AudioClip exitModal;
    [SerializeField]
    private AudioClip itemTouched;
    bool purchaseSet = false;
#region UnityCalls
    void Start()
    {
        defaultStyle();

    }
#endregion UnityCalls

#region externalCalls
    /// <summary>
    /// Initializes the screen by the provided callback
    /// </summary>
    /// <param name="onCloseCallback">Callback executed when the screen has been closed and destroyed</param>
    public void Init(Action onCloseCallback)
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
        {
            { "View", "Open view" }
        });

        if (popupScreen == null)
        {
            popupScreen = welvalin.core.Core.instance.screens.GetScreen<PopupInfoScreen>();
            products = UserDataController.instance.iapPurchases.GetAllProducts();
         }

        OnScreenCloseDone = onCloseCallback;
        checkPackTypeSelected();
        setDefaultDataPurchase();
        SetUserData();
        hideSandPlacePack();

        if (UserDataController.instance.userData.onboardingStore == 0)
        {
            ButtonBack.interactable = false;
            TextLabelButtonConfirm.gameObject.SetActive(false);
            TextLabelButtonConfirmOnboarding.gameObject.SetActive(true);
        }
        else
        {
            TextLabelButtonConfirm.gameObject.SetActive(true);
            TextLabelButtonConfirmOnboarding.gameObject.SetActive(false);
            ButtonBack.interactable = true;
        }
    }
    private void setDefaultPackSelected(int pack)
    {
        packSelectedId = pack;
        PromoImageWWW.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
        int numDefaultPack = ReturnFirstBuyablePack(1,0);
        PackItemTouched(PacksList[numDefaultPack]);
    }
    private void setDefaultDataPurchase()
    {

        animationPack = null;
        updateNumPacksCounter = 0; 
    }

    private void SetUserData()
    {
        GoldCounter.GetComponent<TextMeshProUGUI>().text = UserDataController.instance.userData.gold.ToString();
        DustCounter.GetComponent<TextMeshProUGUI>().text = UserDataController.instance.userData.dust.ToString();
        CounterPacks.GetComponent<Text>().text = UserDataController.instance.userData.GetTotalPendingPacks().ToString();
    }

    private void UpdateDataGold(int gold)
    {
        SoundsGamePool.instance.PlaySound(NumbersCounter, 0f);
        GoldCounter.GetComponent<RectTransform>().DOShakeScale(1f, 3f, 10, 90, true);
        GoldCounter.GetComponent<TextMeshProUGUI>().text = gold.ToString();

        UserDataController.instance.userData.SetGold(gold);
    }

    private void UpdateDataDust(int dust)
    {
        DustCounter.GetComponent<TextMeshProUGUI>().text = dust.ToString();

        UserDataController.instance.userData.SetDust(dust);
    }


    private void updatePackCounter(int counter)
    {
        counter = UserDataController.instance.userData.GetTotalPendingPacks();
        string counterText = counter.ToString();
        CounterPacks.GetComponent<Text>().text = counterText;

    }

    void packExpasionSelected(PackTypeItem type)
    {
        unselectAllPacks();
        int numExpanssion = (int)type.Expansion;
        PackTypeItems[numExpanssion - 1].isSelected = true;

        checkPackTypeSelected();
        setDefaultDataPurchase();
        SetUserData();
        hideSandPlacePack();
    }
    
    void unselectAllPacks()
    {
        for (int i = 0; i < PackTypeItems.Length; i++)
        {
            PackTypeItems[i].isSelected = false;
        }
    }

    void checkPackTypeSelected()
    {
        bool selectedExpansion = false;
        for (int i = 0; i < PackTypeItems.Length; i++)
        {
            PackTypeItem item = PackTypeItems[i];
            item.OnClickDone = packExpasionSelected;
            item.configure(item.Expansion);
        }

        for (int i = 0; i < PackTypeItems.Length; i++)
        {
            PackTypeItem item = PackTypeItems[i];
            if (item.isSelected)
            {
                selectedExpansion = true;
                MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                {
                    { "GetPackaged", "Type" + (i + 1) }
                });
                GetStorePackages(item);
                break;
            }
        }

        if (selectedExpansion == false)
        {

            MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "GetPackaged", "Type1" }
            });
            GetStorePackages(PackTypeItems[0]);
        }


    }

    private void GetStorePackages(PackTypeItem type)
    {
        if (type.isCached == true)
        { 
            if(type.isVisible == true)
            {
                return;
            }

            defaultStyle();
            int numExpanssion = (int)type.Expansion;
            int startindPackageNUmber = numExpanssion - 2 < 0 ? 0 : listPackages.StorePackagesAvailable[numExpanssion - 2].Packages.Count;
            int numDefaultPack = ReturnFirstBuyablePack(numExpanssion, startindPackageNUmber);
            PackItemTouched(PacksList[numDefaultPack]);
            showExpansionSelectedBtnPackItems(type.Expansion);
            PackTypeItems[numExpanssion - 1].isVisible = true;
            for (int i = 0; i < PackTypeItems.Length; i++)
            {
                if (i == numExpanssion - 1)
                {
                    continue;
                }
                PackTypeItems[i].isVisible = false;
            }

        }
        else
        {
            BackEndManager.Instance.GetStorePackages(onGetPacksStore, null);
        }

    }
    private void onGetPacksStore(string response)
    {
        bool selectedExpansion = false;
        listPackages = JsonUtility.FromJson<BackEndManager.StorePackages>(response);

       RectTransform gridRect = gridPacks;
       Rect rect = gridRect.rect;
       float totalExpansions = listPackages.StorePackagesAvailable.Count;
       

       

        for (int i = 0; i < totalExpansions; i++)
        {
            E_GameExpansions expasions = (E_GameExpansions)Enum.ToObject(typeof(E_GameExpansions), i + 1);
            for (int a = 0; a < listPackages.StorePackagesAvailable[i].Packages.Count; a++)
            {
             
                GameObject objectCopy = Instantiate(ButtonPack);
                objectCopy.transform.SetParent(gridPacks, false);


                BtnPackItem itemCopy = objectCopy.GetComponent<BtnPackItem>();
                PacksList.Add(itemCopy);
                itemCopy.create(
                listPackages.StorePackagesAvailable[i].Packages[a].Id,
                listPackages.StorePackagesAvailable[i].Packages[a].PackageId,
                GetPriceFromRealStore(listPackages.StorePackagesAvailable[i].Packages[a].PackageId),
                GetPriceFromRealStoreInt(listPackages.StorePackagesAvailable[i].Packages[a].PackageId),
                GetCurrencyStore(listPackages.StorePackagesAvailable[i].Packages[a].PackageId),
                listPackages.StorePackagesAvailable[i].Packages[a].GoldRequired,
                listPackages.StorePackagesAvailable[i].Packages[a].PaidWithGold,
                listPackages.StorePackagesAvailable[i].Packages[a].Promo,
                listPackages.StorePackagesAvailable[i].Packages[a].PacksIncluded,
                expasions);

                itemCopy.OnClickDone = PackItemTouched;
            }

            PackTypeItems[i].Expansion = expasions;
            PackTypeItems[i].isCached = true;
            Image image = PackTypeItems[i].GetComponentsInChildren<Image>()[1];
            image.sprite = Resources.Load<Sprite>(packSelectorImages+(int)expasions);

        }

        if (UserDataController.instance.userData.onboardingStore == 1)
        {
            setDefaultPackSelected(defaultPackSelected);
        }
        else
        {
            checkOnboardingStore();
        }

        for (int i = 0; i < PackTypeItems.Length; i++)
        {
            if (PackTypeItems[i].isSelected == true)
            {
                selectedExpansion = true;
                showExpansionSelectedBtnPackItems(PackTypeItems[i].Expansion);
                break;
            }
        }

        if (selectedExpansion == false)
        {
            PackTypeItems[0].isSelected = true;
            showExpansionSelectedBtnPackItems(E_GameExpansions.VANILLA);
        }
    }

    void showExpansionSelectedBtnPackItems(E_GameExpansions expansionSelected)
    {
        for (int i = 0; i < PacksList.Count; i++)
        {

            if (PacksList[i].Expansion != expansionSelected)
            {
                PacksList[i].hide();
            }
            else
            {
                PacksList[i].show();
            }
        }
    }


    private string GetPriceFromRealStore(string id)
    {
        if (products != null)
        {
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i].definition.id == id)
                {
                    return products[i].metadata.localizedPriceString;
                }
            }
        }
        
        return string.Empty;
    }

    private int GetPriceFromRealStoreInt(string id)
    {
        if (products != null)
        {
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i].definition.id == id)
                {

                    return (int)products[i].metadata.localizedPrice;
                }
            }
        }

        return 0;
    }

    private string GetCurrencyStore(string id)
    {
        if (products != null)
        {
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i].definition.id == id)
                {
                    return products[i].metadata.isoCurrencyCode;
                }
            }
        }
        return string.Empty;
    }

    private void setAnimationPurchase(int packs)
    {
        
        if(purchaseSet == true)
        {
            return;
        }

        purchaseSet = true;

        if (UserDataController.instance.userData.onboardingStore == 0)
        {
            MenuOverlayManager.Instance.HideOverlays();
            for (int i = 0; i < PacksList.Count; i++)
            {
                PacksList[i].setInteractableButton();
            }
        }

        if (packs >= 49)
        {
         
           timeWaiting = 3.5f;
          
        }
        else if (packs >= 24)
        {
           
            timeWaiting = 3.5f;

        }
        else if (packs >= 9)
        {
          
            timeWaiting = 2.5f;

        }
        else if (packs >= 3)
        {
           
            timeWaiting = 2.5f;
        }
        else if (packs >= 1)
        {
            
            timeWaiting = 2f;
        }
        else
        {
            timeWaiting = 2f;
        }

        animatePurchaseComplete(true);

    }
    

    void UpdatePackContentInfo(int packselectedId)
    {
        DescriptionText.GetComponent<TextMeshProUGUI>().text
                            = I2.Loc.ScriptLocalization.Get(storeI2 + "/PackContent_" + packSelectedId);
        AnimateImagePacks(packselectedId);
    }

    void updatePriceButton(string realPrice, int priceGold)
    {
        string icon = "UI/Icons/coins";
        string icon_gold = "UI/Icons/gold";
        if (priceGold > 0)
        {
            priceButtonConfirmBuy.text = priceGold.ToString();
            iconButtonConfirmBuy.sprite = Resources.Load<Sprite>(icon_gold);
            iconButtonConfirmBuy.gameObject.transform.DOScale(Vector3.one, 0.2f);
        }
        else
        {
            priceButtonConfirmBuy.text = realPrice;
            iconButtonConfirmBuy.sprite = Resources.Load<Sprite>(icon);
            iconButtonConfirmBuy.gameObject.transform.DOScale(new Vector3(.8f, .8f, .8f), 0.2f);
        }
    }

    private void CloseInfoPopup()
    {
        retryCount = 0;
        transactionInProgress = false;

        EnableControls();

        popupScreen.CloseScreen();
        animateWaitingView(false);
    }

    private int ReturnFirstBuyablePack(int expansion, int startingPack)
    {
        int currentGold = UserDataController.instance.userData.gold;
        int result = startingPack;
        for (int i = 0; i < listPackages.StorePackagesAvailable[expansion - 1].Packages.Count; i++)
        {
            if (PacksList[i + startingPack].CheckIsGold())
            {
                if (currentGold < PacksList[i + startingPack].priceGoldPack)
                {
                    continue;
                }
                result = (i + startingPack);
                break;
            }
        }
        return result;
    }

    private void PackItemTouched(BtnPackItem item)
    {
        bool disable = false;
        if (UserDataController.instance.userData.onboardingStore == 0)
        {
            if (item.id == 3)
            {
                GameObject.Find("pack_3").GetComponent<Button>().interactable = false;
                GameObject.Find("BtnConfirmBuy").GetComponent<Button>().interactable = true;
                Camera currentCamera = FindObjectOfType<Camera>();
                if (currentCamera != null)
                {
                    if (currentCamera.aspect >= 1.6)
                    {
                        MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER,
                      I2.Loc.ScriptLocalization.Get(storeI2 + "/onBoardStore3"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                      new Vector2(599f, -316.5f), default(Vector2), HandPointer.EDragIconType.CARD);
                    }
                    else
                    {
                        MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER,
                        I2.Loc.ScriptLocalization.Get(storeI2 + "/onBoardStore3"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                        new Vector2(333.3f, -332.5f), default(Vector2), HandPointer.EDragIconType.CARD);
                    }

                }
                else
                {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER,
                    I2.Loc.ScriptLocalization.Get(storeI2 + "/onBoardStore3"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                    new Vector2(599f, -316.5f), default(Vector2), HandPointer.EDragIconType.CARD);
                }
               
                backgroundCurrencty.gameObject.SetActive(false);
                TextLabelButtonConfirm.gameObject.SetActive(false);
                TextLabelButtonConfirmOnboarding.gameObject.SetActive(true);
               
                BtnConfirmPack.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.4f)
                                .SetLoops(-1, LoopType.Yoyo).SetDelay(4f);
            }
            selectDefaultPackOnboarding(item);
            disable = item.CheckIsOnboardingPack();
            if (disable == true)
            {
                packOnboardingPressed = true;
            }
        }
        else
        {
            activatePackButton(item);
            MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "Action", "Change pack ID: " + packSelectedId + string.Empty}
            });
            if (!btnPackTouched.CheckIsGold())
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("af_price", realPricePack);
                dic.Add("af_content_type", "pack");
                dic.Add("af_content_id", "initialCollection");
                dic.Add("af_currency", realCurrency);
                dic.Add("af_quantity", countNumPacksSelected);
                MPAnalytics.sendEvent("af_add_to_cart", dic);
            }
        }
    }

    private void activatePackButton(BtnPackItem item)
    {
        btnPackTouched = item;
        for (int i = 0; i < PacksList.Count; i++)
        {
            PacksList[i].unselectPack();
        }

        for (int i = 0; i < PacksList.Count; i++)
        {
            if (PacksList[i].id == item.id)
            {
                packSelectedId = PacksList[i].id;
                btnPackTouched = item;
                packSelectedIdString = PacksList[i].packStoreId;
                countNumPacksSelected = PacksList[i].packsOnPack;
                goldPackSelected = PacksList[i].priceGoldPack;
                realPricePack = PacksList[i].realPriceString;
                realPricePackInt = PacksList[i].realPricePackInt;
                realCurrency = PacksList[i].realCurrency;
                PacksList[i].selectPackage();
                UpdatePackContentInfo(packSelectedId);
                updatePriceButton(realPricePack, goldPackSelected);
                break;
            }
        }
    }

    private void selectDefaultPackOnboarding(BtnPackItem item)
    {
        if (item.id == 3)
        {
            packSelectedId = PacksList[0].id;
            btnPackTouched = item;
            packSelectedIdString = PacksList[0].packStoreId;
            countNumPacksSelected = PacksList[0].packsOnPack;
            goldPackSelected = PacksList[0].priceGoldPack;
            realCurrency = "GOLD";
            realPricePack = "0";
            PacksList[0].selectPackage();  
            UpdatePackContentInfo(packSelectedId);
            item.hideFocusPack();
            PacksList[0].setInteractableButton();
        }
        else
        {
            PacksList[0].setInteractableButton();
        }
    }

    private void BtnBack()
    {
        UserDataController.instance.userTemporaryData.exitStoreScreen = 1;
        SoundsGamePool.instance.PlaySound(buttonActionFalse, 0f);

        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
        {
            { "View", "Close view" }
        });
        DisableControls();

        CloseScreen();
    }


    private void BtnConfirmBuy()
    {
            if (transactionInProgress == true)
        {
            return;
        }


        if (btnPackTouched.CheckIsGold())
        {
            if (goldPackSelected > UserDataController.instance.userData.gold)
            {
                MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                {
                    { "Error", "NoGold" }
                });
                animateAlertGold(true);
                SoundsGamePool.instance.PlaySound(buttonActionFalse, 0f);
            }
            else
            {


                DisableControls();
                transactionInProgress = true;

                retryCount = 0;

                int currentGold = UserDataController.instance.userData.gold - goldPackSelected;
                UpdateDataGold(currentGold);

                welvalin.core.Core.instance.timer.StartTimer(1.5f, this, (TimerClass cacheAction) =>
                {
                    (cacheAction.context as StoreScreen).animateWaitingView(true);
                });
                updateNumPacksCounter = countNumPacksSelected;

                exitConfirmPurchase();
                hideCrashCircle();
                purchaseSet = false;

                SoundsGamePool.instance.PlaySound(buttonActionTrue, 0f);

                MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                {
                    { "Action", "Button buy gold" }
                });

                MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Sink, "gold", 100, "purchaseDone", "basic");
                BackEndManager.Instance.StorePurchase(string.Empty, string.Empty, btnPackTouched.id, OnTransactionDoneCallback, delegate (bool noInternet)
                {
                    if (noInternet)
                    {
                        retryCount++;
                        if (retryCount >= numTimesRetry)
                        {
                            retryCount = 0;
                            MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                            {
                                { "Error", "900" }
                            });
                            popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error900"));
                            popupScreen.OpenScreen();
                            welvalin.core.Core.instance.timer.StartTimer(4f, this, (TimerClass cacheAction) =>
                            {
                                ((StoreScreen)cacheAction.context).CloseInfoPopup();
                            });
                        }
                        else
                        {
                            OnItemTransactionCompleteCallback(string.Empty);
                        }
                    }
                    else
                    {
                        popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error900"));
                        popupScreen.OpenScreen();
                        welvalin.core.Core.instance.timer.StartTimer(4f, this, (TimerClass cacheAction) =>
                        {
                            ((StoreScreen)cacheAction.context).CloseInfoPopup();
                        });
                    }
                });
            }
        }
        else
        {
            //BuyPack
            SoundsGamePool.instance.PlaySound(buttonActionTrue, 0f);
           
                if (UserDataController.instance.iapPurchases.errorInitialiazingPurchases == true)
                {
                    return;
            }

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("af_price", realPricePack);
            dic.Add("af_content_type", "pack");
            dic.Add("af_content_id", "initialCollection");
            dic.Add("af_currency", realCurrency);
            dic.Add("af_payment_info_available", "no");
            dic.Add("af_quantity", countNumPacksSelected);
           
            MPAnalytics.sendEvent("af_initiated_checkout", dic);
            MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "Action", "Button buy" }
            });

            if (UserDataController.instance.iapPurchases.IsInitialized())
            {
                DisableControls();
                animateWaitingView(true);
                transactionInProgress = true;
                UserDataController.instance.iapPurchases.PurchaseItem(packSelectedIdString, OnSystemNotReadyCallback, OnItemNotPurchasableCallback,
                    OnItemTransactionCompleteCallback, OnItemTransactionErrorCallback, OnItemTransactionFailedCallback);
            }
        }
    }

    private void noIAPworkingCallback()
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
        {
            { "Error", "1000" }
        });

        popupScreen.Init(
                I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                I2.Loc.ScriptLocalization.Get("Popup/Error1000"));
        popupScreen.OpenScreen();
        welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).CloseInfoPopup();
        });
    }

    private void OnSystemNotReadyCallback()
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "Error", "700" }
            });
        popupScreen.Init(
                I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                I2.Loc.ScriptLocalization.Get("Popup/Error700"));
        popupScreen.OpenScreen();
        welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).CloseInfoPopup();
        });
    }

    private void OnItemNotPurchasableCallback()
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
        {
            { "Error", "800" }
        });
        popupScreen.Init(
                I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                I2.Loc.ScriptLocalization.Get("Popup/Error800"));
        popupScreen.OpenScreen();
        welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).CloseInfoPopup();
        });
    }

    private void OnItemTransactionCompleteCallback(string receipt)
    {
        popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/CheckStatus"), I2.Loc.ScriptLocalization.Get("Popup/CheckMessage"));
        popupScreen.OpenScreen();

        string operativeSistem = string.Empty;
        finalReceipt = receipt;
        #if UNITY_ANDROID
        operativeSistem = "G";
        #else
        operativeSistem = "I";
        #endif

        BackEndManager.Instance.StorePurchase(operativeSistem, receipt, btnPackTouched.id, OnTransactionDoneCallback,
           delegate (bool noInternet)
           {
               if (noInternet)
               {
                   retryCount++;
                   if (retryCount >= numTimesRetry)
                   {
                       retryCount = 0;
                       MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                        {
                            { "Error", "900" }
                        });
                       popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error900"));
                       popupScreen.OpenScreen();
                       welvalin.core.Core.instance.timer.StartTimer(4f, this, (TimerClass cacheAction) =>
                       {
                           ((StoreScreen)cacheAction.context).CloseInfoPopup();
                       });
                   }
                   else
                   {
                       OnItemTransactionCompleteCallback(receipt);
                   }
               }
               else
               {
                   MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                        {
                            { "Error", "900" }
                        });
                   popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error900"));
                   popupScreen.OpenScreen();
                   welvalin.core.Core.instance.timer.StartTimer(4f, this, (TimerClass cacheAction) =>
                   {
                       ((StoreScreen)cacheAction.context).CloseInfoPopup();
                   });
               }
           });
    }

    private void OnTransactionDoneCallback(string response)
    {
        if (finalReceipt != string.Empty)
        {
            UserDataController.instance.userTemporaryData.purchaseOnSession = 1;
        }
        BackEndManager.ResponseServer result = JsonUtility.FromJson<BackEndManager.ResponseServer>(response);
        
        
        if (result.Success == 1)
        {
            MPAnalytics.SendPurchase(packSelectedId.ToString(), updateNumPacksCounter,
                realCurrency,realPricePackInt,"pack","initialCollection",finalReceipt);

            welvalin.util.Singleton<GetUserHelper>.instance.GetUser(delegate (UserDataPersistence user) {
                if (user != null)
                {
                    UserDataController.instance.userData = user;
                    string sessionJson = JsonUtility.ToJson(new BackEndManager.SessionData() { Session_UUID = user.sessionUUID });
                    welvalin.core.Core.instance.saveLoad.Save(sessionJson, GameConstants.SaveUserSession);
                    retryCount = 0;

                    MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                    {
                        { "Confirm", "Pack buy ID: " + packSelectedId + string.Empty}
                    });
                    CloseInfoPopup();

                    updateNumPacksCounter = countNumPacksSelected;
                    setAnimationPurchase(countNumPacksSelected);
                }

            }, delegate ()
            {
                MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
                {
                    { "Error", "900" }
                });
                popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error900"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                
             });
        }
        else
        {
            MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "Error", "000" }
            });
            popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error000"));
            popupScreen.OpenScreen();
            retryCount = 0;
            welvalin.core.Core.instance.timer.StartTimer(3f, this, (TimerClass cacheAction) =>
            {
                ((StoreScreen)cacheAction.context).CloseInfoPopup();
            });
        }
    }

    private void OnItemTransactionErrorCallback()
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
            {
                { "Error", "000" }
            });
        popupScreen.Init(I2.Loc.ScriptLocalization.Get("Popup/TransError"), I2.Loc.ScriptLocalization.Get("Popup/Error000"));
        popupScreen.OpenScreen();
        welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).CloseInfoPopup();
        });
    }

    private void OnItemTransactionFailedCallback(PurchaseFailureReason failureReason)
    {
        switch (failureReason)
        {
            case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "100" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error100"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "200" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error200"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });

                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "300" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error300"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "300" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error300"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "400" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error400"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "500" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error500"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            case UnityEngine.Purchasing.PurchaseFailureReason.Unknown:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "600" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error600"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
            default:
                MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>
                {
                    { "Error", "800" }
                });
                popupScreen.Init(
                    I2.Loc.ScriptLocalization.Get("Popup/TransError"),
                    I2.Loc.ScriptLocalization.Get("Popup/Error800"));
                popupScreen.OpenScreen();
                welvalin.core.Core.instance.timer.StartTimer(3.0f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).CloseInfoPopup();
                });
                break;
        }
    }

#endregion

#region animations
    void defaultStyle()
    {
        PromoImageWWW.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        ViewPurchaseWait.SetActive(false);
        ViewPurchaseWait.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        ViewPurchaseConfirmed.SetActive(false);
        ViewPurchaseConfirmed.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        Sand1.Stop();
        Sand2.Stop();
        Sand3.Stop();
        Sand4.Stop();
    }

    void defaultStylePurchase()
    {
        animateAlertGold(false);
        hideCrashCircle();
        hideParticlesPacks();
        CircleAnimated.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        CircleAnimated.GetComponent<RectTransform>().DOScale(Vector3.zero, 0f);
        TextButtonContinuePurchase.GetComponent<CanvasGroup>().DOFade(0f, 0f);

    }

    void animateWaitingView(bool active)
    {
        animateCircle();
        if (active)
        {
            ViewPurchaseWait.SetActive(true);
            ViewPurchaseWait.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
        }
        else
        {
            ViewPurchaseWait.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(delegate ()
            {
                ViewPurchaseWait.SetActive(false);
            });
        }
    }

    void animatePurchaseComplete(bool active)
    {
        defaultStylePurchase();
        animateWaitingView(false);
        if (active)
        {
            ViewPurchaseConfirmed.SetActive(true);
            ViewPurchaseConfirmed.GetComponent<CanvasGroup>().DOFade(1f, 0.4f).OnStart(delegate ()
            {
                animationConfirmPurchase();
            });
        }
        else
        {
            TextButtonContinuePurchase.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);

            ViewPurchaseConfirmed.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).OnStart(delegate ()
            {
                exitConfirmPurchase();

            }).OnComplete(delegate () {

                ViewPurchaseConfirmed.SetActive(false);
              
        
                if (UserDataController.instance.userData.onboardingStore == 0)
                {
                    UserDataController.instance.userData.SetOnboardingStoreDone();
                    redirectMenuOnboarding();
                }

            });
        }
    }

    private void exitConfirmPurchase()
    {
        CircleAnimated.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
        CircleAnimated.GetComponent<RectTransform>().DOScale(Vector3.one, 0.25f);
    }

    void animationConfirmPurchase()
    {
        float delay = 0.2f;
        float timeAnimationShow = 0.2f;
        float timeAnimationScale = 0.4f;

        CircleAnimated.GetComponent<CanvasGroup>().DOFade(1f, timeAnimationShow).SetDelay(delay);

        CircleAnimated.GetComponent<RectTransform>().DOScale(Vector3.one, timeAnimationScale).SetEase(Ease.InBounce).OnStart(delegate ()
        {
            animateCrash();
        }).OnComplete(delegate ()
        {
            animatePacks();
            updateAnimationCounterPacks();
            
        });

    }

    void animateCrash()
    {
        CrashCircle.gameObject.SetActive(true);
        if (!CrashCircle.isPlaying)
        {
            CrashCircle.Play();
        }
    }

    void animatePacks()
    {
        int numPacks = 0;
       
       
        numPacks = countNumPacksSelected;
        
      


        Material material = null;
        if (numPacks > 40)
        {
            packAnimation5.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation5.Play();
        }
        else if (numPacks >= 15)
        {
            packAnimation4.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation4.Play();
        }
        else if (numPacks >= 4)
        {
            packAnimation3.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation3.Play();

        }
        else if (numPacks >= 2)
        {
            packAnimation2.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation2.Play();
        }
        else if (numPacks >= 1)
        {
            packAnimation1.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation1.Play();
        }
        else
        {
            packAnimation3.gameObject.SetActive(true);
            material = packAnimation1.GetComponent<ParticleSystemRenderer>().material;
            setAnimationMaterial(material);
            packAnimation3.Play();
        }
    }

    void setAnimationMaterial(Material material)
    {
        int expansionIndex = 1;
        for (int i = 0; i < PackTypeItems.Length; i++)
        {
            if (PackTypeItems[i].isSelected)
            {
                expansionIndex = (int)PackTypeItems[i].Expansion;
                break;
            }
        }

        material.mainTexture = Resources.Load(animationImages + expansionIndex) as Texture;
    }

    void animateCircle()
    {
        Vector3 rotaionVector = new Vector3(0f, 0f, 720f);

        LoadingCircle.GetComponent<RectTransform>().DORotate(rotaionVector, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Yoyo);

    }

    void updateAnimationCounterPacks()
    {
        welvalin.core.Core.instance.timer.StartTimer(timeWaiting / 2.0f, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).onUpdateCompletion();
        });

       
    }

    void onUpdateCompletion()
    {
        updatePackCounter(updateNumPacksCounter);
        finishAnimation();
        setDefaultDataPurchase();
    }

    void finishAnimation()
    {
        purchaseSet = false;
        welvalin.core.Core.instance.timer.StartTimer(timeWaiting, this, (TimerClass cacheAction) =>
        {
            ((StoreScreen)cacheAction.context).animatePurchaseComplete(false);
        });

    }

    void AnimateImagePacks(int pack)
    {
        string ImagePackSprite = imagesPacks + pack.ToString();
        PromoImageWWW.GetComponent<CanvasGroup>().DOFade(0f, 0.1f);

        PromoImageWWW.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {
            PromoImageWWW.sprite = Resources.Load<Sprite>(ImagePackSprite);
            SoundsGamePool.instance.PlaySound(itemTouched, 0f);
            PromoImageWWW.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.2f);
            PromoImageWWW.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.InOutElastic).OnStart(delegate ()
            {
                welvalin.core.Core.instance.timer.StartTimer(0.3f, this, (TimerClass cacheAction) =>
                {
                    ((StoreScreen)cacheAction.context).placePacksSandAnimation(countNumPacksSelected);
                });
            });
        });
    }



    void placePacksSandAnimation(int packs)
    {
        hideSandPlacePack();
        if (packs >= 30)
        {
            Sand1.Play();
            Sand2.Play();
            Sand3.Play();
            Sand4.Play();
            PromoImageWWW.transform.DOShakePosition(0.8f, 5f, 35, 90, false, true);
        }
        else if (packs >= 15)
        {
            Sand1.Play();
            Sand2.Play();
            Sand3.Play();
            Sand4.Play();
        }
        else if (packs >= 7)
        {
            Sand1.Play();
            Sand2.Play();
            Sand3.Play();
        }
        else if (packs >= 2)
        {
            Sand1.Play();
            Sand2.Play();
        }
        else if (packs >= 1)
        {
            Sand1.Play();
        }
    }

    void animateAlertGold(bool active)
    {
        if (active == true)
        {
            alertStore.GetComponent<CanvasGroup>().DOFade(1f, 0.3f).OnComplete(delegate ()
            {
                alertStore.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetDelay(2f);
            });
        }
        else
        {
            alertStore.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        }
    }

    void hideSandPlacePack()
    {
        Sand1.Stop();
        Sand2.Stop();
        Sand3.Stop();
        Sand4.Stop();
    }

    void hideParticlesPacks()
    {
        packAnimation1.Stop();
        packAnimation2.Stop();
        packAnimation3.Stop();
        packAnimation4.Stop();
        packAnimation5.Stop();
        packAnimation5.gameObject.SetActive(false);
        packAnimation4.gameObject.SetActive(false);
        packAnimation3.gameObject.SetActive(false);
        packAnimation2.gameObject.SetActive(false);
        packAnimation1.gameObject.SetActive(false);
    }

    void hideCrashCircle()
    {
        if (CrashCircle.isPlaying)
        {
            return;
        }



        CrashCircle.gameObject.SetActive(false);
        CrashCircle.Stop();
    }
#endregion

#region generic
    //Disable all focus to buttons on rooms moment to avoid crashes touching elements
    public override void DisableControls()
    {
        base.DisableControls();
    }

     //Enable all focus to buttons
    public override void EnableControls()
    {
        base.EnableControls();
    }

    //Close Screen
    //Destroy all screen elements
    public override void Destroy()
    {
        base.Destroy();

        // Clean list
        if (null != PacksList)
        {
            for (int i = PacksList.Count - 1; i > -1; i--)
            {
                PacksList[i].OnClickDone = null;
            }

            PacksList.Clear();
        }
    }

        //After screen opened
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        EnableControls();
    }

    //After screen closed
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();

        OnScreenCloseDone = null;
        setDefaultDataPurchase();
        DisableControls();
    }

    void cleanPackList()
    {
        if (null != PacksList)
        {
            for (int i = PacksList.Count - 1; i > -1; i--)
            {
                //Un-register delegate
                PacksList[i].OnClickDone = null;
                Destroy(PacksList[i].gameObject);
                PacksList[i] = null;
            }
            PacksList.Clear();
        }
    }
#endregion

#region ONBOARDING

    void checkOnboardingStore()
    {
        if (UserDataController.instance.userData.onboardingStore == 0)
        {
            onboardingButtons();
            MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER,
                        I2.Loc.ScriptLocalization.Get(storeI2 + "/onBoardStore2"), null, MenuOverlayManager.PointerType.NONE,
                        default(Vector2), default(Vector2), HandPointer.EDragIconType.CARD);
        }

    }

    void onboardingButtons()
    {
        int id = 3;
        for (int i = 0; i < PacksList.Count; i++)
        {
            if (PacksList[i].id == id)
            {
                PackItemTouched(PacksList[i]);
                PacksList[i].selectPackage();
                PacksList[i].focusPack();
                PacksList[i].setInteractableButton();
            }
            else
            {
                PacksList[i].unselectPack();
                PacksList[i].disabledPack();
            }
        }
    }




#endregion

    void redirectMenuOnboarding()
    {
        MPAnalytics.sendEvent("StoreScreen", new Dictionary<string, object>
        {
            { "Action", "Redirect onboarding" }
        });
        CloseScreen();

    }

}
