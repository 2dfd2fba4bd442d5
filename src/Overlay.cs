/*
 * Serializable command records describe tutorial overlay steps, and
 * Overlay.megaApanyoDel20DeLaMuerte carries out one command against static targets that must be
 * assigned beforehand. Each CmdOverlay setter fills one payload and sets the type code that
 * selects it; -2 clears messages, -1 does nothing, 0 shows a message, 1 adds a pointer and 2 adds
 * a focus.
 */
using UnityEngine;

[System.Serializable]
public class OverlayMsg{
    public int typeMsg;
    public string msg;
    public string appearMsg;
    public float delayMsg;
    public float destroyMsg;
    public string btnContinue;
}

[System.Serializable]
public class OverlayPointer{
    public float posX;
    public float posY;
    public float rotate;
    public float delay;
    public float remove;
}

[System.Serializable]
public class OverlayFocus{
    public string focus;
    public float delay;
    public float remove;
}

/// <summary>
/// type decides which of msg, pointer or focus is read; the others may be null.
/// </summary>
[System.Serializable]
public class CmdOverlay{
    public int type;
    public OverlayMsg msg;
    public OverlayPointer pointer;
    public OverlayFocus focus;

    public void setMsg(string _msg){
        // Shortcut for message type 1 appearing from "left" with no delay, a destroy value of 3
        // and no continue button.
        setMsg(1,_msg,"left", 0, 3, null);   
    }

    public void setMsg(int _typeMsg, string _msg, string _appearMsg, float _delayMsg, float _destroyMsg, string _btnContinue){
        // A later setter overwrites type, so only the last setter called takes effect, even though
        // earlier payloads stay filled.
        type = 0;
        msg = new OverlayMsg();
        msg.typeMsg = _typeMsg;
        msg.msg = _msg;
        msg.appearMsg = _appearMsg;
        msg.delayMsg = _delayMsg;
        msg.destroyMsg = _destroyMsg;
        msg.btnContinue = _btnContinue;
    }

    public void setPointer(float _posX, float _posY, float _rotate, float _delay, float _remove){
        type = 1;
        pointer = new OverlayPointer();
        pointer.posX = _posX;
        pointer.posY = _posY;
        pointer.rotate = _rotate;
        pointer.delay = _delay;
        pointer.remove = _remove;
    }

    public void setFocus(string _focus, float _delay, float _remove){
        type = 2;
        focus = new OverlayFocus();
        focus.focus = _focus;
        focus.delay = _delay;
        focus.remove = _remove;
    }

    public void setBreak(){
        type = -1;
    }

    public void setDelete(){
        type = -2;
    }
}

public class Overlay 
{

	/// <summary>
	/// These three statics must be set before any command runs; each handler uses them directly.
	/// </summary>
	public static tMessages message;
	public static Transform parentObjTop;
	public static tHighlightObj highlightObj;

	/// <summary>
	/// Separate if statements rather than else: -2 clears messages and then matches no later
	/// branch, and an unknown code matches none and does nothing.
	/// </summary>
	public static void megaApanyoDel20DeLaMuerte(CmdOverlay ov){

		if(ov.type == -2){
			deleteRivalMessage();
		}
		
		if(ov.type == -1){
			return;
		}
		
		if(ov.type == 0){
			showRivalMessage(ov.msg.typeMsg,ov.msg.msg,ov.msg.appearMsg, ov.msg.delayMsg, ov.msg.destroyMsg, ov.msg.btnContinue);
		}
		
		if(ov.type == 1){
			addPointer(ov.pointer.posX,ov.pointer.posY,ov.pointer.rotate, ov.pointer.delay, ov.pointer.remove);
		}
		
		if(ov.type == 2){
			addFocus(ov.focus.focus,ov.focus.delay, ov.focus.remove);
		}

	}

	private static void showRivalMessage(int typeMsg, string messageText, string appear, float delay, float destroy, string btnContinue){
		// Empty text adds no message.
		if(messageText.Length == 0)
			return;

		message.add(parentObjTop,typeMsg,messageText,btnContinue,appear,delay,destroy,0);
	}

	private static void deleteRivalMessage(){
		message.destroyAllObj();
	}

	private static void addPointer(float posX, float posY, float rotate, float delay, float remove){
		highlightObj.pointer(parentObjTop, posX, posY, rotate, delay, remove);
	}

	private static void addFocus(string focus, float delay, float remove){
		highlightObj.focus(parentObjTop, focus, delay, remove);
	}
}
