/*
 * Skill requirement checks. SkillGameRequirements keeps three serialized lists of rules: one for
 * plain int values, one for attribute types and one for card subtypes. It reports whether each
 * list is non-empty. Every rule derives from SkillRequirements<T>, which stores a reference value
 * and a requirement type. CheckRequirements compares a caller's value against the stored one,
 * using the operator its subclass fixes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkillGameRequirements
{
        [SerializeField]
        public List<SkillRequirements<int>> requirements = new List<SkillRequirements<int>>();
        [SerializeField]
        public List<SkillRequirements<E_AttributeType>> requirementsAttribute = new List<SkillRequirements<E_AttributeType>>();
        [SerializeField]
        public List<SkillRequirements<E_CardSubType>> requirementsCardSubtypeAttribute = new List<SkillRequirements<E_CardSubType>>();
        
    /// <summary>
    /// True only when at least one int rule exists, so an empty list gives false. The two methods
    /// below apply the same test to their own lists.
    /// </summary>
    public bool HasRequirements()
    {
        return requirements.Count>0 ? true: false;
    }

    public bool HasRequirementsForAttribute()
    {
         return requirementsAttribute.Count>0 ? true: false;
    }

    public bool HasRequirementsForSubTypeAttribute()
    {
         return requirementsCardSubtypeAttribute.Count>0 ? true: false;
    }
}



/// <summary>
/// Base for one rule. _valueSkill is the reference value set at construction. _typeRequirement is
/// only stored and exposed; no subclass's CheckRequirements reads it.
/// </summary>
[System.Serializable]
public abstract class SkillRequirements<T>
{
    [SerializeField]
    protected E_RequirementsType _typeRequirement;
    
    [SerializeField]
    protected T _valueSkill;

    public abstract bool CheckRequirements(T comparisonValue);

    public SkillRequirements(T skillValue,E_RequirementsType typeRequirement)
    {
        _typeRequirement = typeRequirement;
        _valueSkill = skillValue;
    }

    public E_RequirementsType typeRequirement{get{return _typeRequirement;}}
}


[System.Serializable]
public class RequirementBiggerThan : SkillRequirements<int>
{
    public RequirementBiggerThan(int value,E_RequirementsType typeRequirement) :base(value,typeRequirement)
    {

    }

    /// <summary>
    /// True when the stored value is strictly greater than the argument. With a stored 5, an
    /// argument of 3 passes and 5 fails.
    /// </summary>
    public override bool CheckRequirements(int comparisonValue)
    {
        if(_valueSkill>comparisonValue)
        {
            return true;
        }

        return false;
    }
}

[System.Serializable]
public class RequirementBiggerThanValue : SkillRequirements<int>
{
    public RequirementBiggerThanValue(int value,E_RequirementsType typeRequirement) :base(value,typeRequirement)
    {

    }

    /// <summary>
    /// Inclusive test in the other direction: the argument must reach the stored value. With a
    /// stored 5, both 5 and 7 pass and 4 fails.
    /// </summary>
    public override bool CheckRequirements(int comparisonValue)
    {
        if(comparisonValue >= _valueSkill)
        {
            return true;
        }

        return false;
    }
}


[System.Serializable]
public class RequirementSmallThan :SkillRequirements<int>
{
    public RequirementSmallThan(int value,E_RequirementsType typeRequirement) :base(value,typeRequirement)
    {

    }

    /// <summary>
    /// True when the argument is strictly greater than the stored value. With a stored 5, the test
    /// passes for 6 and fails for 5.
    /// </summary>
    public override bool CheckRequirements(int comparisonValue)
    {
        if(_valueSkill < comparisonValue)
        {
            return true;
        }

        return false;
    }
}



[System.Serializable]
public class RequirementDifferentThan :SkillRequirements<int>
{
    public RequirementDifferentThan(int value,E_RequirementsType typeRequirement):base(value,typeRequirement)
    {

    }

    /// <summary>
    /// Passes for any argument except the stored value itself.
    /// </summary>
    public override bool CheckRequirements(int comparisonValue)
    {
        if(_valueSkill != comparisonValue)
        {
            return true;
        }
        return false;
    }
}



[System.Serializable]
public class RequirementAttributeTypeDifferentThan :SkillRequirements<E_AttributeType>
{
    public RequirementAttributeTypeDifferentThan(E_AttributeType value,E_RequirementsType typeRequirement):base(value,typeRequirement)
    {

    }

    /// <summary>
    /// Same inequality test as the int version, applied to attribute types.
    /// </summary>
    public override bool CheckRequirements(E_AttributeType comparisonValue)
    {
        if(_valueSkill != comparisonValue)
        {
            return true;
        }
        return false;
    }
}


[System.Serializable]
public class RequirementCardSubTypeDifferentThan :SkillRequirements<E_CardSubType>
{
    public RequirementCardSubTypeDifferentThan(E_CardSubType value,E_RequirementsType typeRequirement):base(value,typeRequirement)
    {

    }

    public override bool CheckRequirements(E_CardSubType comparisonValue)
    {
        if(_valueSkill != comparisonValue)
        {
            return true;
        }
        return false;
    }
}



[System.Serializable]
public class RequirementCardSubTypeEqualThan :SkillRequirements<E_CardSubType>
{
    public RequirementCardSubTypeEqualThan(E_CardSubType value,E_RequirementsType typeRequirement):base(value,typeRequirement)
    {

    }

    /// <summary>
    /// The only rule that requires a match: it passes when the subtype equals the stored one.
    /// </summary>
    public override bool CheckRequirements(E_CardSubType comparisonValue)
    {
        if(_valueSkill == comparisonValue)
        {
            return true;
        }
        return false;
    }
}
