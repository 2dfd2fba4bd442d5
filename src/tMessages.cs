/*
 * Shows tutorial tip messages from the TipMessage prefab and reports their closing to analytics.
 * add instantiates a tip under a parent, fills its text and optional continue button, and picks a
 * position from the appear keyword. destroyAllObj finds the tip, pointer and focus clones by name
 * and sends a Close_Tip event tagged with the tutorial stage. countMessages is static, so the id
 * it supplies keeps counting across all instances.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class tMessages : MonoBehaviour {
	/// <summary>
	/// Static flag that is set true only when a tip with a continue button is shown, and reset by
	/// destroyMsg.
	/// </summary>
	public static bool existe = false;
	private GameObject message;
	private GameObject tipGO, pointerGO, focusGO;
	private static int countMessages = 0;
	private string prefabName = "TipMessage";
	private string pointerPrefabName = "GamePointer";
	private string focusPrefabName = "HighlighFocus";
	public void destroyMsg () {
		GameObject message = GameObject.Find(string.Empty + prefabName + "(Clone)");
		if(message != null){}
		existe = false;
	}

	void destroyMsgTimer (GameObject message, float remove, float timeAnim) {	
				
	}

	public void destroyAllObj () {
		Dictionary<string, object> parametersList = new Dictionary<string, object>();
		tipGO = GameObject.Find(string.Empty + prefabName + "(Clone)");
		pointerGO = GameObject.Find(string.Empty + pointerPrefabName + "(Clone)");
		focusGO = GameObject.Find(string.Empty + focusPrefabName + "(Clone)");
		if(tipGO != null){}
		if(pointerGO != null){}
		if(focusGO != null){
			RectTransform imgAlpha = focusGO.transform.Find ("Image").GetComponent<RectTransform> ();
		}
		
		// gamesPlayed of 0 or 1 tags the event Tutorial1 and exactly 2 tags it Tutorial2. From 3
		// on, the event is still sent but with no parameters.
		if (UserDataController.instance.userData.gamesPlayed < 2)
		{
			parametersList.Add("tip", "Tutorial1");		
			parametersList.Add("id", countMessages);	
		}
		else if (UserDataController.instance.userData.gamesPlayed < 3 && UserDataController.instance.userData.gamesPlayed > 1)
		{
			parametersList.Add("tip", "Tutorial2");		
			parametersList.Add("id", countMessages);	
		}
		MPAnalytics.sendEvent("Close_Tip", parametersList);
	}

	void showMsgAnimation (GameObject message, float timeAnim, float remove, float delay, float posX, float posY) {
		Vector2 vect1 = new Vector2 (posX, posY);
		
	}
	/// <summary>
	/// Returns an x, y pair for the keyword, and an unknown keyword gives (0, 0). For "center",
	/// integer division sets the height: a 25-character message gives 25/2 = 12, so y is 62.
	/// </summary>
	float[]  getPosMsg (string appear, int totalCharMsg) {
		float[] Pos = new float[2];  
		if (appear == "right") {			
			Pos [0] = 150;
			Pos [1] = 250;
		}
		if (appear == "left") {			
			Pos [0] = -580;
			Pos [1] = 250;
		}
		if (appear == "top") {
			Pos [0] = -140;
			Pos [1] = 220;
		}
		if (appear == "bottom") {
			Pos [0] = -140;
			Pos [1] = -160;
		}
		if (appear == "center") {
			Pos [0] = -160;
			Pos [1] = 50+ Mathf.Round(totalCharMsg/2);
		}
		return Pos;
	}
	
	public void add (Transform parentObj, int typeMsg, string msg, string btnContinue = null, string appear = "left", float delay = 1, float remove = 2, int sound = 0) {
        // Incremented before anything else, so the analytics id counts every add call.
        countMessages+= 1;
		float[] Pos = {};   
		float gray = 0.2f;		
		destroyMsg ();
		message = Instantiate (Resources.Load ("Prefabs/" + prefabName +string.Empty)) as GameObject;
		message.transform.SetParent (parentObj);

		GameObject btnContinueObj = message.transform.Find ("btnContinue").gameObject;
        GameObject btnContinueSpace = message.transform.Find("spaceMsgBtn").gameObject;
        Text textButtonContinue = message.transform.Find ("btnContinue/Text").gameObject.GetComponent<Text> ();
		Text textMsg = message.transform.Find ("textMessage").gameObject.GetComponent<Text> ();
		textMsg.text =(msg).ToString();
		int totalCharMsg = msg.Length;
		Pos = getPosMsg (appear, totalCharMsg);
				
		// Without button text, the button and its spacer are removed. Destroy takes effect after
		// the current frame's update, not immediately.
		if (btnContinue == null){
            Destroy(btnContinueObj, 0f);
            Destroy(btnContinueSpace, 0f);
        }
		else{
			textButtonContinue.text = btnContinue;
		}
		
		showMsgAnimation (message, gray, remove, delay, Pos[0], Pos[1]);

		// A tip without a button leaves existe as destroyMsg set it, which is false.
		if (btnContinue != null){
			existe = true;
		}
	}
}
