/*
 * Plays layered background music. Each LoopGroup owns two looping AudioSources on one mixer group:
 * a new clip starts on the idle source at the group's next beat boundary while the playing one
 * fades out, and then the two swap roles. Start creates the sources, schedules the first base,
 * heartbeat, veins and military tracks, and ties the mixer snapshot blend to the channel switch
 * state. The mood and heart-rate switchers created as fields register with their managers and
 * later call the public Schedule methods, and the overlay group is started at the base track's
 * current position. Volumes are mixer parameters in decibels, where -80 is silent and 0 is full.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace WKSoundManagement
{
    /// <summary>
    /// Loop Group expects two audio sources since it switches between the tracks
    /// </summary>
    public class Sound_BGLoopManager : WonderSingleton<Sound_BGLoopManager>
    {
        [System.Serializable]
        class LoopGroup
        {
            public string name;
            public AudioMixerGroup group;
            [HideInInspector]
            public AudioSource[] sources;
            [HideInInspector]
            public double startTimestamp;
            public int bpm;
            public int switchableOnBeat;
            [HideInInspector]
            public float switchableInterval;
            public float minRuntimeUntilSwitch;

            /// <summary>
            /// currentSource is 0 or 1 and sources holds two entries, so 1 - currentSource always
            /// picks the other source.
            /// </summary>
            public AudioSource usedSource { get { return sources[currentSource]; } }
            public AudioSource unusedSource { get { return sources[1 - currentSource]; } }

            int currentSource;
            public void ToggleSource()
            {
                currentSource = 1 - currentSource;
            }
        }

        [SerializeField]
        LoopGroup baseSound;

        [SerializeField]
        LoopGroup additionalLoops;

        [SerializeField]
        LoopGroup heartBeat;

        [SerializeField]
        LoopGroup heartBeat_veins;

        [SerializeField]
        LoopGroup military;

        [SerializeField]
        AudioMixer mixer;

        [SerializeField]
        AudioMixerSnapshot[] mainChannelToMilitaryChannel;

        [SerializeField]
        AudioMixerSnapshot options;

        [SerializeField]
        AudioMixerSnapshot intro;

        bool _atmoNeedsHeartbeat;
        bool _fadingHeart;

        #region Mood
        Sound_MoodSwitcher switcher = new Sound_MoodSwitcher();
        Sound_HeartRateSwitcher heartSwitcher = new Sound_HeartRateSwitcher();
        #endregion

        float minimumScheduleTime = 0.1f;

        void StartNewLoop (LoopGroup group)
		{
            group.startTimestamp = AudioSettings.dspTime;
            // Seconds between switch points. Example: 120 bpm with switchableOnBeat 8 gives 60 /
            // 120 * 8 = 4 s.
            group.switchableInterval = 60f / group.bpm * group.switchableOnBeat;

			// Sources are created once; a later call, as from Reset, only stops them and clears
			// their clips, keeping which source counts as used.
			if (group.sources == null || group.sources.Length == 0)
			{
				GameObject sourceParent = new GameObject(group.name);
				sourceParent.transform.parent = transform;

				group.sources = new AudioSource[2];
				group.sources[0] = sourceParent.AddComponent<AudioSource>();

				group.sources[0].loop = true;
				group.sources[0].outputAudioMixerGroup = group.group;

				group.sources[1] = sourceParent.AddComponent<AudioSource>();
				group.sources[1].loop = true;
				group.sources[1].outputAudioMixerGroup = group.group;
			}
			else
			{
				foreach (var source in group.sources)
				{
					source.Stop();
					source.clip = null;
				}
			}
        }

        void StartNewOverlay (LoopGroup overlayGroup, SoundFileHolder overlay)
        {
            // A null clip fades both overlay sources to silence over 5 s without stopping them.
            if(overlay.clip == null)
			{
                DOTween.Kill(overlayGroup.unusedSource);
                DOTween.Kill(overlayGroup.usedSource);
                overlayGroup.usedSource.DOFade(0, 5);
                overlayGroup.unusedSource.DOFade(0, 5);
			}
			else
			{
				// The overlay starts where the base track will be when it comes in, wrapped to the
				// overlay's length. Example: base at 7 s, delay 2.5 s and an 8 s overlay give 9.5
				// % 8 = 1.5 s. The delay is at least 0.1 s, so the swap has not happened yet and
				// unusedSource is still the newly scheduled source.
				float newTime = baseSound.usedSource.time;
				newTime += ScheduleNewTrack(overlayGroup, overlay);
				newTime %= overlay.clip.length;

				overlayGroup.unusedSource.time = newTime;
			}
        }

        /// <summary>
        /// Schedules a clip for the group, whenever its switchable interval is up.
        /// The next track must fade in within this group's switchable interval so it'll be seemless and comes in at the correct beat.
        /// Upcoming track can span into the next switchable interval without having to wait until the next cycle, as long as the current track has played for at least the group's min runtime and has fully faded out.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="clip"></param>
        float ScheduleNewTrack(LoopGroup group, SoundFileHolder clip)
        {
            double now = AudioSettings.dspTime;
            // Time left until the next whole interval since startTimestamp. Example: a 4 s
            // interval and 9.5 s elapsed give 4 - 1.5 = 2.5 s.
            float nextSwitchableTimestamp = group.switchableInterval - (float)(now - group.startTimestamp) % group.switchableInterval;
            // Moves whole intervals later while the start is under 0.1 s away or while the playing
            // track would not yet have run minRuntimeUntilSwitch. Example: playing for 3 s with a
            // 10 s minimum, 2.5 s becomes 6.5 and then 10.5, where 3 + 10.5 reaches 10.
            while (nextSwitchableTimestamp < minimumScheduleTime || (group.usedSource.isPlaying && group.usedSource.time + nextSwitchableTimestamp < group.minRuntimeUntilSwitch))
            {
                nextSwitchableTimestamp += group.switchableInterval;
            }
            group.unusedSource.clip = clip.clip;
            group.unusedSource.volume = 0;
            group.unusedSource.PlayScheduled(now + nextSwitchableTimestamp);

            // Killing earlier tweens on this source keeps an older fade from overriding the new
            // fade-in.
            DOTween.Kill(group.unusedSource);
            group.unusedSource.DOFade(clip.volume, 4).SetDelay(nextSwitchableTimestamp);

            // The old source stops exactly when its 4 s fade-out ends. Used and unused swap as
            // that fade starts, when the new track comes in, so a track scheduled during the fade
            // replaces the old one and waits on the new one's runtime.
            group.usedSource.SetScheduledEndTime(now + nextSwitchableTimestamp + 4);
            DOTween.Kill(group.usedSource);
            group.usedSource.DOFade(0, 4).SetDelay(nextSwitchableTimestamp).OnStart(() => { group.ToggleSource(); });

            return nextSwitchableTimestamp;
        }

        void Start ()
		{
            // The heartbeat starts silent; the music volume comes from PlayerPrefs, on by default,
            // and is applied instantly.
            mixer.DOSetFloat("c1_heart_vol", -80, 5);
            mixer.DOSetFloat("Music_Volume", PlayerPrefs.GetInt("Music_Volume", 1) == 1 ?0 :- 80, 0);

            StartNewLoop(baseSound);
            StartNewLoop(heartBeat);
            StartNewLoop(military);
            // The additional loops group gets no track here; the mood switcher fills it through
            // ScheduleOverlayTrack.
            StartNewLoop(additionalLoops);
            StartNewLoop(heartBeat_veins);

            ScheduleNewTrack(heartBeat, Sound_Loader.I.GetSoundfile(HeartBeats.loop_heartbeat_01));
            ScheduleNewTrack(heartBeat_veins, Sound_Loader.I.GetSoundfile(HeartBeats.loop_veins_01));
            ScheduleNewTrack(baseSound, Sound_Loader.I.GetSoundfile(Atmo.loop_music_base));
            ScheduleNewTrack(military, Sound_Loader.I.GetSoundfile(Atmo.loop_military_bg));

            // Both events feed the switch state into the snapshot blend, and the current state is
            // applied once right away.
            ChannelSwitchManager.I.onSwitchingStateUpdated += SwitchBetweenChannels;
            ChannelSwitchManager.I.onSwitchingEnded += SwitchBetweenChannels;
            SwitchBetweenChannels(ChannelSwitchManager.I.currentSwitchState);
        }

        public void Reset ()
        {
            // Unsubscribes first, so Start does not add the handlers twice. Unity also calls a
            // method named Reset in the editor when the component is reset; outside play mode it
            // does nothing.
            if (!Application.isPlaying) return;
            OnDestroy();
            ChannelSwitchManager.I.Reset();
            Start();
        }

        void OnDestroy()
        {
            ChannelSwitchManager.I.onSwitchingStateUpdated -= SwitchBetweenChannels;
            ChannelSwitchManager.I.onSwitchingEnded -= SwitchBetweenChannels;
        }

        public void ScheduleBaseTrack(SoundFileHolder track)
        {
            ScheduleNewTrack(baseSound, track);
        }

        public void ScheduleOverlayTrack(SoundFileHolder track)
        {
            StartNewOverlay(additionalLoops, track);
        }

        public void ScheduleHeartbeat(SoundFileHolder track)
        {
            ScheduleNewTrack(heartBeat, track);
        }

        public void ScheduleVeins(SoundFileHolder track)
        {
			ScheduleNewTrack(heartBeat_veins, track);
        }

        public void FadeHeartbeat (float volume)
        {
            // Maps 0..1 linearly to -80..0 dB over 5 s, so 0.5 gives -40 dB. Any value above 0
            // marks the heartbeat as needed by the atmosphere, which blocks button fades.
            _atmoNeedsHeartbeat = volume > 0;
            mixer.DOSetFloat("c1_heart_vol", Mathf.Lerp(-80, 0, volume), 5);
        }

        /// <summary>
        /// Ignored while the atmosphere keeps the heartbeat audible or while a button fade is
        /// already running.
        /// </summary>
        public void FadeHeartbeatByButton()
        {
            if(_atmoNeedsHeartbeat)
            {
                return;
            }

            if(_fadingHeart)
            {
                return;
            }

            _fadingHeart = true;
            StartCoroutine(FadeHeartbeatByButtonCo());
        }

        /// <summary>
        /// Finishes running mixer tweens, raises the heartbeat to 0 dB in 0.1 s and holds it 11 s.
        /// It then fades back to -80 dB over 2 s, unless FadeHeartbeat has asked for the heartbeat
        /// meanwhile; both exits clear _fadingHeart.
        /// </summary>
        IEnumerator FadeHeartbeatByButtonCo()
        {
            mixer.DOComplete();
            mixer.DOSetFloat("c1_heart_vol", Mathf.Lerp(-80, 0, 1), 0.1f);
            yield return new WaitForSeconds(11);
            if(_atmoNeedsHeartbeat)
            {
                _fadingHeart = false;
                yield break;
            }
            mixer.DOSetFloat("c1_heart_vol", Mathf.Lerp(-80, 0, 0), 2);
            _fadingHeart = false;
        }

        public void SwitchBetweenChannels(float alpha)
        {
            // The first snapshot gets alpha squared and the second the rest. Example: 0.5 gives
            // 0.25 and 0.75, while 1 gives the first snapshot alone, as FadeToMainLoop uses.
            float[] weights = new float[] { alpha*alpha, 1 - alpha*alpha };
            mixer.TransitionToSnapshots(mainChannelToMilitaryChannel, weights, 2);
        }

        public void FadeAtmoOverlay(bool enable)
        {
            mixer.DOSetFloat("c1_atmo_overlay_vol", enable ? 0 : -80, 2);
        }

        public void ToggleMusic(bool enable)
        {
            mixer.DOSetFloat("Music_Volume", enable? 0 : -80, 2);
            PlayerPrefs.SetInt("Music_Volume", enable ? 1 : 0);
        }

        public bool MusicEnabled()
        {
            float val;
            mixer.GetFloat("Music_Volume", out val);
            // Reads the mixer's current value, so during the 2 s fade started by
            // ToggleMusic(false) it still reports true.
            return val > -80;
        }

        public void ToggleOptions(bool enable)
        {
            if(enable)
            {
                // Turning options off restores the blend for the current switch state, not a
                // stored earlier snapshot.
                mixer.TransitionToSnapshots(new AudioMixerSnapshot[] { options }, new float[] { 1 }, 0.5f);
            }
            else
            {
                SwitchBetweenChannels(ChannelSwitchManager.I.currentSwitchState);
            }
        }

        public void PlayIntro()
        {
            // Jumps to the intro snapshot with no transition time.
            mixer.TransitionToSnapshots(new AudioMixerSnapshot[] { intro }, new float[] { 1 }, 0);
        }

        public void FadeToMainLoop()
        {
            SwitchBetweenChannels(1);
        }
    }

    [System.Serializable]
    public class SoundFileHolder
    {
        public AudioClip clip;
        /// <summary>
        /// Target volume the new track fades up to in ScheduleNewTrack.
        /// </summary>
        [Range(0, 1)]
        public float volume = 1;
    }
}
