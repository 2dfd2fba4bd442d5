/*
 * Runs queued instructions one at a time through BoardController.instance.ExecuteInstruction,
 * which reports back through one of three callbacks. The success and error callbacks clear the
 * running flag and pull the next instruction, so the queue drains as a chain of callbacks. The
 * third callback stops the chain and drops the stored completion action. The action given to
 * ProcessNextInstructionsQueue is kept in a field so the chain can pass it on until the queue is
 * empty.
 */
using System;
using System.Collections.Generic;
using obsaren.game;
using UnityEngine;

namespace obsaren.game {
    public class InstructionsController {
        private Queue<Instruction> _instructions = new Queue<Instruction>();
        /// <summary>
        /// Every added instruction is also kept here, and only ClearAll empties it.
        /// </summary>
        private Queue<Instruction> _historicInstructions = new Queue<Instruction>();
        private Instruction _currentInstruction;
        private Action onCompleteAllInstructions;
        /// <summary>
        /// Stops a second instruction from starting while one is still executing.
        /// </summary>
        private bool _isRunning;

        public Instruction GetCurrentInstruction() {
            return _currentInstruction;
        }

        public void ClearAll() {
            _instructions.Clear();
            _historicInstructions.Clear();
        }

        public void CancelAll() {
            _instructions.Clear();
            _isRunning = false;
        }

        /// <summary>
        /// The completion action is nulled first, so the chain goes on but nothing runs when the
        /// queue empties.
        /// </summary>
        public void CancelCurrentInstructionAndMoveOnWithNextOne() {
            _isRunning = false;
            onCompleteAllInstructions = null;
            ProcessNextInstructionsQueue(onCompleteAllInstructions);
        }

        public void CancelCurrentInstruction() {
            _isRunning = false;
            onCompleteAllInstructions = null;
        }

        public void AddInstruction(Instruction instruction) {
            _instructions.Enqueue(instruction);
            _historicInstructions.Enqueue(instruction);
        }

        private Instruction GetNextInstruction() {
            return _instructions.Dequeue();
        }

        public Instruction CheckNextInstruction() {
            // Peek throws InvalidOperationException when the queue is empty.
            return _instructions.Peek();
        }

        public void ProcessNextInstructionsQueue(Action oncompleteAllInstructions) {
            if (_instructions.Count == 0) {
                LogGenerator.Log("INSTRUCTIONSCONTROLLER all instructions finished " + Time.timeSinceLevelLoad);
                // The action passed in runs here, not the stored one, so a call with null after
                // the chain ends runs nothing.
                if (oncompleteAllInstructions != null) oncompleteAllInstructions();
                _isRunning = false;
                return;
            }

            if (_isRunning) {
                LogGenerator.Log("INSTRUCTIONSCONTROLLER another instruction is being processed " + Time.timeSinceLevelLoad);
                return;
            }

            _isRunning = true;

            // Stored only when an instruction starts, so a call rejected by the running check
            // keeps the earlier action.
            onCompleteAllInstructions = oncompleteAllInstructions;

            _currentInstruction = GetNextInstruction();

            LogGenerator.Log("INSTRUCTIONSCONTROLLER we can process this instruction " + _currentInstruction.GetType().Name + " " + Time.timeSinceLevelLoad);

            BoardController.instance.ExecuteInstruction(_currentInstruction, OnCheckNextInstruction, OnErrorInstructionCallback, OnFinishInstructionWithoutExecutingMoreInstructions);
        }

        private void OnCheckNextInstruction() {
            LogGenerator.Log("INSTRUCTIONSCONTROLLER OnCheckNextInstruction " + Time.timeSinceLevelLoad);
            _isRunning = false;
            ProcessNextInstructionsQueue(onCompleteAllInstructions);
        }

        private void OnErrorInstructionCallback() {
            _isRunning = false;
            ProcessNextInstructionsQueue(onCompleteAllInstructions);
        }

        /// <summary>
        /// Pending instructions stay queued, and a later ProcessNextInstructionsQueue call resumes
        /// them.
        /// </summary>
        private void OnFinishInstructionWithoutExecutingMoreInstructions() {
            LogGenerator.Log("BoardController OnFinishInstructionWithoutExecutingMoreInstructions  " + Time.timeSinceLevelLoad);
            _isRunning = false;
            onCompleteAllInstructions = null;
        }
    }
}
