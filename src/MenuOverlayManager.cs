/*
 * Shows one tutorial message at a time in one of four slots, with an optional simple or dragging
 * pointer hand and an optional full-screen focus image. ShowMessage first hides everything, then
 * slides the chosen message from its hidden position to its shown position. The single instance is
 * created from a Resources prefab the first time Instance is read, and Awake finds its child
 * objects by name. Panel positions are fixed local coordinates, and the character panels use a
 * wider offset on narrower screens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuOverlayManager : MonoBehaviour
{
    public enum MessageType { TOP_BASIC, TOP_CHARACTER, BOTTOM_BASIC, BOTTOM_CHARACTER };
    public enum PointerType { NONE, SIMPLE_HAND, DRAG_HAND };

    /// <summary>
    /// Assigned only by the Instance getter, not in Awake, so a copy placed directly in a scene is
    /// not returned by Instance.
    /// </summary>
    protected static MenuOverlayManager _instance;

    public static MenuOverlayManager Instance
    {
        get
        {
            if (_instance != null) return _instance;
            // Instantiate runs Awake before GetComponent returns, so the child lookups are done
            // before the caller gets the instance.
            _instance = ((GameObject)Instantiate(Resources.Load("Prefabs/MenuOverlayManager"))).GetComponent<MenuOverlayManager>();
            return _instance;
        }
    }

    GameObject pointerHandSimple;
    GameObject pointerHandDrag;
    Image focusImage;

    OverlayMessage TopBasicMessage;
    OverlayMessage TopCharacterMessage;
    OverlayMessage BottomBasicMessage;
    OverlayMessage BottomCharacterMessage;

    /// <summary>
    /// Each message has a hidden position off screen and a shown position it tweens to; only Y
    /// differs in each pair.
    /// </summary>
    Vector3 topBasicMessageHiddenPosition = new Vector3(-667f, 570f, 0f);
    Vector3 topBasicMessageShowPosition = new Vector3(-667f, 375f, 0f);
    Vector3 bottomBasicMessageHiddenPosition = new Vector3(-667f, -466f, 0f);
    Vector3 bottomBasicMessageShowPosition = new Vector3(-667f, -287f, 0f);
    Vector3 topCharacterMessageHiddenPosition = new Vector3(-667f, 656f, 0f);
    Vector3 topCharacterMessageShowPosition = new Vector3(-667f, 375f, 0f);
    Vector3 bottomCharacterMessageHiddenPosition = new Vector3(-528.33f, -481f, 0f);
    Vector3 bottomCharacterMessageShowPosition = new Vector3(-528.33f, -199f, 0f);
    /// <summary>
    /// Seconds for each message slide-in.
    /// </summary>
    float appearTime = 0.5f;

    void Awake()
    {
        // These child names must exist under the prefab, or Find returns null and this line
        // throws.
        TopBasicMessage = transform.Find("TopMessage").gameObject.GetComponent<OverlayMessage>();
        TopCharacterMessage = transform.Find("TopCharacterMessage").gameObject.GetComponent<OverlayMessage>();
        BottomBasicMessage = transform.Find("BottomMessage").gameObject.GetComponent<OverlayMessage>();
        BottomCharacterMessage = transform.Find("BottomCharacterMessage").gameObject.GetComponent<OverlayMessage>();
        pointerHandSimple = transform.Find("PointerHandSimple").gameObject;
        pointerHandDrag = transform.Find("PointerHandDrag").gameObject;
        focusImage = transform.Find("OverlayImage").gameObject.GetComponent<Image>();

        // Aspect below 1.6 covers 4:3 (1.33) and 3:2 (1.5), which move the character panels to X
        // -692; 16:9 (1.78) keeps -667 and -528.33.
        Camera cam = FindObjectOfType<Camera>();
        if(cam != null){
            if(cam.aspect < 1.6f) {
                topCharacterMessageHiddenPosition = new Vector3(-692f, 656f, 0f);
                topCharacterMessageShowPosition = new Vector3(-692f, 375f, 0f);
                bottomCharacterMessageHiddenPosition = new Vector3(-692f, -481f, 0f);
                bottomCharacterMessageShowPosition = new Vector3(-692f, -199f, 0f);
            }
        }
    }

    /// <summary>
    /// Only repositions the simple hand; it does not activate it.
    /// </summary>
    public void MovePointerHand(Vector2 newPos)
    {
        pointerHandSimple.transform.localPosition = newPos;
    }

	/// <summary>
	/// The hand positions default to (0,0), and IconType is used only with the drag hand.
	/// </summary>
	public void ShowMessage(MessageType msgType,
							string msgText, 
							string focusImgName = null,
							PointerType handType = PointerType.NONE, 
							Vector2 handPos = new Vector2(), 
							Vector2 handPosFinal = new Vector2(),
							HandPointer.EDragIconType IconType = HandPointer.EDragIconType.CARD)
    {
        // Hiding first puts every panel back at its hidden position, so the chosen one always
        // slides in from off screen and any earlier message, hand or focus image is cleared.
        HideOverlays();

        switch (msgType)
        {
            case MessageType.TOP_BASIC:
                ShowTopBasicMessage(msgText);
                break;
            case MessageType.TOP_CHARACTER:
                ShowTopCharacterMessage(msgText);
                break;
            case MessageType.BOTTOM_BASIC:
                ShowBottomBasicMessage(msgText);
                break;
            case MessageType.BOTTOM_CHARACTER:
                ShowBottomCharacterMessage(msgText);
                break;
        }

        switch (handType)
        {
            case PointerType.SIMPLE_HAND:
                ShowSimplePointerHand(handPos);
                break;
            case PointerType.DRAG_HAND:
                ShowDragPointerHand(handPos, handPosFinal, IconType);
                break;
            default:
                break;
        }

        // An empty or null name leaves the focus image hidden.
        if (focusImgName != string.Empty && focusImgName != null)
        {
            ShowFocusImg(focusImgName);
        }
    }

    public void HideOverlays()
    {
        TopBasicMessage.gameObject.SetActive(false);
        // Resetting the position here is what gives the next show call its start point for the
        // slide.
        TopBasicMessage.transform.localPosition = topBasicMessageHiddenPosition;
        TopCharacterMessage.gameObject.SetActive(false);
        TopCharacterMessage.transform.localPosition = topCharacterMessageHiddenPosition;

        BottomBasicMessage.gameObject.SetActive(false);
        BottomBasicMessage.transform.localPosition = bottomBasicMessageHiddenPosition;
        BottomCharacterMessage.gameObject.SetActive(false);
        BottomCharacterMessage.transform.localPosition = bottomCharacterMessageHiddenPosition;

        pointerHandSimple.SetActive(false);
        pointerHandDrag.SetActive(false);

        focusImage.gameObject.SetActive(false);
    }

    void ShowFocusImg(string focusImgName)
    {
        // The sprite is loaded from a Resources subfolder by name each time it is shown.
        focusImage.sprite = Resources.Load<Sprite>("MenuOverlayImages/" + focusImgName);
        focusImage.gameObject.SetActive(true);
    }

    void ShowSimplePointerHand(Vector2 handPos)
    {
        if (pointerHandSimple != null)
        {
            pointerHandSimple.transform.localPosition = handPos;
            pointerHandSimple.SetActive(true);
        } else {
            Debug.LogError("Simple Pointer Hand in OverlayMessageManager not assigned properly. Please view "+ this.GetType().Name);
        }
    }

    void ShowDragPointerHand(Vector2 handInitPos, Vector2 handFinalPos, HandPointer.EDragIconType IconType)
    {
        if(pointerHandDrag != null)
        {
            // Both drag points and the icon are set before activation, so the hand's enable logic
            // can use them.
            pointerHandDrag.gameObject.GetComponent<HandPointer>().SetDragPositions(handInitPos, handFinalPos);
            pointerHandDrag.gameObject.GetComponent<HandPointer>().SetDragIconType(IconType);
            pointerHandDrag.SetActive(true);
        }else {
            Debug.LogError("Simple Pointer Hand in OverlayMessageManager not assigned properly. Please view "+ this.GetType().Name);
        }
    }

    void ShowTopBasicMessage(string text)
    {
        TopBasicMessage.setText(text);
        TopBasicMessage.gameObject.SetActive(true);
        // InCubic starts slowly and speeds up, so the panel arrives at full speed after 0.5 s.
        TopBasicMessage.gameObject.transform.DOLocalMove(topBasicMessageShowPosition, appearTime, false).SetEase(Ease.InCubic);
    }

    void ShowTopCharacterMessage(string text)
    {
        TopCharacterMessage.setText(text);
        TopCharacterMessage.gameObject.SetActive(true);
        TopCharacterMessage.gameObject.transform.DOLocalMove(topCharacterMessageShowPosition, appearTime, false).SetEase(Ease.InCubic);
    }

    void ShowBottomBasicMessage(string text)
    {
        BottomBasicMessage.setText(text);
        BottomBasicMessage.gameObject.SetActive(true);
        BottomBasicMessage.gameObject.transform.DOLocalMove(bottomBasicMessageShowPosition, appearTime, false).SetEase(Ease.InCubic);
    }

    void ShowBottomCharacterMessage(string text)
    {
        BottomCharacterMessage.setText(text);
        BottomCharacterMessage.gameObject.SetActive(true);
        BottomCharacterMessage.gameObject.transform.DOLocalMove(bottomCharacterMessageShowPosition, appearTime, false).SetEase(Ease.InCubic);
    }

}
