/*
 * An instruction marking the end of a bout, recording whether the client passed. Its id comes from
 * IdGenerator.GetNewId, and it has no card and skill id 0. ExecuteInstruction forwards it to the
 * callback, or returns false when there is none.
 */
using UnityEngine;
using System;

namespace obsaren.game
{
    [System.Serializable]
    public class EndBoutInstruction:Instruction
    {
        private bool _clientPassed;
        public EndBoutInstruction(bool islocal, bool clientpassed)
        {
            _clientPassed = clientpassed;
           _instructionData = new InstructionData(IdGenerator.GetNewId(),0,islocal,null);
        }

        public bool clientPassed {get{return _clientPassed;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
                return false;
                
            return callback(this);
        }
    }
}
