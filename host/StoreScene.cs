using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using welvalin.ui;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// What the menu scene holds for the store and the pack screen beyond blank placeholders: the
    /// pack type tabs' images, the pack animator's four reward cards and their places, the two
    /// draggable packs and the socket they are dropped on.
    /// </summary>
    public static class StoreScene
    {
        public static void Build(List<ScreenBase> screens)
        {
            StoreScreen store = screens.OfType<StoreScreen>().FirstOrDefault();
            if (store != null)
            {
                // Each tab shows a background and the expansion's icon (StoreScreen reads the second image).
                foreach (PackTypeItem tab in GameHost.GetField<PackTypeItem[]>(store, "PackTypeItems"))
                    for (int i = 0; i < 2; i++)
                        new GameObject("Image" + i, typeof(Image)).transform.SetParent(tab.transform, false);
            }
            PackOpenScreen pack = screens.OfType<PackOpenScreen>().FirstOrDefault();
            if (pack == null)
                return;
            PackAnimatorController animator = pack.PackOpenSystem.GetComponent<PackAnimatorController>();
            PointAt(animator, "PackOpenScreen", pack);
            animator.RewardCards = new List<GameObject>();
            animator.FinalCardsPosPanoramic = new List<Transform>();
            animator.FinalCardsPosSquared = new List<Transform>();
            for (int i = 0; i < animator.numberOfRewardCards; i++)
            {
                GameObject card = GameObject.CreateSceneObject("RewardCard" + i);
                card.transform.SetParent(pack.PackOpenSystem.transform, false);
                card.AddComponent<RewardCard>();
                animator.RewardCards.Add(card);
                animator.FinalCardsPosPanoramic.Add(Place(pack.PackOpenSystem, "CardPosPanoramic" + i));
                animator.FinalCardsPosSquared.Add(Place(pack.PackOpenSystem, "CardPosSquared" + i));
            }
            pack.chipSocketImg.gameObject.tag = "ChipsetSocket";
            foreach (E_GameExpansions expansion in new[] { E_GameExpansions.VANILLA, E_GameExpansions.OUTCAST })
            {
                GameObject packObject = GameObject.CreateSceneObject("Pack" + expansion);
                packObject.transform.SetParent(pack.PacksLeftPanel.transform, false);
                IPackDrag drag = packObject.AddComponent<IPackDrag>();
                drag.packExpa = expansion;
                PointAt(drag, "PackOpenManager", pack);
            }
            pack.gameObject.AddComponent<PackGestures>();
        }

        // A field naming the screen points at the listed screen; the blank one made for it goes.
        private static void PointAt(Component component, string field, PackOpenScreen screen)
        {
            PackOpenScreen blank = GameHost.GetField<PackOpenScreen>(component, field);
            if (blank != null && blank != screen)
                Object.Destroy(blank.gameObject);
            GameHost.SetField(component, field, screen);
        }

        private static Transform Place(GameObject parent, string name)
        {
            GameObject place = new GameObject(name);
            place.transform.SetParent(parent.transform, false);
            return place.transform;
        }
    }

    /// <summary>
    /// The finger on the pack screen: drags a pack onto the socket (begin, move, release over the
    /// socket, as the event system delivers them) and taps the reward cards. The host reaches these
    /// as taps: "PackGestures DragVanillaPack", "PackGestures FlipCards".
    /// </summary>
    public class PackGestures : MonoBehaviour
    {
        public void DragVanillaPack()
        {
            StartCoroutine(Drag(E_GameExpansions.VANILLA));
        }

        public void DragOutcastPack()
        {
            StartCoroutine(Drag(E_GameExpansions.OUTCAST));
        }

        public void FlipCards()
        {
            foreach (RewardCard card in GetComponentsInChildren<RewardCard>())
                card.OnMouseDown();
        }

        private IEnumerator Drag(E_GameExpansions expansion)
        {
            PackOpenScreen screen = GetComponent<PackOpenScreen>();
            IPackDrag pack = screen.PacksLeftPanel.GetComponentsInChildren<IPackDrag>().First(p => p.packExpa == expansion);
            PointerEventData pointer = new PointerEventData(EventSystem.current)
            {
                pointerCurrentRaycast = new RaycastResult { gameObject = screen.chipSocketImg.gameObject },
            };
            pack.OnBeginDrag(pointer);
            yield return new WaitForSeconds(0.2f);
            pointer.delta = new Vector2(0.1f, 0.1f);
            pack.OnDrag(pointer);
            yield return null;
            pack.OnEndDrag(pointer);
        }
    }
}
