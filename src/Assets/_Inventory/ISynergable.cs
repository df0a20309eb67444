/*
 * Exposes active synergies as a list of SynergyItem and Synergy pairs, where one key may appear
 * more than once.
 */
using System.Collections.Generic;

namespace Assets._Inventory
{
    public interface ISynergable
    {
        List<KeyValuePair<SynergyItem, Synergy>> ActiveSynergies { get; }
    }
}
