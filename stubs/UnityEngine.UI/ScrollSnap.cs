// Stand-in for Unity UI Extensions' ScrollSnap (UnityEngine.UI.Extensions): holds the current page, moves nothing.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        int page;

        public void ChangePage(int page)
        {
            this.page = page < 0 ? 0 : page;
        }

        public int CurrentPage()
        {
            return page;
        }
    }
}
