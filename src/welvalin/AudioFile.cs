using UnityEngine;

namespace welvalin
{
    /// <summary>
    /// A clip set in the scene and the id of its playing instance, once played.
    /// </summary>
    [System.Serializable]
    public class AudioFile
    {
        [SerializeField]
        private AudioClip clip;

        public int id { get; private set; } = -1;

        public AudioClip GetClip()
        {
            return clip;
        }

        public void SetId(int newId)
        {
            id = newId;
        }
    }

    public enum Fade
    {
        In,
        Out
    }
}
