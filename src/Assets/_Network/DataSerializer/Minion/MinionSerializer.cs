/*
 * Concrete MoverSerializer subtype, publicly constructible like the hero serializer.
 */
using Assets._Network.DataSerializer.Entity;

namespace Assets._Network.DataSerializer.Minion
{
    internal class MinionSerializer : MoverSerializer
    {
        public MinionSerializer()
        {
            
        }
    }
}
