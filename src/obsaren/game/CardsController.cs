/*
 * Manages one row of cards on the table. It keeps an ordered list of CardController objects,
 * parents them under one of two pivot transforms depending on whether the row holds an even or odd
 * number of cards, and lays them out on a symmetric grid of x offsets spaced by offsetForSorting.
 * InitAndConfigureRow must run first, because it builds the grid slots that later layout matches
 * against, then takes over the given list and places the cards. Adds, removals and kills mark the
 * row dirty and renumber position IDs; a later Sort reparents and moves the cards, and a pending
 * onRowSorted callback fires once the shared counter has seen enough card animation ends. Cards
 * report back to the row through delegates set here, and the row forwards removals and deaths to
 * its owner through the three delegates given in SetDelegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
	public class CardsController : MonoBehaviour
	{
		/// <summary>
		/// Passed to every card that joins the row. LOCAL_FIELD and RIVAL_FIELD rows also keep
		/// their grid lists in child order instead of sorting them by x.
		/// </summary>
		[SerializeField] private E_Row rowType = default;
		/// <summary>
		/// Parent for cards while the row holds an odd number of cards; Sort places a lone card
		/// here.
		/// </summary>
		[SerializeField] private Transform oddPivotTR = default;
		/// <summary>
		/// Parent for cards while the row holds an even number of cards.
		/// </summary>
		[SerializeField] private Transform evenPivotTR = default;
        /// <summary>
        /// Ordered cards. Sort, AddCardInPosition, RemoveCardFromRow and KillCard renumber so that
        /// each card's position ID equals its list index, and SortRowOnDrag uses an ID as an index.
        /// </summary>
        private List<CardController> _row = new List<CardController>();
        /// <summary>
        /// Only stored and returned by GetMaxNumberOfCards; nothing here limits the row to it.
        /// </summary>
        private int maxNumOfCardsPerRow = 8;
        /// <summary>
        /// Set by changes to the row's contents and by a drag gap. Cleared when a sort finishes,
        /// either at once or when OnAnimationCardEnd has counted enough animation ends.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// Slot of the last insertion, removal, kill or drag, read through
        /// GetCurrentCardPositionId; -1 means none, and AddEmptyCard resets it to -1.
        /// </summary>
        private int _currentCardIntoPosition = -1;
        /// <summary>
        /// Distance between neighbouring grid slots; the drag gap moves cards by half of it.
        /// </summary>
        [SerializeField] private float offsetForSorting = 0.15f;
        [SerializeField] private float animationTimeForSorting = 0.15f;
        [SerializeField] private float animationTimeForDragSorting = 0.15f;
        /// <summary>
        /// Per-card stagger: the card at index i starts its sort move after i times this value, so
        /// at the default the fourth card waits 0.06 s.
        /// </summary>
        [SerializeField] private float animationDelayForSortingAnimated = 0.02f;
        [SerializeField] private List<Transform> evenGridPositionsList = new List<Transform>();
        [SerializeField] private List<Transform> oddGridPositionsList = new List<Transform>();
        private System.Action<CardController> onRemoved;
        private System.Action<CardController> onKilled;
        private System.Action<CardController> onKilledToCementery;
        /// <summary>
        /// Callback for the sort in progress; it is fired and cleared, either right away or after
        /// the last counted card animation.
        /// </summary>
        private System.Action onRowSorted = null;
        /// <summary>
        /// True while a placeholder added by AddEmptyCard sits at the end of the row.
        /// </summary>
        private bool cardEmptyAdded = false;
        /// <summary>
        /// Animation ends seen since the last completed sort.
        /// </summary>
        private int counter = 0;
        /// <summary>
        /// Rebuilds both grid lists from the pivots' children and places each child at a fanning x
        /// offset: child 0 at 0, then odd indices go left and even indices go right. With offset
        /// 0.15 the children sit at 0, -0.15, 0.15, -0.30, 0.30 and so on. Each child is hidden,
        /// since it only marks a slot.
        /// </summary>
        [ContextMenu("Get all grid positions")]
        public void FillGridPositions()
        {
            evenGridPositionsList.Clear();
            oddGridPositionsList.Clear();
            // Number of steps out from the centre for the next pair of slots; it grows after each
            // right-hand slot.
            int markerEven = 0;
            for (int i = 0; i < evenPivotTR.childCount; i++)
            {
                evenGridPositionsList.Add(evenPivotTR.GetChild(i));
                if (i == 0)
                {
                    evenGridPositionsList[i].transform.localPosition = Vector3.zero;
                    markerEven = 1;
                    evenGridPositionsList[i].gameObject.SetActive(false);
                    continue;
                }
                if (CheckIsEvenOrOdd(i))
                {
                    evenGridPositionsList[i].transform.localPosition = new Vector3(markerEven * offsetForSorting, 0, 0);
                    markerEven++;
                }
                else
                {
                    evenGridPositionsList[i].transform.localPosition = new Vector3(-(markerEven * offsetForSorting), 0, 0);
                }

                evenGridPositionsList[i].gameObject.SetActive(false);
            }

            // Non-field rows get their slots ordered left to right. Field rows keep child order,
            // which SetInitialPositions tolerates because it matches slots by x value.
            if (rowType != E_Row.LOCAL_FIELD && rowType != E_Row.RIVAL_FIELD)
            {
                evenGridPositionsList.Sort(delegate (Transform p1, Transform p2)
                {
                    return p1.localPosition.x.CompareTo(p2.localPosition.x);
                });
            }

            // Same layout for the odd pivot's children, with its own step counter.
            int markerOdd = 0;
            for (int i = 0; i < oddPivotTR.childCount; i++)
            {
                oddGridPositionsList.Add(oddPivotTR.GetChild(i));
                if (i == 0)
                {
                    oddGridPositionsList[i].transform.localPosition = Vector3.zero;
                    markerOdd = 1;
                    oddGridPositionsList[i].gameObject.SetActive(false);
                    continue;
                }

                if (CheckIsEvenOrOdd(i))
                {
                    oddGridPositionsList[i].transform.localPosition = new Vector3(markerOdd * offsetForSorting, 0, 0);
                    markerOdd++;
                }
                else
                {
                    oddGridPositionsList[i].transform.localPosition = new Vector3(-(markerOdd * offsetForSorting), 0, 0);
                }
                oddGridPositionsList[i].gameObject.SetActive(false);
            }
            if (rowType != E_Row.LOCAL_FIELD && rowType != E_Row.RIVAL_FIELD)
            {
                oddGridPositionsList.Sort(delegate (Transform p1, Transform p2)
                {
                    return p1.localPosition.x.CompareTo(p2.localPosition.x);
                });
            }
        }

       

        /// <summary>
        /// Order matters: the grid has to exist before InitialSort matches card targets against it,
        /// and AddCards must replace the row before it is laid out.
        /// </summary>
        public void InitAndConfigureRow(List<CardController> cards, int maxCardsOnRow)
        {
            maxNumOfCardsPerRow = maxCardsOnRow;
            FillGridPositions();
            AddCards(cards);
            InitialSort();
        }

        public void Destroy()
        {
            RemoveAllCards();
        }

        /// <summary>
        /// Walks backwards and detaches each non-null card: its animation hook and delegates are
        /// cleared and it is unparented, so the removed cards stop reporting to this row.
        /// </summary>
        private void RemoveAllCards()
        {
            for (int i = _row.Count - 1; i > -1; --i)
            {
                if (_row[i] != null)
                {
                    _row[i].onAnimationEnd = null;
                    _row[i].transform.parent = null;
                    _row[i].SetDelegates(null, null, null, null, null);
                }
            }
            _row.Clear();
        }

        /// <summary>
        /// Outward callbacks to the row's owner. OnRemoveCardFromTable uses the first one; the kill
        /// handlers use the other two.
        /// </summary>
        public void SetDelegates(System.Action<CardController> cardremovedcallback, System.Action<CardController> cardKilledcallback, System.Action<CardController> cardKilledToCementerycallback)
        {
            onRemoved = cardremovedcallback;
            onKilled = cardKilledcallback;
            onKilledToCementery = cardKilledToCementerycallback;
        }

        public void RemoveDelegates()
        {
            onKilled = null;
            onRemoved = null;
            onKilledToCementery = null;
        }

        /// <summary>
        /// Stores the given list itself, not a copy, so later adds and removals here change the
        /// caller's list too. Each card gets this row's type, animation hook and callbacks.
        /// </summary>
        private void AddCards(List<CardController> cards)
        {
            RemoveAllCards();
            _row = cards;
            for (int i = 0; i < _row.Count; i++)
            {
                _row[i].SetRow(rowType);
                _row[i].onAnimationEnd = OnAnimationCardEnd;
                _row[i].SetDelegates(OnRemoveCardFromTable, OnKillCard, OnKillCardWithTriggers, OnRemoveDeadCard, OnRemoveCardFromSystem);
            }
        }

        /// <summary>
        /// Gives card i the i-th smallest target x from CreateSortingList, so list order runs left
        /// to right. Each target is matched by exact float equality to a slot of the current
        /// parity. Matches are found because both sides compute markerEven * offsetForSorting, as
        /// long as offsetForSorting is unchanged since FillGridPositions. A card with no matching
        /// slot, as when the row has more cards than slots, keeps its old initial position.
        /// </summary>
        private void SetInitialPositions()
        {
            bool even = CheckRowIsEvenOrOdd();
            List<float> positions = new List<float>();
            positions = CreateSortingList(_row.Count);
            for (int i = 0; i < positions.Count; i++)
            {
                float pos = positions[i];
                if (even)
                {
                    for (int j = 0; j < evenGridPositionsList.Count; j++)
                    {
                        if (pos == evenGridPositionsList[j].localPosition.x)
                        {
                            _row[i].SetInitialPosition(evenGridPositionsList[j].localPosition);
                            break;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < oddGridPositionsList.Count; j++)
                    {
                        if (pos == oddGridPositionsList[j].localPosition.x)
                        {
                            _row[i].SetInitialPosition(oddGridPositionsList[j].localPosition);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for even numbers, zero included; callers use it as an is-even test.
        /// </summary>
        private bool CheckIsEvenOrOdd(int number)
        {
            return number % 2 == 0;
        }

        /// <summary>
        /// Chooses the parent from the row's current count: even goes to evenPivotTR, odd to
        /// oddPivotTR. Both branches test evenPivotTR, so nothing is reparented when it is null.
        /// </summary>
        private void SetPivotForRow(CardController card)
        {
            if (CheckRowIsEvenOrOdd())
            {
                if(evenPivotTR != null)
                card.SetParent(evenPivotTR);
            }
            else
            {
                if(evenPivotTR != null)
                    card.SetParent(oddPivotTR);
            }
        }

        private void InitialSort()
        {
            Sort(false, null);
        }

        /// <summary>
        /// Lays the whole row out again. A non-null onfinished replaces any pending callback, while
        /// a null one leaves a pending callback in place.
        /// </summary>
        private void Sort(bool withAnimation, Action onfinished = null)
        {
	        if (onfinished != null)
	        {
		        onRowSorted = onfinished;
	        }
	        // A lone card goes straight to the centre of the odd pivot without animation, and the
	        // callback fires at once.
	        if (Count() == 1)
            {
                _row[0].SetParent(oddPivotTR);
                _row[0].SetPositionID(0);
                _row[0].SetInitialPosition(Vector3.zero);
                _row[0].SetLocalPosition(Vector3.zero);
                if (onRowSorted != null)
                {
	                onRowSorted();
	                onRowSorted = null;
                }
                _isDirty = false;
                return;
            }

            // Reparents every card by the row's parity and renumbers IDs to list order before the
            // targets are computed.
            for (int i = 0; i < _row.Count; i++)
            {
                SetPivotForRow(_row[i]);
                _row[i].SetPositionID(i);
            }

            SetInitialPositions();

            // Targets keep only x, with y and z set to 0. Animated moves are staggered by index
            // and report back through OnAnimationCardEnd; the third argument passes whether a
            // callback is pending.
            for (int i = 0; i < _row.Count; i++)
            {
                if (withAnimation)
                {
                    _row[i].SetInitialPosition(new Vector3(_row[i].GetInitialPosition().x, 0, 0));
                    _row[i].MoveToLocal(animationTimeForSorting, new Vector3(_row[i].GetInitialPosition().x, 0, 0), onRowSorted != null ? true : false,
                    animationDelayForSortingAnimated * i);
                }
                else
                {
                    _row[i].SetInitialPosition(new Vector3(_row[i].GetInitialPosition().x, 0, 0));
                    _row[i].SetLocalPosition(new Vector3(_row[i].GetInitialPosition().x, 0, 0));
                    // Without animation the row is clean at once, and a pending onRowSorted is not
                    // fired here for rows of two or more cards.
                    _isDirty = false;
                }
            }
            // An empty row has nothing to animate, so the callback fires here.
            if (_row.Count == 0)
            {
                if (onRowSorted != null)
                {
	                onRowSorted();
	                onRowSorted = null;
                }
                _isDirty = false;
            }
        }

        /// <summary>
        /// Opens a gap for a dragged card. The first card whose current position lies inside the
        /// dragged card's drag collider, as tested by Helpers.PointInOABB, gives the slot. Cards
        /// from that slot on shift right by half a step from their initial x, and earlier cards
        /// shift left by half a step. Example: with offset 0.15 and a hit on ID 2, cards 2 and up
        /// move +0.075 and cards 0 and 1 move -0.075.
        /// </summary>
        private void SortRowOnDrag(CardController card)
        {
            int mark = -1;
            // With one card the slot is 0 and nothing moves; the collider is not tested.
            if (_row.Count == 1)
            {
                mark = 0;
                _currentCardIntoPosition = mark;
                return;
            }
            for (int i = 0; i < _row.Count; i++)
            {
                if (Helpers.PointInOABB(_row[i].GetCurrentPosition(), card.GetDragCollider()))
                {
                    mark = _row[i].GetPositionID();
                    break;
                }
            }

            // With no hit, the row, the dirty flag and the stored slot stay unchanged.
            if (mark != -1)
            {
                _isDirty = true;
                _currentCardIntoPosition = mark;
                // mark is a position ID, used here as a list index.
                for (int i = mark; i < _row.Count; i++)
                {
                    _row[i].MoveToLocal(animationTimeForDragSorting, new Vector3(_row[i].GetInitialPosition().x + offsetForSorting * 0.5f, 0, 0), false, 0);
                }

                for (int i = 0; i < mark; i++)
                {
                    _row[i].MoveToLocal(animationTimeForDragSorting, new Vector3(_row[i].GetInitialPosition().x - offsetForSorting * 0.5f, 0, 0), false, 0);
                }
            }
        }

        /// <summary>
        /// Builds amount target x values with the same fan pattern as FillGridPositions, then sorts
        /// them ascending. For 3 cards, 0, -0.15, 0.15 becomes -0.15, 0, 0.15. For 4 cards it gives
        /// -0.30, -0.15, 0, 0.15, one step more on the left. An amount of 0 gives an empty list.
        /// </summary>
        private List<float> CreateSortingList(int amount)
        {
            List<float> list = new List<float>();
            int markerEven = 0;
            for (int i = 0; i < amount; i++)
            {
                if (i == 0)
                {
                    list.Add(0);
                    markerEven = 1;
                    continue;
                }
                if (CheckIsEvenOrOdd(i))
                {
                    list.Add(markerEven * offsetForSorting);
                    markerEven++;
                }
                else
                {
                    list.Add(-(markerEven * offsetForSorting));
                }
            }

            list.Sort(delegate (float p1, float p2)
            {
                return p1.CompareTo(p2);
            });
            return list;
        }

        public int GetCurrentCardPositionId()
        {
            return _currentCardIntoPosition;
        }

        /// <summary>
        /// Slot positions for the row's current parity, in list order, which runs left to right for
        /// non-field rows. Every slot is included, not only the occupied ones.
        /// </summary>
        public List<Vector3> GetRowPositions()
        {
            List<Vector3> positions = new List<Vector3>();
            bool even = CheckRowIsEvenOrOdd();
            if (even)
            {
                for (int i = 0; i < evenGridPositionsList.Count; i++)
                {
                    positions.Add(evenGridPositionsList[i].localPosition);
                }
            }
            else
            {
                for (int i = 0; i < oddGridPositionsList.Count; i++)
                {
                    positions.Add(oddGridPositionsList[i].localPosition);
                }
            }
            return positions;
        }

        public float GetOffsetForSorting()
        {
            return offsetForSorting;
        }

        /// <summary>
        /// True when the row holds an even number of cards, zero included.
        /// </summary>
        public bool CheckRowIsEvenOrOdd()
        {
            return _row.Count % 2 == 0;
        }

        public bool RowNeedsSorting()
        {
            return _isDirty;
        }

        /// <summary>
        /// Row score is the sum of the cards' HP, and 0 for an empty row.
        /// </summary>
        public int GetScoreForRow()
        {
            int sum = 0;
            for (int i = 0; i < _row.Count; i++)
            {
                sum += _row[i].GetHP();
            }
            return sum;
        }

        public void SetRowType(E_Row row)
        {
            rowType = row;
        }
        
        public int GetMaxNumberOfCards()
        {
            return maxNumOfCardsPerRow;
        }

        public void ShowCardsBack(bool value)
        {
            for (int i = 0; i < _row.Count; i++)
            {
                _row[i].ShowCardBack(value);
            }
        }

        public void HideSelectedCards()
        {
            for (int i = 0; i < _row.Count; i++)
            {
                _row[i].HideCardSelected();
            }
        }

        public void HideAsPossibleTarget()
        {
            for (int i = 0; i < _row.Count; i++)
            {
                _row[i].HideAsPossibleTarget();
            }
        }

        public void HideAsPossibleRivalTarget()
        {
            for (int i = 0; i < _row.Count; i++)
            {
                _row[i].HideAsPossibleTargetRival();
            }
        }
        
        /// <summary>
        /// Same half-step gap as SortRowOnDrag, but at a given index. An index at or past the end
        /// does nothing, and the dirty flag is left as it is.
        /// </summary>
        public void SortRowFromPosition(int index)
        {
            if (index >= _row.Count) return;
            for (int i = index; i < _row.Count; i++)
            {
                _row[i].MoveToLocal(animationTimeForDragSorting, new Vector3(_row[i].GetInitialPosition().x + offsetForSorting * 0.5f, 0, 0), false, 0);
            }

            for (int i = 0; i < index; i++)
            {
                _row[i].MoveToLocal(animationTimeForDragSorting, new Vector3(_row[i].GetInitialPosition().x - offsetForSorting * 0.5f, 0, 0), false, 0);
            }
        }

        /// <summary>
        /// Sorts only when something changed and the row is not empty; otherwise the callback runs
        /// at once without touching the cards.
        /// </summary>
        public void SortRowAnimated(System.Action onfinished = null)
        {
            if (_isDirty && _row.Count > 0)
            {
                Sort(true, onfinished);
            }
            else
            {
                if (onfinished != null)
                    onfinished();
            }
        }

        /// <summary>
        /// Sorts with animation regardless of the dirty flag, even on an empty row.
        /// </summary>
        public void ForceSortRowAnimated(System.Action onfinished = null)
        {
            Sort(true, onfinished);
        }

        public void SortRowAnimatedOnDrag(CardController card)
        {
            SortRowOnDrag(card);
        }

        public int Count()
        {
            return _row.Count;
        }

        /// <summary>
        /// Appends without moving anything; the dirty flag tells SortRowAnimated to lay the row out
        /// later. The first card goes under the odd pivot and later ones follow the new count's
        /// parity. Only the new card is reparented.
        /// </summary>
        public void AddCard(CardController card)
        {
            _row.Add(card);
            _isDirty = true;
            if (_row.Count == 1)
            {
                 if(oddPivotTR != null)
                    card.SetParent(oddPivotTR);
            }
            else
            {
                SetPivotForRow(card);
            }
            card.SetRow(rowType);
            card.onAnimationEnd = OnAnimationCardEnd;
            card.SetDelegates(OnRemoveCardFromTable, OnKillCard, OnKillCardWithTriggers, OnRemoveDeadCard, OnRemoveCardFromSystem);
        }

        /// <summary>
        /// Inserts at index, or appends when index is at or past the end, and records the slot
        /// used. Only the new card is reparented; the others keep their parent until the next Sort.
        /// IDs are renumbered and targets recomputed, but no card moves here.
        /// </summary>
        public void AddCardInPosition(CardController card, int index)
        {
            _isDirty = true;
            if (_row.Count>index)
            {
                _row.Insert(index, card);
                _currentCardIntoPosition = index;
                SetPivotForRow(card);
            }
            else
            {
                _currentCardIntoPosition = _row.Count;
                _row.Add(card);
                if (_row.Count == 1)
                {
                    card.SetParent(oddPivotTR);
                }
                else
                {
                    SetPivotForRow(card);
                }
            }
            card.SetRow(rowType);
            card.SetPositionID(_currentCardIntoPosition);
            card.onAnimationEnd = OnAnimationCardEnd;
            card.SetDelegates(OnRemoveCardFromTable, OnKillCard, OnKillCardWithTriggers, OnRemoveDeadCard, OnRemoveCardFromSystem);


            // When index lies past the new end, this loop is skipped and the ID set above stands.
            for (int i = index; i < _row.Count; i++)
            {
                _row[i].SetPositionID(i);
            }

            SetInitialPositions();
        }

        /// <summary>
        /// Linear search by uniqueId that returns null when no card matches; the string overload
        /// does the same with GetId().
        /// </summary>
        public CardController GetCard(int uniqueid)
        {
            for (int i = 0; i < _row.Count; i++)
            {
                if (_row[i].uniqueId == uniqueid) return _row[i];
            }
            return null;
        }

        public CardController GetCard(string nameId)
        {
            for (int i = 0; i < _row.Count; i++)
            {
                if (_row[i].GetId() == nameId) return _row[i];
            }
            return null;
        }

        /// <summary>
        /// A card is listed once even if several of its skills match, and only when that trigger is
        /// enabled on it.
        /// </summary>
        public List<CardController> GetCardsWithTrigger(E_SkillTriggerType triggerType)
        {
            List<CardController> row = new List<CardController>();
            for (int i = 0; i < _row.Count; i++)
            {
                for (int j = 0; j < _row[i].skills.Count; j++)
                {
                    if (_row[i].skills[j].GetSkillTriggerType() == triggerType && _row[i].CheckIfTriggerIsEnabled(triggerType) && !row.Contains(_row[i]))
                    {
                        row.Add(_row[i]);
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Null for any index outside the row.
        /// </summary>
        public CardController GetCardFromPosition(int position)
        {
            if (position >= _row.Count || position < 0) return null;
            return _row[position];
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect the row directly.
        /// </summary>
        public List <CardController> GetAllCards()
        {
            return _row;
        }

        /// <summary>
        /// Detaches the card with this uniqueId: it is unparented and its animation hook and
        /// delegates are cleared, so it no longer reports here. It is then removed and later cards
        /// are renumbered. The row is marked dirty even when no card matches, and null is returned
        /// in that case.
        /// </summary>
        public CardController RemoveCardFromRow(int uniqueid)
        {
            CardController card = null;
            int mark = -1;
            _isDirty = true;
            for (int i = _row.Count - 1; i > -1; --i)
            {
                if (_row[i].uniqueId == uniqueid)
                {
                    _row[i].transform.parent = null;
                    _row[i].onAnimationEnd = null;
                    _row[i].SetDelegates(null, null, null, null, null);
                    card = _row[i];
                    mark = i;
                    break;
                }
            }
            if (card != null)
            {
                // Remembers where the card was, so GetCurrentCardPositionId reports the freed
                // slot.
                _currentCardIntoPosition = mark;
                _row.RemoveAt(mark);
                for (int i = mark; i < _row.Count; i++)
                {
                    _row[i].SetPositionID(i);
                }
            }
            return card;
        }

        /// <summary>
        /// Drops the card from the list but keeps its animation hook on this row. Unlike KillCard,
        /// it neither renumbers later cards nor marks the row dirty.
        /// </summary>
        private void OnRemoveCardFromSystem(int id)
        {
            int removeMark = -1;
            for (int i = 0; i < _row.Count; i++)
            {
                if (_row[i].uniqueId == id)
                {
                    _row[i].onAnimationEnd = OnAnimationCardEnd;
                    removeMark = i;
                    break;
                }
            }
            if (removeMark != -1)
            {
                _currentCardIntoPosition = removeMark;
                _row.RemoveAt(removeMark);
            }
        }

        /// <summary>
        /// Forwards a removal to the owner. The card stays in _row here; only its callbacks to this
        /// row are cut, and the row is marked dirty.
        /// </summary>
        private void OnRemoveCardFromTable(CardController card)
        {
            _isDirty = true;
            card.onAnimationEnd = null;
            card.SetDelegates(null, null, null, null, null);
            if (onRemoved != null)
            {
                onRemoved(card);
            }
        }

        /// <summary>
        /// Removes the dead card and reports it only to onKilledToCementery, not to onKilled.
        /// </summary>
        private void OnRemoveDeadCard(int uniqueid)
        {
            CardController card = KillCard(uniqueid);
            if (card != null)
            {
                _isDirty = true;
                if (onKilledToCementery != null)
                {
                    onKilledToCementery(card);
                }
            }
        }

        /// <summary>
        /// Removes the card, then reports it to onKilled before onKilledToCementery.
        /// </summary>
        private void OnKillCard(int id)
        {
            CardController card = KillCard(id);
            if (card != null)
            {
                _isDirty = true;
                if (onKilled != null)
                {
                    onKilled(card);
                }

                if (onKilledToCementery != null)
                {
                    onKilledToCementery(card);
                }
            }
        }

        /// <summary>
        /// Reports the card to both kill callbacks in the same order as OnKillCard, but leaves it
        /// in the row with position IDs unchanged.
        /// </summary>
        private void OnKillCardWithTriggers(int id)
        {
            CardController card = null;
            for (int i = 0; i < _row.Count; i++)
            {
                if (_row[i].uniqueId == id)
                {
                    card = _row[i];
                    break;
                }
            }

            if (card != null)
            {
                _isDirty = true;
                if (onKilled != null)
                {
                    onKilled(card);
                }

                if (onKilledToCementery != null)
                {
                    onKilledToCementery(card);
                }
            }
        }

        /// <summary>
        /// Removes the card by uniqueId and renumbers the cards after it, returning null if no card
        /// matches. The removed card keeps its onAnimationEnd hook, so an animation it finishes
        /// later still counts in OnAnimationCardEnd.
        /// </summary>
        private CardController KillCard(int id)
        {
            int removeMark = -1;
            CardController card = null;
            for (int i = 0; i < _row.Count; i++)
            {
                if (_row[i].uniqueId == id)
                {
                    _row[i].onAnimationEnd = OnAnimationCardEnd;
                    removeMark = i;
                    card = _row[i];
                    break;
                }
            }
            if (removeMark != -1)
            {
                _currentCardIntoPosition = removeMark;
                _row.RemoveAt(removeMark);
                for (int i = removeMark; i < _row.Count; i++)
                {
                    _row[i].SetPositionID(i);
                }
            }
            return card;
        }

        /// <summary>
        /// Appends a placeholder at the right end without marking the row dirty or wiring its
        /// callbacks. Its parent is the pivot that SetPivotForRow would pick for the count before
        /// the placeholder. Its x is one step right of the previous card's target: with three cards
        /// at -0.15, 0, 0.15 it lands at 0.30, and alone it lands at 0.15.
        /// </summary>
        public void AddEmptyCard(CardController card)
        {
            _currentCardIntoPosition = -1;
            _row.Insert(_row.Count, card);

            if (CheckRowIsEvenOrOdd())
            {
                card.SetParent(oddPivotTR);
            }
            else
            {
                card.SetParent(evenPivotTR);
            }

            Vector3 lastPosition;
            card.SetRow(rowType);
            if (_row.Count > 1)
            {
                lastPosition = _row[Count() - 2].GetInitialPosition();
            }
            else
            {
                lastPosition = Vector3.zero;
            }
            card.SetInitialPosition(new Vector3(lastPosition.x + offsetForSorting, 0, 0));
            card.SetLocalPosition(new Vector3(lastPosition.x + offsetForSorting, 0, 0));
            card.SetPositionID(Count() - 1);
            cardEmptyAdded = true;
        }

        /// <summary>
        /// Removes the last card when a placeholder was added, so it relies on the placeholder
        /// still being last. The card is unparented and moved to (5000, 0, 5000) before removal.
        /// </summary>
        public void RemoveEmptyCard()
        {
	        if (cardEmptyAdded)
	        {
		        _row[_row.Count - 1].Unparent();
                _row[_row.Count - 1].SetLocalPosition(new Vector3(5000, 0, 5000));
                _row.RemoveAt(_row.Count - 1);
                cardEmptyAdded = false;
	        }
        }

        /// <summary>
        /// Counts card animation ends. Once the count reaches the row size, the pending sort
        /// callback fires, the row is marked clean and the counter restarts; in a row of three, the
        /// third end triggers this.
        /// </summary>
        private void OnAnimationCardEnd()
        {
            counter += 1;
            if (counter >= _row.Count)
            {
	            if (onRowSorted != null)
                {
		            onRowSorted();
		            onRowSorted = null;
                }
                _isDirty = false;
                counter = 0;
            }
        }
	}
}
