/*
 * An instruction for a card being placed on the board. The card goes into InstructionData with
 * skill id 0, alongside the position id, the destination row and an hp value. SetRowDestination
 * lets the row change after construction. ExecuteInstruction returns false for a null callback,
 * and otherwise the callback's result for this instance.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class CardPlayedInstruction:Instruction
    {
        [SerializeField]
        private int _positionId;
        [SerializeField]
        private E_Row _rowDestinationId;
        [SerializeField]
        private int _hpModified;
        public CardPlayedInstruction(int id, bool islocal, CardController card, int positionid, E_Row rowDestinationId, int hpModified)
        {
            _instructionData = new InstructionData(id,0,islocal, card);
            _hpModified = hpModified;
           _positionId = positionid;
            _rowDestinationId = rowDestinationId;
            
        }
        public int hpModified { get { return _hpModified; } }
        public int positionId {get{return _positionId;}}
        public E_Row rowDestinationId{get{return _rowDestinationId;}}

        public void SetRowDestination(E_Row row)
        {
            _rowDestinationId = row;
        }

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
                return false;
            
            return callback(this);
        }
    }
}
