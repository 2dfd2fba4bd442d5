/*
 * Holds one card's game values (id, power, current and base hit points, slot cost, skill
 * heuristic, faction, type, row, rarity, subtypes, skills and attributes) and makes copies of
 * them. Both non-default constructors call Clone on each skill, so a new instance never holds its
 * source's skill objects. The list properties return the live backing lists. After construction,
 * hit points change only through SetHp and AddToHp, while hpBase keeps its constructed value.
 */
using System;
using System.Collections.Generic;
using obsaren.API;
using UnityEngine;
using MiniJSONReader.MiniJSON;


/// <summary>
/// Serializable together with SerializeField on the private fields lets Unity serialize this state
/// while the public surface stays read-only properties plus the setters below.
/// </summary>
[System.Serializable]
public class CData
{

	[SerializeField]
	private string					_id;

	[SerializeField]
	private int						_pow;

	[SerializeField]
	private int						_hp;

    /// <summary>
    /// Set to the starting hit points by each non-default constructor and never written afterwards,
    /// so it stays fixed while _hp moves.
    /// </summary>
    [SerializeField]
    private int						_hpBase;

    [SerializeField]
    private int _slotCost;

    [SerializeField]
    private int _skillHeu;

	[SerializeField]
	private E_CardFaction			_faction;

	[SerializeField]
	private E_CardType				_cardType;
	
	[SerializeField]
	private E_Row		            _placementRow;

	[SerializeField]
	private E_RarityCardType		_rarity;

	[SerializeField]
	private List<E_CardSubType>		_subTypes = new List<E_CardSubType>();

	[SerializeField]
	private List<BaseSkill>			_skills = new List<BaseSkill>();

	[SerializeField]
	private List<E_AttributeType>	_cardAttributtes = new List<E_AttributeType>();

	public					CData()
							{
							}

							// Cloning Card
							public CData(CData data)
							{
								// Every list is rebuilt here: subtypes and attributes go into new
								// lists, and skills are cloned entry by entry, so clearing the
								// copy's lists leaves the source's lists untouched.
								_id = data._id;
								_subTypes = new List<E_CardSubType>(data._subTypes);												
								_skills = new List<BaseSkill>();
								for (int i = 0; i < data._skills.Count; i++)
								{
									BaseSkill newSkill = data._skills[i].Clone();
                                    _skills.Add(newSkill);

								}										
                                _pow = data._pow;
								_hp = data._hp;
                                _hpBase = data._hp;
                                _slotCost = data._slotCost;
                                _skillHeu = data._skillHeu;

								_faction = data._faction;
								_cardType = data._cardType;
                                _placementRow = data._placementRow;
								_cardAttributtes = new List<E_AttributeType>(data._cardAttributtes);
                                _rarity = data._rarity;

							}

							// Initialize Card
							public CData(string id, List<E_CardSubType> types, List<BaseSkill> skills, List<E_AttributeType> attributes, E_CardFaction faction,E_CardType cardType,E_Row placementrow,E_RarityCardType rarity,int skillHeu,int pow, int hp	,int slotcost)
							{
								// Only the subtype list is stored as passed. Skills are cloned one
								// by one and attributes are copied into a new list, so the caller
								// shares the subtype list but not the other two. hp and hpBase
								// both start at the hp argument.
								_id = id;
								_subTypes = types;
                                _pow = pow;
                                _skills = new List<BaseSkill>();
                                for (int i = 0; i < skills.Count; i++)
                                {
                                    BaseSkill newSkill = skills[i].Clone();
                                    _skills.Add(newSkill);
                                    
                                }
				
                                _faction = faction;
                                _placementRow = placementrow;
                                _hp = hp;
                                _hpBase = hp;
                                _slotCost = slotcost;
                                _cardType = cardType;
                                _skillHeu = skillHeu;
                                _rarity = rarity;
                                _cardAttributtes = new List<E_AttributeType>(attributes);

							}


	public string			id { get { return _id; } }

	/// <summary>
	/// These properties hand out the backing lists themselves, so Add or Clear through them changes
	/// this card.
	/// </summary>
	public List<E_CardSubType> subTypes { get { return _subTypes; } }

	public List<BaseSkill>	skills { get { return _skills; } }
    public int hp { get { return _hp; } }
    public int hpBase { get { return _hpBase; } }
    public int slotCost { get { return _slotCost; } }
    public int skillHeu { get { return _skillHeu; } }
    public E_CardFaction faction { get { return _faction; } }
    public E_CardType cardType { get { return _cardType; } }

    public List<E_AttributeType> cardAttributes { get { return _cardAttributtes; } }

    public int pow { get { return _pow; } }

	public E_Row placementRow { get { return _placementRow; } }

	public E_RarityCardType rarity { get { return _rarity; } }

    /// <summary>
    /// Empties the lists in place. The cleared subtype list can be the one a caller passed to the
    /// initializing constructor or to SetSubTypes.
    /// </summary>
    public void Destroy()
    {
        _skills.Clear();
        cardAttributes.Clear();
        subTypes.Clear();
    }

    public CData Clone()
    {
        CData clone = new CData(this);
        return clone;
    }

    /// <summary>
    /// Mixes slot cost, subtype count, power and hp with the multipliers 2, 5, 7 and 11; id and the
    /// enum fields are left out. Example: slots 2, one subtype, pow 3, hp 4 gives 2, then 2*5+1=11,
    /// then 11*7+3=80, then 80*11+4=884. Because hp is included, the value changes after SetHp or
    /// AddToHp.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 0;
        hashCode = (hashCode * 2) + _slotCost;
        hashCode = (hashCode * 5) + _subTypes.Count;
        hashCode = (hashCode * 7) + _pow;
        hashCode = (hashCode * 11) + _hp;
        return hashCode;
    }

    /// <summary>
    /// Replaces the skill list with a new list of the same references; unlike the constructors it
    /// does not clone, so the card shares those skill objects with the caller.
    /// </summary>
    public void AddSkills(List<BaseSkill> newskills)
    {
        _skills = new List<BaseSkill>(newskills);
    }

    public void ClearSkills()
    {
       
            _skills.Clear();
       
    }

    public void SetHp(int _newValue)
    {
        _hp = _newValue;
    }

    /// <summary>
    /// Adds a signed delta, so a negative value lowers hp, and no bound is applied; the value
    /// before and after is passed to LogGenerator.Log.
    /// </summary>
    public void AddToHp(int _newValue)
    {
        LogGenerator.Log("AddToHp " + _hp.ToString() + " and value is " + _newValue.ToString());

        _hp += _newValue;

        LogGenerator.Log("AddToHp after " + _hp.ToString());
    }

    public void SetHeuristicSimulated(int value)
    {
        _skillHeu = value;
    }

    /// <summary>
    /// Stores the given list itself, so later edits by the caller show up on this card.
    /// </summary>
    public void SetSubTypes(List<E_CardSubType> newSubTypes)
    {
        _subTypes = newSubTypes;
    }
}
