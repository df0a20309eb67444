using System.Linq;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The boosts of the selected entity, in the order they came: one place each, showing the
    /// boost's name and the whole seconds it has left; the places beyond the boosts are hidden.
    /// </summary>
    public class BoostQueue : HUDElement
    {
        public dfLabel[] boostLabels = new dfLabel[0];

        public IEntityControllable SelectedEntity { get; private set; }

        public void SelectEntity(IEntityControllable entity)
        {
            SelectedEntity = entity;
        }

        private void Update()
        {
            EntityBoost[] boosts = SelectedEntity != null && SelectedEntity.IsAlive
                ? SelectedEntity.AllCollectedBoosts.Where(boost => boost.Name.Length > 0).ToArray()
                : new EntityBoost[0];
            for (int i = 0; i < boostLabels.Length; i++)
            {
                bool shown = i < boosts.Length;
                boostLabels[i].IsVisible = shown;
                if (shown)
                    boostLabels[i].Text = boosts[i].Name + " " + Mathf.CeilToInt(boosts[i].DeactivationTime - Time.time);
            }
        }
    }
}
