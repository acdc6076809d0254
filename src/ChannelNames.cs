/*
 * Maps the Channels enum to the string identifiers used to look up story holders and tag new
 * messages; any other value logs an error and returns "error".
 */
using UnityEngine;
public static class ChannelNames {
    public enum Channels {
        hanna,
        military
    }

	public const string IDENT_CHANNEL_HANNA = "channel_1";
	public const string IDENT_CHANNEL_MILITARY = "channel_2";
	
	public static string GetIdentifierForChannel(Channels channel) {
		switch (channel) {
			case Channels.hanna:
					return IDENT_CHANNEL_HANNA;
			case Channels.military:
					return IDENT_CHANNEL_MILITARY;
			default:
					Debug.LogError("This should not happen");
					return "error";
		}
	}
}
