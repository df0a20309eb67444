using Assets._Controllable.BasicEntity;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The boosts of the selected entity.
    /// </summary>
    public class BoostQueue : HUDElement
    {
        public IEntityControllable SelectedEntity { get; private set; }

        public void SelectEntity(IEntityControllable entity)
        {
            SelectedEntity = entity;
        }
    }
}
