/*
 * Turns heart-rate levels from HeartMonitorManager into heartbeat and veins loops and a heartbeat
 * volume on Sound_BGLoopManager. It registers itself when constructed, and Sound_BGLoopManager
 * constructs one as a field, so HeartMonitorManager.I must exist by then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WKSoundManagement
{
    public class Sound_HeartRateSwitcher : I_HeartMonitor
    {
        public Sound_HeartRateSwitcher() : base ()
        {
            HeartMonitorManager.I.AddNewHeartMonitor(this);
        }

        public void SetMood(HeartMonitorManager.HeartRate heartRate)
        {
            switch (heartRate)
            {
                // The three calm levels go back to the first loops and fade the heartbeat out; the
                // loops stay scheduled, and only the mixer volume drops.
                case HeartMonitorManager.HeartRate.Low:
                case HeartMonitorManager.HeartRate.Medium:
                case HeartMonitorManager.HeartRate.Normal:
                    {
                        Sound_BGLoopManager.I.ScheduleHeartbeat(Sound_Loader.I.GetSoundfile(HeartBeats.loop_heartbeat_01));
                        Sound_BGLoopManager.I.ScheduleVeins(Sound_Loader.I.GetSoundfile(HeartBeats.loop_veins_01));
                        Sound_BGLoopManager.I.FadeHeartbeat(0);
                    }
                    break;
                // Higher levels make the heartbeat audible and pick higher-numbered loops:
                // Increased and SlighlyHigher share the second heartbeat loop, and High and
                // VeryHigh each step up one loop.
                case HeartMonitorManager.HeartRate.Increased:
                case HeartMonitorManager.HeartRate.SlighlyHigher:
                    {
                        Sound_BGLoopManager.I.FadeHeartbeat(1);

                        Sound_BGLoopManager.I.ScheduleVeins(Sound_Loader.I.GetSoundfile(HeartBeats.loop_veins_01));
                        Sound_BGLoopManager.I.ScheduleHeartbeat(Sound_Loader.I.GetSoundfile(HeartBeats.loop_heartbeat_02));
                    }
                    break;
                case HeartMonitorManager.HeartRate.High:
                    {
                        Sound_BGLoopManager.I.FadeHeartbeat(1);

                        Sound_BGLoopManager.I.ScheduleVeins(Sound_Loader.I.GetSoundfile(HeartBeats.loop_veins_02));
                        Sound_BGLoopManager.I.ScheduleHeartbeat(Sound_Loader.I.GetSoundfile(HeartBeats.loop_heartbeat_03));
                    }
                    break;
                case HeartMonitorManager.HeartRate.VeryHigh:
                    {
                        Sound_BGLoopManager.I.FadeHeartbeat(1);

                        Sound_BGLoopManager.I.ScheduleVeins(Sound_Loader.I.GetSoundfile(HeartBeats.loop_veins_03));
                        Sound_BGLoopManager.I.ScheduleHeartbeat(Sound_Loader.I.GetSoundfile(HeartBeats.loop_heartbeat_04));
                    }
                    break;
                // Flatline only silences the heartbeat and leaves whatever loops are playing.
                case HeartMonitorManager.HeartRate.Flatline:
                    {
                        Sound_BGLoopManager.I.FadeHeartbeat(0);
                    }
                    break;
            }
        }

        public void SetHeartRatesOverTime(List<HeartMonitorManager.HeartRate> heartRates, float totalTime)
        {
            // Only the last rate in the list is used and totalTime is ignored; the list must hold
            // at least one entry.
            SetMood(heartRates[heartRates.Count - 1]);
        }

        public void FadeIn()
        {
            
        }

        public void FadeOut()
        {
            
        }
    }
}
