// Stand-in for UnityEngine (Unity engine core): AudioSource (no sound; keeps its settings).
namespace UnityEngine {
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;

        public void Play() { }
        public void Stop() { }

        /// <summary>
        /// Unity creates, and later destroys, a temporary GameObject with an AudioSource to play
        /// the clip; this stub creates none.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
