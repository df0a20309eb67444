/*
 * Mutagen tiers numbered from 1, so the default value 0 matches no named member.
 */
using System;

namespace Assets._Mutagens.New
{
    [Serializable]
    public enum MutagenTier
    {
        Basic = 1,
        Advanced = 2,
        PeakOfEvolution = 3,
        None = 4
    }
}
