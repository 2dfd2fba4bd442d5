/*
 * Wraps one card's game object: it holds a private copy of the card's data (health, row, owner,
 * skills, attributes) and forwards every visual or motion request to the attached CardUI. Each
 * Init variant first looks up the sibling components and copies the data, and SetDelegates then
 * wires the integer-id and controller callbacks used when a card dies or leaves the board. Health
 * changes, attribute changes and targeting update the data first and then let CardUI animate the
 * result. Cards flagged as simulation copies skip all attribute effects, so they can be changed
 * freely while moves are evaluated. Each removal path waits for CardUI's death animation, then
 * notifies listeners, strips dissolve listeners and runs a one-shot completion action.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using obsaren.game;
using System.Collections.ObjectModel;

/// <summary>
/// Controller for a single card instance; most members either read or write the private data copy
/// or pass straight through to cardUI, so both must be set up by an Init call before use.
/// </summary>
[System.Serializable]
public class CardController : MonoBehaviour
{
	#region CardUI
        ///Variables
	[SerializeField]
	    private CardUI cardUI;
	#endregion
    /// Other Card Values
	#region OtherCardValues
	///Variables
	[Header ("Other values")]
	[SerializeField]
	    private BoxCollider colliderForDrag;
	/// <summary>
	/// Per-instance data copy; every Init variant replaces it rather than sharing the caller's
	/// object, and Destroy sets it to null.
	/// </summary>
	[SerializeField]
	    private CardData _cardData;
	private CardDragController _cardDragController;
	#endregion
	/// <summary>
	/// True while the card is offered as a selectable target; OnMouseDown only reacts when this is
	/// set.
	/// </summary>
	private bool _activeAsPossibleTarget = false;
	private BoxCollider _collider;
	/// <summary>
	/// Marks simulation copies made by the InitSimulation methods; when true, ActivateAttributeFX
	/// and DisableAttributeFX return without touching the UI.
	/// </summary>
	private bool _isIA = false;
    #region Delegates
	/// <summary>
	/// Raised from OnAnimationEndedCallback, which CardUI receives through SetDelegates in Init.
	/// </summary>
	public System.Action onAnimationEnd;
	/// <summary>
	/// The int callbacks receive uniqueId and are filled by SetDelegates; each removal path raises
	/// a different one (board removal raises onKillCard, the death animation path raises
	/// onRemoveCardFromSystem, death without deathrattle raises onRemoveCard).
	/// </summary>
	private System.Action<int> onKillCard;
	private System.Action<int> onKillCardWithTriggers;
	private System.Action<int> onRemoveCard;
	private System.Action<int> onRemoveCardFromSystem;
	private System.Action onCompleteDeathAnimations;
	private System.Action<CardController> onTouchedAsTarget;
	private System.Action<CardController> onCardRemovedFromTable;
	private System.Action onCompleteCardDead;

    #endregion

    #region HighLevel
	///Properties
	public int uniqueId { get; private set;}
	public CardUI cardUIReadOnly { get {return cardUI;} }
	public CardDragController cardDragController
	{
		get
		{
			if(_cardDragController != null)
			{ return _cardDragController; }
			return null;
		}
	}
	public E_CardWho who { get { return _cardData.who;} }
	/// <summary>
	/// Returns an empty read-only list when there is no data or no skills, so loops over it work on
	/// cards set up with InitDefault.
	/// </summary>
	public ReadOnlyCollection<BaseSkill> skills {
		get {
            if (_cardData == null || _cardData.skills.Count == 0)
                return (new List<BaseSkill>()).AsReadOnly ();
			return this._cardData.skills.AsReadOnly();
		}
	}
	///Funciones
	public void Init(int uniqueid, int positionid, E_CardWho who ,E_Row row, Material cardBackMat, Texture cardImg ,CardData data)
	{

		// Resets the simulation flag so a card reused after simulation shows its attribute effects
		// again; the component lookups must run before cardUI is used below.
		_isIA = false;
		cardUI = GetComponent<CardUI>();
		_collider = GetComponent<BoxCollider>();
        uniqueId = uniqueid;
		_cardDragController = GetComponent<CardDragController>();
		if(_cardDragController != null)
		{
			_cardDragController.enabled = false;
		}
		//Copiamos los datos para que se cree una nueva instancia
		_cardData = new CardData(data);

		// The copy made above is then stamped with the instance's id, position, owner and row, so
		// the shared source data is never changed.
		_cardData.SetUniqueId(uniqueid);
		_cardData.SetPositionId(positionid);
		_cardData.SetCardWho(who);
		_cardData.SetRow(row);
        cardUI.Init(this, transform ,_cardData.hp, cardBackMat, cardImg);
        cardUI.SetDelegates(OnAnimationEndedCallback, DeathAnimationCompletedCallback);
		// Turning off the effects of every attribute in the new data means that attributes from
		// the data start without their visuals.
		EnableCardVisualRender();
		DisableAllAttributesFX();
		SetCardOwner(who);
	}

	/// <summary>
	/// Same setup as the overload above, except that CardUI is initialised without a card back
	/// material or image.
	/// </summary>
	public void Init(int uniqueid, int positionid, E_CardWho who ,E_Row row, CardData data)
	{

		_isIA = false;
		cardUI = GetComponent<CardUI>();
		_collider = GetComponent<BoxCollider>();
		uniqueId = uniqueid;
		_cardDragController = GetComponent<CardDragController>();
		if(_cardDragController != null)
		{
			_cardDragController.enabled = false;
		}
		//Copiamos los datos para que se cree una nueva instancia
		_cardData = new CardData(data);

		_cardData.SetUniqueId(uniqueid);
		_cardData.SetPositionId(positionid);
		_cardData.SetCardWho(who);
		_cardData.SetRow(row);
		cardUI.Init(this, transform ,_cardData.hp);
		cardUI.SetDelegates(OnAnimationEndedCallback, DeathAnimationCompletedCallback);
		EnableCardVisualRender();
		DisableAllAttributesFX();
		SetCardOwner(who);
	}

    /// <summary>
    /// Minimal setup with no card data, so members that read _cardData will fail until a full Init
    /// or SetNewData runs.
    /// </summary>
    public void InitDefault(int uniqueId)
	{
		_isIA = false;
		cardUI = GetComponent<CardUI>();
		_cardDragController = GetComponent<CardDragController>();
		if(_cardDragController != null)
		{
			_cardDragController.enabled = false;
		}
        this.uniqueId = uniqueId;
		_collider = GetComponent<BoxCollider>();
		cardUI.InitDefault(this, transform);
	}

	/// <summary>
	/// Must run after Init for death and removal notifications to reach the board; any of the
	/// callbacks may be null, and each one is checked before it is invoked.
	/// </summary>
	public void SetDelegates(System.Action<CardController> onremovecardfromtable, System.Action<int> onkilled, System.Action<int> onkilledWithTriggers, System.Action<int> onremovecard, System.Action<int> onremovecardFromSystem)
	{
		onCardRemovedFromTable = onremovecardfromtable;
		onKillCard = onkilled;
        onKillCardWithTriggers = onkilledWithTriggers;
		onRemoveCard = onremovecard;
		onRemoveCardFromSystem = onremovecardFromSystem;
	}

	/// <summary>
	/// Clears the data, the delegates and the UI; afterwards any call that goes through _cardData
	/// or cardUI reaches a null reference.
	/// </summary>
	public void Destroy()
	{
		if (_cardData != null)
		{
            _cardData.Destroy();
            _cardData = null;
        }
        onCompleteCardDead = null;
		onAnimationEnd = null;
		onRemoveCard = null;
		onRemoveCardFromSystem = null;
		onCompleteDeathAnimations = null;
		onTouchedAsTarget = null;
		onCardRemovedFromTable = null;
		onKillCard = null;
		if(cardUI != null)
		{
			cardUI.Destroy();
            cardUI = null;
        }
	}

	/// <summary>
	/// Builds a simulation copy of another live card by cloning its data and copying its id,
	/// position, owner and row; only cardUI is looked up here, so the collider and drag controller
	/// stay unassigned.
	/// </summary>
	public void InitSimulationCard(CardController CardToClone)
	{
		_isIA = true;
		cardUI = GetComponent<CardUI>();
        
		uniqueId = CardToClone.uniqueId;

		_cardData = CardToClone.GetDataCloned();
		_cardData.SetUniqueId(uniqueId);
		_cardData.SetPositionId(CardToClone.GetPositionID());
		_cardData.SetCardWho(CardToClone.who);
		_cardData.SetRow(CardToClone.GetRow());
		cardUI.InitDefault(this, transform);
	}

	/// <summary>
	/// Simulation setup from raw values; the data is cloned, so the source CardData stays as it
	/// was.
	/// </summary>
	public void InitSimulationCard(int uniqueid, int idposition, E_CardWho who, E_Row row, CardData data)
	{
		_isIA = true;
		cardUI = GetComponent<CardUI>();

		uniqueId = uniqueid;

		_cardData = data.Clone();
		_cardData.SetUniqueId(uniqueid);
		_cardData.SetPositionId(idposition);
		_cardData.SetCardWho(who);
		_cardData.SetRow(row);
		cardUI.InitDefault(this, transform);
	}

	/// <summary>
	/// Takes health and attributes parameters, but the body sets the card up from a clone of data
	/// in the same way as InitSimulationCard.
	/// </summary>
	public void InitSimulationCardClone(int uniqueid, int idposition, E_CardWho who, E_Row row, int health, List<E_AttributeType> attributes, CardData data)
	{
		_isIA = true;
		cardUI = GetComponent<CardUI>();

		uniqueId = uniqueid;

		_cardData = data.Clone();
		_cardData.SetUniqueId(uniqueid);
		_cardData.SetPositionId(idposition);
		_cardData.SetCardWho(who);
		_cardData.SetRow(row);
		cardUI.InitDefault(this, transform);
	}

	/// <summary>
	/// Same as the other simulation setups, with the skill heuristic value overridden by skillHeu
	/// after the clone.
	/// </summary>
	public void InitSimulationCardTransformFrom(int uniqueid, int idposition, int skillHeu, E_CardWho who, E_Row row, int health, List<E_AttributeType> attributes, CardData data)
	{
		_isIA = true;
		cardUI = GetComponent<CardUI>();

		uniqueId = uniqueid;

		_cardData = data.Clone();
		_cardData.SetUniqueId(uniqueid);
		_cardData.SetPositionId(idposition);
		_cardData.SetCardWho(who);
		_cardData.SetRow(row);

		_cardData.SetHeuristicSimulated(skillHeu);
		cardUI.InitDefault(this, transform);
	}

	/// <summary>
	/// Re-runs the full Init with the existing uniqueId, which re-fetches the components and
	/// re-registers the CardUI delegates.
	/// </summary>
	public void UpdateCardWithNewData(int idposition, E_CardWho who, E_Row row, CardData data)
	{
		Init(uniqueId, idposition, who, row, data);
	}

	public void UpdateCardWithNewData(int idposition, E_CardWho who, E_Row row, CardData data, Material cardBackMaterial, Texture cardImg)
	{
		Init(uniqueId, idposition, who, row, cardBackMaterial, cardImg, data);
	}

	public void UpdateSimulationCardTransformFromWithNewData(int idposition, int skillHeu, E_CardWho who, E_Row row, int health, List<E_AttributeType> attributes, CardData data)
	{
		InitSimulationCardTransformFrom(uniqueId, idposition, skillHeu, who, row, health, attributes, data);
	}


	public void UpdateSimulationCardWithNewData(int idposition, E_CardWho who, E_Row row, CardData data)
	{
		InitSimulationCard(uniqueId, idposition, who, row, data);
	}

    private void OnDestroy()
	{
        
    }
	/// <summary>
	/// Replaces the data with a clone only; the id, position, owner and row stamps and the UI are
	/// not refreshed here.
	/// </summary>
	public void SetNewData(CardData data)
	 {
        _cardData = data.Clone();
    }

    /// <summary>
    /// Returns an independent clone, which lets simulation cards change their data without
    /// affecting this card.
    /// </summary>
    public CardData GetDataCloned()
	{ return _cardData.Clone(); }

	public void ResetCardTransformValues()
	{
		EnableCardVisualRender();
		EnableCollider();
		cardUI.ResetCardTransformValues();
	}

	/// <summary>
	/// Passes the stored hp to CardUI so the health display matches the data after the card comes
	/// back from the graveyard.
	/// </summary>
	public void ResetCardFromCementery(bool simulated = false)
	{
		EnableCardVisualRender();
		EnableCollider();
		cardUI.ResetCardFromCementery(_cardData.hp, simulated);
	}

	public void DisableCard()
	{
        EnableCardVisualRender();
		DisableAllAttributesFX();
		cardUI.DisableCard();		
	}

	public void SetRow(E_Row row)
	{
		_cardData.SetRow(row);
	}

	public E_Row GetRow()
	{
		return _cardData.currentRow;
	}

	public E_Row GetRowPlacement()
	{
		return _cardData.placementRow;
	}

	public void SetWho(E_CardWho who)
	{
		_cardData.SetCardWho(who);
	}

	/// <summary>
	/// RIVAL becomes LOCAL; any other owner value becomes RIVAL.
	/// </summary>
	public void InvertWho()
	{
		E_CardWho pos = _cardData.who;
		SetWho(pos == E_CardWho.RIVAL ? E_CardWho.LOCAL:E_CardWho.RIVAL);
	}

	public int GetPositionID()
	{
		return this._cardData.positionId;
	}

    public void SetPositionID(int newposid)
    { _cardData.SetPositionId(newposid);}

	public Vector3 GetInitialPosition()
	{
		return cardUI.GetInitialPosition();
	}

	public Vector3 GetCurrentPosition()
	{
		return cardUI.GetCurrentPosition();
	}
    public Vector3 GetCurrentMovementPosition()
    {
        return cardUI.GetCurrentMovementPosition();
    }
    public void SetCurrentMovementPosition(Vector3 pos)
    {
        cardUI.SetCurrentMovementPosition(pos);
    }

    public void SetInitialPosition(Vector3 newpos)
	{
		cardUI.SetInitialPosition(newpos);
	}

	public Vector3 GetCurrentLocalPosition()
	{
		return cardUI.GetCurrentLocalPosition();

	}

	public void SetPosition(Vector3 position)
	{
		cardUI.SetPosition(position);
	}

	public void SetLocalPosition(Vector3 position)
	{
		cardUI.SetLocalPosition(position);
	}

	public void SetBackToInitPosition()
	{
		cardUI.SetBackToInitPosition();
	}

	public void SetBackToInitPositionHero()
	{
		cardUI.SetBackToInitPositionHero();
	}

	public void SetBackToPositionZero()
	{
		cardUI.SetBackToPosZero();
	}

	public void DisableCardVisualRender()
	{
		cardUI.DisableCardVisualRender();
	}

	public void EnableCardVisualRender()
	{
		cardUI.EnableCardVisualRender();
	}

	public void SetCardOwner(E_CardWho who)
	{
		cardUI.SetCardOwner(who);
	}

	public bool GetIsShaking()
	{
		return cardUI.GetIsShaking();
	}

	/// <summary>
	/// Compares the card type with the argument, which defaults to UNIT.
	/// </summary>
	public bool CheckIfUnitOrType(E_CardType type = E_CardType.UNIT)
	{
		if(_cardData.cardType == type)
		{ return true; }
		return false; 
	}

	public bool CheckIsSpell()
	{
		return _cardData.cardType == E_CardType.SPELL ? true:false;
	}

	public bool CheckIsHero()
	{
		return _cardData.cardType == E_CardType.HERO ? true : false;
	}

	public Transform GetTransform()
	{
		return cardUI.GetTransform();
	}

    public MeshRenderer GetMeshGlow()
    { return cardUI.GetMeshGlow(); }

    public MeshRenderer GetShieldMesh()
	{ return cardUI.GetShieldMesh(); }

    public void ShowCardBack(bool _value)
    {
        cardUI.ShowCardBack(_value);
    }

	public void SetParent(Transform tr)
	{
		cardUI.SetParent(tr);
	}

	public void Unparent()
	{
		cardUI.Unparent();
	}

	public void DisableCollider()
	{
		_collider.enabled = false;
	}

	public void EnableCollider()
	{
        _collider.enabled = true;
	}

	/// <summary>
	/// Returns the data's attribute list itself, the same list that AddAttribute and
	/// RemoveAttribute change, so edits by the caller affect the card.
	/// </summary>
	public List<E_AttributeType> GetCardAttributes()
	{
		return _cardData.cardAttributes;
	}

	public void ShowCardSelected()
	{
		cardUI.ShowCardSelected();
	}

	public void HideCardSelected()
	{
		cardUI.HideCardSelected();
	}

	public void RotateCardBack()
	{
		ShowCardBack(false);
	}

	public List<E_CardSubType> GetCardSubTypes()
	{ return _cardData.subTypes; }


	public E_CardType GetCardType()
	{
		return _cardData.cardType;
	}

	public E_CardFaction GetCardFaction()
	{
		return _cardData.faction;
	}

	public E_RarityCardType GetCardRarity()
	{
		return _cardData.rarity;
	}

	public string GetId()
	{
		return _cardData.id;
	}

	public BoxCollider GetDragCollider()
	{
		return colliderForDrag;
	}

	/// <summary>
	/// Scales the drag collider's transform up to the larger box; DisableColliderForDrag shrinks it
	/// back, and both do nothing when no collider is assigned.
	/// </summary>
	public void EnableColliderForDrag()
	{
		if (colliderForDrag == null)
			return;
		colliderForDrag.transform.localScale = new Vector3(1.1f, 2f, 12f);
	}

	public void DisableColliderForDrag()
	{
		if (colliderForDrag == null)
			return;
		colliderForDrag.transform.localScale = new Vector3(1.1f, 0.1f, 1.5f);
	}

	/// <summary>
	/// Deactivates the whole drag collider object while the card is shown as a target;
	/// ActiveColliderForDrag turns it back on.
	/// </summary>
	private void HideColliderForDrag()
	{
		if (colliderForDrag == null)
			return;

		colliderForDrag.gameObject.SetActive(false);
	}

	private void ActiveColliderForDrag()
	{
		if (colliderForDrag == null)
			return;

		colliderForDrag.gameObject.SetActive(true);
	}

    /// <summary>
    /// Finds the row that the card's battlecry skills act on; skills that report affected rows
    /// replace rows as the loop goes on, so the last such skill wins, and a later skill with an
    /// empty list clears it.
    /// </summary>
    public E_Row GetSkillAffectedRow()
    {
        E_Row assignRow = E_Row.NONE;
        List<E_Row> rows = new List<E_Row>();
        for (int i = 0; i < skills.Count; i++)
        {
            // Only battlecry skills are checked; the cast in each branch relies on the skill type
            // value matching the concrete class.
            if(skills[i].GetSkillTriggerType() == E_SkillTriggerType.BATTLECRY)
            {
                if (skills[i].GetSkillType() == E_SkillType.POWER_AREA || skills[i].GetSkillType() == E_SkillType.POWER_TARGET || skills[i].GetSkillType() == E_SkillType.POWER_FOR_EACH_UNIT)
                {
                    PowerSkill power = (PowerSkill)skills[i];
                    rows = power.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.REPOSITION_AREA || skills[i].GetSkillType() == E_SkillType.REPOSITION_TARGET)
                {
                    RepositionSkill repos = (RepositionSkill)skills[i];
                    rows = repos.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.SPAWN_CARD)
                {
                    SpawnCardSkill card = (SpawnCardSkill)skills[i];
                    rows = card.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.SPAWN_CARD_FROM_BOTH_DECKS)
                {
                    SpawnCardFromBothDecksSkill card = (SpawnCardFromBothDecksSkill)skills[i];
                    rows = card.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.TRANSFORM_FROM_RANDOM)
                {
                    TransformFromRandomTargetCardSkill tr = (TransformFromRandomTargetCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.TRANSFORM_FROM_TARGET)
                {
                    TransformFromTargetCardSkill tr = (TransformFromTargetCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.TRANSFORM_RANDOM)
                {
                    TransformRandomIntoCardSkill tr = (TransformRandomIntoCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.TRANSFORM_SINGLE_TARGET)
                {
                    TransformTargetIntoCardSkill tr = (TransformTargetIntoCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.CLONE_RANDOM)
                {
                    CloneRandomCardSkill tr = (CloneRandomCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.CLONE_SINGLE_TARGET)
                {
                    CloneTargetCardSkill tr = (CloneTargetCardSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.ATTRIBUTE_AREA || skills[i].GetSkillType() == E_SkillType.ATTRIBUTE_TARGET)
                {
                    AttributeSkill tr = (AttributeSkill)skills[i];
                    rows = tr.GetAffectedRows();
                }
                else
                if (skills[i].GetSkillType() == E_SkillType.OVERKILL)
                {
                    // OVERKILL selects the owner's own field, but it is used only when no other
                    // battlecry skill leaves a non-empty rows list.
                    assignRow = E_Row.LOCAL_FIELD;

                    if(who == E_CardWho.RIVAL)
                    {
                        assignRow = E_Row.RIVAL_FIELD;
                    }
                }
            }

        }
        // The first reported row takes precedence over the OVERKILL choice; for example, a
        // POWER_AREA skill reporting RIVAL_FIELD then LOCAL_FIELD returns RIVAL_FIELD, and with no
        // matching skills the result stays NONE.
        if(rows.Count > 0)
        {
            assignRow = rows[0];
        }

        return assignRow;
    }

	/// <summary>
	/// Reports whether a skill with the given trigger can fire now; the result stays true once any
	/// matching skill enables it.
	/// </summary>
	public bool CheckIfTriggerIsEnabled(E_SkillTriggerType trigger)
	{
		bool enabled = false;
		for (int i = 0; i < _cardData.skills.Count; i++)
		{
			if (_cardData.skills[i].GetSkillTriggerType() == trigger)
			{
				switch (_cardData.skills[i].GetSkillTriggerType())
				{
					// A deathrattle counts only once hp has reached 0 or below; turn begin and
					// turn end are always active when present, and any other trigger returns
					// false.
					case E_SkillTriggerType.DEATHRATLE:
						if (_cardData.hp <= 0)
						{ enabled = true; }
						break;
					case E_SkillTriggerType.TURN_BEGIN:
						enabled = true;
						break;
					case E_SkillTriggerType.TURN_END:
						enabled = true;
						break;
					default:
						break;
				}
			}
		}
		
		return enabled;
	}

	public bool CheckForTrigger(E_SkillTriggerType trigger)
	{
		bool hasTrigger = false;
		for (int i = 0; i < _cardData.skills.Count; i++)
		{
			if (_cardData.skills[i].GetSkillTriggerType() == trigger)
			{
                hasTrigger = true;
				break;
			}
		}
		return hasTrigger;
	}

    /// <summary>
    /// True on the first battlecry skill that implements ITargeteable, meaning playing the card
    /// needs a chosen target.
    /// </summary>
    public bool CheckForTargetSkills()
    {
        bool hasTrigger = false;
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].GetSkillTriggerType() == E_SkillTriggerType.BATTLECRY)
            {
                ITargeteable target = skills[i] as ITargeteable;
                if (target != null)
                {
                    hasTrigger = true;
                    break;
                }
            }
        }
        return hasTrigger;
    }

    /// <summary>
    /// Counts reposition and spawn battlecries as draw skills; every other skill type, or a trigger
    /// other than battlecry, is ignored.
    /// </summary>
    public bool CheckHasDrawSkills()
    {
        bool hasDrawSkill = false;

        if(skills.Count > 0)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i].GetSkillTriggerType() == E_SkillTriggerType.BATTLECRY)
                {
                    if((skills[i].GetSkillType() == E_SkillType.REPOSITION_AREA || skills[i].GetSkillType() == E_SkillType.REPOSITION_TARGET || skills[i].GetSkillType() == E_SkillType.SPAWN_CARD || skills[i].GetSkillType() == E_SkillType.SPAWN_CARD_FROM_BOTH_DECKS))
                    {
                        hasDrawSkill = true;
                        break;
                    }
                }
            }
        }

        return hasDrawSkill;
    }

	public int GetHPBase()
	{ return _cardData.hpBase; }

	public int GetHP()
	{ return _cardData.hp; }

	/// <summary>
	/// Applies an hp change to the data only, with no callbacks or effects; a divine shield absorbs
	/// the whole of any negative change and is removed without effects, a drop below 0 is clamped
	/// to 0, and zero changes nothing.
	/// </summary>
	public void SimulateSetHP(int hp)
	{
		if (hp < 0)
		{
			if (!_cardData.cardAttributes.Contains(E_AttributeType.DIVINE_SHIELD))
			{
				this._cardData.AddToHp(hp);
				if (_cardData.hp < 0)
				{ _cardData.SetHp(0); }
			}
			else
			{ RemoveAttribute(E_AttributeType.DIVINE_SHIELD, false); }
		}
		else if (hp > 0)
		{
			this._cardData.AddToHp(hp);
		}
	}

	/// <summary>
	/// Applies an hp change, where the sign decides damage or healing, and always ends by calling
	/// the completion action stored in onCompleteCardDead, either at once or after the death
	/// animation.
	/// </summary>
	public void SetHP(System.Action oncompleteCardDead, int hp, string FXname = "")
	{
		onCompleteCardDead = oncompleteCardDead;
        bool hpModified = false;
		// Damage on a shielded card only removes the shield with its visual effect; hpModified
		// stays false, so the hp is left unchanged and the completion runs at once.
		if (hp < 0)
		{
			if (_cardData.cardAttributes.Contains(E_AttributeType.DIVINE_SHIELD))
			{ RemoveAttribute(E_AttributeType.DIVINE_SHIELD, true); }
			else
			{ hpModified = true; }
		}
		else if (hp > 0)
		{ hpModified = true; }

		// A card already at 0 hp ignores further changes, which stops a second death from being
		// processed.
		if (hpModified && GetHP() > 0)
		{
            this._cardData.AddToHp(hp);
			// Example: hp 3 with a change of -5 leaves -2, which is stored as 0 before the death
			// handling below.
			if (_cardData.hp <= 0)
			{
				_cardData.SetHp(0);
				// Without a deathrattle the card starts its death animation, and the completion
				// runs only when that animation ends; with a deathrattle the owner is notified at
				// once and the completion runs straight away, leaving removal to the trigger
				// handling.
				if (!CheckForTrigger(E_SkillTriggerType.DEATHRATLE))
				{
					RemoveCardOnDeath(OnCompleteAnimationDeadWithoutTriggersCallback);
				}
				else
				{
					if(onKillCardWithTriggers != null)
                        onKillCardWithTriggers(uniqueId);
                    OnCompleteCardDeadCallback();
				}
			}
			else
			{
                OnCompleteCardHPModifiedCallback();
			}
			// The UI receives the change amount and the current attributes after the death branch
			// has started, so the health text update runs even for a card that is dying.
			this.cardUI.SetHP(hp, _cardData.cardAttributes ,FXname);
		}
		else
		{
            // Reached for zero changes, absorbed damage and cards at 0 hp, so the caller's
            // continuation still runs.
            OnCompleteCardHPModifiedCallback();
		}
	}

	/// <summary>
	/// Runs when the death animation of a card without a deathrattle ends: it notifies by id and by
	/// controller, then detaches dissolve listeners and UI delegates before running the one-shot
	/// completion.
	/// </summary>
	private void OnCompleteAnimationDeadWithoutTriggersCallback()
	{
		if(onRemoveCard != null)
			onRemoveCard(uniqueId);
		
		if (onCardRemovedFromTable != null)
        {
		    onCardRemovedFromTable(this);
        }
		RemoveDissolveCallbacks();
		cardUI.RemoveDelegates();
        if (onCompleteCardDead != null)
        {
            onCompleteCardDead();
            onCompleteCardDead = null;
        }
    }

    private void OnCompleteCardHPModifiedCallback()
    {
        if (onCompleteCardDead != null)
        {
            onCompleteCardDead();
            onCompleteCardDead = null;
        }
    }

    private void OnCompleteCardDeadCallback()
    {
        if (onCompleteCardDead != null)
        {
            onCompleteCardDead();
            onCompleteCardDead = null;
        }
    }

    /// <summary>
    /// Simulation death: hp goes to 0 and attributes are cleared with no effects or callbacks.
    /// </summary>
    public void SimulateKill()
	{
		_cardData.SetHp(0);
		_cardData.cardAttributes.Clear();
	}

	/// <summary>
	/// Notifies the owner through the trigger-aware kill callback and plays the UI kill effect; the
	/// stored hp is not changed here, and a card at 0 hp is ignored.
	/// </summary>
	public void Kill(string FXname = "")
	{
        if (GetHP() > 0)
        {
            if(onKillCardWithTriggers != null)
                onKillCardWithTriggers(uniqueId);
            cardUI.Kill(FXname);			
		}
	}

	public void healthTextShow(bool act)
	{
		cardUI.healthTextShow(act);
	}

	public bool CheckIfTargetIsEnabled()
	{ return _activeAsPossibleTarget; }

	/// <summary>
	/// Stores the handler that OnMouseDown will call and hides the drag collider object while the
	/// card can be picked.
	/// </summary>
	public void ShowAsPossibleTarget(System.Action<CardController> ontouchedTarget)
	{
		onTouchedAsTarget = ontouchedTarget;
		this._activeAsPossibleTarget = true;
        cardUI.ShowAsPossibleTarget();
		HideColliderForDrag();
	}

	/// <summary>
	/// Only acts when the card is currently a target, so repeated calls are harmless; it restores
	/// the drag collider at its expanded size.
	/// </summary>
	public void HideAsPossibleTarget()
	{
		if (_activeAsPossibleTarget)
		{
			cardUI.HideAsPossibleTarget();
			this._activeAsPossibleTarget = false;
			ActiveColliderForDrag();
			EnableColliderForDrag();
		}
	}

	/// <summary>
	/// Unity calls this on a click on the card's collider; the target state is cleared before the
	/// handler runs, so the handler can mark the card as a target again.
	/// </summary>
	void OnMouseDown()
	{
		if (_activeAsPossibleTarget)
		{
			HideAsPossibleTarget();
			if (onTouchedAsTarget != null)
			{
				onTouchedAsTarget(this);
			}
			else
				Debug.LogError("CardUI was tagged as ActiveAsPossibleTarget but has no onTouchedAsTarget Callback" );			
		}
	}

	/// <summary>
	/// Unlike ShowAsPossibleTarget, this keeps whatever onTouchedAsTarget was stored before, so a
	/// click then uses that handler or logs the error below.
	/// </summary>
	public void ShowAsPossibleTargetRival()
	{

		this._activeAsPossibleTarget = true;
		cardUI.ShowAsPossibleTargetRival();
		HideColliderForDrag();
	}

	public void HideAsPossibleTargetRival()
	{
		if (_activeAsPossibleTarget)
		{
			cardUI.HideAsPossibleTargetRival();
			this._activeAsPossibleTarget = false;
			ActiveColliderForDrag();
			EnableColliderForDrag();
		}
	}

	public void RemoveCardFromRow()
	{
		if(onRemoveCardFromSystem != null)
			onRemoveCardFromSystem(uniqueId);
	}

	/// <summary>
	/// Starts the death removal only if the UI object is active in the hierarchy; otherwise nothing
	/// happens and oncompleteDeathAnimations is never called.
	/// </summary>
	public void RemoveCardFromBoard(System.Action oncompleteDeathAnimations = null)
	{
		if(cardUI.gameObject.activeInHierarchy == true)
		{
			this.onCompleteDeathAnimations = oncompleteDeathAnimations;
			cardUI.RemoveCardOnDeath(OnCardRemovedFromBoardCallback);
			RemoveAllAttributes();
		}
	}

	/// <summary>
	/// When the board-removal animation ends: raises the kill callback by id, the table removal
	/// with this controller, then the one-shot completion, and detaches the UI delegates last.
	/// </summary>
	private void OnCardRemovedFromBoardCallback()
	{
		if(onKillCard != null)
			onKillCard(uniqueId);
		
		if (onCardRemovedFromTable != null)
			onCardRemovedFromTable(this);
		RemoveDissolveCallbacks();
		if (onCompleteDeathAnimations != null)
		{
			onCompleteDeathAnimations();
			onCompleteDeathAnimations = null;
		}
		cardUI.RemoveDelegates();
	}

	/// <summary>
	/// Same as RemoveCardFromBoard, but completion goes through RemoveCardFromRow, so the id
	/// reaches onRemoveCardFromSystem instead of onKillCard.
	/// </summary>
	public void RemoveCardToPlayDeathAnimations(System.Action oncompleteDeathAnimations = null)
	{
		if(cardUI.gameObject.activeInHierarchy == true)
		{
			onCompleteDeathAnimations = oncompleteDeathAnimations;
			cardUI.RemoveCardOnDeath(OnAllDeathAnimationsCompletedCallback);
			RemoveAllAttributes();
		}
	}

	private void OnAllDeathAnimationsCompletedCallback()
	{
		RemoveCardFromRow();
		if (onCardRemovedFromTable != null)
			onCardRemovedFromTable(this);
		RemoveDissolveCallbacks();
		if (onCompleteDeathAnimations != null)
		{
			onCompleteDeathAnimations();
			onCompleteDeathAnimations = null;
		}
		cardUI.RemoveDelegates();
	}

	/// <summary>
	/// Used for death without a deathrattle; its completion only runs the stored action, and the
	/// notifications happen in the action passed by SetHP.
	/// </summary>
	private void RemoveCardOnDeath(System.Action oncompleteDeathAnimations = null)
	{
		if (cardUI.gameObject.activeInHierarchy == true)
		{
			onCompleteDeathAnimations = oncompleteDeathAnimations;
			cardUI.RemoveCardOnDeath(RemoveCardOnDeathCompleted);
			RemoveAllAttributes();
		}
	}

    /// <summary>
    /// Runs the stored action once and clears it, so a repeated UI callback has no effect.
    /// </summary>
    private void RemoveCardOnDeathCompleted()
    {
		if (onCompleteDeathAnimations != null)
		{
			onCompleteDeathAnimations();
			onCompleteDeathAnimations = null;
		}
	}

    /// <summary>
    /// Registered with CardUI as its death-animation delegate in Init; it notifies only by
    /// controller, not by id.
    /// </summary>
    private void DeathAnimationCompletedCallback()
	{
        if (onCardRemovedFromTable != null)
			onCardRemovedFromTable(this);
		RemoveDissolveCallbacks();

		if (onCompleteDeathAnimations != null)
		{
			onCompleteDeathAnimations();
			onCompleteDeathAnimations = null;
		}
		cardUI.RemoveDelegates();
	}

	/// <summary>
	/// Clears the dissolve-finished listeners on this object and its children so that finished
	/// dissolves cannot call back into a removed card.
	/// </summary>
	private void RemoveDissolveCallbacks()
	{
		Transform[] childs = GetComponentsInChildren<Transform>();
		foreach(Transform tr in childs)
		{
			BeautifulDissolves.Dissolve dissolve = tr.GetComponentInChildren<BeautifulDissolves.Dissolve>();
			if(dissolve != null)
			{
                dissolve.OnDissolveFinish.RemoveAllListeners();
			}
		}
	}

	private void OnAnimationEndedCallback()
	{
		if(onAnimationEnd != null)
			onAnimationEnd();
	}

	public void setDissolve(float dissolveAmount)
	{
		cardUI.setDissolve(dissolveAmount);
	}

	public void Dissolve(float time, float speed, float percentage, System.Action onFinished)
	{
        cardUI.Dissolve(time, speed, percentage, onFinished);
	}

	public void ReverseDissolve(float time, float speed, float percentage, System.Action onFinished)
	{
        cardUI.ReverseDissolve(time, speed, percentage, onFinished);
    }

    /// <summary>
    /// Scores the card as its hp clamped at 0, plus the skill heuristic, plus a weight for each
    /// attribute; for example, hp -1 with a skill value of 2 and no attributes scores 0 + 2 = 2.
    /// </summary>
    public int GetCurrentCardHeuristic()
	{
		int actualHeuristic = _cardData.hp;
		if (actualHeuristic < 0)
		{ actualHeuristic = 0; }

		int skillHeu = GetSkillHeuristic();
		int attributeHeu = 0;

		for (int i = 0; i < _cardData.cardAttributes.Count; i++)
		{
			// Each attribute's weight is looked up in the AI constant table, so duplicate entries
			// would count twice.
			attributeHeu += GameConstants.AI.kAttributesHeuristic[_cardData.cardAttributes[i]];
		}

		return actualHeuristic + skillHeu + attributeHeu;
	}

	public int GetSkillHeuristic()
	{ return this._cardData.skillHeu; }

    public void PlayCardDropFX()
    {
        cardUI.PlayCardDropFX();
    }

    public void PlaySoundDrop()
    {
        cardUI.PlaySoundDrop();
    }

    public void PlaySoundFlip()
    {
        cardUI.PlaySoundFlip();
    }

    public void PlaySoundAttack()
    {
        cardUI.PlaySoundAttack();
    }

    public void PlaySoundDissolveUp()
    {
        cardUI.PlaySoundDissolveUp();
    }

    public void PlaySoundDissolveDown()
    {
        cardUI.PlaySoundDissolveDown();
    }

    /// <summary>
    /// Removes one occurrence; withVisualFX false leaves the effect as shown, and simulation cards
    /// skip the effect either way.
    /// </summary>
    public void RemoveAttribute(E_AttributeType attr, bool withVisualFX = true)
	{
		_cardData.cardAttributes.Remove(attr);
		if (withVisualFX)
		{ DisableAttributeFX(attr); }
	}

	/// <summary>
	/// Effects must be turned off before the list is cleared, because DisableAllAttributesFX walks
	/// that same list and would find nothing afterwards.
	/// </summary>
	public void RemoveAllAttributes(bool withVisualFX = true)
	{
        if (withVisualFX)
		{ DisableAllAttributesFX(); }
		_cardData.cardAttributes.Clear();
	}

	public void DisableAllAttributesFX()
	{
		foreach (E_AttributeType attr in _cardData.cardAttributes)
		{
			DisableAttributeFX(attr);
		}
	}

	/// <summary>
	/// Simulation copies return here, so their attribute changes never reach the UI.
	/// </summary>
	public void DisableAttributeFX(E_AttributeType attr)
	{
        if (this._isIA)
			return;

		cardUI.DisableAttributeFX(attr);
	}

	public void ActiveAllAttributesFX()
	{
		foreach (E_AttributeType attr in _cardData.cardAttributes)
		{
			ActivateAttributeFX(attr);
		}
	}

	/// <summary>
	/// Adds an attribute once only; a duplicate is ignored and its effect is not replayed.
	/// </summary>
	public void AddAttribute(E_AttributeType attr, bool withVisualFX = true)
	{
		// Silence strips every existing attribute and its effect, and then falls through, so the
		// card ends up with SILENCE as its only attribute.
		if (attr == E_AttributeType.SILENCE)
		{
			DisableAllAttributesFX();
			_cardData.cardAttributes.Clear();
		}

		if (!_cardData.cardAttributes.Contains(attr))
		{
			_cardData.cardAttributes.Add(attr);
			if (withVisualFX)
			{
				ActivateAttributeFX(attr);
			}
		}
	}

	public List<E_AttributeType> GetActiveAttributes()
	{return _cardData.cardAttributes;}

	/// <summary>
	/// Returns without action on simulation copies, matching DisableAttributeFX.
	/// </summary>
	public void ActivateAttributeFX(E_AttributeType attr)
	{
        if (this._isIA)
			return;
		cardUI.ActivateAttributeFX(attr);
	}

	public void DoShakeCard()
	{
		cardUI.DoShakeCard();
	}

	/// <summary>
	/// Returns the float that CardUI.MoveToAttack returns for the move.
	/// </summary>
	public float MoveToAttack(Vector3 position, DG.Tweening.Ease easetype)
	{
		return cardUI.MoveToAttack(position, easetype);
	}

	public float MoveToFixedTime(Vector3 position, DG.Tweening.Ease easetype)
	{
		return cardUI.MoveToFixedTime(position, easetype);
	}

	public void MoveTo(Vector3 position, float time, float delay, DG.Tweening.Ease easetype, System.Action onStart = null, System.Action onMoveDone = null)
	{
		cardUI.MoveTo(position, time, delay, easetype, onStart, onMoveDone);
	}

	public void MovePlayedUnitToField(Vector3 position, float timesScaleUp, float timeScaleDown, float timeJump, float delay, DG.Tweening.Ease easeType, bool shake, System.Action onComplete = null)
	{
		cardUI.MovePlayedUnitToField(position, timesScaleUp, timeScaleDown, timeJump, delay, easeType, shake, onComplete);
	}

	public void MoveToLocal(Vector3 position, float time, float delay, DG.Tweening.Ease easeType, System.Action onStart = null, System.Action onComplete = null)
	{
		cardUI.MoveToLocal(position, time, delay, easeType, onStart, onComplete);
	}

	public void MoveToLocal(float timeAnimation, Vector3 position, bool withCallbackOnEndAnimation = false, float delay = 0f)
	{
		cardUI.MoveToLocal(timeAnimation, position, withCallbackOnEndAnimation, delay);
	}

	public void DoLocalRotate(Vector3 position, float time, float delay, DG.Tweening.Ease easeType, System.Action onStart = null, System.Action onComplete = null)
	{
		cardUI.DoLocalRotate(position, time, delay, easeType, onStart, onComplete);
	}

	public void DoShakeScale(float duration, float delay)
	{
		cardUI.DoShakeScale(duration, delay);
	}

	public void DoShakeScale(float duration, float delay = 0f, System.Action onComplete = null)
	{
		cardUI.DoShakeScale(duration, delay, onComplete);
	}

	public void DoScale(Vector3 endValue, float duration, float delay = 0f)
	{
		cardUI.DoScale(endValue, duration, delay);
	}
    #endregion
}
