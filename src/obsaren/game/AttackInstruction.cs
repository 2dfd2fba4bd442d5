/*
 * An instruction describing one card attacking another for a given amount of damage. The attacker
 * goes into InstructionData with skill id 0. ExecuteInstruction hands the instance to the supplied
 * callback, and returns false without calling anything when the callback is null.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class AttackInstruction: Instruction
    {
        [SerializeField]
        private CardController _cardToAttack;
        [SerializeField]
        private int _damage;
        public AttackInstruction(int id, bool islocal, int damage, CardController card, CardController cardToAttack)
        {
            _instructionData = new InstructionData(id,0,islocal,card);
            _cardToAttack = cardToAttack;
            _damage = damage;
        }

        public CardController cardToAttack {get{return _cardToAttack;}}
        public int damage{get{return _damage;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
            return false;

            return callback(this);
        }
    }
}
