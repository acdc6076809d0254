/*
 * Picks the overlay music loop for a mood from MoodManager and hands it to
 * Sound_BGLoopManager.ScheduleOverlayTrack. Constructing it registers it with MoodManager, and
 * Sound_BGLoopManager constructs one as a field, so MoodManager.I must exist by then.
 */
namespace WKSoundManagement
{
    public class Sound_MoodSwitcher : I_MoodEffect
    {
        public Sound_MoodSwitcher() : base()
        {
            MoodManager.I.AddMoodEffect(this);
        }

        public void SetMoodsOverTime(System.Collections.Generic.List<MoodHandler.Mood> mood, float totalTime)
        {
            // Applies only the entry that Peek(0) returns and ignores totalTime.
            SetMood(mood.Peek(0));
        }

        public void SetMood(MoodHandler.Mood mood)
        {
            switch (mood)
            {
                // none plays the calm loop, the same as calm; a mood missing from this switch
                // leaves the overlay unchanged.
                case MoodHandler.Mood.none:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_calm));
                        break;
                    }
                case MoodHandler.Mood.calm:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_calm));
                        break;
                    }
                case MoodHandler.Mood.joy:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_joy));
                        break;
                    }
                case MoodHandler.Mood.action:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_action));
                        break;
                    }
                case MoodHandler.Mood.sadness:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_sadness));
                        break;
                    }
                case MoodHandler.Mood.fear:
                    {
                        Sound_BGLoopManager.I.ScheduleOverlayTrack(Sound_Loader.I.GetSoundfile(Atmo.loop_music_fear));
                        break;
                    }
            }
        }
    }
}
