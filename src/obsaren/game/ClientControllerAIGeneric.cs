using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.core;

namespace obsaren.game
{
    /// <summary>
    /// The computer opponent (E_ClientControllerType.AI). On its turn it thinks for a few seconds,
    /// tries every playable card of its hand (and, by a per-bout chance, its hero) on a copy of the
    /// board, running the card's battlecry skills in simulation, and plays the move whose board is
    /// worth most. It passes the bout when it has nothing to play, when the player has passed and
    /// the bot already leads, or when no move is worth more than keeping its cards.
    /// </summary>
    public class ClientControllerAIGeneric : ClientController
    {
        private AIHelper _ai = new AIHelper();
        private bool _heroUsed;
        private bool _gameOver;

        public ClientControllerAIGeneric() { }

        public override void Destroy() { _gameOver = true; }
        public override void OnGameEnd() { _gameOver = true; }
        public override void OnFinishGame(EndGameInstruction instruction) { _gameOver = true; }

        public override void OnTurnBegin()
        {
            float think = UnityEngine.Random.Range(GameConstants.AI.kMinTimeToThink, GameConstants.AI.kMaxTimeToThink) * AppLauncher.instance.TimeMultiplierForAnimations;
            LogGenerator.Log("CLIENTCONTROLLERAI turn begin, thinking " + think + " " + Time.timeSinceLevelLoad);
            Core.instance.timer.StartTimer(think, this, (cacheAction) =>
            {
                (cacheAction.context as ClientControllerAIGeneric).PlayTurn();
            });
        }

        /// <summary>
        /// Same rule as the local player: once the other side has passed, the bot keeps the turn
        /// (turn-end triggers run between its plays); otherwise the turn goes over.
        /// </summary>
        public override void OnChangeTurn()
        {
            if (_gameOver) return;
            if (LogicController.CheckIfCanPlayMoreCards(false))
            {
                client.ProcessBoardTurnEnd(OnTurnBegin);
            }
            else
            {
                OnTurnEnd();
                client.BoardTurnEnd();
            }
        }

        public override void OnEndBout()
        {
            OnTurnEnd();
            client.BoardEndBout();
        }

        public override void OnPassBout() { OnTurnEnd(); }
        public override void OnTimerEnd() { OnEndBout(); }

        private void PlayTurn()
        {
            if (_gameOver) return;
            PossibleAIMove best = null;
            try
            {
                best = FindBestMove();
            }
            catch (Exception e)
            {
                LogGenerator.Log("CLIENTCONTROLLERAI could not think, passing: " + e);
            }

            if (best == null)
            {
                LogGenerator.Log("CLIENTCONTROLLERAI passes the bout " + Time.timeSinceLevelLoad);
                OnEndBout();
            }
            else
            {
                PlayMove(best);
            }
        }

        /// <summary>
        /// Returns the best move, or null to pass.
        /// </summary>
        private PossibleAIMove FindBestMove()
        {
            int bout = BoardController.instance.GetCurrentBout();
            // On the bot's turn a pass can only be the player's. The bout goes to the higher field
            // score, so with the lead the bot keeps its cards.
            if (LogicController.CheckIfUserOrRivalPassed() && LogicController.GetPlayerScoreDiff(E_CardWho.RIVAL) > 0)
                return null;

            _ai._AIpossibleMovesList.Clear();
            VirtualBoard board = BoardController.instance.CloneCurrentBoardState();
            _ai._initialBoardHeuristicLogic = Evaluate(board, bout);
            board.ClearBoard();

            foreach (CardController card in new List<CardController>(LogicController.GetCardsFromRow(E_Row.RIVAL_HAND)))
                AddMovesForCard(card, bout);

            CardController hero = BoardController.instance.GetHero(E_CardWho.RIVAL);
            if (!_heroUsed && hero != null && UnityEngine.Random.Range(0f, 1f) < ByBout(bout, GameConstants.AI.chancePlayHeroBout1, GameConstants.AI.chancePlayHeroBout2, GameConstants.AI.chancePlayHeroBout3))
                AddMovesForCard(hero, bout);

            PossibleAIMove best = null;
            foreach (PossibleAIMove move in _ai._AIpossibleMovesList)
            {
                if (best == null || move.finalHeuristic > best.finalHeuristic || (move.finalHeuristic == best.finalHeuristic && move.scoreDiff > best.scoreDiff))
                    best = move;
            }
            LogGenerator.Log("CLIENTCONTROLLERAI board " + _ai._initialBoardHeuristicLogic + ", " + _ai._AIpossibleMovesList.Count + " moves, best " + (best != null ? best.cardToPlay.GetId() + " " + best.finalHeuristic : "none"));

            // Playing must leave the board worth more than keeping the cards in hand.
            if (best == null || best.finalHeuristic <= _ai._initialBoardHeuristicLogic)
                return null;
            return best;
        }

        /// <summary>
        /// Units land in their placement row (their owner's field as seen by the bot); spells and
        /// the hero go to position 0 of the bot's field, as the local player's do. A unit with
        /// battlecry skills is tried at every position, because some skills hit its neighbours;
        /// a targeted card is tried on every target at the end of the row, so no target moves.
        /// </summary>
        private void AddMovesForCard(CardController card, int bout)
        {
            bool unit = !card.CheckIsHero() && !card.CheckIsSpell();
            E_Row row = E_Row.RIVAL_FIELD;
            int first = 0, last = 0;
            if (unit)
            {
                row = LogicController.ConvertCurrentRowIntoDestinationRow(E_CardWho.RIVAL, card.GetRowPlacement());
                if (row == E_Row.NONE || !LogicController.CheckFreeSpaceInRow(row)) return;
                last = LogicController.GetNumberOfCardsOnRow(row);
                first = last;
            }

            List<CardController> targets = Targets(card, unit);
            if (unit && targets == null && card.CheckForTrigger(E_SkillTriggerType.BATTLECRY))
                first = 0;

            for (int pos = first; pos <= last; pos++)
            {
                if (targets == null || targets.Count == 0)
                {
                    Simulate(card, unit, row, pos, null, bout);
                }
                else
                {
                    foreach (CardController target in targets)
                        Simulate(card, unit, row, pos, target, bout);
                }
            }
        }

        /// <summary>
        /// Plays the move on a fresh copy of the board and records how much that board is worth.
        /// </summary>
        private void Simulate(CardController card, bool unit, E_Row row, int pos, CardController target, int bout)
        {
            PossibleAIMove move = new PossibleAIMove();
            move.cardToPlay = card;
            move.rowToBePlayed = row;
            move.destPosIdToBePlayed = pos;
            move.isLocal = isLocal;
            if (target != null)
            {
                move.objCard = target;
                move.rowTargetCard = LogicController.GetCardsFromRow(E_Row.LOCAL_FIELD).Contains(target) ? E_Row.LOCAL_FIELD : E_Row.RIVAL_FIELD;
                move.positionIdForTarget = LogicController.GetCardsFromRow(move.rowTargetCard).IndexOf(target);
            }

            VirtualBoard board = BoardController.instance.CloneCurrentBoardState();
            CardController sim = card.CheckIsHero() ? board.rivalHero : board.GetCardUI(card.uniqueId);
            try
            {
                if (!card.CheckIsHero())
                    board.rows[E_Row.RIVAL_HAND].RemoveCardFromRow(card.uniqueId);
                if (unit)
                {
                    // As RivalMovementToPlayCard does, a card placed on the other field changes owner.
                    if (card.GetRowPlacement() == E_Row.RIVAL_FIELD) sim.InvertWho();
                    board.AddCardInPosition(row, sim, pos);
                }

                // Targets on the real board are fine: the skills apply their effect to the copy
                // with the same unique id.
                foreach (BaseSkill skill in sim.skills)
                {
                    if (skill.GetSkillTriggerType() != E_SkillTriggerType.BATTLECRY) continue;
                    skill.ClearTargets();
                    if (target != null) skill.SetTarget(target);
                    try
                    {
                        skill.Execute(sim, null, board);
                    }
                    catch (Exception e)
                    {
                        LogGenerator.Log("CLIENTCONTROLLERAI skill " + skill + " failed in simulation: " + e.Message);
                    }
                    skill.ClearTargets();
                }

                move.finalHeuristic = Evaluate(board, bout);
                move.scoreDiff = board.GetPlayerScoreDiff(E_CardWho.RIVAL);
                _ai._AIpossibleMovesList.Add(move);
                if (_ai.isIADebugging)
                    LogGenerator.Log("CLIENTCONTROLLERAI move " + card.GetId() + " row " + row + " pos " + pos + " target " + (target != null ? target.GetId() : "-") + " = " + move.finalHeuristic);
            }
            catch (Exception e)
            {
                LogGenerator.Log("CLIENTCONTROLLERAI could not try " + card.GetId() + ": " + e.Message);
            }
            finally
            {
                // A played spell is out of every row, so ClearBoard would not find its copy.
                if (card.CheckIsSpell() && sim != null) UnityEngine.Object.Destroy(sim.gameObject);
                board.ClearBoard();
            }
        }

        /// <summary>
        /// Candidates of the card's first targeted battlecry skill, listed as that skill lists them
        /// (affected rows seen from the card's owner, living cards, taunt first for single-target
        /// power); null when the card has no such skill.
        /// </summary>
        private static List<CardController> Targets(CardController card, bool unit)
        {
            E_CardWho owner = (unit && card.GetRowPlacement() == E_Row.RIVAL_FIELD) ? E_CardWho.LOCAL : E_CardWho.RIVAL;
            foreach (BaseSkill skill in card.skills)
            {
                if (skill.GetSkillTriggerType() != E_SkillTriggerType.BATTLECRY || !(skill is ITargeteable)) continue;
                List<E_Row> rows = AffectedRows(skill);
                List<CardController> list = LogicController.GetPossibleTargetsForSkill(rows, owner);
                LogicController.RemoveDeadTargets(list);
                list.Remove(card);
                if (skill is PowerSkillSingleTarget && rows.Contains(E_Row.RIVAL_FIELD) && list.Exists(c => c.GetActiveAttributes().Contains(E_AttributeType.TAUNT)))
                    list.RemoveAll(c => !c.GetActiveAttributes().Contains(E_AttributeType.TAUNT));
                return list;
            }
            return null;
        }

        private static List<E_Row> AffectedRows(BaseSkill skill)
        {
            if (skill is PowerSkill) return ((PowerSkill)skill).GetAffectedRows();
            if (skill is AttributeSkill) return ((AttributeSkill)skill).GetAffectedRows();
            if (skill is RepositionSkill) return ((RepositionSkill)skill).GetAffectedRows();
            if (skill is CloneTargetCardSkill) return ((CloneTargetCardSkill)skill).GetAffectedRows();
            if (skill is TransformTargetIntoCardSkill) return ((TransformTargetIntoCardSkill)skill).GetAffectedRows();
            if (skill is TransformFromTargetCardSkill) return ((TransformFromTargetCardSkill)skill).GetAffectedRows();
            return new List<E_Row>();
        }

        /// <summary>
        /// Bot field minus player field, plus the cards still in hand: the bot's own at their value,
        /// the player's unseen ones at the average hand value. Cards in hand lose the bout's
        /// devaluation factor (half in bout 1, all in the last bout, when they are of no more use).
        /// </summary>
        private static int Evaluate(VirtualBoard board, int bout)
        {
            float keep = 1f - ByBout(bout, GameConstants.AI.HandHeuristicDevaluationFactor1, GameConstants.AI.HandHeuristicDevaluationFactor2, GameConstants.AI.HandHeuristicDevaluationFactor3);
            float value = RowValue(board, E_Row.RIVAL_FIELD) - RowValue(board, E_Row.LOCAL_FIELD) + keep * RowValue(board, E_Row.RIVAL_HAND);
            CardsController localHand;
            if (board.rows.TryGetValue(E_Row.LOCAL_HAND, out localHand))
                value -= keep * localHand.Count() * GameConstants.AI.kAverageHeuristicValueForCardInHand;
            return Mathf.RoundToInt(value);
        }

        private static float RowValue(VirtualBoard board, E_Row row)
        {
            CardsController cards;
            if (!board.rows.TryGetValue(row, out cards)) return 0f;
            int value = 0;
            foreach (CardController card in cards.GetAllCards())
                value += CardValue(card);
            return value;
        }

        /// <summary>
        /// CardController.GetCurrentCardHeuristic with the same weights, but a dead card is worth
        /// nothing and an attribute missing from the table adds nothing instead of throwing.
        /// </summary>
        private static int CardValue(CardController card)
        {
            if (card.GetHP() <= 0) return 0;
            int value = card.GetHP() + card.GetSkillHeuristic();
            foreach (E_AttributeType attribute in card.GetActiveAttributes())
            {
                int weight;
                if (GameConstants.AI.kAttributesHeuristic.TryGetValue(attribute, out weight)) value += weight;
            }
            return value;
        }

        private static float ByBout(int bout, float bout1, float bout2, float bout3)
        {
            return bout <= 1 ? bout1 : (bout == 2 ? bout2 : bout3);
        }

        /// <summary>
        /// Builds the instruction as the other rival controllers do, animates the card and hands
        /// the instruction to the board once the animation ends.
        /// </summary>
        private void PlayMove(PossibleAIMove m)
        {
            CardController card = m.cardToPlay;
            foreach (BaseSkill skill in card.skills) skill.ClearTargets();

            Instruction move;
            if (m.objCard != null)
            {
                move = new CardPlayedWithTargetsInstruction(IdGenerator.GetNewId(), isLocal, card, m.destPosIdToBePlayed,
                    m.rowToBePlayed, m.rowTargetCard, card.GetHP(), new List<int> { m.positionIdForTarget });
            }
            else
            {
                move = new CardPlayedInstruction(IdGenerator.GetNewId(), isLocal, card, m.destPosIdToBePlayed, m.rowToBePlayed, card.GetHP());
            }
            _ai._LastProcesedPredictedRow = m.rowToBePlayed;
            LogGenerator.Log("CLIENTCONTROLLERAI plays " + card.GetId() + " to " + m.rowToBePlayed + " pos " + m.destPosIdToBePlayed
                + (m.objCard != null ? " target " + m.objCard.GetId() + " at " + m.rowTargetCard + " " + m.positionIdForTarget : string.Empty) + " " + Time.timeSinceLevelLoad);

            Action onMoved = () => client.InstructionToProcess(move, isLocal);
            if (card.CheckIsHero())
            {
                _heroUsed = true;
                RivalMovementToPlayHeroCard(move, onMoved);
            }
            else if (card.CheckIsSpell())
            {
                RivalMovementToPlaySpellCard(move, onMoved);
            }
            else
            {
                RivalMovementToPlayCard(move, onMoved);
            }
        }
    }
}
