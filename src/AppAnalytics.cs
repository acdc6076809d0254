/*
 * Sends Unity Analytics custom events for story progress and for taps on settings, quick mode and
 * several story screen elements. Each method fires one event named by a private constant. Only two
 * of them attach a parameter, a session number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
public static class AppAnalytics {
	private const string SESSION = "Session";
	private const string SESSIONREACHED = "SessionReached";
	private const string OPENEDMILITARYCHANNEL = "Opened Military Channel";
	private const string SETTINGSOPEN = "Opened Settings";
	private const string QUICKMODE = "Enabled QuickMode";
	private const string VOICE = "Touched Voice Transcriptor";
	private const string HEART = "Touched Heart Rate Monitor";
	private const string HANNA = "Touched Hanna in Military Channel";
	public static void ReachedChapter (int sessionNumber) {
		// The event name doubles as the parameter key, so reaching session 3 sends the payload {
		// SessionReached: 3 }.
		Analytics.CustomEvent (SESSIONREACHED, new Dictionary<string, object> { { SESSIONREACHED, sessionNumber } });
	}

	public static void OpenedMilitaryChannel () {
		// The session is read from the loop manager of the Hanna channel. If that manager is not a
		// Game_Loop, the as cast yields null and reading Session throws.
		int session = (WonderSingleton<GUI_LoopFactory>.I.GetLoopManagerForChannel (Story_Holder.GetHolder (ChannelNames.IDENT_CHANNEL_HANNA)) as Game_Loop).Session;

		Analytics.CustomEvent (OPENEDMILITARYCHANNEL, new Dictionary<string, object> { { SESSION, session } });
	}

	public static void SettingsOpened () {
		Analytics.CustomEvent (SETTINGSOPEN);
	}

	public static void ActivatedQuickMode () {
		Analytics.CustomEvent (QUICKMODE);
	}

	public static void ClickedVoiceTranscriptor () {
		Analytics.CustomEvent (VOICE);
	}

	public static void ClickedHeartMonitor () {
		Analytics.CustomEvent (HEART);
	}

	public static void ClickedHannaInMilitaryChannel () {
		Analytics.CustomEvent (HANNA);
	}
}
