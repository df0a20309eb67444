/*
 * Byte codes for debug actions, where Cheat is 0 and ConsoleLog is 1.
 */
namespace Assets._Network.Codes {
	internal enum DebugAction : byte {
		Cheat,
        ConsoleLog
	}
}
