/*
 * Runs card skills in order for a single trigger type. Cards wait in a FIFO queue. For the card at
 * the front, each skill whose trigger matches is queued and executed one at a time. After each
 * skill finishes, a 0.07 s timer schedules the next one. Once both queues are empty, the stored
 * callback receives the trigger. A run counter lets CancelAllSkills make pending completions and
 * timers from an older run do nothing.
 */
using System;
using System.Collections.Generic;
using welvalin.core;

namespace obsaren.game
{
    public class SkillsController
    {
        /// <summary>
        /// Kept so each delayed re-entry through ProcessNextSkillWithDelay passes the same
        /// completion callback along.
        /// </summary>
        Action<E_SkillTriggerType> onCompleteAllSkills;

        public Queue<CardController> cardSkillsQueue = new Queue<CardController>();
        CardController actualCardToBeProcessed;

        /// <summary>
        /// Skills of the card being processed that match the current trigger. The card's other
        /// skills are never queued.
        /// </summary>
        Queue<BaseSkill> skillsForCardQueue = new Queue<BaseSkill>();

        public SkillsController()
        {
        }

        public void Destroy()
        {
            if (skillsForCardQueue != null) { skillsForCardQueue.Clear(); }
            if (cardSkillsQueue != null) { cardSkillsQueue.Clear(); }
            actualCardToBeProcessed = null;
        }

        public void CancelAllSkills()
        {
            firstTimeExecutingCardSkills = true;
            // Bumping the run id makes skill completions and timers that are still pending see a
            // mismatch and stop.
            skillsRunId++;
            System.Action<E_SkillTriggerType> onComplete = onCompleteAllSkills;
            onCompleteAllSkills = null;

            cardSkillsQueue.Clear();
            skillsForCardQueue.Clear();
            // Called last, so a run that the callback starts keeps its callback and queues.
            if (onComplete != null)
            {
                onComplete(E_SkillTriggerType.NONE);
            }
        }

        public void AddSkills(CardController cardSkill)
        {
            cardSkillsQueue.Enqueue(cardSkill);
        }

        /// <summary>
        /// True when the next ProcessSkills call must take a new card from cardSkillsQueue and
        /// collect its matching skills.
        /// </summary>
        bool firstTimeExecutingCardSkills = true;
        int skillsRunId;
        public void ProcessSkills(E_SkillTriggerType triggertype, System.Action<E_SkillTriggerType> oncompleteAllSkills)
        {
            // With nothing queued, the callback runs synchronously with the trigger that was
            // passed in.
            if (cardSkillsQueue.Count == 0 && skillsForCardQueue.Count == 0)
            {
                cardSkillsQueue.Clear();
                skillsForCardQueue.Clear();
                firstTimeExecutingCardSkills = true;
                actualCardToBeProcessed = null;

                onCompleteAllSkills = null;
                if (oncompleteAllSkills != null)
                {
                    oncompleteAllSkills(triggertype);
                }
                oncompleteAllSkills = null;

                return;
            }



            onCompleteAllSkills = oncompleteAllSkills;
            if (firstTimeExecutingCardSkills)
            {
                firstTimeExecutingCardSkills = false;
                actualCardToBeProcessed = cardSkillsQueue.Dequeue();

                for (int j = 0; j < actualCardToBeProcessed.skills.Count; j++)
                {
                    if (actualCardToBeProcessed.skills[j].GetSkillTriggerType() == triggertype)
                    {
                        LogGenerator.Log("SKILLSCONTROLLER found skills that matches the trigger= " + triggertype.ToString() + " for id position " + j);
                        skillsForCardQueue.Enqueue(actualCardToBeProcessed.skills[j]);
                    }
                }
            }

            // A card with no matching skills, or one whose skills are all done, moves on to the
            // next card through the same delayed path.
            if (skillsForCardQueue.Count == 0)
            {
                LogGenerator.Log("SKILLSCONTROLLER no more skills for this card, check next");
                firstTimeExecutingCardSkills = true;
                CheckNextSkill(triggertype);
                return;
            }

            BaseSkill nextSkillToBeProcessed = null;
            nextSkillToBeProcessed = skillsForCardQueue.Dequeue();
            // The run id is captured here, so a completion that arrives after CancelAllSkills does
            // not continue the chain.
            int run = skillsRunId;
            nextSkillToBeProcessed.Execute(actualCardToBeProcessed, (t) => { if (run == skillsRunId) { CheckNextSkill(t); } });
        }


        /// <summary>
        /// Check the next skill to be executed.
        /// </summary>
        void CheckNextSkill(E_SkillTriggerType trigger)
        {
            int run = skillsRunId;
            // Waits 0.07 s before the next skill. The run id is checked again when the timer
            // fires, because a cancel may happen during the wait.
            Core.instance.timer.StartTimer(0.07f, this, (cacheAction) =>
            {
                if (run == skillsRunId)
                    (cacheAction.context as SkillsController).ProcessNextSkillWithDelay(trigger);
                return;
            });
        }

        void ProcessNextSkillWithDelay(E_SkillTriggerType trigger)
        {
            ProcessSkills(trigger, onCompleteAllSkills);
        }
    }
}
