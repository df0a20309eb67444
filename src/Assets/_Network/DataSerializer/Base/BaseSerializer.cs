/*
 * Concrete EntitySerializer subtype, derived directly from it with no members of its own.
 */
using Assets._Network.Codes;
using Assets._Network.DataSerializer.Entity;

namespace Assets._Network.DataSerializer.Base
{
    internal class BaseSerializer : EntitySerializer
    {
    }
}
