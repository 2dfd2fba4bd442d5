/*
 * Per-instance card state wrapping a CData. It adds an owner, a position id, a unique id and the
 * current row. Most card stats, such as hp, power, skills, subtypes and faction, are read through
 * to the wrapped CData, and the mutators forward to it. Clone goes through the copy constructor,
 * which copies the instance fields and takes _data.Clone() for the card data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class CardData
    {
        [SerializeField]
        private CData _data;
        [SerializeField]
        private int _uniqueId;
        [SerializeField]
        private int _positionId;
        [SerializeField]
        private E_CardWho _who;
        [SerializeField]
        private E_Row _currentRow;

        /// <summary>
        /// Leaves _data null, so every property that reads through to it throws until SetNewData
        /// assigns one.
        /// </summary>
        public CardData(){}
        public CardData(CardData data)
        {
            _uniqueId = data._uniqueId;
            _positionId = data._positionId;
            _who = data._who;
            _currentRow = data._currentRow;
            _data = data._data.Clone();
        }
        /// <summary>
        /// uniqueId stays 0 and the current row keeps the enum's default until SetUniqueId and
        /// SetRow are called. The CData passed in is stored by reference.
        /// </summary>
        public CardData(E_CardWho who, int positionid, CData data)
        {
            _who = who;
            _positionId = positionid;
            _data = data;
        }
        public int uniqueId {get{return _uniqueId;}}
        public string id {get{ return _data.id;}}
        public List<E_CardSubType> subTypes {get{return _data.subTypes;}}
        public List<BaseSkill> skills {get{return _data.skills;}}
        public int hp {get{return _data.hp;}}
        public int hpBase {get{return _data.hpBase;}}
        public int slotCost {get{return _data.slotCost;}}
        public int skillHeu {get{return _data.skillHeu;}}
        public E_CardFaction faction {get{return _data.faction;}}
        public E_CardType cardType{get{return _data.cardType;}}
        public List<E_AttributeType> cardAttributes{ get { return _data.cardAttributes;}}
        public int pow {get{return _data.pow;}}
        public E_Row placementRow{get{return _data.placementRow;}}
        /// <summary>
        /// currentRow is where the card sits now and is kept in this object, while placementRow
        /// comes from the card data. GetRow returns the same field.
        /// </summary>
        public E_Row currentRow{get{return _currentRow;}}
        public int positionId {get{return _positionId;}}
        public E_CardWho who{get{return _who;}}
        public E_RarityCardType rarity{get{return _data.rarity;}}
        public CData data { get { return _data; } }
        /// <summary>
        /// Only forwards to CData.Destroy; the instance fields are left as they are.
        /// </summary>
        public void Destroy()
        {
            _data.Destroy();
        }

        public CardData Clone()
        {
            return new CardData(this);
        }

        public void AddSkills(List<BaseSkill> newskills)
        {
            _data.AddSkills(newskills);            
        }

        public void ClearSkills()
        {
            _data.ClearSkills();     
        }

        public void SetUniqueId(int value)
        {
            _uniqueId = value;
        }

        public void SetPositionId(int value)
        {
            _positionId = value;
        }

        public void SetHeuristicSimulated(int value)
        {     
            _data.SetHeuristicSimulated(value);   
        }

        public void SetCardWho(E_CardWho who)
        {
           _who = who;
        }

        public void SetRow(E_Row row)
        {
           _currentRow = row;
        }

        public void SetHp(int _newValue)
        {
            _data.SetHp(_newValue);
        }

        public void AddToHp(int _newValue)
        {
            _data.AddToHp(_newValue);
        }
 
        public void SetSubTypes(List<E_CardSubType> newSubTypes)
        {
            _data.SetSubTypes(newSubTypes);            
        }

        /// <summary>
        /// Replaces the wrapped data reference while keeping the owner, ids and row.
        /// </summary>
        public void SetNewData(CData data)
        {
            _data = data;
        }

        public E_Row GetRow()
        {
            return _currentRow;
        }
    }
}
