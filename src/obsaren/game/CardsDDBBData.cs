/*
 * Loads the card catalogue from the backend as JSON and turns each entry into a string-level
 * record holding typed skill objects. It then builds game cards and lookup tables of localized
 * names from those records. Init is the entry point: it clears all previous state, runs
 * ParseDataFromJson to fill the records and deck limits, then GenerateCards, and only then reports
 * success. The record list, _allCards and the three dictionaries are the shared state every later
 * query reads. Lookups scan _allCards linearly and return clones, while GetCardDDBBStructure
 * returns the stored record itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using obsaren.API;
using UnityEngine;
using MiniJSONReader.MiniJSON;


namespace obsaren.game {
	/// <summary>
	/// Intermediate holder for one JSON skill entry: type and trigger parsed into enums, the effect
	/// name, and the raw SpecificData table whose keys depend on the skill type.
	/// </summary>
	[System.Serializable]
	public class SkillsDDBB {
		public E_SkillType Type;
		public E_SkillTriggerType TriggerType;
		public string SkillFXName = string.Empty;
		public Hashtable SpecificData = new Hashtable();
	}

	/// <summary>
	/// One catalogue entry as read from JSON, with enum-like values kept as text; GenerateCards
	/// later parses SubType, FactionEnum, Type and PlacementRow and casts RarityId.
	/// </summary>
	[System.Serializable]
	public class CardsDDBBDataStructure {
		public string Id = string.Empty;
		public string Name = string.Empty;

		/// <summary>
		/// Both faction fields are stored, but only FactionEnum is parsed into the card's faction.
		/// </summary>
		public string FactionId = string.Empty;
		public string FactionEnum = string.Empty;

		public int RarityId = 0;
		public string Rarity = string.Empty;
		public string RarityEnum = string.Empty;

		public string ExpansionEnum = string.Empty;

		public int Pow = 0;
		public int Slots = 0;

		public string Type = string.Empty;
		public string SubType = string.Empty;

		public string PlacementRow = string.Empty;

		public int SkillHeuristic = 0;

		/// <summary>
		/// Skill objects built during parsing; CData clones them when a card is generated, so these
		/// records keep their own instances.
		/// </summary>
		public List<BaseSkill> Skills = new List<BaseSkill>();

		public List<E_AttributeType> Attributes = new List<E_AttributeType>();

		public bool Crafteable;
		public int DustBreak = 0;
		public int DustCreate = 0;
		public int MaxCopiesOnDeck = 0;
        public float ImgVerticalFocus = 0;

		/// <summary>
		/// True only when Type equals the SPELL member name exactly; the string comparison is
		/// case-sensitive.
		/// </summary>
		public bool isMagic(){
			return Type == E_CardType.SPELL.ToString();
		}

		public bool isPlayer(){
			return Type == E_CardType.UNIT.ToString();
		}

		/// <summary>
		/// Returns -1 for cards that are not craftable instead of the stored DustCreate value.
		/// </summary>
		public int getDustCreate(){
			if (Crafteable){
				return DustCreate;
			}
			return -1;
		}
    }

    [System.Serializable]
    public class CardsDDBB
    {
        /// <summary>
        /// Overwritten by the top-level JSON values at the end of each parse that finds cards.
        /// </summary>
        public int DeckMinCards = 0;
        public int DeckMaxCards = 0;
        public int DeckMaxSlots = 0;

        /// <summary>
        /// Records in JSON order; GenerateCards and UpdateTranslations walk it by index.
        /// </summary>
        private List<CardsDDBBDataStructure> _cardsFromDDBB = new List<CardsDDBBDataStructure>();
        /// <summary>
        /// Keyed by card id. Dictionary.Add throws on a repeated key, so card Ids in the data must
        /// be distinct.
        /// </summary>
        public Dictionary<string, CardData> cards = new Dictionary<string, CardData>();
        /// <summary>
        /// Localized names keyed by card id, from the "Cards/" + Id term; cardsSkillsName below
        /// holds the "CardsSkills/" + Id term.
        /// </summary>
        public Dictionary<string, string> cardsName = new Dictionary<string, string>();
        public Dictionary<string, string> cardsSkillsName = new Dictionary<string, string>();

        private List<CardData> _allCards = new List<CardData>();
        /// <summary>
        /// ReadOnlyCollection wraps the live list, so an instance obtained earlier shows the
        /// catalogue rebuilt by a later Init.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<CardData> allCards { get { return _allCards.AsReadOnly(); } }

        private List<string> skillClassesNames;

        public System.Collections.ObjectModel.ReadOnlyCollection<CardsDDBBDataStructure> cardsDDBB { get { return _cardsFromDDBB.AsReadOnly(); } }

        public void Init(Action onComplete, Action onError)
        {
            // The backend answers through one of two callbacks; both failure paths end in onError,
            // and onComplete runs only after cards are generated.
            BackEndManager.Instance.GetCards((String response) =>
            {
                // clean if any previous data
                _cardsFromDDBB.Clear();
                // Everything is emptied before parsing, so after a failure none of the previous
                // catalogue remains.
                _allCards.Clear(); cards.Clear(); cardsName.Clear(); cardsSkillsName.Clear();

                 // A false result only means the CardsDDBB array was empty; malformed entries
                 // throw from inside the parse instead of returning false.
                 if (ParseDataFromJson(response))
                {
                    GenerateCards();
                    
                    if (onComplete != null)
                        onComplete();
                }
                else
                {
                    if (onError != null)
                        onError();
                }


            }, (bool noInternet) =>
            {
                // The noInternet flag is not inspected; every request failure is reported the same
                // way.
                if (onError != null)
                    onError();
            });
          }

        private bool CheckIfSkillExists(string skillname)
        {
            bool found = false;

            for (int i = 0; i < skillClassesNames.Count; i++)
            {
                if (skillClassesNames[i] == skillname)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        private bool ParseDataFromJson(string jsonFile)
        {
            // The casts below rely on objects decoding to Hashtable, arrays to ArrayList and
            // numbers to double; that is why numbers are read back through ToString and parsed,
            // and why the deck limits are unboxed as double.
            Hashtable root_data = (Hashtable)MiniJSON.jsonDecode(jsonFile);


            // parse CardsDDBB =============================================
            ArrayList cardDDBBList = (ArrayList)root_data["CardsDDBB"];
            // The only failure reported by return value; deck limits keep their old values in this
            // case.
            if (cardDDBBList.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < cardDDBBList.Count; i++)
            {

                // A key missing from the entry makes the Hashtable return null, and the following
                // ToString throws, aborting the whole parse.
                Hashtable data_card = (Hashtable)cardDDBBList[i];

                CardsDDBBDataStructure ddbb_struct = new CardsDDBBDataStructure();
				ddbb_struct.Id = data_card["Id"].ToString();
				ddbb_struct.Name = data_card["Name"].ToString();
				ddbb_struct.FactionId = data_card["FactionId"].ToString();
				ddbb_struct.FactionEnum = data_card["FactionEnum"].ToString();
				// Doubles print like "3", which int.Parse accepts; a fractional value such as 2.5
				// makes int.Parse throw.
				ddbb_struct.RarityId = int.Parse(data_card["RarityId"].ToString());
				ddbb_struct.Rarity = data_card["Rarity"].ToString();
				ddbb_struct.RarityEnum = data_card["RarityEnum"].ToString();
				ddbb_struct.ExpansionEnum = data_card["ExpansionEnum"].ToString();
				ddbb_struct.Pow = int.Parse(data_card["Pow"].ToString());
				ddbb_struct.Slots = int.Parse(data_card["Slots"].ToString());
				ddbb_struct.Type = data_card["Type"].ToString();
				ddbb_struct.SubType = data_card["SubType"].ToString();
				ddbb_struct.PlacementRow = data_card["PlacementRow"].ToString();
                ddbb_struct.SkillHeuristic = int.Parse(data_card["SkillHeuristic"].ToString());

				int isCrafteable = int.Parse(data_card["Crafteable"].ToString());
				// Exactly 1 means craftable; 0 or any other number means not.
				ddbb_struct.Crafteable = (isCrafteable == 1) ? true : false;
				ddbb_struct.DustBreak = int.Parse(data_card["DustBreak"].ToString());
				ddbb_struct.DustCreate = int.Parse(data_card["DustCreate"].ToString());
                ddbb_struct.MaxCopiesOnDeck = int.Parse(data_card["MaxCopiesOnDeck"].ToString());
                ddbb_struct.ImgVerticalFocus = float.Parse(data_card["ImgVerticalFocus"].ToString());

                // parsing Attributes
                ArrayList attributesList = new ArrayList();
                // Each attribute is an object whose Name must match an E_AttributeType member
                // exactly, or Enum.Parse throws.
                attributesList = (ArrayList)data_card["Attributes"];
                for (int j = 0; j < attributesList.Count; j++)
                {
                    Hashtable attributetHastable = (Hashtable)attributesList[j];

                    E_AttributeType attribute = (E_AttributeType)Enum.Parse(typeof(E_AttributeType), attributetHastable["Name"].ToString());
                    ddbb_struct.Attributes.Add(attribute);
                }

                // parsing skills List
                ArrayList skillslist = new ArrayList();
                skillslist = (ArrayList)data_card["Skills"];
                // Each skill is dispatched on its Type to one constructor, reading only the
                // SpecificData keys that type needs. A Type matched by no branch is parsed but
                // adds nothing to Skills.
                for (int j = 0; j < skillslist.Count; j++)
                    {
                        Hashtable skillHash = (Hashtable)skillslist[j];

                        SkillsDDBB _skill = new SkillsDDBB();
                        // Enum.Parse throws on an unknown Type or Trigger name, so one bad skill
                        // aborts the parse.
                        _skill.Type = (E_SkillType)Enum.Parse(typeof(E_SkillType), skillHash["Type"].ToString());
                        _skill.TriggerType = (E_SkillTriggerType)Enum.Parse(typeof(E_SkillTriggerType), skillHash["Trigger"].ToString());
                         _skill.SkillFXName = skillHash["FXName"].ToString();
                        _skill.SpecificData = (Hashtable)skillHash["SpecificData"];

                            // In every branch AffectedRows is read as one string and wrapped in a
                            // single-element list, so that list always has exactly one entry
                            // holding the whole text.
                            if (_skill.Type == E_SkillType.POWER_AREA)
                            {
                                // READ EXTRA DATA
                                int destroy = int.Parse(_skill.SpecificData["Destroy"].ToString());
                                bool _destroy = (destroy == 1) ? true : false;
                                int damage = int.Parse(_skill.SpecificData["Damage"].ToString());
                                int maxDamage = int.Parse(_skill.SpecificData["MaxDamage"].ToString());
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                // NumOfObj goes through double.Parse and then an int cast, which
                                // truncates: 2.9 becomes 2.
                                double nObjects = double.Parse(_skill.SpecificData["NumOfObj"].ToString());

                                string subType = _skill.SpecificData["OnlyAffectsAtType"].ToString();
                                string avoidsType = _skill.SpecificData["AvoidsType"].ToString();

                                PowerSkillArea skillArea = new PowerSkillArea(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, _destroy,damage, maxDamage, (int)nObjects, subType, avoidsType,new List<string> { rows });
                                ddbb_struct.Skills.Add(skillArea);
                            }
                            else if (_skill.Type == E_SkillType.POWER_TARGET)
                            {
                                // READ EXTRA DATA
                                int destroy = int.Parse(_skill.SpecificData["Destroy"].ToString());
                                bool _destroy = (destroy == 1) ? true : false;
                                int damage = int.Parse(_skill.SpecificData["Damage"].ToString());
                                int maxDamage = int.Parse(_skill.SpecificData["MaxDamage"].ToString());
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                // Where the area variant takes a count and type filters, the
                                // single-target power skill gets a fixed true argument instead.
                                PowerSkillSingleTarget skillTarget = new PowerSkillSingleTarget(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, _destroy,damage, maxDamage, true, new List<string> { rows });
                             ddbb_struct.Skills.Add(skillTarget);

                            }else
                            if (_skill.Type == E_SkillType.REPOSITION_TARGET)
                            {
                                // READ EXTRA DATA
                                string toR = _skill.SpecificData["ToRow"].ToString();
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                RepositionSkillSingleTarget skillTarget = new RepositionSkillSingleTarget(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, toR, new List<string> { rows });
                            ddbb_struct.Skills.Add(skillTarget);

                            }
                            else if (_skill.Type == E_SkillType.REPOSITION_AREA)
                            {
                                // READ EXTRA DATA
                                string toRow = _skill.SpecificData["ToRow"].ToString();
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                // Same truncation as in the power area branch.
                                double nObjects = double.Parse(_skill.SpecificData["NumOfObj"].ToString());
                                
                                string subType = _skill.SpecificData["OnlyAffectsAtType"].ToString();
                                string avoidsType = _skill.SpecificData["AvoidsType"].ToString();

                                RepositionSkillArea skillArea = new RepositionSkillArea(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, toRow,  (int)nObjects, subType, avoidsType, new List<string> { rows });
                                ddbb_struct.Skills.Add(skillArea);
                            }
                            else if (_skill.Type == E_SkillType.ATTRIBUTE_AREA)
                            {
                                // READ EXTRA DATA
                                string attribute = _skill.SpecificData["Attribute"].ToString();
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                double nObjects = double.Parse(_skill.SpecificData["NumOfObj"].ToString());
                               
                                string subType = _skill.SpecificData["OnlyAffectsAtType"].ToString();
                                string avoidsType = _skill.SpecificData["AvoidsType"].ToString();

                                AttributeSkillArea skillArea = new AttributeSkillArea(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, attribute, (int)nObjects, subType, avoidsType, new List<string> { rows });
                                ddbb_struct.Skills.Add(skillArea);
                            }
                            else if (_skill.Type == E_SkillType.ATTRIBUTE_TARGET)
                            {
                                // READ EXTRA DATA
                                string attribute = _skill.SpecificData["Attribute"].ToString();
                                string rows = _skill.SpecificData["AffectedRows"].ToString();
                                AttributeSkillSingleTarget skillTarget = new AttributeSkillSingleTarget(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, attribute, true, new List<string> { rows });
                                ddbb_struct.Skills.Add(skillTarget);

                            }
                            else if (_skill.Type == E_SkillType.SPAWN_CARD)
                            {
                                // READ EXTRA DATA
                                int nDraw = int.Parse(_skill.SpecificData["NumDraws"].ToString()); 
                                // Only the draw count is parsed; From, the card id and the type
                                // filter pass through as raw strings.
                                string from = _skill.SpecificData["From"].ToString();
                                string cardIdToDraw = _skill.SpecificData["CardIdToDraw"].ToString();
                                string typeToDraw = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                SpawnCardSkill skill = new SpawnCardSkill(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, nDraw, from, cardIdToDraw, typeToDraw, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);

                            }else if (_skill.Type == E_SkillType.SPAWN_CARD_FROM_BOTH_DECKS) {
                                // READ EXTRA DATA
                                int nDraw = int.Parse(_skill.SpecificData["NumDraws"].ToString());
                                string cardIdToDraw = _skill.SpecificData["CardIdToDraw"].ToString();
                                string typeToDraw = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();

                                // The second set of draw settings comes from the keys suffixed
                                // Rival and mirrors the first set.
                                int nDrawRival = int.Parse(_skill.SpecificData["NumDrawsRival"].ToString());
                                string cardIdToDrawRival = _skill.SpecificData["CardIdToDrawRival"].ToString();
                                string typeToDrawRival = _skill.SpecificData["OfTypeRival"].ToString();
                                string AffectedRowsRival = _skill.SpecificData["AffectedRowsRival"].ToString();

                                SpawnCardFromBothDecksSkill skill = new SpawnCardFromBothDecksSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, nDraw, cardIdToDraw, typeToDraw, new List<string> { AffectedRows }, nDrawRival,cardIdToDrawRival,typeToDrawRival, new List<string> { AffectedRowsRival });
                                ddbb_struct.Skills.Add(skill);

                            } else if (_skill.Type == E_SkillType.CLONE_RANDOM) {

                                // READ EXTRA DATA
                                string typeToDraw = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                // Clone skills read only the type filter and rows.
                                CloneRandomCardSkill skill = new CloneRandomCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, typeToDraw, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);



                            } else
                            if (_skill.Type == E_SkillType.CLONE_SINGLE_TARGET)
                            {
                                // READ EXTRA DATA
                                string typeToDraw = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                CloneTargetCardSkill skill = new CloneTargetCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName,  typeToDraw, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);
                            }
                            else
                            if (_skill.Type == E_SkillType.TRANSFORM_SINGLE_TARGET)
                            {
                                // READ EXTRA DATA
                                string cardIdToTransform = _skill.SpecificData["CardIdToDraw"].ToString();
                                string typeToTransform = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                TransformTargetIntoCardSkill skill = new TransformTargetIntoCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, typeToTransform,cardIdToTransform, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);
                            }
                            else
                            if (_skill.Type == E_SkillType.TRANSFORM_RANDOM)
                            {
                                // READ EXTRA DATA
                                string cardIdToTransform = _skill.SpecificData["CardIdToDraw"].ToString();
                                string typeToTransform = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();

                                TransformRandomIntoCardSkill skill = new TransformRandomIntoCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, typeToTransform, cardIdToTransform, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);
                            }
                            else
                            if (_skill.Type == E_SkillType.TRANSFORM_FROM_TARGET)
                            {
                                 // The transform-from variants take no target card id, only the
                                 // type filter and rows.
                                 string typeToTransform = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();

                                TransformFromTargetCardSkill skill = new TransformFromTargetCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, typeToTransform, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);
                            }
                            else
                            if (_skill.Type == E_SkillType.TRANSFORM_FROM_RANDOM)
                            {
                                string typeToTransform = _skill.SpecificData["OfType"].ToString();
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                TransformFromRandomTargetCardSkill skill = new TransformFromRandomTargetCardSkill(_skill.TriggerType.ToString(), _skill.SkillFXName, typeToTransform, new List<string> { AffectedRows });
                                ddbb_struct.Skills.Add(skill);
                            }
                            else
                            if (_skill.Type == E_SkillType.OVERKILL)
                            {
                               
                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                string subType = _skill.SpecificData["OnlyAffectsAtType"].ToString();
                                // Parsed as float, so a fractional multiplier such as 1.5 is kept.
                                float power = float.Parse(_skill.SpecificData["PowerMultiplier"].ToString());
                            // Besides the multiplier and subtype filter, it receives the VOID
                            // container name and the SubType text of the record being built.
                            OverkillSkill skill = new OverkillSkill(_skill.Type.ToString(),_skill.TriggerType.ToString(), power, subType, _skill.SkillFXName,E_CardContainer.VOID.ToString(),ddbb_struct.SubType, new List<string> { AffectedRows });
                            ddbb_struct.Skills.Add(skill);

                            }
                            else if (_skill.Type == E_SkillType.POWER_FOR_EACH_UNIT)
                            {

                                string AffectedRows = _skill.SpecificData["AffectedRows"].ToString();
                                string subType = _skill.SpecificData["OnlyAffectsAtType"].ToString();
                                // Unlike NumOfObj, Power goes through int.Parse, so it must be a
                                // whole number.
                                int power = int.Parse(_skill.SpecificData["Power"].ToString());
                            PowerSkillForEachUnit skill = new PowerSkillForEachUnit(_skill.Type.ToString(), _skill.TriggerType.ToString(), _skill.SkillFXName, power, subType, new List<string> { AffectedRows });
                            ddbb_struct.Skills.Add(skill);

                            }

                    }

                    // The record is added only after all its attributes and skills parsed; an
                    // exception earlier leaves it out.
                    _cardsFromDDBB.Add(ddbb_struct);

                

            }

            // parse Deck ============================================

            double deckMinCards = (double)root_data["DeckMinCards"];
            // These are unboxed straight to double, so they must be JSON numbers; a string value
            // throws InvalidCastException. They are then truncated to int.
            double deckMaxCards = (double)root_data["DeckMaxCards"];
            double deckMaxSlots = (double)root_data["DeckMaxSlots"];

            
            DeckMinCards = (int)deckMinCards;
            DeckMaxCards = (int)deckMaxCards;
            DeckMaxSlots = (int)deckMaxSlots;

            return true;

        }

        private void AddCard(CardData data,string name)
        {

            // The list append happens before the dictionary Add, so a duplicate id leaves the card
            // in _allCards when Add throws.
            _allCards.Add(data);
            cards.Add(data.id, data);
        }

        private void AddCardTranslationsName(string id, string name)
        {
            // Dictionary.Add throws on an existing id; Init and UpdateTranslations clear the table
            // first, so refilling it does not collide.
            cardsName.Add(id, name);
        }

        private void AddCardTranslationsSkillsName(string id, string name)
        {
            cardsSkillsName.Add(id, name);
        }

        // CARD GENERATION. 
        // Here i cast from json data to unity class
        private void GenerateCards()
        {
            // Each record becomes exactly one CardData. Values that fail to parse fall back with a
            // warning: subtype to NONE, faction to NEUTRAL, type to NONE and row to LOCAL_FIELD.
            for (int i = 0; i < _cardsFromDDBB.Count; i++)
            {

                E_CardSubType type = new E_CardSubType();
                // get CardSubType
                try
                {
                    // Only one subtype is parsed, so each generated card's subtype list has a
                    // single entry.
                    type = (E_CardSubType)Enum.Parse(typeof(E_CardSubType), _cardsFromDDBB[i].SubType);

                }
                catch (Exception e)
                {
                    Debug.LogWarning("card SUBTYPE doesn't exist " + e.Message + " for card name " + _cardsFromDDBB[i].Id);
                    type = E_CardSubType.NONE;
                }

                E_CardFaction faction = new E_CardFaction();
                // get Faction
                try
                {
                    faction = (E_CardFaction)Enum.Parse(typeof(E_CardFaction), _cardsFromDDBB[i].FactionEnum);

                }
                catch (Exception e)
                {
                    Debug.LogWarning("card FactionEnum doesn't exist " + e.Message + " for card name " + _cardsFromDDBB[i].Id);
                    faction = E_CardFaction.NEUTRAL;
                }

                // get CardType
                E_CardType cardType = new E_CardType();
                try
                {
                    cardType = (E_CardType)Enum.Parse(typeof(E_CardType), _cardsFromDDBB[i].Type);

                }
                catch (Exception e)
                {
                    Debug.LogWarning("card TYPE doesn't exist " + e.Message);
                    cardType = E_CardType.NONE;
                }

                // get PlacementRow
                E_Row cardPlacementRow = new E_Row();
                try
                {
                    cardPlacementRow = (E_Row)Enum.Parse(typeof(E_Row), _cardsFromDDBB[i].PlacementRow);

                }
                catch (Exception e)
                {
                    Debug.LogWarning("card ROWPLACEMENT doesn't exist " + e.Message);
                    cardPlacementRow = E_Row.LOCAL_FIELD;
                }

                E_RarityCardType rarityType = new E_RarityCardType();
                // get Rarity
                try
                {
                    // RarityId is cast numerically to the enum; a number with no named member is
                    // kept as that raw value.
                    rarityType = (E_RarityCardType)_cardsFromDDBB[i].RarityId;

                }
                catch (Exception e)
                {
                    Debug.LogWarning("card E_RarityCardType doesn't exist " + e.Message);
                    rarityType = E_RarityCardType.NONE;
                }

               

                // Pow is passed for both power and hp, so a generated card starts with hp and
                // hpBase equal to its power. The fresh subtype list is kept by CData by reference.
                CData tmpcData = new CData(_cardsFromDDBB[i].Id, new List<E_CardSubType>() { type }, _cardsFromDDBB[i].Skills, _cardsFromDDBB[i].Attributes, faction, cardType, cardPlacementRow, rarityType, _cardsFromDDBB[i].SkillHeuristic, _cardsFromDDBB[i].Pow, _cardsFromDDBB[i].Pow, _cardsFromDDBB[i].Slots);

                CardData card = new CardData(E_CardWho.LOCAL, 0, tmpcData);
                // Each card is registered in the list and dictionary, then in both name tables;
                // the "Cards/" term is fetched twice.
                AddCard(card, I2.Loc.ScriptLocalization.Get("Cards/" + _cardsFromDDBB[i].Id));
                AddCardTranslationsName(card.id,I2.Loc.ScriptLocalization.Get("Cards/" + _cardsFromDDBB[i].Id));
                AddCardTranslationsSkillsName(card.id, I2.Loc.ScriptLocalization.Get("CardsSkills/" + _cardsFromDDBB[i].Id));


            }
        }
        
        public void UpdateTranslations()
        {
            // Only the two name tables are rebuilt from the current localization; cards and
            // records are left untouched. This needs Init to have filled the records first.
            cardsName.Clear();
            cardsSkillsName.Clear();

            // Keys are record Ids, so a repeated Id makes the Add calls throw here too.
            for (int i = 0; i < _cardsFromDDBB.Count; i++)
            {
                
                AddCardTranslationsName(_cardsFromDDBB[i].Id, I2.Loc.ScriptLocalization.Get("Cards/" + _cardsFromDDBB[i].Id));
                AddCardTranslationsSkillsName(_cardsFromDDBB[i].Id, I2.Loc.ScriptLocalization.Get("CardsSkills/" + _cardsFromDDBB[i].Id));

            }

        }
        
        /// <summary>
        /// Linear scan returning a clone of the first card with the id, or null when none matches.
        /// </summary>
        public CardData GetCard(string id)
        {

            CardData card = null;

            for (int i = 0; i < _allCards.Count; i++)
            {

                if (_allCards[i].id == id)
                {
                    card = _allCards[i].Clone();
					break;
                }
            }

            return card;

        }


		/// <summary>
		/// Returns the stored record itself, so changes by the caller alter the catalogue entry.
		/// </summary>
		public CardsDDBBDataStructure GetCardDDBBStructure(string id) {
			
			foreach(CardsDDBBDataStructure tmp in _cardsFromDDBB){
				if (tmp.Id == id){
					return tmp;
				}
			}

			return null;
		}

        /// <summary>
        /// For each requested id, adds a clone of every matching card, in request order. Unknown
        /// ids add nothing, and repeats add repeats: ["a","b","a"] yields clones of a, b, a.
        /// </summary>
        public List<CardData> GetCards(List<string> cardsListIds)
        {
            List<CardData> outList = new List<CardData>();

            for (int j = 0; j < cardsListIds.Count; j++)
            {

                for (int i = 0; i < _allCards.Count; i++)
                {

                    if (_allCards[i].id == cardsListIds[j])
                    {
                        outList.Add(_allCards[i].Clone());
                    }

                }

            }

            return outList;

        }

        /// <summary>
        /// Like the id version, but each match is cloned Quantity times: Quantity 3 adds three
        /// clones, and 0 or a negative quantity adds none.
        /// </summary>
        public List<CardData> GetCards(List<CardDataServer> cardsListIds)
        {

            List<CardData> outList = new List<CardData>();

            for (int j = 0; j < cardsListIds.Count; j++)
            {

                for (int i = 0; i < _allCards.Count; i++)
                {

                    if (_allCards[i].id == cardsListIds[j].Id)
                    {
                        for (int k = 0; k < cardsListIds[j].Quantity; k++)
                        {
                             outList.Add(_allCards[i].Clone());
                       }
                    }

                }

            }

            return outList;

        }
        /// <summary>
        /// Candidates must differ from instigatorID, not be LEGENDARY and match the faction
        /// exactly; a Type other than NONE also requires that subtype. Card type is not checked
        /// here, so spells qualify too. Returns null when nothing matches.
        /// </summary>
        public CardData GetRandomCard(string instigatorID, E_CardFaction faction, E_CardSubType Type = E_CardSubType.NONE)
        {
            // select a list of cards necessaries
            List<CardData> tmpAllCards = new List<CardData>();

            for (int i = 0; i < _allCards.Count; i++)
            {

                if (Type == E_CardSubType.NONE)
                {

                   if (_allCards[i].id != instigatorID &&  _allCards[i].rarity != E_RarityCardType.LEGENDARY && _allCards[i].faction == faction)
                   {


                        tmpAllCards.Add(_allCards[i]);
                    }

                }
                else { 

                    if (_allCards[i].subTypes.Contains(Type) && _allCards[i].id != instigatorID && _allCards[i].rarity != E_RarityCardType.LEGENDARY && _allCards[i].faction == faction)
                    {
                        tmpAllCards.Add(_allCards[i]);
                    }
                }

            }

            if (tmpAllCards.Count > 0)
            {

                // The bounds 0 and Count go to GetRandomNum, and the result indexes the candidate
                // list directly before cloning.
                CardData outCard = tmpAllCards[BoardController.instance.GetRandomNum(0, tmpAllCards.Count)].Clone();

                return outCard;

            }

            return null;

        }

        /// <summary>
        /// Same idea restricted to UNIT cards not placed on RIVAL_FIELD. The faction rule differs
        /// by branch: with Type NONE the faction must match exactly, while with a subtype NEUTRAL
        /// cards also qualify.
        /// </summary>
        public CardData GetRandomUnitCard(string instigatorID,E_CardFaction faction, E_CardSubType Type = E_CardSubType.NONE)
        {

            // select a list of cards necessaries
            List<CardData> tmpAllCards = new List<CardData>();

            for (int i = 0; i < _allCards.Count; i++)

            {
                if (_allCards[i].cardType == E_CardType.UNIT)
                {
                    if (Type == E_CardSubType.NONE)
                    {

                        if (_allCards[i].id != instigatorID && _allCards[i].placementRow != E_Row.RIVAL_FIELD && _allCards[i].rarity != E_RarityCardType.LEGENDARY && _allCards[i].faction == faction)
                        {


                            tmpAllCards.Add(_allCards[i]);
                        }

                    }
                    else
                    {

                        if (_allCards[i].subTypes.Contains(Type) && _allCards[i].id != instigatorID && _allCards[i].placementRow != E_Row.RIVAL_FIELD && _allCards[i].rarity != E_RarityCardType.LEGENDARY)
                        {
                            if (_allCards[i].faction == faction || _allCards[i].faction == E_CardFaction.NEUTRAL)
                            {
                                tmpAllCards.Add(_allCards[i]);
                            }
                        }
                    }
                }

            }


            if (tmpAllCards.Count > 0)
            {

                CardData outCard = tmpAllCards[BoardController.instance.GetRandomNum(0, tmpAllCards.Count)].Clone();

                List<BaseSkill> newSkillsList = new List<BaseSkill>();
                // The skills are snapshotted into a separate list before ClearSkills, so they
                // survive the clear, and are then handed back through AddSkills. The same skill
                // objects end up on the card; none are re-created.
                List<BaseSkill> skillsList = new List<BaseSkill>(outCard.skills);
                outCard.ClearSkills();

                for (int i = 0; i < skillsList.Count; i++)
                {
                    newSkillsList.Add(skillsList[i]);

                }
                outCard.AddSkills(newSkillsList);

                return outCard;

            }

            return null;

        }

    }
}
