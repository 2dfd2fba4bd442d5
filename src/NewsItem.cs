/*
 * Fills one news page from localized keys built from the news id and the page number, then
 * animates the page in. When the image URL key resolves to text, it starts a download. The
 * download is handed to an ImageImport component on a new GameObject, so the coroutine runs on
 * that object.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using I2.Loc;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class NewsItem : MonoBehaviour {

    [SerializeField]
    private GameObject item;

    [SerializeField]
    private Text Content_Title;

    [SerializeField]
    private Text Content_Text;

    [SerializeField]
    private string Content_ImageURL;

    [SerializeField]
    public int SubNewsCount;

    [SerializeField]
    public int CurrentPage;

    [SerializeField]
    public Image Image_Container;

    [SerializeField]
    private Text paginationCurrent;

    [SerializeField]
    private Text paginationTop;

    // Use this for initialization
    public void configure( int id, int countNews=0, int currentNews=1 ) {

        // Keys end in the id and the page, so id 4 page 2 reads News/News_Content_Title_4_2.
        Content_Title.text = ScriptLocalization.Get("News/News_Content_Title_" + id.ToString() + "_" + currentNews.ToString()).ToUpper();

        string stringRetrieved = ScriptLocalization.Get("News/News_Content_Text_" + id.ToString() + "_" + currentNews.ToString());

        // An empty lookup leaves the previous text in place. Otherwise Regex.Unescape turns escape
        // sequences such as a literal backslash-n into real characters.
        if (stringRetrieved != string.Empty)
        Content_Text.text = Regex.Unescape(stringRetrieved);

        Content_ImageURL = ScriptLocalization.Get("News/News_Content_ImageURL_" + id.ToString() + "_" + currentNews.ToString());

        paginationTop.text ="/"+ countNews.ToString();

        paginationCurrent.text = currentNews.ToString();


        item.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
        // Snaps the scale to zero first, so the OutBack tween grows the item from nothing after
        // the 0.2 s delay.
        item.GetComponent<Transform>().DOScale(Vector3.zero, 0f);
        item.GetComponent<Transform>().DOScale(Vector3.one, 0.45f).SetEase(Ease.OutBack).SetDelay(0.2f);

        setImg(Content_ImageURL);

    }

    void setImg(string url)
    {
        if (url != string.Empty)
        {
            getImg(url);
        }
    }

    void getImg(string url)
    {
        GameObject dummyGO = new GameObject();
        ImageImport getNewImage = dummyGO.AddComponent<ImageImport>();
        getNewImage.setImageFromUrl(url,Image_Container);
    }
 
}
