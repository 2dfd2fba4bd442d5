/// <summary>
/// Small card enums for container, faction, drag phase, subtype, card type and owner side; the
/// first member of each is its zero default.
/// </summary>
public enum E_CardContainer { NONE, DECK, CEMENTERY, VOID }
public enum E_CardFaction { NEUTRAL, THUNDERGUARD, REBELLEGION, LIONHEARTS, ROBOTICS }
public enum E_CardMovement { DRAG_BEGIN, DRAGGING, DRAG_END, TOUCH }
public enum E_CardSubType { NONE, HUMAN, BEAST, ROBOT, LION, INFILTRATED, WEAPON, ELEMENT_WATER, ELEMENT_FIRE, ELEMENT_EARTH, ELEMENT_FROST, ELEMENT_WIND, POTION}
public enum E_CardType { NONE, UNIT, SPELL, HERO }
public enum E_CardWho { LOCAL, RIVAL }
