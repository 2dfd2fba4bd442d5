/*
 * Moves a tappable marker to a target card's position and reports the first tap on it. Taps are
 * ignored until the move tween completes.
 */
using UnityEngine;
using DG.Tweening;
using System;
using welvalin.util;

public class TargetObject : MonoBehaviour 
{
    [SerializeField] float animSpeed = 1.0f;
    [SerializeField] Ease easeType = Ease.InOutExpo;

    CardUI              cardTarget;
    Transform           tr;
    bool                _pressed = false;
    bool                _enableTarget = false;
    Action<CardUI>      onTouchedTarget;

    void Awake()
    {
        tr                      = transform;
    }

    void OnDestroy()
    {
        onTouchedTarget         = null;
        tr                      = null;
    }

	public void InitTargetAnimation(Vector3 targetposition, CardUI target, Action<CardUI> ontouchedTarget)
    {
        
        onTouchedTarget = ontouchedTarget;
        cardTarget      = target;
        _enableTarget   = false;
        // Keeps the target's x and z and fixes the height at 0.1. The duration is scaled, so 1 ×
        // 0.5 gives 0.5 s.
        tr.DOMove(new Vector3(targetposition.x, 0.1f, targetposition.z), animSpeed * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase(easeType).OnComplete(OnCompleteAnimationCallback);

    }

    void OnCompleteAnimationCallback()
    {
        _enableTarget = true;
    }

    void OnMouseDown() 
    {
        // _pressed is never reset here, so each instance accepts one tap at most; OnMouseDown also
        // needs a collider.
        if (!_pressed && _enableTarget)
        {
            _pressed = true;
            if (onTouchedTarget != null)
            {
                onTouchedTarget(cardTarget);
            }
        }
    
    }
	
	
}
