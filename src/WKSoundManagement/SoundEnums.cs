namespace WKSoundManagement
{
    // Each value is named like its clip, which is how Sound_Loader finds it.

    public enum ChannelSwitch { ToMilitary, ToMain, NewMessages }

    public enum Beeps { fx_writing_01, fx_writing_02 }

    public enum IntroSounds { loop_checkSystem_loadingscreen }

    public enum HeartBeats
    {
        loop_heartbeat_01, loop_heartbeat_02, loop_heartbeat_03, loop_heartbeat_04,
        loop_veins_01, loop_veins_02, loop_veins_03
    }

    public enum Atmo
    {
        loop_music_base, loop_military_bg,
        loop_music_calm, loop_music_joy, loop_music_action, loop_music_sadness, loop_music_fear
    }
}
