/*
 * Shared base for the instructions. Instruction holds an InstructionData with an id, acting card,
 * local flag and skill id, and declares ExecuteInstruction. Each subclass implements
 * ExecuteInstruction by handing itself to a ValidateInstructionCallback. Only the local flag can
 * change after construction, through ChangeLocalType.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class InstructionData
    {
        [SerializeField]
        private int _id;
        [SerializeField]
        private CardController _card;
        [SerializeField]
        private bool _isLocal;
        [SerializeField]
        private int _skillId;

        /// <summary>
        /// The parameterless constructor leaves the id and skill id at 0, the card null and isLocal
        /// false.
        /// </summary>
        public InstructionData(){}
       public InstructionData(int id, int skillid, bool isLocal, CardController card)
        {
            _id = id;
            _isLocal = isLocal;
            _card = card;
            _skillId = skillid;
        }

        public int id{get{return _id;}}
        public CardController card {get{return _card;}}
        public bool isLocal {get{return _isLocal;}}
        public int skillId {get{return _skillId;}}

        public void ChangeLocalType(bool _value)
        {
            _isLocal = _value;
        }
    }

    [System.Serializable]
    public abstract class Instruction
    {
        protected InstructionData _instructionData;
        public InstructionData instructionData { get { return _instructionData;} }
        public abstract bool ExecuteInstruction(ValidateInstructionCallback callback);
    }
}
