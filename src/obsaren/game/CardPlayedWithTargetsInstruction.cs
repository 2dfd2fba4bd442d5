/*
 * A card-placement instruction that also names targets. Besides the card, position id, placement
 * row and hp value, it carries a second row, rowDestinationForAttackId, and the position ids of
 * the targeted cards. Only the placement row can change after construction, through
 * SetRowDestination.
 */
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class CardPlayedWithTargetsInstruction:Instruction
    {
         [SerializeField]
         private int _positionId;
        [SerializeField]
        private E_Row _rowDestinationId;
         /// <summary>
         /// Kept separate from _rowDestinationId; SetRowDestination changes only the placement row,
         /// never this one.
         /// </summary>
         [SerializeField]
        private E_Row _rowDestinationForAttackId;

        [SerializeField]
        private int _hpModified;
        [SerializeField]
        private List<int> _cardTargetsPositionIds =new List<int>();
        public CardPlayedWithTargetsInstruction(int id, bool islocal, CardController card, int positionid, E_Row rowDestinationId,E_Row rowDestinationForAttackId, int hpmodified, List<int> cardTargetPositionIds)
        {
            _instructionData = new InstructionData(id,0,islocal, card);
            _hpModified = hpmodified;
            _positionId = positionid;
            _rowDestinationId = rowDestinationId;
            // The caller's list is kept by reference, not copied.
            _cardTargetsPositionIds = cardTargetPositionIds;
            _rowDestinationForAttackId = rowDestinationForAttackId;
        }
        public int hpModified {get{return _hpModified;}}
        public int positionId {get{return _positionId;}}
        public E_Row rowDestinationId{get{return _rowDestinationId;}}
        public E_Row rowDestinationForAttackId{get{return _rowDestinationForAttackId;}}
        public List<int> cardTargetsPositionIds {get {return _cardTargetsPositionIds;}}

        public void SetRowDestination(E_Row row)
        {
            _rowDestinationId = row;
        }
        /// <summary>
        /// False when the callback is null; otherwise this instance is passed to the callback and
        /// its answer returned.
        /// </summary>
        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
                return false;
            
            return callback(this);
        }
    }
}
