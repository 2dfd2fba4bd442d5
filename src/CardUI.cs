/*
 * Drives the on-board 3D card's visuals, audio cues and movement for one CardController, which
 * supplies type, row, faction, rarity and skill triggers. One of the Init overloads (or
 * InitDefault) must run first, because nearly every other member reads the cached transform,
 * controller and colour property blocks. SetHP applies a signed HP change and fires the shake,
 * splash and glow effects. Death, dissolve and move requests run as DOTween tweens or child
 * Dissolve effects, with most durations and delays scaled by AppLauncher's animation time
 * multiplier. Completion is reported through the stored Action delegates or through
 * caller-supplied callbacks.
 */
using System;
using System.Collections.Generic;
using BeautifulDissolves;
using DG.Tweening;
using welvalin.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual side of a card: holds renderer and GameObject references set in the Inspector, tracks
/// displayed HP and shaking state, and turns controller events into tweens, dissolves, FX and
/// sounds.
/// </summary>
[Serializable]
public class CardUI : MonoBehaviour
{
    [Header("Card Visuals")]
    [SerializeField] public MeshRenderer MeshGlow;
    [SerializeField] public GameObject TauntGO;
    [SerializeField] public GameObject AnchorGO;
    [SerializeField] public MeshRenderer shieldMesh;
    [SerializeField] public MeshRenderer factionRibbon;
    [SerializeField] public MeshRenderer cardBaseMesh;
    [SerializeField] public Renderer card3DFrame;
    [SerializeField] public Renderer card3DImg;
    [SerializeField] public GameObject spellGO;

    [SerializeField] TextMeshPro healthText;
    [SerializeField] GameObject cardSelected;
    [SerializeField] GameObject cardObjective;
    [SerializeField] GameObject cardObjectiveRival;
    [SerializeField] GameObject ownerGO;
    [SerializeField] GameObject ownerRivalGO;
    [Header("Lights")]
    [SerializeField] public Material EOTlight;
    [SerializeField] public Material DRLight;
    [SerializeField] public Material OffLight;
    [SerializeField] public GameObject LegendaryGem;
    [SerializeField] public GameObject EpicGem;
    [SerializeField] public GameObject RareGem;
    [SerializeField] public GameObject CommonGem;
    [SerializeField] public MeshRenderer SuperiorLight;

    /// <summary>
    /// Set by PlayDeathAnimations and cleared by unDissolve, so a card that was dissolved on death
    /// is reverse-dissolved the next time Init runs.
    /// </summary>
    [SerializeField] private bool isDissolved;
    /// <summary>
    /// Re-fetched from this GameObject in every Init, so the serialized reference is overwritten at
    /// runtime.
    /// </summary>
    [SerializeField] private NumsAnimator numsAnimator;
    /// <summary>
    /// Cached shader ID for "_Color", shared by both property blocks.
    /// </summary>
    private int tagID;
    /// <summary>
    /// Two reusable blocks, one tinted with disabledCardColor and one white, swapped onto
    /// allRenderObjects to grey out or restore the card without touching shared materials.
    /// </summary>
    MaterialPropertyBlock materialOffColorProperty;
    MaterialPropertyBlock materialPropertyWhite;

    /// <summary>
    /// Every renderer tinted by DisableCardVisualRender and EnableCardVisualRender; it must be
    /// filled in the Inspector, since the loops index it directly.
    /// </summary>
    [SerializeField] private Renderer[] allRenderObjects;
    [SerializeField] private AudioClip soundDrop, soundFlip, soundAttack;
    [SerializeField] private AudioClip attributeAnchor, attributeTaunt;
    [SerializeField] private AudioClip attributeAnchorPre, attributeTauntPre, attributeTauntRemoved, attributeAnchorRemoved;
    [SerializeField] private AudioClip DissolveUp, DissolveDown;

    //Other values
    [Header("Other values")]
    [SerializeField] private float animTimeBackToPosition = 0.5f;
    [SerializeField] private float animTimeAttack = 0.6f;
    /// <summary>
    /// Tint applied through materialOffColorProperty when the card is disabled; the default is
    /// opaque red.
    /// </summary>
    [SerializeField] private Color disabledCardColor = new Color(1, 0, 0, 1);

    [Header("Audio")]
    [SerializeField] private float cardVolume = 0.5f;


    /// <summary>
    /// Both set to the same hp value in Init and ResetCardFromCementery; only _currentHP changes
    /// later, in SetHP.
    /// </summary>
    int _currentPow;
    int _currentHP;
    private Transform _parentTR;
    private Transform _tr;
    CardController _cardController;
    /// <summary>
    /// True from the start of DoShakeCard until its drop-back tween completes, so SetHP does not
    /// start a second shake while one is running.
    /// </summary>
    bool isShaking = false;
    /// <summary>
    /// Added to or subtracted from the current local scale when the card is shown or hidden as a
    /// target; with scale (1,1,1) the target scale is (1.12,1,1.12). X and Z grow, Y is left alone.
    /// </summary>
    private Vector3 _cardSelectedScaleOffset = new Vector3(0.12f, 0f, 0.12f);
    /// <summary>
    /// Local position that SetBackToInitPosition tweens back to.
    /// </summary>
    private Vector3 _initialPosition = Vector3.zero;
    /// <summary>
    /// Stored with Y forced to 0.5, the same board height SetPosition uses.
    /// </summary>
    private Vector3 _currentMovementPosition = Vector3.zero;

    /// <summary>
    /// Callbacks cleared on each Init and on Destroy; onAnimationEnd fires from the flagged
    /// MoveToLocal overload, onCompleteDeathAnimations fires when the first dissolve of a death
    /// finishes.
    /// </summary>
    Action onAnimationEnd;
    Action onDead;
    Action onCompleteDeathAnimations;
    Action onTouchedAsTarget;

    /// <summary>
    /// Full setup for a card with its own art: clears the delegates, caches the transform and
    /// controller before any helper reads them, reverses an earlier death dissolve, puts hp into
    /// both counters, swaps in the back material and the card image, then refreshes text, symbols,
    /// ribbon, rarity gem and the highlight objects.
    /// </summary>
    public void Init(CardController cardcontroller, Transform tr, int hp, Material cardBackMat, Texture cardImg)
    {
        onDead = null;
        onTouchedAsTarget = null;
        onCompleteDeathAnimations = null;
        onAnimationEnd = null;
        _tr = tr;
        _cardController = cardcontroller;
        unDissolve();
        _currentPow = hp;
        _currentHP = hp;
        // Renderer.materials hands back an array, so the slots are edited and then assigned back.
        // The frame renderer needs at least two material slots, because slot 1 holds the card
        // back.
        Material[] tempMats = card3DFrame.materials;
        tempMats[1] = cardBackMat;
        card3DFrame.materials = tempMats;
        Material[] tempMatsImg = card3DImg.materials;
        tempMatsImg[0].mainTexture = cardImg;
        card3DImg.materials = tempMatsImg;
        
        // Property blocks are created before SetColorMaterials fills them; the later steps call
        // into _cardController, so it must already be assigned above.
        numsAnimator = GetComponent<NumsAnimator>();
        healthTextShow(true);
        InitShaderMaterialColorProperties();
        SetColorMaterials();
        CheckToSetHeroTexture();
        ShowCardSkillSymbols();
        showFactionRibbon();
        ShowCardRarityFX();
        HideCardSelected();
        HideCardAsObjective();
        HideCardAsObjectiveRival();
    }
    /// <summary>
    /// Same as the other Init but keeps the frame and image materials as they are, for cards whose
    /// art is already set.
    /// </summary>
    public void Init(CardController cardcontroller, Transform tr, int hp)
    {
        onDead = null;
        onTouchedAsTarget = null;
        onCompleteDeathAnimations = null;
        onAnimationEnd = null;
        _tr = tr;
        _cardController = cardcontroller;
        unDissolve();
        _currentPow = hp;
        _currentHP = hp;
        
        numsAnimator = GetComponent<NumsAnimator>();
        healthTextShow(true);
        InitShaderMaterialColorProperties();
        SetColorMaterials();
        CheckToSetHeroTexture();
        ShowCardSkillSymbols();
        showFactionRibbon();
        ShowCardRarityFX();
        HideCardSelected();
        HideCardAsObjective();
        HideCardAsObjectiveRival();
    }

    /// <summary>
    /// Lighter setup that leaves the delegates, HP and dissolve state alone: it only caches
    /// references and prepares the colour property blocks, which is enough for
    /// DisableCardVisualRender and EnableCardVisualRender.
    /// </summary>
    public void InitDefault(CardController cardcontroller, Transform tr)
    {
        _tr = tr;
        _cardController = cardcontroller;
        numsAnimator = GetComponent<NumsAnimator>();
        InitShaderMaterialColorProperties();
        SetColorMaterials();
    }

    /// <summary>
    /// Any later RemoveCardOnDeath call replaces the death callback set here.
    /// </summary>
    public void SetDelegates(Action onanimationEnd, Action oncompleteDeathAnimations)
    {
        onAnimationEnd= onanimationEnd;
        onCompleteDeathAnimations = oncompleteDeathAnimations;
    }
    public void RemoveDelegates()
    {
        onAnimationEnd = null;
        onCompleteDeathAnimations = null;
    }

    /// <summary>
    /// Drops the controller, the transform and every delegate; further calls that use _tr or
    /// _cardController need a new Init first.
    /// </summary>
    public void Destroy()
    {
        _cardController = null;
        _tr = null;
        onDead = null;
        onTouchedAsTarget = null;
        onCompleteDeathAnimations = null;
        onAnimationEnd = null;
    }

    private void InitShaderMaterialColorProperties()
    {
        materialOffColorProperty = new MaterialPropertyBlock();
        materialPropertyWhite = new MaterialPropertyBlock();
        tagID = Shader.PropertyToID("_Color");
    }
    private void SetColorMaterials()
    {
        materialOffColorProperty.SetColor(tagID, disabledCardColor);
        materialPropertyWhite.SetColor(tagID, Color.white);
    }


    public MeshRenderer GetMeshGlow()
    {
        return MeshGlow;
    }

    public MeshRenderer GetShieldMesh()
    {
        return shieldMesh;
    }

    public Transform GetTransform()
    {
        return _tr;
    }

    public float GetAnimTimeBackToPosition()
    {
        return animTimeBackToPosition;
    }

    /// <summary>
    /// Ignores null and the current parent. Assigning Transform.parent keeps world scale, so
    /// localScale is reset to one to stop the card from taking on the new parent's scale.
    /// </summary>
    public void SetParent(Transform tr)
    {
        if (tr != null && _parentTR != tr)
        {
            _parentTR = tr;
            _tr.parent = _parentTR;
            _tr.localScale = Vector3.one;
        }
    }

    public void Unparent()
    {
        _tr.parent = null;
    }

    public Vector3 GetInitialPosition()
    {
        return _initialPosition;
    }

    public Vector3 GetCurrentPosition()
    {
        return _tr.position;
    }

    public Vector3 GetCurrentMovementPosition()
    {
        return _currentMovementPosition;
    }

    public Vector3 GetCurrentLocalPosition()
    {
        return _tr.localPosition;
    }

    /// <summary>
    /// Y is pinned to 0.5 whatever height is passed in; for example (3, 2, 7) is stored as (3, 0.5,
    /// 7).
    /// </summary>
    public void SetCurrentMovementPosition(Vector3 pos)
    {
        _currentMovementPosition = new Vector3(pos.x, 0.5f, pos.z);
    }

    public void SetInitialPosition(Vector3 newpos)
    {
        _initialPosition = new Vector3(newpos.x, newpos.y, newpos.z);
    }

    /// <summary>
    /// Writes world position at the fixed height 0.5, ignoring the given Y.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        _tr.position = new Vector3(position.x, 0.5f, position.z);
    }

    public void SetLocalPosition(Vector3 position)
    {
        _tr.localPosition = position;
    }

    /// <summary>
    /// Reattaches to the last parent recorded by SetParent, resets scale, and eases back to
    /// _initialPosition over animTimeBackToPosition without firing onAnimationEnd.
    /// </summary>
    public void SetBackToInitPosition()
    {
        _tr.parent = _parentTR;
        _tr.localScale = Vector3.one;
        MoveToLocal(GetAnimTimeBackToPosition(), _initialPosition, false);
    }

    /// <summary>
    /// Same reattach as SetBackToInitPosition, but the target is the parent's local origin.
    /// </summary>
    public void SetBackToInitPositionHero()
    {
        _tr.parent = _parentTR;
        _tr.localScale = Vector3.one;
        MoveToLocal(animTimeBackToPosition, Vector3.zero, false);
    }

    public void SetBackToPosZero()
    {
        _tr.parent = _parentTR;
        _tr.localScale = Vector3.one;
        MoveToLocal(animTimeBackToPosition, Vector3.zero, false);
    }

    /// <summary>
    /// Applies the tinted block to each renderer; EnableCardVisualRender undoes it with the white
    /// block, which assumes the shaders multiply by _Color.
    /// </summary>
    public void DisableCardVisualRender()
    {
        for (int i = 0; i < allRenderObjects.Length; i++)
        {
            allRenderObjects[i].SetPropertyBlock(materialOffColorProperty);
        }
    }
    public void EnableCardVisualRender()
    {
        for (int i = 0; i < allRenderObjects.Length; i++)
        {
            allRenderObjects[i].SetPropertyBlock(materialPropertyWhite);
        }
    }

    public bool GetIsShaking()
    {
        return isShaking;
    }

    public void ShowCardSelected()
    {
        cardSelected.SetActive(true);
    }
    public void HideCardSelected()
    {
        cardSelected.SetActive(false);
    }

    public void SetHealthColor(Color color)
    {
        healthText.color = color;
    }

    /// <summary>
    /// Flipping is a 180 degree turn around local Z; false restores zero rotation and drops any
    /// other local rotation.
    /// </summary>
    public void ShowCardBack(bool _value)
    {
        _tr.localRotation = _value ? Quaternion.Euler(0, 0, 180) : Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Also sets the health text back to white.
    /// </summary>
    public void ResetCardTransformValues()
    {
        _tr.localScale = Vector3.one;
        _tr.localRotation = Quaternion.identity;
        SetHealthColor(Color.white);
    }

    /// <summary>
    /// Runs a very fast reverse dissolve on each Dissolve found under the children, strips that
    /// effect's start and finish listeners so no death callback can fire later, then deactivates
    /// the card object.
    /// </summary>
    public void DisableCard()
    {
        Transform[] children = GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
            if (dissolve != null)
            {
                dissolve.TriggerReverseDissolve(.01f, 1f, 0.01f);
                dissolve.OnDissolveFinish.RemoveAllListeners();
                dissolve.OnDissolveStart.RemoveAllListeners();
            }
        }
        _tr.gameObject.SetActive(false);
    }
    /// <summary>
    /// Puts both counters back to hp; simulated runs skip the transform and text updates so a
    /// logic-only pass has no visible effect.
    /// </summary>
    public void ResetCardFromCementery(int hp, bool simulated = false)
    {
        this._currentHP = hp;
        this._currentPow = hp;
        if (!simulated)
        {
            _tr.localScale = Vector3.one;
            _tr.localRotation = Quaternion.identity;
            healthText.color = Color.white;
            healthText.text = _currentHP.ToString();
        }
    }

    /// <summary>
    /// hp is a signed change, not a new value. A negative change on a card with DIVINE_SHIELD only
    /// removes the shield and leaves HP as it is. Other negative changes shake the card (unless it
    /// is already shaking), show the splash and an element glow picked from FXname. A positive
    /// change shows the splash and LifeMeshGlow. A change of zero does nothing.
    /// </summary>
    public void SetHP(int hp, List<E_AttributeType> cardAttributes, string FXname = "")
    {
        bool doEffect = false;
        if (hp < 0)
        {
            if (cardAttributes.Contains(E_AttributeType.DIVINE_SHIELD))
            {
                _cardController.RemoveAttribute(E_AttributeType.DIVINE_SHIELD, true);
            }
            else
            {
                if (!isShaking)
                {
                    DoShakeCard();
                }
                GameFXController.Instance.ShowSplashFX(_cardController, hp);
                showMeshGlowFromFX(FXname);
                doEffect = true;
            }
        }
        else if(hp > 0)
        {
            GameFXController.Instance.ShowSplashFX(_cardController, hp);
            GameFXController.Instance.ShowMeshFX("LifeMeshGlow", this, _cardController.GetCardType(), false);
            doEffect = true;
        }
        
        // Example: with _currentHP 3 and hp -5 the sum is -2, the animator is given -2, and the
        // stored value is then floored to 0. With _currentHP 3 and hp +2 it becomes 5.
        if (doEffect)
        {
            _currentHP += hp; // HP is negative or positive value            
           
            numsAnimator.setCardCount(_currentHP);

            if (_currentHP <= 0)
            {
                _currentHP = 0;
            }
        }
    }

    /// <summary>
    /// Only writes "0" to the health text; counters, animations and death callbacks are untouched.
    /// </summary>
    public void Kill(string FXname = "")
    {
        healthText.text = "0";
    }
    /// <summary>
    /// When showing, a hero shows its number only on the local or rival field row and shows the
    /// spell icon elsewhere. A spell always shows the icon. Any other card shows _currentHP. Hiding
    /// blanks the text and leaves the spell icon as it is.
    /// </summary>
    public void healthTextShow(bool act)
    {
        if (act)
        {
            if (_cardController.CheckIsHero())
            {
                if (_cardController.GetRow() == E_Row.LOCAL_FIELD || _cardController.GetRow() == E_Row.RIVAL_FIELD)
                {
                    healthText.text = _currentHP.ToString();
                    spellGO.SetActive(false);
                }
                else
                {
                    healthText.text = string.Empty;
                    spellGO.SetActive(true);
                }
            }
            else if (_cardController.CheckIsSpell())
            {
                healthText.text = string.Empty;
                spellGO.SetActive(true);
            }
            else
            {
                healthText.text = _currentHP.ToString();
                spellGO.SetActive(false);
            }
        }
        else
        {
            healthText.text = string.Empty;
        }
    }

    /// <summary>
    /// Scales up from the current local scale rather than a fixed base, so it must be paired with
    /// HideAsPossibleTarget; two Show calls in a row grow the card by twice the offset.
    /// </summary>
    public void ShowAsPossibleTarget()
    {
        DoScale(_tr.localScale + _cardSelectedScaleOffset, .25f);
        ShowCardAsObjective();
    }

    public void HideAsPossibleTarget()
    {
        DoScale(_tr.localScale - _cardSelectedScaleOffset, .25f);
        HideCardAsObjective();
    }
    private void ShowCardAsObjective()
    {
        cardObjective.SetActive(true);
    }
    private void HideCardAsObjective()
    {
        cardObjective.SetActive(false);
    }



    /// <summary>
    /// Rival counterpart of ShowAsPossibleTarget, with the same pairing rule for scale.
    /// </summary>
    public void ShowAsPossibleTargetRival()
    {
        DoScale(_tr.localScale + _cardSelectedScaleOffset, .25f);
        ShowCardAsObjectiveRival();
    }

    public void HideAsPossibleTargetRival()
    {
        DoScale(_tr.localScale - _cardSelectedScaleOffset, .25f);
        HideCardAsObjectiveRival();
    }
    public void ShowCardAsObjectiveRival()
    {
        cardObjectiveRival.SetActive(true);
    }
    public void HideCardAsObjectiveRival()
    {
        cardObjectiveRival.SetActive(false);
    }

    /// <summary>
    /// Target of the completion callback in the flagged MoveToLocal overload.
    /// </summary>
    void OnAnimationEnded()
    {
        if (onAnimationEnd != null)
        {
           onAnimationEnd();
        }
    }

    /// <summary>
    /// Replaces any stored death callback and starts the shrink-and-dissolve sequence; the callback
    /// runs once, when the first dissolve reports it is finished.
    /// </summary>
    public void RemoveCardOnDeath( Action oncompleteDeathAnimations = null)
    {
        onCompleteDeathAnimations = oncompleteDeathAnimations;
        PlayDeathAnimations();
    }

    /// <summary>
    /// With a multiplier of 1 the card holds for 0.9s, then shrinks to zero over 0.1s, while every
    /// child Dissolve runs at the same time.
    /// </summary>
    private void PlayDeathAnimations()
    {
        float fadeOutTime = 0.9f;
        _tr.DOScale(0f, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations).SetDelay(fadeOutTime * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutCirc);

        Transform[] children = GetComponentsInChildren<Transform>();
        // GetComponentInChildren on each child can return the same Dissolve more than once; only
        // the first hit gets the completion listener, so the callback is attached a single time.
        bool isFirstDissolve = true;
        foreach (Transform child in children)
        {
            Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
            if (dissolve != null)
            {
                dissolve.TriggerDissolve();
                if (isFirstDissolve)
                {
                    isDissolved = true;
                    dissolve.OnDissolveFinish.AddListener(DeathAnimationCompletedCallback);
                    isFirstDissolve = false;
                }
            }
        }
    }

    /// <summary>
    /// The delegate is cleared after it runs, so a later finish event from the same listener finds
    /// null and does nothing.
    /// </summary>
    private void DeathAnimationCompletedCallback()
    {
        if (onCompleteDeathAnimations != null)
        {
            onCompleteDeathAnimations();
        }
        onCompleteDeathAnimations = null;
    }

    /// <summary>
    /// Runs a dissolve on every Dissolve found under the children. time and speed are scaled by the
    /// animation multiplier, percentage is passed unscaled, and onFinished is hooked to the first
    /// effect only.
    /// </summary>
    public void Dissolve(float time, float speed, float percentage, Action onFinished)
    {
        Transform[] children = GetComponentsInChildren<Transform>();
        bool isFirstDissolve = true;
        // Because the same Dissolve can come back for several children, the set makes sure its old
        // listeners are cleared once, before the new listener is added; clearing again on a repeat
        // hit would remove onFinished.
        HashSet<Dissolve> cleared = new HashSet<Dissolve>();
        foreach (Transform child in children)
        {
            Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
            if (dissolve != null)
            {
                if (cleared.Add(dissolve))
                    dissolve.OnDissolveFinish.RemoveAllListeners();
                dissolve.TriggerDissolve(time * AppLauncher.instance.TimeMultiplierForAnimations, percentage, speed * AppLauncher.instance.TimeMultiplierForAnimations);
                if (isFirstDissolve)
                {
                    dissolve.OnDissolveFinish.AddListener(() => {
                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    });
                    isFirstDissolve = false;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of Dissolve using TriggerReverseDissolve, with the same once-per-effect listener
    /// clearing and first-effect callback.
    /// </summary>
    public void ReverseDissolve(float time, float speed, float percentage, Action onFinished)
    {
        Transform[] children = GetComponentsInChildren<Transform>();
        bool isFirstDissolve = true;
        HashSet<Dissolve> cleared = new HashSet<Dissolve>();
        foreach (Transform child in children)
        {
            Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
            if (dissolve != null)
            {
                if (cleared.Add(dissolve))
                    dissolve.OnDissolveFinish.RemoveAllListeners();
                dissolve.TriggerReverseDissolve(time * AppLauncher.instance.TimeMultiplierForAnimations, percentage, speed * AppLauncher.instance.TimeMultiplierForAnimations);
                if (isFirstDissolve)
                {
                    dissolve.OnDissolveFinish.AddListener(() => {
                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    });
                    isFirstDissolve = false;
                }
            }
        }
    }



    /// <summary>
    /// Shield and silence hide their looping mesh FX through GameFXController. Anchor and taunt fly
    /// their object up to local Y 30 over 1.5s (scaled) with an accelerating ease, then deactivate
    /// it. Other attributes do nothing.
    /// </summary>
    public void DisableAttributeFX(E_AttributeType attr)
    {
        switch (attr)
        {
            case E_AttributeType.DIVINE_SHIELD:
                GameFXController.Instance.HideMeshFX(_cardController, "LightDomeMeshLoop");            
                break;
            case E_AttributeType.ANCHOR:
                AnchorGO.transform.DOLocalMoveY(30f, 1.5f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.InExpo).OnComplete(delegate
                {
                    AnchorGO.SetActive(false);
                });               
                break;
            case E_AttributeType.TAUNT:
                TauntGO.transform.DOLocalMoveY(30f, 1.5f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.InExpo).OnComplete(delegate
                {
                    TauntGO.SetActive(false);
                });
                break;
            case E_AttributeType.SILENCE:
                GameFXController.Instance.HideMeshFX(_cardController, "SilenceMeshGlowLoop");
                break;
        }
    }

    /// <summary>
    /// Counterpart of DisableAttributeFX for the same four attributes: shield and silence show
    /// their mesh FX, anchor and taunt run their drop-in animations.
    /// </summary>
    public void ActivateAttributeFX(E_AttributeType attr)
    {
        switch (attr)
        {
            case E_AttributeType.DIVINE_SHIELD:
                GameFXController.Instance.ShowMeshFX("LightDomeMeshLoop", this, _cardController.GetCardType(), true);
                break;
            case E_AttributeType.ANCHOR:
                ActivateAnchorGO();
                break;
            case E_AttributeType.TAUNT:
                ActivateTauntGO();
                break;
            case E_AttributeType.SILENCE:
                GameFXController.Instance.ShowMeshFX("SilenceMeshGlowLoop", this, _cardController.GetCardType(), false);
                break;
        }
    }

    public void PlaySoundDrop()
    {
        SoundsGamePool.instance.PlaySound(soundDrop);
    }

    public void PlaySoundFlip()
    {
        SoundsGamePool.instance.PlaySound(soundFlip);
    }

    public void PlaySoundAttack()
    {
        SoundsGamePool.instance.PlaySound(soundAttack);
    }

    public void PlaySoundDissolveUp()
    {
        SoundsGamePool.instance.PlayFXSound(DissolveUp, cardVolume);
    }

    public void PlaySoundDissolveDown()
    {
        SoundsGamePool.instance.PlayFXSound(DissolveDown, cardVolume);
    }

    /// <summary>
    /// Spells get no placement aura; every other card type uses the UNIT aura, whatever its own
    /// type.
    /// </summary>
    public void PlayCardDropFX()
    {
        if (!_cardController.CheckIsSpell())
            GameFXController.Instance.ShowPlacementFX(_cardController, E_CardType.UNIT, "AuraPlaceCard");
    }

    /// <summary>
    /// Any owner value other than RIVAL shows the local owner marker.
    /// </summary>
    public void SetCardOwner(E_CardWho owner)
    {
        if(owner == E_CardWho.RIVAL)
        {
            ownerGO.SetActive(false);
            ownerRivalGO.SetActive(true);
        }
        else
        {
            ownerGO.SetActive(true);
            ownerRivalGO.SetActive(false);
        }
    }


    /// <summary>
    /// The object is placed at Y 30 and the first 0.1s tween targets Y 30 again, so it acts as a
    /// short delay. After it, the object is activated, the pre-sound plays, and it drops to 0 over
    /// 0.8s (scaled) before the landing sound.
    /// </summary>
    public void ActivateAnchorGO()
    {
        AnchorGO.transform.localPosition = new Vector3(0, 30, 0);
        AnchorGO.transform.DOLocalMoveY(30f, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(delegate
        {
            SoundsGamePool.instance.PlayFXSound(attributeAnchorPre);
            AnchorGO.gameObject.SetActive(true);
            AnchorGO.transform.DOLocalMoveY(0f, 0.8f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutExpo).OnComplete(delegate
            {
                SoundsGamePool.instance.PlayFXSound(attributeAnchor);
            });
        });
        
    }
    /// <summary>
    /// Unlike the anchor, the taunt object starts at Y 0 and rises to 30 during the first 0.1s
    /// tween, before it is activated and dropped back with its sounds.
    /// </summary>
    public void ActivateTauntGO()
    {
        TauntGO.transform.localPosition = new Vector3(0, 0, 0);
        TauntGO.transform.DOLocalMoveY(30f, 0.1f * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(delegate {
            SoundsGamePool.instance.PlayFXSound(attributeTauntPre);
            TauntGO.gameObject.SetActive(true);
            TauntGO.transform.DOLocalMoveY(0f, 0.8f * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutExpo).OnComplete(delegate
            {
                SoundsGamePool.instance.PlayFXSound(attributeTaunt);
            });
        });
    }

    /// <summary>
    /// Keywords are tested in order and the first match wins, so a name containing both FIRE and
    /// STORM gets FireMeshGlow. SHADOW, an empty name, and any name with no match all fall through
    /// to FireMeshGlow.
    /// </summary>
    private void showMeshGlowFromFX(string FXname = "")
    {
        string meshGlowName;
        if (FXname.ToUpper().Contains("SHADOW"))
            meshGlowName = "FireMeshGlow";
        else if (FXname.ToUpper().Contains("EARTH"))
            meshGlowName = "EarthMeshGlow";
        else if (FXname.ToUpper().Contains("FIRE"))
            meshGlowName = "FireMeshGlow";
        else if (FXname.ToUpper().Contains("LIFE"))
            meshGlowName = "LifeMeshGlow";
        else if (FXname.ToUpper().Contains("ARCANE"))
            meshGlowName = "ArcaneMeshGlow";
        else if (FXname.ToUpper().Contains("STORM"))
            meshGlowName = "StormMeshGlow";
        else if (FXname.ToUpper().Contains("FROST"))
            meshGlowName = "FrostMeshGlow";
        else if (FXname.ToUpper().Contains("BOLT"))
            meshGlowName = "BoltMeshGlow";
        else if (FXname.ToUpper().Contains("WATER"))
            meshGlowName = "WaterMeshGlow";
        else
            meshGlowName = "FireMeshGlow";

        GameFXController.Instance.ShowMeshFX(meshGlowName, this, _cardController.GetCardType(), false);
    }

    /// <summary>
    /// Heroes and other cards load different frame atlases from the heroes resource folder into
    /// slot 0 of the base mesh; the array is assigned back so the renderer takes the change.
    /// </summary>
    public void CheckToSetHeroTexture()
    {
        Material[] tempMats = cardBaseMesh.materials;
        if (_cardController.CheckIsHero())
        {
            Texture tex1 = Resources.Load<Texture>(GameConstants.HeroesPath + "Atlas_marco_heroe");
            tempMats[0].mainTexture = tex1;
        }
        else
        {
            Texture tex1 = Resources.Load<Texture>(GameConstants.HeroesPath + "Atlas_marco_pie_octo_hombrera_triangulo");
            tempMats[0].mainTexture = tex1;
        }
        cardBaseMesh.materials = tempMats;
    }

    /// <summary>
    /// Deathrattle wins over turn end, so a card with both shows only the deathrattle light; with
    /// neither, the light object is hidden.
    /// </summary>
    public void ShowCardSkillSymbols()
    {
        if(_cardController.CheckForTrigger(E_SkillTriggerType.DEATHRATLE))
            setCardSkillSymbols(DRLight);
        else if (_cardController.CheckForTrigger(E_SkillTriggerType.TURN_END))
            setCardSkillSymbols(EOTlight);
        else if (SuperiorLight.gameObject.activeInHierarchy)
            SuperiorLight.gameObject.SetActive(false);

    }
    /// <summary>
    /// Swaps the symbol into material slot 0 and turns the light on.
    /// </summary>
    private void setCardSkillSymbols(Material Symbol)
    {
        Material[] tempMatslig = SuperiorLight.materials;
        tempMatslig[0] = Symbol;
        SuperiorLight.materials = tempMatslig;
        SuperiorLight.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the resource path from the faction enum name plus "_ribbon_small"; a sprite must
    /// exist there, because its texture is read without a null check.
    /// </summary>
    private void showFactionRibbon()
    {
        Sprite factionSprite = Resources.Load<Sprite>(GameConstants.FactionRibbons + _cardController.GetCardFaction().ToString() + "_ribbon_small");
        Texture PlatformTex = factionSprite.texture;
        Material Platformtemp = factionRibbon.material;
        Platformtemp.mainTexture = PlatformTex;
        factionRibbon.material = Platformtemp;
    }

    /// <summary>
    /// Clears all four gems first so a card whose rarity changes never shows two; any rarity other
    /// than legendary, epic or rare shows the common gem.
    /// </summary>
    public void ShowCardRarityFX()
    {
        hideAllRarityFX();
        if (_cardController.GetCardRarity() == E_RarityCardType.LEGENDARY)
            LegendaryGem.SetActive(true);
        else if (_cardController.GetCardRarity() == E_RarityCardType.EPIC)
            EpicGem.SetActive(true);
        else if (_cardController.GetCardRarity() == E_RarityCardType.RARE)
            RareGem.SetActive(true);
        else
            CommonGem.SetActive(true);
    }

    void hideAllRarityFX()
    {
        LegendaryGem.SetActive(false);
        EpicGem.SetActive(false);
        RareGem.SetActive(false);
        CommonGem.SetActive(false);
    }

    /// <summary>
    /// Replaces each effect's curve with a straight line from (0,0) to (amount, amount) and
    /// triggers it; for example 0.4 makes the curve end at value 0.4 at time 0.4.
    /// </summary>
    public void setDissolve(float dissolveAmount)
    {
        Transform[] children = GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
            if (dissolve != null)
            {
                dissolve.dissolveCurve = AnimationCurve.Linear(0, 0, dissolveAmount, dissolveAmount);
                dissolve.TriggerDissolve();
            }
        }
    }

    /// <summary>
    /// Runs only after a death dissolve, reversing every child effect with its default settings
    /// before the card is reused.
    /// </summary>
    private void unDissolve()
    {
        if (isDissolved)
        {
            Transform[] children = GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                Dissolve dissolve = child.GetComponentInChildren<Dissolve>();
                if (dissolve != null)
                {
                    dissolve.TriggerReverseDissolve();
                }
            }

            isDissolved = false;
        }
    }

    /// <summary>
    /// Rotation shake of 0.4s while the card hops to local Y 0.9 over 0.3s and drops back to 0 over
    /// 0.1s. isShaking clears when the drop ends; none of these times use the animation multiplier.
    /// </summary>
    public void DoShakeCard()
    {
        isShaking = true;
        // quake animation then back to base position
        transform.DOShakeRotation(.4f, 15f, 5, 50f, false);
        transform.DOLocalMoveY(0.9f, .3f, false).OnComplete(delegate
        {
            transform.DOLocalMoveY(0.0f, .1f, false).OnComplete(delegate
            {
                isShaking = false;
            });
        });
    }

    /// <summary>
    /// The tween time comes from Helpers, while the return value is animTimeAttack times the
    /// multiplier, which callers can use to wait for the move.
    /// </summary>
    public float MoveToAttack(Vector3 position, Ease easetype)
    {
        transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(animTimeAttack)).SetEase(easetype);
        return animTimeAttack* AppLauncher.instance.TimeMultiplierForAnimations;
    }

    /// <summary>
    /// Returns the same converted duration that is given to the tween.
    /// </summary>
    public float MoveToFixedTime(Vector3 position, Ease easetype)
    {
        transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(1f)).SetEase(easetype);
        return Helpers.GetConvertedTimeForAnimations(1);
    }


    /// <summary>
    /// Each callback is attached only when it is supplied. The delay here is passed unscaled, while
    /// the duration goes through Helpers.
    /// </summary>
    public void MoveTo(Vector3 position, float time, float delay, Ease easetype, Action onStart = null, Action onMoveDone = null)
    {
        if(onStart != null && onMoveDone != null)
        {
            transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetEase(easetype).SetDelay(delay).OnStart(() => { onStart(); }).OnComplete(() => { onMoveDone(); });
        }
        else if (onStart != null && onMoveDone == null)
        {
            transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetEase(easetype).SetDelay(delay).OnStart(() => { onStart(); });
        }
        else if (onMoveDone != null && onStart == null)
        {
            transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetEase(easetype).SetDelay(delay).OnComplete(() => { onMoveDone(); });
        }
        else
        {
            transform.DOMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetEase(easetype).SetDelay(delay);
        }
    }

    /// <summary>
    /// The card jumps in local space with height 1 and one bounce while its scale pulses to 1.5
    /// times its starting value and back; for example (1,1,1) goes to (1.5,1.5,1.5). When the jump
    /// lands it can shake the board camera and disables dragging.
    /// </summary>
    public void MovePlayedUnitToField(Vector3 position, float timesScaleUp, float timeScaleDown, float timeJump, float delay, Ease easeType, bool shake, Action onComplete = null)
    {
        // In this branch the scale pulse waits for the same delay as the jump; in the branch with
        // onComplete the pulse starts at once and only the jump is delayed.
        if (onComplete == null)
        {
            var scaleIni = transform.localScale;
            var scaled = scaleIni * 1.5f;
            transform.DOScale(scaled, Helpers.GetConvertedTimeForAnimations(timesScaleUp)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(Ease.OutSine).OnComplete(delegate
            {
                transform.DOScale(scaleIni, Helpers.GetConvertedTimeForAnimations(timeScaleDown)).SetEase(Ease.OutSine);
            });
            transform.DOLocalJump(position, 1, 1, Helpers.GetConvertedTimeForAnimations(timeJump)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnComplete(delegate 
            {
                if (shake)
                    BoardController.instance.ShakeBoardCam();
                if(_cardController.cardDragController != null)
                    _cardController.cardDragController.enabled = false;
            });
        }
        else
        {
            var scaleIni = transform.localScale;
            var scaled = scaleIni * 1.5f;
            transform.DOScale(scaled, Helpers.GetConvertedTimeForAnimations(timesScaleUp)).SetEase(Ease.OutSine).OnComplete(delegate
            {
                transform.DOScale(scaleIni, Helpers.GetConvertedTimeForAnimations(timeScaleDown)).SetEase(Ease.OutSine);
            });
            transform.DOLocalJump(position, 1, 1, Helpers.GetConvertedTimeForAnimations(timeJump)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnComplete(delegate
            {
                if (shake)
                    BoardController.instance.ShakeBoardCam();
                if(_cardController.cardDragController != null)
                    _cardController.cardDragController.enabled = false;
                onComplete();
            });
        }
    }

    /// <summary>
    /// Local-space move whose delay is scaled by the multiplier, with start and complete callbacks
    /// attached only when they are supplied.
    /// </summary>
    public void MoveToLocal(Vector3 position, float time, float delay, Ease easeType, Action onStart = null, Action onComplete = null)
    {
        if (onStart != null && onComplete != null)
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnStart(() => { onStart(); }).OnComplete(() => { onComplete(); });
        }
        else if (onStart != null && onComplete == null)
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnStart(() => { onStart(); });
        }
        else if (onComplete != null && onStart == null)
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnComplete(() => { onComplete(); });
        }
        else
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(time)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType);
        }
    }

    /// <summary>
    /// Used by the back-to-position helpers. The flag routes completion to onAnimationEnd, the ease
    /// is fixed to OutCubic, and the delay is passed unscaled.
    /// </summary>
    public void MoveToLocal(float timeAnimation, Vector3 position, bool withCallbackOnEndAnimation = false, float delay = 0)
    {
        if (withCallbackOnEndAnimation)
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(timeAnimation)).SetDelay(delay).SetEase(Ease.OutCubic).OnComplete(() => OnAnimationEnded());
        }
        else
        {
            transform.DOLocalMove(position, Helpers.GetConvertedTimeForAnimations(timeAnimation)).SetDelay(delay).SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// FastBeyond360 spins the full angle given, so values such as 360 produce a complete turn
    /// instead of being shortened.
    /// </summary>
    public void DoLocalRotate(Vector3 position, float time, float delay, Ease easeType, Action onStart = null, Action onComplete = null)
    {
        if (onStart != null && onComplete != null)
        {
            transform.DOLocalRotate(position, Helpers.GetConvertedTimeForAnimations(time), RotateMode.FastBeyond360).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnStart(() => { onStart(); }).OnComplete(() => { onComplete(); });
        }
        else if (onStart != null && onComplete == null)
        {
            transform.DOLocalRotate(position, Helpers.GetConvertedTimeForAnimations(time), RotateMode.FastBeyond360).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnStart(() => { onStart(); });
        }
        else if (onComplete != null && onStart == null)
        {
            transform.DOLocalRotate(position, Helpers.GetConvertedTimeForAnimations(time), RotateMode.FastBeyond360).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType).OnComplete(() => { onComplete(); });
        }
        else
        {
            transform.DOLocalRotate(position, Helpers.GetConvertedTimeForAnimations(time), RotateMode.FastBeyond360).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).SetEase(easeType);
        }
    }

    /// <summary>
    /// A two-argument call lands here, because C# prefers the overload with no omitted optional
    /// parameters; the duration goes through Helpers instead of the plain multiplication used
    /// below.
    /// </summary>
    public void DoShakeScale(float duration, float delay)
    {
        transform.DOShakeScale(Helpers.GetConvertedTimeForAnimations(duration), 1.2f, 10, 90, true).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations);
    }
    /// <summary>
    /// Strength 1.2, 10 vibrations, randomness 90 and fade-out match the other overload; duration
    /// and delay are multiplied directly by the animation multiplier.
    /// </summary>
    public void DoShakeScale(float duration, float delay = 0, Action onComplete = null)
    {
        if (onComplete == null)
        {
            transform.DOShakeScale(duration * AppLauncher.instance.TimeMultiplierForAnimations, 1.2f, 10, 90, true).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations);
        }
        else
        {
            transform.DOShakeScale(duration * AppLauncher.instance.TimeMultiplierForAnimations, 1.2f, 10, 90, true).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations).OnComplete(() => {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
    /// <summary>
    /// Tweens from whatever scale the card has now, so overlapping calls, such as target highlight
    /// on and off, affect each other.
    /// </summary>
    public void DoScale(Vector3 endValue, float duration, float delay = 0)
    {
        transform.DOScale(endValue, Helpers.GetConvertedTimeForAnimations(duration)).SetDelay(delay * AppLauncher.instance.TimeMultiplierForAnimations);
    }
}
