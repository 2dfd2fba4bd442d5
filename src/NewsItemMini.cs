/*
 * Shows one entry in a news list. The title and subtitle come from localized keys for its ID, the
 * date is written in long form, and unread entries get an unread mask. markAsRead greys the marker
 * circle and fades the mask out. It also passes the ID to the app config when that ID appears in
 * the user's read-news list. Pointer presses go to OnClickDone and mark an unread entry as read.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using welvalin.util;
using UnityEngine.EventSystems;
using System.Globalization;

public class NewsItemMini : MonoBehaviour, IPointerDownHandler {

    [SerializeField]
    private GameObject item;
    [SerializeField]
    public Text Date;
    [SerializeField]
    public Text Title;
    [SerializeField]
    public Text Subtitle; 
    [SerializeField]
    public int SubNewsCount;
    [SerializeField]
    public int ID;
    [SerializeField]
    private Image NewsBox;
    [SerializeField]
    private Image CurrentlyReading;
    [SerializeField]
    private Image GreenCircle;

    [SerializeField]
    public bool isUnread;

    public Action<NewsItemMini> OnClickDone;

    /// <summary>
    /// An entry whose ID equals totalAbsNews is marked read at once even when it is passed as
    /// unread, so that entry never keeps the unread look.
    /// </summary>
    public void add(int id, string date, bool unread, int countNews = 0, int totalAbsNews=0)
    {
        ID = id;
        setSignupDate(date);
        Title.text = I2.Loc.ScriptLocalization.Get("News/News_Title_" + ID.ToString()).ToUpper();
        Subtitle.text = I2.Loc.ScriptLocalization.Get("News/News_Subtitle_" + ID.ToString());
        SubNewsCount = countNews;
        isUnread = unread;

        item.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);

        if (isUnread)
        {
            NewsBox.sprite = Resources.Load<Sprite>("UI/NewsScreen/Unread-Mask");
        }
        else
        {
            markAsRead();
        }
        
        if(ID == totalAbsNews && isUnread)
        {
            markAsRead();
        }

    }

    /// <summary>
    /// If parsing fails, the out value is DateTime.MinValue and that date is shown. Format D is the
    /// culture's long date: Spanish when the language preference is exactly Spanish, US English
    /// otherwise.
    /// </summary>
    private void setSignupDate(string date = "")
    {

        CultureInfo cultureInfo;

        DateTime signupDate = new DateTime();
        DateTime.TryParse(date, out signupDate);

        if (Singleton<UserDataController>.instance.userPreferences.languageSelected == "Spanish")
        {
            cultureInfo = new CultureInfo("es-ES");
        }
        else
        {
            cultureInfo = new CultureInfo("en-US");
        }

        Date.text = signupDate.ToString("D", cultureInfo);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDone != null)
        {
            OnClickDone(this);
            // Marking as read happens only when a listener exists, because it sits inside the null
            // check.
            if (isUnread)
            {
                markAsRead();
            }
        }

    }

    public void markAsRead()
    {
        GreenCircle.sprite = Resources.Load<Sprite>("UI/NewsScreen/grey-circle");

        NewsBox.DOFade(0f, 1f);
        item.GetComponent<NewsItemMini>().isUnread = false;

        // SetAsRead is called once for each userReadNews entry whose ID matches this one. An ID
        // absent from that list causes no call.
        for (int i = 0; i < Singleton<UserDataController>.instance.userData.userReadNews.Count; i++)
        {
            if (Singleton<UserDataController>.instance.userData.userReadNews[i].ID == item.GetComponent<NewsItemMini>().ID)
            {
                Singleton<UserDataController>.instance.appInternalConfig.SetAsRead(Singleton<UserDataController>.instance.userData.userReadNews[i].ID);
            }
        }
    }

    public void setCurrentlyReading()
    {
        CurrentlyReading.DOFade(1f, 0.3f);
    }

    public void setNotCurrentlyReading()
    {
        CurrentlyReading.DOFade(0f, 0.1f);
    }
}
