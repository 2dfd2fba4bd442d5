/*
 * A skill instruction carrying the acting card and skill id in InstructionData, plus a destination
 * row, an hp value and the position ids of targeted cards. The id list is held by reference.
 * ExecuteInstruction returns false for a null callback, and otherwise the callback's result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class CloneTargetInstruction:Instruction
    {
        [SerializeField]
        private E_Row _destinationRow;
        [SerializeField]
        private int _hpModified;
        [SerializeField]
        private List<int> _cardTargetsPositionIds =new List<int>();
        /// <summary>
        /// The row comes before the skill id in these arguments, unlike the attack, attribute and
        /// reposition target instructions.
        /// </summary>
        public CloneTargetInstruction(int id, bool islocal, CardController card, E_Row destinationRow, int skillid, int hpmodified, List<int> cardTargetPositionIds)
        {
            _instructionData = new InstructionData(id,skillid,islocal,card);
            _cardTargetsPositionIds = cardTargetPositionIds;
            _destinationRow = destinationRow;
            _hpModified = hpmodified;
        }
        public int hpModified { get { return _hpModified; } }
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
