/// <summary>
/// When a skill fires, such as on battlecry, deathrattle, turn boundaries or attack.
/// </summary>
public enum E_SkillTriggerType
    {
        NONE,
        BATTLECRY,
        DEATHRATLE,
        TURN_END,
        TURN_BEGIN,
        HERO_POWER,
        ASSAULT,
        ATTACK
    }
