/*
 * Byte codes for game events, from Start at 0 to ShowWinner at 17. Adding new codes at the end
 * leaves every existing value unchanged.
 */
namespace Assets._Network.Codes {
	internal enum GameEvent : byte {
		Start,
		BotPlayerData,
		RoomCommands,
		PalyerInfo,
		EntityPropertiesChanged,
		SpawnMinions,
        FinishGame,
        SyncTools,
        ChatMessage,
		EntityAction,
        PlayerReconnect,
        VoiceMessage,
        VoiceSettings,
        PlayerCommands,
        DebugCommands,
        BundleChanged,
        PingTarget,
        ShowWinner,

	}
}
