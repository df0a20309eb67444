/*
 * Byte codes for entity actions: CastSkill is 0, Teleport is 1 and UseItem is 2.
 */
namespace Assets._Network.Codes {
	internal enum EntityAction : byte {
		CastSkill,
        Teleport,
        UseItem
	}

}
