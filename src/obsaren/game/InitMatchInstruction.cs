/*
 * An instruction carrying a single int who value. Its constructor sets no InstructionData, so
 * instructionData is null for this type.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class InitMatchInstruction:Instruction
    {
        [SerializeField]
        private int _whoOnline;
        public InitMatchInstruction(int who)
        {
            _whoOnline = who;
        }

        public int who{get{return _whoOnline;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
            return false;

            return callback(this);
        }
    }
}
