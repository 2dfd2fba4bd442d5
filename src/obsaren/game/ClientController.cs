/*
 * Animates cards being played by the local player or the rival and keeps the board rows in step
 * with each move. Init stores the client game, the local flag and both decks, and the empty turn
 * and game hooks are left for subclasses to override. Most play methods first read the destination
 * row, slot and any targets through CheckInstructionType. They then take the card out of its
 * current row, re-sort the rows and chain tweens. The last tween callback ends in onComplete, so
 * callers learn when the animation and row sorting are done.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.util;
using welvalin.core;

namespace obsaren.game
{
    /// <summary>
    /// Abstract base with no abstract members: subclasses inherit all card-play animations and
    /// override only the virtual hooks they need.
    /// </summary>
    public abstract class ClientController
    {
        /// <summary>
        /// Must run before the play methods that reach client (CheckInstructionType and the rival
        /// spell path), because client stays null until then. Each deck given here replaces the
        /// empty default from its field initializer.
        /// </summary>
        public virtual void Init(ClientGame client, bool islocal, DeckData decklocal, DeckData deckrival)
        {
            this.client = client;
            isLocal = islocal;

            localDeck = decklocal;
            rivalDeck = deckrival;
        }

        public virtual void Update() { }
        public virtual void Destroy() { }

        /// <summary>
        /// Returns whatever Init last assigned, or the empty default if Init never ran.
        /// </summary>
        public DeckData GetLocalDeck()
        {
            return localDeck;
        }

        public DeckData GetRivalDeck()
        {
            return rivalDeck;
        }

        /// <summary>
        /// Empty lifecycle hooks; the base class does nothing on any of them.
        /// </summary>
        public virtual void OnTurnBegin() { }
        public virtual void OnTurnEnd() { }
        public virtual void OnChangeTurn() { }
        public virtual void OnEndBout() { }
        public virtual void OnPassBout() { }
        public virtual void OnFinishGame(EndGameInstruction instruction) { }
        public virtual void OnTimerEnd() { }
        public virtual void OnGameEnd() { }

        /// <summary>
        /// Tries the three instruction kinds in order, and the first match supplies row and slot.
        /// An instruction of none of these kinds yields slot 0, target slot 0, both rows NONE and
        /// an empty skill list. Only the targeted kind fills skills, target slot and target row.
        /// </summary>
        private void CheckInstructionType(Instruction instruction, out int positionID, out int targetPositionId, out E_Row destinationRow, out E_Row destinationRowForTarget, out List<BaseSkill> skillsList)
        {
            CardPlayedInstruction c1 = instruction as CardPlayedInstruction;
            CardPlayedWithTargetsInstruction c2 = instruction as CardPlayedWithTargetsInstruction;
            CardPlayedWithNoInstruction c3 = instruction as CardPlayedWithNoInstruction;
            int posID = 0;
            int targetPosID = 0;
            E_Row rowDest = E_Row.NONE;
            E_Row rowDestForTarget = E_Row.NONE;
            List<BaseSkill> skills = new List<BaseSkill>();

            if (c1 != null)
            {
                rowDest = c1.rowDestinationId;
                posID = c1.positionId;
                // The turn timer is stopped only for a plain play whose card has no target skills.
                // The targeted and no-instruction kinds leave it running.
                if (!c1.instructionData.card.CheckForTargetSkills())
                {
                    client.BoardStopTimerTurn();
                }
            }
            else if (c2 != null)
            {
                rowDest = c2.rowDestinationId;
                posID = c2.positionId;
                // Copies the card's skills so the caller's list can be used without changing the
                // card's own list.
                skills = new List<BaseSkill>(c2.instructionData.card.skills);
                // Only the first target slot is used, so cardTargetsPositionIds must hold at least
                // one entry.
                targetPosID = c2.cardTargetsPositionIds[0];
                rowDestForTarget = c2.rowDestinationForAttackId;

                LogGenerator.Log("Clientcontroller moveWithTarget.rowDestinationForTargetId " + c2.rowDestinationForAttackId);
                LogGenerator.Log("Clientcontroller moveWithTarget.cardTargetsPositionIds[0] " + c2.cardTargetsPositionIds[0]);
            }
            else if (c3 != null)
            {
                rowDest = c3.rowDestinationId;
                posID = c3.positionId;
            }

            positionID = posID;
            destinationRow = rowDest;
            destinationRowForTarget = rowDestForTarget;
            // Another copy, so each call hands out its own list.
            skillsList = new List<BaseSkill>(skills);
            targetPositionId = targetPosID;
        }

        /// <summary>
        /// Moves a local unit from its row into a field slot. The row bookkeeping happens at once,
        /// and onComplete fires only after the move tween and the final row sort.
        /// </summary>
        public void LocalMovementToPlayCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- LOCAL PLAYS A CARD----" + instruction.instructionData.card.GetId());
            // A card placed on RIVAL_FIELD has its who side inverted before anything reads it.
            if (instruction.instructionData.card.GetRowPlacement() == E_Row.RIVAL_FIELD)
            {
                instruction.instructionData.card.InvertWho();
            }

            int posID;
            int targetposID;
            E_Row rowDest;
            E_Row rowDestAttack;
            List<BaseSkill> skills;

            CheckInstructionType(instruction, out posID, out targetposID, out rowDest, out rowDestAttack, out skills);

            //Remove card from actual row and CACHING
            CardController card = LogicController.RemoveCardFromRow(instruction.instructionData.card.GetRow(), instruction.instructionData.card.uniqueId);
            // The card reference comes from RemoveCardFromRow, so the rest of the method works on
            // the instance that left the row.
            card.PlaySoundFlip();
            //Sort units in the local row 
            LogicController.SortRowAnimated(card.GetRow());
            float animationTime = 0.6f;

            bool playHeroHeavy = false;
            // Cards with more than 7 HP get the heavy landing. For example, HP 8 gives true and HP
            // 7 gives false.
            if (card.GetHP() > 7)
            {
                playHeroHeavy = true;
            }
            //Reorder units on the local field to accommodate the moved unit and after then move it to the position in reorganized row
            LogicController.SortRowFromPosition(rowDest, posID);
            // The card enters the destination row before the tween starts, after
            // SortRowFromPosition has made room at posID. The animation then heads to the position
            // the card reports afterwards.
            LogicController.AddCardIntoPosition(card, posID, rowDest);
            // When the move finishes, SortRowAfterMovement plays the drop effects, re-sorts the
            // row and then calls onComplete.
            card.MovePlayedUnitToField(card.GetInitialPosition(), 0.4f, 0.2f, animationTime, 0.1f, Ease.InSine, playHeroHeavy, () =>
            {
                SortRowAfterMovement(card, onComplete);
            });

            // The flag is set as soon as the animations are queued, before they finish.
            Globals.AddValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD, true);
        }

        /// <summary>
        /// Spell play without CheckInstructionType, so this path never stops the turn timer or
        /// reads targets. The card leaves its row and is handed to the board mid-animation.
        /// </summary>
        public void LocalMovementToPlaySpellCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- LOCAL PLAYS A SPELL CARD----" + instruction.instructionData.card.GetId());
            CardController cardSpell = LogicController.RemoveCardFromRow(instruction.instructionData.card.GetRow(), instruction.instructionData.card.uniqueId);
            // The collider is switched off so the card cannot be picked again while it is flying.
            cardSpell.DisableCollider();
            LogicController.SortRowAnimated(cardSpell.GetRow());

            Vector3 originalScale = cardSpell.gameObject.transform.localScale;
            // Scale 1.2 for a local spell; the rival version uses 1.4.
            cardSpell.DoScale(originalScale * 1.2f, 0.5f, 0f); // enlarge the card a bit to play it dramatically

            Vector3 remiandingCardsPos = Vector3.zero;
            cardSpell.MoveTo(new Vector3(0f, 1f, 0f), 0.4f, 0.2f, Ease.OutSine, null, null); //move the card to player view center
            cardSpell.DoLocalRotate(new Vector3(0f, 0f, 360f), 0.8f, 0.3f, Ease.Linear, () => //rotate the card to show it's shape
            {
                cardSpell.PlaySoundFlip();
                // The board receives the controller instance here with true, while the rival path
                // passes the instruction's card and false through client.
                BoardController.instance.AddCardSpellToBoard(cardSpell, true);
                remiandingCardsPos = cardSpell.GetCurrentLocalPosition();
            }, cardSpell.RotateCardBack); //rotate the card back when rotation is finished

            // This target vector is built at call time, while remiandingCardsPos is still zero,
            // giving (9, 0, 1.8). The inner lambda reads the captured variable only when it runs,
            // so it sees the value the rotation callback stored by then.
            cardSpell.MoveToLocal(new Vector3(remiandingCardsPos.x + 9f, remiandingCardsPos.y, remiandingCardsPos.z + 1.8f), 0.3f, 1f, Ease.InOutFlash, null, () =>
            {//at the end, the card is moved back inside the BoardController to avoid weird Z layering
                cardSpell.MoveToLocal(new Vector3(0.1f, 0.4f, remiandingCardsPos.z + 0.5f), 0.3f, 0f, Ease.InFlash, () =>
                {
                    // Completion is null-guarded, so callers may pass null.
                    if (onComplete != null)
                        onComplete();
                });
            });

            Globals.AddValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD, true);
        }

        /// <summary>
        /// A hero card is never removed from or added to a row. It rises, spins, returns to its
        /// initial position and hides its visuals.
        /// </summary>
        public void LocalMovementToPlayHeroCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- LOCAL PLAYS A CARD----" + instruction.instructionData.card.GetId());
            instruction.instructionData.card.MoveTo(new Vector3(0f, 1f, 0f), 0.6f, 0f, Ease.OutSine, null, null);
            instruction.instructionData.card.DoLocalRotate(new Vector3(0f, 0f, 360f), 0.8f, 0.2f, Ease.Linear, () =>
            {
                instruction.instructionData.card.PlaySoundFlip();
            }, () =>
            {
                instruction.instructionData.card.RotateCardBack();
            });

            // Completion is driven by a timer of one second scaled by TimeMultiplierForAnimations,
            // not by the tweens. The controller is passed as the timer context and cast back in
            // the callback.
            Core.instance.timer.StartTimer(1f * AppLauncher.instance.TimeMultiplierForAnimations, this, (cacheAction) =>
            {
                (cacheAction.context as ClientController).FinishHeroCardInstruction(onComplete);
            });

            // The return move is queued immediately with a larger timing argument (1.5). Its
            // callback turns off the card's visual render rather than signalling completion.
            instruction.instructionData.card.MoveTo(instruction.instructionData.card.GetInitialPosition(), 0.4f, 1.5f, Ease.InSine, null, () =>
            {
                instruction.instructionData.card.DisableCardVisualRender();
            });

            Globals.AddValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD, true);
        }

        /// <summary>
        /// Rival counterpart of the unit play. Skills receive their target, the card arcs over the
        /// board, and onComplete runs after the destination row is re-sorted.
        /// </summary>
        public void RivalMovementToPlayCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- RIVAL PLAYS A CARD----" + instruction.instructionData.card.GetId());
            if (instruction.instructionData.card.GetRowPlacement() == E_Row.RIVAL_FIELD)
            {
                instruction.instructionData.card.InvertWho();
            }

            int posID;
            int targetposID;
            E_Row rowDest;
            E_Row rowDestAttack;
            List<BaseSkill> skills;
            CheckInstructionType(instruction, out posID, out targetposID, out rowDest, out rowDestAttack, out skills);

            CardController card = LogicController.RemoveCardFromRow(instruction.instructionData.card.GetRow(), instruction.instructionData.card.uniqueId);
            LogicController.SortRowAnimated(card.GetRow());

            // Room is made in rowDest from the instruction, but the card is added to playRow,
            // which may differ from it.
            LogicController.SortRowFromPosition(rowDest, posID);
            // Rival-owned cards have their placement mirrored: LOCAL_FIELD becomes RIVAL_FIELD,
            // RIVAL_FIELD becomes LOCAL_FIELD, and hands swap the same way. Any other placement,
            // or a non-rival card, falls back to LOCAL_FIELD.
            E_Row playRow = E_Row.LOCAL_FIELD;
            if (card.who == E_CardWho.RIVAL)
            {
                if (card.GetRowPlacement() == E_Row.LOCAL_FIELD)
                    playRow = E_Row.RIVAL_FIELD;
                else if (card.GetRowPlacement() == E_Row.RIVAL_FIELD)
                    playRow = E_Row.LOCAL_FIELD;
                else if (card.GetRowPlacement() == E_Row.LOCAL_HAND)
                    playRow = E_Row.RIVAL_HAND;
                else if (card.GetRowPlacement() == E_Row.RIVAL_HAND)
                    playRow = E_Row.LOCAL_HAND;
            }
            LogicController.AddCardIntoPosition(card, posID, playRow);

            // Every skill gets the same target, the card at targetposID in rowDestAttack, which
            // may be null. Skills are only non-empty for targeted instructions.
            if (skills.Count > 0)
            {
                for (int i = 0; i < skills.Count; i++)
                {
                    CardController cardTarget = LogicController.GetCardFromRow(rowDestAttack, targetposID);
                    if (cardTarget == null)
                    {
                        LogGenerator.Log("----RIVAL PLAYING CARD setting target but NO card found");
                    }
                    else
                    {
                        LogGenerator.Log("----RIVAL PLAYING CARD setting target and card was found");
                    }
                    skills[i].SetTarget(cardTarget);
                }
            }

            Vector3 lastPos = card.GetCurrentLocalPosition();
            Vector3 newPos = LogicController.GetPositionInRowForActiveCard(playRow);

            Vector3 newPos2 = newPos - lastPos;
            newPos2.Normalize();

            // Builds the arc waypoint: x 0, y 0.5, and z halfway between the current and
            // destination z plus 0.2. For example, lastPos.z 4 and newPos.z 0 give 0 + 2 + 0.2 =
            // 2.2.
            newPos2.x = 0f;
            newPos2.y = 0.5f;
            newPos2.z = newPos.z + (lastPos.z - newPos.z) / 2f + 0.2f;

            bool playHeroHeavy = false;
            if (card.GetHP() > 7)
            {
                playHeroHeavy = true;
            }

            // The arc carries no callback; completion is tied to the final MoveToLocal below.
            card.MovePlayedUnitToField(newPos2, 0.8f, 0.2f, 1f, 0.2f, Ease.OutExpo, playHeroHeavy, null);

            card.DoLocalRotate(new Vector3(0f, 0f, 360f), 0.45f, 0.1f, Ease.InSine, () =>
            {
                instruction.instructionData.card.PlaySoundFlip();
            }, instruction.instructionData.card.RotateCardBack);

            // Landing at the active slot position triggers the drop effects and the animated sort
            // of the instruction's destination row.
            card.MoveToLocal(newPos, 0.2f, 1.2f, Ease.InExpo, null, () =>
            {
                CardPlayedCallbackTweenAnimations(instruction, onComplete);
            });
        }

        /// <summary>
        /// Rival spell play. It goes through CheckInstructionType, so a plain instruction can stop
        /// the turn timer, and targeted skills are aimed before the card flies.
        /// </summary>
        public void RivalMovementToPlaySpellCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- RIVAL PLAYS A SPELL CARD----" + instruction.instructionData.card.GetId());
            int posID;
            int targetposID;
            E_Row rowDest;
            E_Row rowDestAttack;
            List<BaseSkill> skills;
            CheckInstructionType(instruction, out posID, out targetposID, out rowDest, out rowDestAttack, out skills);

            CardController cardSpell = LogicController.RemoveCardFromRow(instruction.instructionData.card.GetRow(), instruction.instructionData.card.uniqueId);
            LogicController.SortRowAnimated(cardSpell.GetRow());
            Vector3 remiandingCardsPos = Vector3.zero;

            Vector3 originalScale = cardSpell.gameObject.transform.localScale;
            cardSpell.DoScale(originalScale * 1.4f, 0.5f, 0f); // enlarge the card a bit to play it dramatically
            cardSpell.MoveTo(new Vector3(0f, 0.5f, 0f), 0.5f, 0.2f, Ease.OutSine, null, null);
            cardSpell.DoLocalRotate(new Vector3(0f, 0f, 360f), 0.4f, 0.3f, Ease.Linear, () =>
            {
                // The board gets the card mid-rotation, with false marking the rival side.
                client.BoardAddCardSpellToBoard(instruction.instructionData.card, false);
                cardSpell.PlaySoundFlip();
                remiandingCardsPos = cardSpell.GetCurrentLocalPosition();
            }, cardSpell.RotateCardBack);

            if (skills.Count > 0)
            {
                for (int i = 0; i < skills.Count; i++)
                {
                    CardController cardTarget = LogicController.GetCardFromRow(rowDestAttack, targetposID);
                    skills[i].SetTarget(cardTarget);
                }
            }

            // As with the local spell, the outer target is fixed at call time from a zero vector,
            // giving (9, 0, -1.8). The inner move reads the variable later.
            cardSpell.MoveToLocal(new Vector3(remiandingCardsPos.x + 9f, remiandingCardsPos.y, remiandingCardsPos.z - 1.8f), 0.3f, 1f, Ease.InOutFlash, null, () =>
            {//at the end, the card is moved back inside the BoardController to avoid weird Z layering
                cardSpell.MoveToLocal(new Vector3(0f, 0.4f, remiandingCardsPos.z - 2.9f), 0.3f, 0.1f, Ease.InFlash, () =>
                {
                    CardMagicPlayedCallbackTweenAnimations(instruction, onComplete);
                });
            });
        }

        /// <summary>
        /// Only cards whose type is HERO are animated. For any other type the method returns
        /// without touching the card and without calling onComplete.
        /// </summary>
        public void RivalMovementToPlayHeroCard(Instruction instruction, Action onComplete)
        {
            LogGenerator.Log("---- RIVAL PLAYS A HERO CARD----" + instruction.instructionData.card.GetId());

            int posID;
            int targetposID;
            E_Row rowDest;
            E_Row rowDestAttack;
            List<BaseSkill> skills;
            CheckInstructionType(instruction, out posID, out targetposID, out rowDest, out rowDestAttack, out skills);

            // Inside this branch the sequence matches the local hero play, plus skill targeting.
            if (instruction.instructionData.card.GetCardType() == E_CardType.HERO)
            {
                if (skills.Count > 0)
                {
                    for (int i = 0; i < skills.Count; i++)
                    {
                        CardController cardTarget = LogicController.GetCardFromRow(rowDestAttack, targetposID);
                        skills[i].SetTarget(cardTarget);
                    }
                }
                instruction.instructionData.card.MoveTo(new Vector3(0f, 1f, 0f), 0.6f, 0f, Ease.OutSine, null, null);
                instruction.instructionData.card.DoLocalRotate(new Vector3(0f, 0f, 360f), 0.8f, 0.2f, Ease.Linear, () =>
                {
                    instruction.instructionData.card.PlaySoundFlip();
                }, () =>
                {
                    instruction.instructionData.card.RotateCardBack();
                });

                Core.instance.timer.StartTimer(1f * AppLauncher.instance.TimeMultiplierForAnimations, this, (cacheAction) =>
                {
                    (cacheAction.context as ClientController).FinishHeroCardInstruction(onComplete);
                });

                instruction.instructionData.card.MoveTo(instruction.instructionData.card.GetInitialPosition(), 0.4f, 1.5f, Ease.InSine, null, () =>
                {
                    instruction.instructionData.card.DisableCardVisualRender();
                });
            }
        }

        /// <summary>
        /// Plays the landing effects, then works out the destination row again with the same type
        /// checks. It hands onComplete to the animated sort, so completion waits for the row to
        /// settle. An unmatched instruction sorts NONE.
        /// </summary>
        private void CardPlayedCallbackTweenAnimations(Instruction ins, Action onComplete)
        {
            ins.instructionData.card.PlayCardDropFX();
            ins.instructionData.card.PlaySoundDrop();
            ins.instructionData.card.HideCardSelected();

            CardPlayedInstruction c1 = ins as CardPlayedInstruction;
            CardPlayedWithTargetsInstruction c2 = ins as CardPlayedWithTargetsInstruction;
            CardPlayedWithNoInstruction c3 = ins as CardPlayedWithNoInstruction;

            E_Row rowDest = E_Row.NONE;

            if (c1 != null)
            {
                rowDest = c1.rowDestinationId;
            }
            else if (c2 != null)
            {
                rowDest = c2.rowDestinationId;
            }
            else if (c3 != null)
            {
                rowDest = c3.rowDestinationId;
            }
            LogicController.SortRowAnimated(rowDest, onComplete);
        }

        /// <summary>
        /// Spells skip any row sort, so onComplete runs right after the landing effects.
        /// </summary>
        private void CardMagicPlayedCallbackTweenAnimations(Instruction ins, Action onComplete)
        {
            ins.instructionData.card.PlayCardDropFX();
            ins.instructionData.card.PlaySoundDrop();
            ins.instructionData.card.HideCardSelected();

            if (onComplete != null)
                onComplete();
        }

        /// <summary>
        /// Timer target for hero plays; it only forwards to the null-guarded callback.
        /// </summary>
        private void FinishHeroCardInstruction(Action onFinishedMovements)
        {
            if (onFinishedMovements != null)
                onFinishedMovements();
        }

        /// <summary>
        /// Sorts the row the card reports after being added to it, and passes the completion
        /// callback through to that sort.
        /// </summary>
        private void SortRowAfterMovement(CardController card, Action onFinishedMovements)
        {
            card.PlayCardDropFX();
            card.PlaySoundDrop();
            card.HideCardSelected();
            LogicController.SortRowAnimated(card.GetRow(), onFinishedMovements);
        }

        /// <summary>
        /// Assigned only by Init.
        /// </summary>
        protected ClientGame client;
        protected bool isLocal;
        /// <summary>
        /// Empty defaults, so the getters return a DeckData even before Init runs.
        /// </summary>
        protected DeckData rivalDeck = new DeckData();
        protected DeckData localDeck = new DeckData();
    }
}
