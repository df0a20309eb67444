/*
 * Byte error codes, numbered from 0 (RoomNameTaken) to 7 (ReplayDownloadingError).
 */
namespace Assets._Network.Codes {
	public enum Errors : byte
	{
		RoomNameTaken,
		RoomFull,
		NetworkError,
        NoHeadlessRooms,
        HeadlessError,
        AFK,
        RoomDoesNotExist,
		ReplayDownloadingError
	}
}
