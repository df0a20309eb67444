/*
 * Byte keys for debug data fields, from Time at 0 through Message at 4.
 */
namespace Assets._Network.Codes {
	internal enum DebugProperty : byte {
        Time,
		ID,
        Action,
		Arguments,
        Message
	}

}
