/*
 * An instruction ending the match, carrying whether the client won and a forceWinner flag. Its id
 * is drawn from IdGenerator.GetNewId, with no card and skill id 0. ExecuteInstruction returns
 * false for a null callback, and otherwise the callback's result.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class EndGameInstruction:Instruction
    {
        private bool _clientIsWinner;
        private bool _forceWinner;

        public EndGameInstruction(bool islocal, bool clientiswinner, bool forceWinner)
        {
            _clientIsWinner = clientiswinner;
           _instructionData = new InstructionData(IdGenerator.GetNewId(),0, islocal,null);
           _forceWinner = forceWinner;
        }

        public bool clientIsWinner {get{return _clientIsWinner;}}
        public bool forceWinner {get{return _forceWinner;}}

        public override bool ExecuteInstruction(ValidateInstructionCallback callback)
        {
            if(callback == null)
            return false;

            return callback(this);
        }
    }
}
