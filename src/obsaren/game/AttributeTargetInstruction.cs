/*
 * Carries a skill's attribute targeting: the acting card, skill id, destination row and target
 * position ids. The id list is held by reference rather than copied. ExecuteInstruction returns
 * false for a null callback, and otherwise whatever the callback returns for this instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class AttributeTargetInstruction:Instruction
    {
        [SerializeField]
        private E_Row _destinationRow;
        [SerializeField]
        private List<int> _cardTargetsPositionIds =new List<int>();
        public AttributeTargetInstruction(int id, bool islocal, CardController card, int skillid, E_Row destinationRow, List<int> cardTargetPositionIds)
        {
            _instructionData = new InstructionData(id,skillid,islocal,card);
            _cardTargetsPositionIds = cardTargetPositionIds;
            _destinationRow = destinationRow;
        }

        public E_Row destinationRow {get{return _destinationRow;}}
        public List<int> cardTargetsPositionIds {get {return _cardTargetsPositionIds;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
                return false;
            
            return callback(this);
        }
    }

}
