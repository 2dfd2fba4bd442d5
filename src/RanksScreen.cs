/*
 * Shows a horizontal strip of rank blocks fetched from the back end and scrolls it to the page
 * that holds the player's rank. Init hides the scroll view instantly, requests the ranks, and
 * fades the view in while a looping flare pulse starts. The response handler sizes the pivot,
 * builds one RankListItem per rank and sets ranksCached, so later Init calls skip both the request
 * and the building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvalin.core;
using welvalin.net;
using welvalin.ui;
using welvalin.util;
using obsaren.API;
using I2.Loc;
using DG.Tweening;
using UnityEngine.UI.Extensions;

public class RanksScreen : ScreenBase
{
    [SerializeField] private GameObject prefabRankBlock;
    [SerializeField] private GameObject flare;
    [SerializeField] private GameObject scrollViewRanks;
    [SerializeField] private Transform pivotRanks;

    private int indexIcon1 = 0, indexIcon2 = 0;

    /// <summary>
    /// Set only after a response is fully processed; until then every Init sends a new request.
    /// </summary>
    private bool ranksCached;

    [SerializeField] private int activeRank = 0;
    List<RankListItem> RankListSidebar = new List<RankListItem>();

    [Header("Audio")]
    [SerializeField] private AudioClip buttonActionFalse;

    public void Init(Action onCloseCallback)
    {

        OnScreenCloseDone = onCloseCallback;
        defaultStyleRanks();
    }


    #region screen behaviour
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        EnableControls();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        OnScreenCloseDone = null;

    }

    public override void Destroy()
    {
        base.Destroy();      
    }
    #endregion


    public override void EnableControls()
    {
        base.EnableControls();
        
    }
    public override void DisableControls()
    {
        base.DisableControls();
       
    }

    void BtnBack()
    {
        SoundsGamePool.instance.PlaySound(buttonActionFalse);

        DisableControls();
        CloseScreen();
    }

    private void defaultStyleRanks()
    {
        // A zero-duration fade sets alpha to 0 at once, so the 0.2 s fade in showAnimatedSidebar
        // always starts from invisible.
        scrollViewRanks.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
        showAnimatedSidebar();
    }

    void animateFlare()
    {
        // Loops forever, yoyoing between the flare's current alpha and 0.8 every 0.4 s, after a 1
        // s delay.
        flare.GetComponent<CanvasGroup>().DOFade(0.8f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetDelay(1f);
    }

    void showAnimatedSidebar()
    {
        GetRanks();
        scrollViewRanks.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).OnStart(() =>
        {
            animateFlare();
        });
    }
    #region Ranks Display
    private void GetRanks()
    {
        if (!ranksCached)
        {
            BackEndManager.Instance.GetRanks(onGetRanksCompleted);
        }
        else
        {
            Debug.Log("[!] Ranks list cached");
        }

    }

    private void onGetRanksCompleted(string response)
    {
        BackEndManager.RanksList ranksList = JsonUtility.FromJson<BackEndManager.RanksList> (response);
        Debug.LogError("RANKS COUNT:" + ranksList.Ranks.Count);
        Debug.Log(response);

        RectTransform pivotSize = pivotRanks.GetComponent<RectTransform>();
        Rect pivotSizeRect = pivotSize.rect;
        // Each rank block gets 320 units of width, e.g. 10 ranks make the pivot 3200 wide; the
        // height is kept.
        pivotSizeRect.width = ranksList.Ranks.Count * 320;
        pivotSize.sizeDelta = new Vector2(pivotSizeRect.width, pivotSize.rect.height);

        float prueba = ranksList.Ranks.Count;
        bool active = false;

        // Walks the list from last to first. active is never reset, so the block matching the
        // user's rankId and every block built after it are passed true.
        for (int i = int.Parse(prueba.ToString()) - 1 ; i>=0; i--)
        {
            GameObject myItem = Instantiate(prefabRankBlock);
            myItem.transform.SetParent(pivotRanks, false);
            RankListItem listItem = myItem.GetComponent<RankListItem>();
            if(Singleton<UserDataController>.instance.userData.rankId == ranksList.Ranks[i].Id)
            {
                activeRank = ranksList.Ranks[i].Id;
                active = true;
            }
            listItem.add(ranksList.Ranks[i].Id, ranksList.Ranks[i].MinTrophies, ranksList.Ranks[i].GoldVictory, active);
            RankListSidebar.Add(listItem);

        }
        ScrollSnap scrollRanks = scrollViewRanks.GetComponent<ScrollSnap>();

        // The rank id picks the start page: above 6 gives page 3 with the pivot at x 90, 4 to 6
        // gives page 2 at x 210, and 3 or below leaves the scroll as is.
        if(activeRank > 6)
        {
            pivotRanks.DOMoveX(90f,1.5f, true);
            scrollRanks.ChangePage(3);
            Debug.LogError("Curent Page:" + scrollRanks.CurrentPage());
        }
        else if(activeRank > 3)
        {
            pivotRanks.DOMoveX(210f, 1.0f, true);
            scrollRanks.ChangePage(2);
            Debug.LogError("Curent Page:" + scrollRanks.CurrentPage());
        }

        ranksCached = true;
    }
    #endregion

}
