/*
 * Describes a synergy pattern by its own Id, its SynergyItem Id and a pair of Ids that form the
 * pattern.
 */
using Assets._Common;
using System.Collections.Generic;

namespace Assets._Inventory
{
    public interface ISynergyPattern
    {
        Id Id { get; }
        Id SynergyItemId { get; }
        KeyValuePair<Id, Id> Pattern { get; }
    }
}
