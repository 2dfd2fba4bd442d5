/*
 * A sync instruction carrying an int who value. It gets a fresh id from IdGenerator.GetNewId, with
 * no card and skill id 0. ExecuteInstruction forwards it to the callback, or returns false when
 * none is given.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class SyncInstruction:Instruction    
    {
        [SerializeField]
        private int _who;

        public SyncInstruction(int who, bool islocal)
        {
            _instructionData = new InstructionData(IdGenerator.GetNewId(),0,islocal,null);
            _who = who;
        }

        public int who {get{return _who;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if (callback == null)
                return false;

            return callback(this);
        }
    }
}
