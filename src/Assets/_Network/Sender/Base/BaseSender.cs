/*
 * Network sender for a Base entity, built on EntitySender with 0.3f.
 */
using Assets._Controllable.Base;
using Assets._Network.Sender.BasicEntity;

namespace Assets._Network.Sender.Base
{
    class BaseSender : EntitySender, IBaseControllable
    {
        public BaseSender(Assets._Controllable.Base.Base entity) : base(entity, 0.3f)
        {
        }
    }
}
