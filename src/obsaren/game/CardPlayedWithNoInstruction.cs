/*
 * A card-placement instruction with the same fields as CardPlayedInstruction: the card in
 * InstructionData with skill id 0, a position id, a destination row that SetRowDestination can
 * change, and an hp value. ExecuteInstruction gives false for a null callback, and otherwise the
 * callback's result.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class CardPlayedWithNoInstruction:Instruction
    {
         [SerializeField]
         private int _positionId;

        [SerializeField]
        private E_Row _rowDestinationId;
        [SerializeField]
        private int _hpModified;
        /// <summary>
        /// The argument order differs from CardPlayedInstruction: here hpmodified comes before the
        /// row.
        /// </summary>
        public CardPlayedWithNoInstruction(int id, bool islocal, CardController card, int positionid, int hpmodified, E_Row rowDestinationId)
        {
            _instructionData = new InstructionData(id,0,islocal, card);
            _hpModified = hpmodified;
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
