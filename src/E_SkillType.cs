    /*
     * Broad terms:
     * POWER: Changes UnitName's health and/or attack. For example, that is an effect a spell might have, or a unit with battlecry
     * SELF_POWER: Changes the UnitName's with battlecry health and/or attack.
     * REPOSITION: Changes the order of a unit in the row
     * ATTRIBUTE: Changes the attribute of a unit. For example: taunt and divine shield.
     * POLIMORPH: Transforms the unit in a sheep card.
     * SPAWN: Creates another card from nothing. Add the card to the cementery.
     * OVERKILL: When attacking the enemy hero, if the damage is too big, the rest of the damage is done to the weakest unit from the other field
     */
    public enum E_SkillType
    {
        /// <summary>
        /// NONE is 0, the value an unset skill type holds.
        /// </summary>
        NONE,
        POWER_AREA,
        POWER_TARGET,
        POWER_FOR_EACH_UNIT,
        REPOSITION_AREA,
        REPOSITION_TARGET,
        ATTRIBUTE_TARGET,
        ATTRIBUTE_AREA,
        POLIMORPH,
        SPAWN_CARD,
        OVERKILL,
        SPAWN_CARD_FROM_BOTH_DECKS,
        /// <summary>
        /// The clone and transform kinds, values 12 to 17, have no entry in the broad terms above.
        /// </summary>
        CLONE_SINGLE_TARGET,
        CLONE_RANDOM,
        TRANSFORM_SINGLE_TARGET,
        TRANSFORM_RANDOM,
        TRANSFORM_FROM_TARGET,
        TRANSFORM_FROM_RANDOM
    }
