using System.Collections.Generic;
using UnityEngine;

namespace WKSoundManagement
{
    /// <summary>
    /// Plays sound effects on audio sources of its own. One-shot sources are reused once they
    /// are done; a looping sound keeps its source under its identifier until it is stopped.
    /// </summary>
    public class Sound_Manager : WonderSingleton<Sound_Manager>
    {
        private List<AudioSource> oneShotSources = new List<AudioSource>();
        private Dictionary<string, AudioSource> loopSourcesByIdentifier = new Dictionary<string, AudioSource>();

        /// <summary>
        /// A loop without an identifier is kept under the sound's name.
        /// </summary>
        public void PlaySound(System.Enum sound, bool loop = false, string identifier = null)
        {
            SoundFileHolder file = Sound_Loader.I.GetSoundfile(sound);
            AudioSource source = loop ? GetLoopSource(identifier ?? sound.ToString()) : GetOneShotSource();
            source.clip = file.clip;
            source.volume = file.volume;
            source.loop = loop;
            source.Play();
        }

        public void StopSound(string identifier)
        {
            AudioSource source;
            if (loopSourcesByIdentifier.TryGetValue(identifier, out source))
                source.Stop();
        }

        private AudioSource GetLoopSource(string identifier)
        {
            AudioSource source;
            if (!loopSourcesByIdentifier.TryGetValue(identifier, out source))
            {
                source = gameObject.AddComponent<AudioSource>();
                loopSourcesByIdentifier.Add(identifier, source);
            }
            return source;
        }

        private AudioSource GetOneShotSource()
        {
            foreach (AudioSource source in oneShotSources)
            {
                if (!source.isPlaying)
                    return source;
            }
            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            oneShotSources.Add(newSource);
            return newSource;
        }
    }
}
