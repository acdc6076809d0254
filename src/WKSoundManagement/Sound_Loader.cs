using UnityEngine;

namespace WKSoundManagement
{
    /// <summary>
    /// Hands out the sound files set in the inspector. A file is found by its clip's name, which
    /// is the name of the sound's enum value.
    /// </summary>
    public class Sound_Loader : WonderSingleton<Sound_Loader>
    {
        [SerializeField]
        private SoundFileHolder[] sounds;

        /// <summary>
        /// A missing sound gives a holder without a clip, which plays nothing.
        /// </summary>
        public SoundFileHolder GetSoundfile(System.Enum sound)
        {
            string soundName = sound.ToString();
            foreach (SoundFileHolder holder in sounds)
            {
                if (holder.clip != null && holder.clip.name == soundName)
                    return holder;
            }
            Debug.LogError("No sound file for " + soundName);
            return new SoundFileHolder();
        }
    }
}
