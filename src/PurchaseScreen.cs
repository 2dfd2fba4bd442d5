/*
 * Runs the promotional pack purchase. Init reads the current promotion, fills localized texts by
 * pack id and sprites by pack type, builds a hidden item UI for the store product matching the
 * promotion, and starts a timed entrance animation. The purchase button buys that item through the
 * in-app purchase controller, and transactionInProgress blocks repeat purchases. A completed
 * transaction sends its receipt to the backend, resubmitting on lost connection up to
 * numTimesRetry times. A successful reply refetches the user and closes the screen, while the
 * error handlers show the shared popup and later close it through a timer.
 */
using System;
using System.Collections.Generic;
using welvalin.core;
using welvalin.ui;
using welvalin.util;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Promotional pack purchase screen.
/// </summary>
public class PurchaseScreen : ScreenBase
{
  #region Inspector settings
  [SerializeField]
  private Transform pivotTR;
  [SerializeField]
  private GameObject itemPrefabGO;
#pragma warning disable 0649
  [SerializeField]
  Text headerTxt;
  [SerializeField]
  Text titleTxt;
  [SerializeField]
  Text linesTxt;
  [SerializeField]
  Text subHeaderTxt;
  [SerializeField]
  Text subContentTxt;
  [SerializeField]
  Text buttonPriceTxt;
  [SerializeField]
  Image imagePackages;
  [SerializeField]
  Image imageHalo;
  [SerializeField]
  Image imageCharacter;
  public GameObject AnimationCrash;
  public GameObject Packs;
  public GameObject Character;
  public GameObject HandPointer;
#pragma warning restore 0649
  #endregion

  #region Private members
  /// <summary>
  /// Holds the item UIs created in Init, at most one per call because the loop stops at the first
  /// match; BtnPurchase buys entry 0.
  /// </summary>
  private List<ItemPurchaseUI> itemsGenerated = new List<ItemPurchaseUI>();
  private Product[] products;
  /// <summary>
  /// Set when a purchase starts and cleared only by CloseInfoPopup or CloseInfoPopupAndScreen.
  /// Until a result popup times out, both purchase entry points ignore clicks.
  /// </summary>
  private bool transactionInProgress;
  /// <summary>
  /// Fetched in Init and reused for every status and error message, so the store callbacks depend
  /// on Init having run.
  /// </summary>
  private PopupInfoScreen popupScreen;

  /// <summary>
  /// Counts backend submissions of one receipt that ended with no internet. It is reset when a
  /// popup closes through the helpers, after a refetched user, or when the limit is hit.
  /// </summary>
  private int retryCount;
  /// <summary>
  /// With 3, failures one and two resubmit and the third shows the error popup, so the backend gets
  /// at most three tries per receipt.
  /// </summary>
  private int numTimesRetry = 3;
  /// <summary>
  /// Selects the localization keys and is sent to the backend with the receipt.
  /// </summary>
  private int packId;
  /// <summary>
  /// Selects the sprites; for example, type 2 loads UI/Store/Promo/pack2 and UI/Store/Promo/halo2.
  /// </summary>
  private int packType;
  /// <summary>
  /// Store product id of the promotion; only the product whose definition id equals it gets an item
  /// UI.
  /// </summary>
  private string storePackageId = string.Empty;
  /// <summary>
  /// Prefix of every localization key; with pack id 5 the header key is Store_Test/PromoHeader_5.
  /// </summary>
  private string storeI2 = "Store_Test";
  [Header("Audio")]
  [SerializeField]
  private AudioClip bomb;
  [SerializeField]
  private AudioClip showTip;
  [SerializeField]
  private AudioClip buttonActionFalse;
  [SerializeField]
  private AudioClip buttonActionTrue;
  #endregion

  #region Public methods
  /// <summary>
  /// Reads the promotion, fills texts and sprites, stores the close callback, builds the item UI
  /// and starts the animation. It must run before any button or store callback, since those rely on
  /// popupScreen and itemsGenerated set up here.
  /// </summary>
  public void Init(Action onCloseCallback)
  {
      
    this.packId = Singleton<UserDataController>.instance.userData.promotion.Package.Id;
    this.storePackageId = Singleton<UserDataController>.instance.userData.promotion.Package.PackageId;
    this.packType = Singleton<UserDataController>.instance.userData.promotion.Package.PackType;

    if (popupScreen == null)
    {
      popupScreen = Core.instance.screens.GetScreen<PopupInfoScreen>();
    }
       
    headerTxt.text = ScriptLocalization.Get(storeI2 + "/PromoHeader_" + this.packId);
    titleTxt.text = ScriptLocalization.Get(storeI2 + "/PromoTitle_" + this.packId);
    // The four promo lines come from keys ending _1 to _4 and are joined with newlines into one
    // text.
    linesTxt.text = ScriptLocalization.Get(storeI2 + "/PromoLine_" + this.packId + "_1") + "\n" +
    ScriptLocalization.Get(storeI2 + "/PromoLine_" + this.packId + "_2") + "\n" +
    ScriptLocalization.Get(storeI2 + "/PromoLine_" + this.packId + "_3") + "\n" +
    ScriptLocalization.Get(storeI2 + "/PromoLine_" + this.packId + "_4");
    subHeaderTxt.text = ScriptLocalization.Get(storeI2 + "/PromoSubHeader_" + this.packId);
    subContentTxt.text = ScriptLocalization.Get(storeI2 + "/PromoSubContent_" + this.packId);
    // Resources.Load returns null when no sprite exists at the path, leaving the image without a
    // sprite.
    this.imagePackages.sprite = Resources.Load<Sprite>("UI/Store/Promo/pack" + this.packType);
    this.imageHalo.sprite = Resources.Load<Sprite>("UI/Store/Promo/halo" + this.packType);

    // Store my arguments
    OnScreenCloseDone = onCloseCallback;

    // Associate navigation
    navigation.SelectFirstItem();

    // When this returns null, no item is created and BtnPurchase later returns early on the empty
    // list.
    products = Singleton<UserDataController>.instance.iapPurchases.GetAllProducts();
    if (products != null)
    {
      // Instantiate ui items for the purchases
      for (int i = 0; i < products.Length; i++)
      {
        // Only the promotion's product is shown, and break ends the search after the first match.
        if (products[i].definition.id == storePackageId)
        {
          GameObject itemGO = GameObject.Instantiate<GameObject>(itemPrefabGO);
          itemGO.transform.SetParent(pivotTR, false);

          // Update the ui item
          ItemPurchaseUI item = itemGO.GetComponent<ItemPurchaseUI>();

          item.Init(products[i].definition.id,
                    products[i].metadata.localizedTitle,
                    products[i].metadata.localizedDescription,
                    products[i].metadata.localizedPriceString,
                    OnItemClick);
          itemsGenerated.Add(item);

          // Close object
          itemGO.SetActive(false);
          // The generated item stays hidden, so its price is copied onto the screen's own purchase
          // button, whose handler buys this item.
          buttonPriceTxt.text = products[i].metadata.localizedPriceString;
          break;
        }
      }
    }
    MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "View", "Open" } });
    // initAnimation runs first so the tweens start from shrunken packs, hidden particles and hand,
    // and the character off screen.
    initAnimation();
    animateView();
  }

  /// <summary>
  /// Timeline from the call: at 0.8 s the crash particles start, and the packs scale from near zero
  /// to 0.9 between 0.7 and 1.1 s with the bomb sound at start. At 1.1 s the float loop begins and
  /// the character slides to x -580 from 1.6 to 2.2 s. The hand grows from 5.1 s and then pulses
  /// without end.
  /// </summary>
  private void animateView()
  {
    // The timer hands this screen back as context, and the callback casts it to reach the private
    // method.
    Core.instance.timer.StartTimer(0.8f, this, ((cacheAction) =>
    {
      (cacheAction.context as PurchaseScreen).activeCrashParticles();
    }));
    Packs.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.4f).
    SetDelay(0.7f).SetEase(Ease.OutElastic).OnStart(() =>
    {
      Singleton<SoundsGamePool>.instance.PlaySound(bomb);
    }).OnComplete(() =>
    {
      animateFloatCard();
      Character.transform.DOLocalMoveX(-580, 0.6f, false).SetDelay(0.5f).SetEase(Ease.InCubic).OnStart(() =>
        {

        });
      HandPointer.transform.DOScale(Vector3.one,0.3f).SetDelay(4f).OnComplete(() =>
      {
        // Loops -1 with Yoyo repeats forever, scaling between 1 and 0.8.
        HandPointer.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 1f).SetEase(Ease.InElastic).SetLoops(-1, LoopType.Yoyo);
      });

    });
  }


  /// <summary>
  /// Bobs the packs 5 units right and up from their local position at call time and back, each leg
  /// taking 1 s (0.2 × 5), looping forever.
  /// </summary>
  private void animateFloatCard()
  {
    float moveTime = 0.2f;

    Packs.transform.DOLocalMoveX(Packs.transform.localPosition.x + 5, moveTime * 5, false).SetLoops(-1, LoopType.Yoyo);
    Packs.transform.DOLocalMoveY(Packs.transform.localPosition.y + 5, moveTime * 5, false).SetLoops(-1, LoopType.Yoyo);
  }

  /// <summary>
  /// Activates the particle object, then restarts its system with Stop followed by Play so the
  /// burst plays from the beginning.
  /// </summary>
  private void activeCrashParticles()
  {
    AnimationCrash.SetActive(true);
    AnimationCrash.GetComponent<ParticleSystem>().Stop();
    AnimationCrash.GetComponent<ParticleSystem>().Play();
  }

  private void initAnimation()
  {
    Packs.transform.localScale = new Vector3(0.001f, 0.001f, 1);
    AnimationCrash.SetActive(false);
    // A zero-length tween places the character at x -1500, the start of its later slide to -580.
    Character.transform.DOLocalMoveX(-1500, 0f, false);
    HandPointer.transform.localScale = Vector3.zero;
  }
  #endregion

  #region ScreenBase methods
  protected override void OnOpenFinished()
  {
    // Call my base class implementation
    base.OnOpenFinished();

    // Controls become usable only after the open transition finishes.
    EnableControls();
  }

  protected override void OnCloseFinished()
  {
    // Call my base class implementation
    base.OnCloseFinished();

    // Clears the close callback after the base handling, then disables controls until the next
    // open.
    OnScreenCloseDone = null;

    // Disable controls
    DisableControls();
  }

  public override void Destroy()
  {
    // Call my base class implementation
    base.Destroy();
  }
  public override void EnableControls()
  {
    // Call my base class implementation
    base.EnableControls();
  }

  public override void DisableControls()
  {
    // Call my base class implementation
    base.DisableControls();
  }
  #endregion

  #region Private methods
  public void OnClosedMissionsScreen()
  {
    OpenScreen();
  }

  /// <summary>
  /// Raises the item item click event.
  /// </summary>
  /// <param name="item">Item.</param>
  private void OnItemClick(ItemPurchaseUI item)
  {
    // This handler is given to the item UI in Init. Clicks while a purchase runs are ignored, and
    // nothing happens if the purchasing system is not initialized; unlike BtnPurchase it passes
    // null for the failure handler.
    if (transactionInProgress)
      return;

    if (Singleton<UserDataController>.instance.iapPurchases.IsInitialized())
    {
      // Re-enabled by CloseInfoPopup once a result popup has timed out.
      DisableControls();
      transactionInProgress = true;
      Singleton<UserDataController>.instance.iapPurchases.PurchaseItem(item.id,
                                                       OnSystemNotReadyCallback,
                                                       OnItemNotPurchasableCallback,
                                                       OnItemTransactionCompleteCallback,
                                                       OnItemTransactionErrorCallback,
                                                       null);
                                                       
    }
  }

  /// <summary>
  /// Raises the close store screen event.
  /// </summary>
  private void BtnBack()
  {
    // Logs the close, plays the back sound and disables controls so no further clicks reach the
    // screen while it closes.
    MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "View", "Close" } });
    Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse);
    DisableControls();
    CloseScreen();
  }

  private void OnCloseStoreScreen()
  {
    // Reopen the previous screen
    OpenScreen();
  }

  /// <summary>
  /// Buys the first generated item. The click is logged and sounds before the guards, so ignored
  /// clicks are still recorded. It returns without action while a purchase runs, after a purchasing
  /// initialization error, or when Init found no matching product.
  /// </summary>
  private void BtnPurchase()
  {
    MPAnalytics.sendEvent("PromoScreen", new Dictionary<string, object>() { { "View", "ClickPurchase" } });
    Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue);

    if (transactionInProgress)
      return;

    if (Singleton<UserDataController>.instance.iapPurchases.errorInitialiazingPurchases)
      return;

    if (itemsGenerated.Count == 0)
      return;

    this.DisableControls();
    ItemPurchaseUI item = itemsGenerated[0];
    transactionInProgress = true;
    // Unlike OnItemClick, this passes a failure handler, so store failure reasons become specific
    // error popups.
    Singleton<UserDataController>.instance.iapPurchases.PurchaseItem(item.id,
														 this.OnSystemNotReadyCallback,
														 this.OnItemNotPurchasableCallback,
														 this.OnItemTransactionCompleteCallback,
														 this.OnItemTransactionErrorCallback,
														 (PurchaseFailureReason failureReason) =>
														 {
                               this.OnItemTransactionFailedCallback(failureReason);
														 });
  }

  /// <summary>
  /// Controls stay disabled until OnPurchasesRestored re-enables them, whatever the result.
  /// </summary>
  private void BtnRestorePurchases()
  {
    DisableControls();
    Singleton<UserDataController>.instance.iapPurchases.RestorePurchases(OnPurchasesRestored);
  }

  /// <summary>
  /// Ends every error path: it clears the in-progress flag and retry count so a new purchase can
  /// start, re-enables controls and closes the popup while this screen stays open.
  /// </summary>
  private void CloseInfoPopup()
  {
    transactionInProgress = false;
    retryCount = 0;
    EnableControls();
    popupScreen.CloseScreen();
  }

  /// <summary>
  /// Ends a confirmed purchase with the same reset, but controls stay disabled and this screen
  /// closes after the popup.
  /// </summary>
  private void CloseInfoPopupAndScreen()
  {
    transactionInProgress = false;
    retryCount = 0;
    popupScreen.CloseScreen();
    DisableControls();
    CloseScreen();
  }

  private void OnPurchasesRestored(bool success)
  {
    EnableControls();
  }

  /// <summary>
  /// Each error handler follows one pattern: log an error code, show the popup with the matching
  /// localized message, and after a timer call CloseInfoPopup through the screen passed as context.
  /// </summary>
  private void OnSystemNotReadyCallback()
  {
    MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "700" } });
    popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                     ScriptLocalization.Get("Popup/Error700"));
    popupScreen.OpenScreen();
    Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
    {
      (cacheAction.context as PurchaseScreen).CloseInfoPopup();
    });
  }

  private void OnItemNotPurchasableCallback()
  {
    MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "800"} });
    popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                     ScriptLocalization.Get("Popup/Error800"));
    popupScreen.OpenScreen();
    Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
    {
      (cacheAction.context as PurchaseScreen).CloseInfoPopup();
    });
  }

  /// <summary>
  /// Receives the store receipt, shows a checking popup and sends the receipt with packId to the
  /// backend. A reply goes to OnTransactionDoneCallback. A no-internet failure resubmits by calling
  /// this method again until retryCount reaches numTimesRetry, then shows error 900; a failure with
  /// noInternet false takes no action here.
  /// </summary>
  private void OnItemTransactionCompleteCallback(string receipt)
  {
    popupScreen.Init(ScriptLocalization.Get("Popup/CheckStatus"),
                  ScriptLocalization.Get("Popup/CheckMessage"));
    popupScreen.OpenScreen();
    string store = string.Empty;
    // Fixed store tag sent with the receipt.
    store = "G";
    BackEndManager.Instance.StorePurchase(store,
                                          receipt,
                                          packId,
      (response) =>
      {
        OnTransactionDoneCallback(response);
      },
      (noInternet) =>
      {
        if (noInternet)
        {
          retryCount++;
          //Retry
          if (retryCount >= numTimesRetry)
          {
            retryCount = 0;
            MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "900" } });
            popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                             ScriptLocalization.Get("Popup/Error900"));
            popupScreen.OpenScreen();
            Core.instance.timer.StartTimer(4f, this, (cacheAction) =>
            {
              (cacheAction.context as PurchaseScreen).CloseInfoPopup();
            });
          }
          else
          {
            // Each retry re-runs the whole method, reopening the checking popup before
            // resubmitting.
            OnItemTransactionCompleteCallback(receipt);
          }
        }
      }
    );
  }

  /// <summary>
  /// Parses the backend reply. A reply that fails to parse or yields null shows error 900. Success
  /// equal to 1 saves the purchased flag and refetches the user, and any other value shows error
  /// 000.
  /// </summary>
  private void OnTransactionDoneCallback(string response)
  {
    BackEndManager.ResponseServer responseData = null;
    // Parse exceptions are swallowed so a malformed reply falls through to the null check below.
    try
    {
      responseData = JsonUtility.FromJson<BackEndManager.ResponseServer>(response);
    }
    catch (Exception)
    {}

    if (responseData == null)
    {
      MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "900" } });
      popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                       ScriptLocalization.Get("Popup/Error900"));
      popupScreen.OpenScreen();
      Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
      {
        (cacheAction.context as PurchaseScreen).CloseInfoPopup();
      });

      return;
    }

    if (responseData.Success == 1)
    {
      // Saved before the refetch, so the flag persists even if fetching the user fails.
      Singleton<UserDataController>.instance.appInternalConfig.storeAlreadyPurchased = 1;
      Singleton<UserDataController>.instance.appInternalConfig.Save();

      Singleton<GetUserHelper>.instance.GetUser(
        (user) =>
        {
          if (user != null)
          {
            // Replaces the cached user data with the refetched user, then saves its session UUID
            // as JSON under the user session key.
            Singleton<UserDataController>.instance.userData = user;

            BackEndManager.SessionData ss = new BackEndManager.SessionData();
            ss.Session_UUID = user.sessionUUID;
            string sessiondataJson = JsonUtility.ToJson(ss);
            Core.instance.saveLoad.Save(sessiondataJson, GameConstants.SaveUserSession);

            retryCount = 0;

            MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Confirm", "Buy confirmed" } });
            popupScreen.Init(ScriptLocalization.Get("Popup/Congrats"),
                             ScriptLocalization.Get("Popup/BuyCompleted"));
            popupScreen.OpenScreen();
            // On success the popup stays 4 s, then both the popup and this screen close.
            Core.instance.timer.StartTimer(4f, this, (cacheAction) =>
            {
              (cacheAction.context as PurchaseScreen).CloseInfoPopupAndScreen();
            });
          }
          else
          {
            MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "900" } });
            popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                             ScriptLocalization.Get("Popup/Error900"));
            popupScreen.OpenScreen();
            Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
            {
              (cacheAction.context as PurchaseScreen).CloseInfoPopup();
            });
          }

        },
        () =>
        {
          // GetUser's error callback: the purchased flag is already saved, but the user sees error
          // 900 and the screen stays open.
          MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "900" } });
          popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                           ScriptLocalization.Get("Popup/Error900"));
          popupScreen.OpenScreen();
          Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
          {
            (cacheAction.context as PurchaseScreen).CloseInfoPopup();
          });
        });
    }
    else
    {
      MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "000" } });
      popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                       ScriptLocalization.Get("Popup/Error000"));
      popupScreen.OpenScreen();
      Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
      {
        (cacheAction.context as PurchaseScreen).CloseInfoPopup();
      });
    }
  }

  /// <summary>
  /// Store error without a reason; it shows the same error 000 message as a non-success backend
  /// reply.
  /// </summary>
  private void OnItemTransactionErrorCallback()
  {
    MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "000" } });
    popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                     ScriptLocalization.Get("Popup/Error000"));
    popupScreen.OpenScreen();
    Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
    {
      (cacheAction.context as PurchaseScreen).CloseInfoPopup();
    });
  }

  /// <summary>
  /// Only BtnPurchase registers this handler. Each failure reason maps to an error code and
  /// message; ProductUnavailable and PurchasingUnavailable share 300. Reasons not listed fall to
  /// default, which reuses 800, the code OnItemNotPurchasableCallback also sends.
  /// </summary>
  private void OnItemTransactionFailedCallback(PurchaseFailureReason failureReason)
  {
    switch (failureReason)
    {
      case PurchaseFailureReason.ExistingPurchasePending:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "100" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error100"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.PaymentDeclined:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "200" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error200"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.ProductUnavailable:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "300" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error300"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.PurchasingUnavailable:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "300" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error300"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.SignatureInvalid:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "400" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error400"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.UserCancelled:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "500" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error500"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      case PurchaseFailureReason.Unknown:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "600" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error600"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;

      default:
        MPAnalytics.sendEvent("PurchaseScreen", new Dictionary<string, object>() { { "Error", "800" } });
        popupScreen.Init(ScriptLocalization.Get("Popup/TransError"),
                         ScriptLocalization.Get("Popup/Error800"));
        popupScreen.OpenScreen();
        Core.instance.timer.StartTimer(3f, this, (cacheAction) =>
        {
          (cacheAction.context as PurchaseScreen).CloseInfoPopup();
        });
        break;
    }
  }
  #endregion
}
