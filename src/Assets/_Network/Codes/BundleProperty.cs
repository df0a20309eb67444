/*
 * Byte keys for bundle state fields, valued from 0 (ID) to 13 (WaveId) in the order they are
 * declared, so reordering shifts every later key.
 */
namespace Assets._Network.Codes
{
    public enum BundleProperty : byte
    {
        ID,
        Time,
        Data,
        LastTarget,
        EastTeamStage,
        WestTeamStage,
        BountyStart,
        TargetCamp,
        SpawnName,
        BountyKiller,
        IsBountyHuntOn,
        EastTicketsCount,
        WestTicketsCount,
        WaveId
    }
}
