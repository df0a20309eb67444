/*
 * Wraps an entity activator in the attacker sender and exposes its four skill properties as
 * read-only pass-throughs. Nothing here reports a change.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using Assets._Network.Sender.NewInventory;
using Assets._Photon;
using Assets;
using ExitGames.Client.Photon;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Assets._Inventory;
using Assets._Controller.Dispatcher;

public class EntityActivatorSender : Assets._Network.Sender.BasicEntity.AttackerSender,
    Assets._Controllable.BasicEntity.IAttackerControllable,IEntityControllable, IEntityActivatorControllable
{
    private readonly EntityActivator activator;

    #region Initialization

    /// <summary>
    /// Intiialize activator sender
    /// </summary>
    /// <param name="entity">activator to initialize with</param>
    public EntityActivatorSender(EntityActivator entity)
        : base(entity)
    {
        // Kept typed as EntityActivator for the skill getters; the base receives the same object.
        activator = entity;
    }

    #endregion

    #region Implementation of IEntityActivatorControllable

    /// <summary>
    /// Each getter reads straight from the activator, so this class never puts these skills into a
    /// property change.
    /// </summary>
    public Skill SkillOnSelectAndSee
    {
        get
        {
            return activator.SkillOnSelectAndSee;
        }
    }

    public Skill SkillOnHit
    {
        get
        {
            return activator.SkillOnHit;
        }
    }

    public Skill SkillOnSee
    {
        get
        {
            return activator.SkillOnSee;
        }
    }
    public Skill SkillOnLineColide
    {
        get
        {
            return activator.SkillOnLineColide;
        }
    }

    #endregion
}
