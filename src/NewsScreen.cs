/*
 * Shows the in-game news list: on opening it fetches the news from the back end and compares the
 * newest server ID with the last ID the app saved. It then either rebuilds the saved list of read
 * news or reuses it, and spawns one row per slot. The rows slide in, and the first row opens
 * straight away into horizontally laid out content pages. appInternalConfig is both the cache and
 * the read marker, so it is saved on Back, and rows are destroyed after closing so the next open
 * rebuilds them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Purchasing;
using DG.Tweening;

using welvalin.util;
using welvalin.ui;
using welvalin.networking;
using welvalin.core;

public class NewsScreen : ScreenBase
{
    [SerializeField] GameObject Modal;
    [SerializeField] GameObject ButtonBack;
    [SerializeField] GameObject prefabNewsItem;
    [SerializeField] Transform pivotNewsList;
    [SerializeField] Transform pivotNewsContent;
    [SerializeField] GameObject prefabCompleteNews;
    [SerializeField] ScrollViewDragControls scrollViewDragControls;
    /// <summary>
    /// Header text that NewsItemTouched sets to the opened row's title in upper case.
    /// </summary>
    [SerializeField] Text HexoTitle;

    [Header("Audio")]
    [SerializeField] AudioClip buttonActionFalse;

    [SerializeField]
    private List<NewsItemMini> NewsItemsList = new List<NewsItemMini>();

    [SerializeField]
    private List<NewsItem> newsContentList = new List<NewsItem>();

    [SerializeField]
    private BackEndManager.NewsList NewsResponse;


    /// <summary>
    /// Number of slots in the list and in the saved read-news cache; the rebuild and spawn loops
    /// index exactly this many entries.
    /// </summary>
    private int NewsLimit = 5;

    public void Init(Action OnClose)
    {
        // Called by the base class when closing completes.
        OnScreenCloseDone = OnClose;
    }

    protected override void OnOpening()
    {
        base.OnOpening();
        configure();
    }

    protected override void OnClosening()
    {
        base.OnClosening();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        disableMenuLabel();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        DisableControls();
        CleanUpListNews();
    }

    //Button events
    void BtnBack()
    {
        SoundsGamePool.instance.PlaySound(buttonActionFalse, 0);
        DisableControls();
        CloseScreen();
        // Saving here persists the lastReadID that UpdateNewsObjects may have advanced.
        UserDataController.instance.appInternalConfig.Save();
    }

    void configureNewsSection()
    {
        RectTransform rt = pivotNewsList.GetComponent<RectTransform>();
        Rect rect = rt.rect;

        // Each row takes 120 units, so with 5 slots the list is 600 tall.
        rect.height = NewsLimit * 120;
        rt.sizeDelta = new Vector2(rt.rect.width, rect.height);

        int latestServerNewsId = UserDataController.instance.userData.latestNewsId;

        // A zero lastReadID means nothing was saved yet. Either that or a newer server ID forces a
        // cache rebuild; otherwise the saved entries are shown as they are.
        if (UserDataController.instance.appInternalConfig.lastReadID == 0 || latestServerNewsId > UserDataController.instance.appInternalConfig.lastReadID)
        {
            UpdateNewsObjects();
        }
        else
        {
            createObjectPersistenceObjects();
        }
    }

    void createObjectPersistenceObjects()
    {
        // Walks the cache from slot 4 down to 0, so NewsItemsList[0] holds UserReadNews[4].
        for (int i = NewsLimit - 1; i >= 0; i--)
        {

            GameObject go = Instantiate(prefabNewsItem);
            go.transform.SetParent(pivotNewsList, false);
            NewsItemMini item = go.GetComponent<NewsItemMini>();

            item.add(UserDataController.instance.appInternalConfig.UserReadNews[i].ID,
                     UserDataController.instance.appInternalConfig.UserReadNews[i].Date,
                     UserDataController.instance.appInternalConfig.UserReadNews[i].isUnread,
                     UserDataController.instance.appInternalConfig.UserReadNews[i].SubNewsCount,
                     NewsResponse.News.Count
                    );

            item.OnClickDone = NewsItemTouched;

            // Parks the row at x 3000 so animateItemsIn can slide it to -260.
            item.transform.DOLocalMoveX(3000f, 0.2f, false);

            NewsItemsList.Add(item);

            // i == 0 is the last pass, so all rows are already in NewsItemsList when the first
            // cache entry is opened and its border is set.
            if (i == 0)
            {
                NewsItemTouched(item);
            }

        }

        animateItemsIn();
    }

    void UpdateNewsObjects()
    {

        int lastLocalID = UserDataController.instance.appInternalConfig.lastReadID;
        int lastServerID = UserDataController.instance.userData.latestNewsId;
        // Number of server news items newer than the saved marker.
        int step = lastServerID - lastLocalID;


        // Slots whose cached entries survive. Example: local 3, server 5 gives step 2 and
        // keptSlots 3. Local 0 and server 10 gives -5, clamped to 0.
        int keptSlots = NewsLimit - step;

        if (keptSlots < 0)
        {
            keptSlots = 0;
        }

        if (keptSlots > UserDataController.instance.appInternalConfig.UserReadNews.Count)
        {
            keptSlots = UserDataController.instance.appInternalConfig.UserReadNews.Count;
        }

        // Recomputed from the clamped keptSlots, so step is always between 0 and NewsLimit; in the
        // second example it is 5.
        step = NewsLimit - keptSlots;

        for (int i = 0; i < step; i++)
        {
            bool isUnread = true;
            // The cache write used depends on whether the cache already holds NewsLimit entries.
            if (UserDataController.instance.appInternalConfig.UserReadNews.Count> NewsLimit-1)
            {
                UserDataController.instance.appInternalConfig.SetItemToReadNewsList(NewsResponse.News[i].Id, NewsResponse.News[i].Date, isUnread, NewsResponse.News[i].Content, NewsResponse.News.Count, i);
            }
            else
            {
                UserDataController.instance.appInternalConfig.SetItemToReadNewsListNEW(NewsResponse.News[i].Id, NewsResponse.News[i].Date, isUnread, NewsResponse.News[i].Content, NewsResponse.News.Count, i);
            }
                   
        }

        // Advances the marker, so the next open takes the reuse branch until the server reports a
        // newer ID.
        UserDataController.instance.appInternalConfig.lastReadID = UserDataController.instance.userData.latestNewsId;

        // The remaining slots are rewritten from the server data. They keep the unread flag only
        // when the cached entry in that slot has the same ID as the server item.
        for (int i = step; i < NewsLimit; i++)
        {
            bool isUnread = false;
            for (int j = 0; j < NewsLimit; j++)
            {
                if (UserDataController.instance.appInternalConfig.UserReadNews[i].ID == NewsResponse.News[i].Id)
                {
                    if (UserDataController.instance.appInternalConfig.UserReadNews[i].isUnread)
                    {
                        isUnread = true;
                    }
                }
            }

            UserDataController.instance.appInternalConfig.SetItemToReadNewsList(NewsResponse.News[i].Id, NewsResponse.News[i].Date, isUnread, NewsResponse.News[i].Content, NewsResponse.News.Count, i);
        }

        createObjectPersistenceObjects();
    }

    public void animateItemsIn()
    {
        for (int j = 0; j < NewsItemsList.Count; j++)
        {
            // Stagger depends on each row's server news ID; for example ID 3 gives a 0.9 s delay.
            float delayInput = 1.2f - (0.1f * NewsResponse.News[j].Id);
            NewsItemsList[j].transform.DOLocalMoveX(-260f, 0.3f, false).SetDelay(delayInput);
        }

        // Input is turned back on once the slide-in tweens are started, not when they finish.
        EnableControls();

        MPAnalytics.sendEvent("NewsScreen",
           new Dictionary<string, object>{
           { "NewsListLoaded", "OK"}});
    }

    private void CleanUpListNews()
    {
        // Destroys from the end, then clears the list so no destroyed rows stay referenced.
        for (int i = NewsItemsList.Count - 1; i > -1; i--)
        {
            Destroy(NewsItemsList[i].gameObject);
        }

        NewsItemsList.Clear();
    }

    private void CleanUpListContent()
    {
        for (int i = newsContentList.Count - 1; i > -1; i--)
        {
            Destroy(newsContentList[i].gameObject);
        }

        newsContentList.Clear();
    }

    void configure()
    {
        MPAnalytics.sendEvent("NewsScreen",
           new Dictionary<string, object>{
           { "View", "Configuring"}});

        setDefaultStyle();
    }

    void setDefaultStyle()
    {
        prefabCompleteNews.GetComponent<CanvasGroup>().alpha = 0;

        getNews();
    }

    void onCloseScreenOnTop()
    {
        EnableControls();
    }

    void getNews()
    {
        BackEndManager.Instance.GetNews(onGetNewsList);
    }

    void onGetNewsList(string response)
    {
        try
        {
              // If parsing throws, NewsResponse keeps its previous value.
              NewsResponse = UnityEngine.JsonUtility.FromJson<BackEndManager.NewsList>(response);
        }
        catch (Exception)
        {
        }
        
       

        if (NewsResponse != null)
        {
            configureNewsSection();
        }
    }

    private void NewsItemTouched(NewsItemMini item)
    {
        //If was dragging do not let this item be open
        if (scrollViewDragControls.CheckIsDragging())
        {
            return;
        }

        CleanUpListContent();

        MPAnalytics.sendEvent("NewsScreen",
            new Dictionary<string, object>{
            { "NewsComplete", "Call"}});

        // Rows are disabled while pages are built and re-enabled afterwards.
        disableNewsList();

        setCurrentlyReadingBorder(item);

        HexoTitle.text = item.Title.text.ToUpper();

        RectTransform rt = pivotNewsContent.GetComponent<RectTransform>();
        Rect rect = rt.rect;

        // One 470-wide page per sub-news plus one, so 3 sub-news give a width of 1880.
        rect.width = (item.SubNewsCount + 1) * 470;
        rt.sizeDelta = new Vector2(rect.width, rt.rect.height);

        // Pages are created from the highest sub-news index down to 1.
        for (int i = item.SubNewsCount; i >= 1; i--)
        {
            GameObject go = Instantiate(prefabCompleteNews);
            go.transform.SetParent(pivotNewsContent, false);
            NewsItem obj = go.GetComponent<NewsItem>();

            prefabCompleteNews.GetComponent<CanvasGroup>().DOFade(0, 0f);

            obj.configure(item.ID, item.SubNewsCount, i);

            newsContentList.Add(obj);
        }

        enableNewsList();

    }

    public void disableNewsList()
    {
        for (int j = 0; j < NewsItemsList.Count; j++)
        {
            NewsItemsList[j].enabled = false;
        }
    }

    public void enableNewsList()
    {
        for (int j = 0; j < NewsItemsList.Count; j++)
        {
            NewsItemsList[j].enabled = true;
        }
    }

    private void disableMenuLabel()
    {
        MenuScreen menu = Core.instance.screens.GetScreen<MenuScreen>();
    }

    private void setCurrentlyReadingBorder(NewsItemMini item)
    {
        for (int j = 0; j < NewsItemsList.Count; j++)
        {
            // Rows are matched by ID, so only the row with the touched ID is marked and every
            // other row is cleared.
            if (NewsItemsList[j].ID == item.ID)
            {
                item.setCurrentlyReading();
            }
            else
            {
                NewsItemsList[j].setNotCurrentlyReading();
            }
        }
    }


    #region Override methods
    public override void DisableControls()
    {
        base.DisableControls();
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }
    #endregion

}
