/*
 * Downloads an image from a URL with the legacy WWW API inside a coroutine. When the request
 * finishes, it turns the texture into a sprite and sets it on the given Image, if that Image still
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageImport : MonoBehaviour
{
    private IEnumerator SetImage(string url, Image Image_Container)
    {

        WWW www = new WWW(url);
        yield return www;


        Texture2D tex = www.texture;
        Rect rec = new Rect(0, 0, tex.width, tex.height);

        if (Image_Container != null)
        {
            Image_Container.sprite = Sprite.Create(tex, rec, new Vector2(0, 0), .01f);
        }

    }

    public void setImageFromUrl(string urlToDownload, Image Image_Container)
    {
        StartCoroutine(SetImage(urlToDownload, Image_Container));
    }
}
