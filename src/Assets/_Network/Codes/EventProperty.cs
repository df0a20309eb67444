/*
 * Byte keys for chat, start time and voice event fields, numbered 0 to 4.
 */
namespace Assets._Network.Codes {
	public enum EventProperty : byte
	{
		ChatMessage,
		ChatSender,
		StartTime,
		VoiceMessage,
		VoiceSettings
	}

}
