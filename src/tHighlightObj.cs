/*
 * Spawns tutorial highlight objects from Resources prefabs under a given parent. pointer
 * instantiates the pointer prefab. focus instantiates the focus prefab as the parent's first child
 * and swaps its Image sprite for one chosen by name. Lookups find live copies by the name Unity
 * gives an instantiated prefab: the prefab name plus "(Clone)".
 */
using UnityEngine;
using UnityEngine.UI;

public class tHighlightObj : MonoBehaviour {

	private GameObject pointerGame, focusGame;
	private Image focusImage;
	private RectTransform focusAlpha;
	private string pointerPrefabName = "GamePointer";
	private string focusPrefabName = "HighlighFocus";
	
	public void destroyPointer () {
		GameObject pointerGO = GameObject.Find(string.Empty + pointerPrefabName + "(Clone)");
		if(pointerGO != null){}
	}

	public void destroyFocus () {
		GameObject focusGO = GameObject.Find(string.Empty + focusPrefabName + "(Clone)");
		if (focusGO != null) {
			RectTransform imgAlpha = focusGO.transform.Find ("Image").GetComponent<RectTransform> ();
		}
	}

	/// <summary>
	/// Maps a rotation in degrees to one of two bounce types. For example, 45 gives 1, 90 gives 2,
	/// 200 gives 1 and 300 gives 2. 360 also falls through to 2, because the last test wins.
	/// </summary>
	int  getAnimBounceType  (float rotate)     
	{
		int type = 1;
		if (rotate == 0 || rotate == 360) {
			type = 1;
		}
		if (rotate >= 90) {
			type = 2;
		}
		if (rotate >= 180) {
			type = 1;
		}
		if (rotate >= 270) {
			type = 2;
		}
		return type;
	}
	
	public void pointer (Transform parentObj, float posX, float posY, float rotate, float delay, float remove) {
		Vector2 vect1 = new Vector2 (posX, posY);
		float gray = 0.2f;
		float animTime = 0.5f;
		float diffBounce = 20;

		destroyPointer ();
		pointerGame = Instantiate (Resources.Load ("Prefabs/" + pointerPrefabName +string.Empty)) as GameObject;
		pointerGame.transform.SetParent (parentObj);

		int bounceType = getAnimBounceType (rotate);	
	}	
	

	public void focus (Transform parentObj, string focus, float delay, float remove) {
		focusGame = Instantiate (Resources.Load ("Prefabs/" + focusPrefabName + string.Empty)) as GameObject;
		focusGame.transform.SetParent (parentObj);
		// Moving it to first sibling places it behind the parent's other UI children, which are
		// drawn after it.
		focusGame.transform.SetAsFirstSibling ();
		focusImage = focusGame.transform.Find ("Image").GetComponent<Image> ();
		focusAlpha = focusGame.transform.Find ("Image").GetComponent<RectTransform> ();
		if (delay <= 0) {
			delay = 0.5f;
		}
		Sprite newSprite= Resources.Load<Sprite> ("HighlightZones/" + focus);	
		// When no sprite has that name, the prefab's own sprite stays in place.
		if(newSprite  ==null  ){
			return;
		}
		focusImage.sprite = newSprite;		
	}
}
