/*
 * Wraps an AttackingSpawn so that changes made through it are reported with OnPropertyChanged
 * before they are applied to the spawn. The constructor reports owner, scale, commands and look-at
 * position at once. GetAllProperties writes the same four keys after the base class's, so a full
 * snapshot and the change stream carry the same data. LifeTime is forwarded without being
 * reported.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using ExitGames.Client.Photon;

// ReSharper disable once CheckNamespace
public class AttackingSpawnSender : AttackerSender, IAttackingSpawnControllable
{
    private readonly AttackingSpawn spawn;

    public AttackingSpawnSender(AttackingSpawn spawn) : base(spawn)
    {
        this.spawn = spawn;
        // The owner is sent as its Id, with -1 for no owner. The snapshot and the SpawnOwner
        // setter use the same encoding.
        OnPropertyChanged(EntityProperty.OwnerID, spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1,true);
        OnPropertyChanged(EntityProperty.Scale, spawn.transform.localScale,true);
        OnPropertyChanged(EntityProperty.Commands, spawn.Commands,true);
        OnPropertyChanged(EntityProperty.LookAtPosition, spawn.LookAtPosition,true);
    }

    public override void GetAllProperties(Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        toSendHashtable[EntityProperty.OwnerID] = spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1;
        toSendHashtable[EntityProperty.Scale] = spawn.transform.localScale;
        toSendHashtable[EntityProperty.Commands] = spawn.Commands;
        toSendHashtable[EntityProperty.LookAtPosition] = spawn.LookAtPosition;
    }

    public UnityEngine.Vector3 LookAtPosition
    {
        get { return spawn.LookAtPosition; }
        set
        {
            // Passes false as the last argument, where the other reports pass true; the base class
            // decides what that flag does.
            OnPropertyChanged(EntityProperty.LookAtPosition, value,false);
            spawn.LookAtPosition = value;
        }
    }

    public virtual string[] Commands
    {
        get { return spawn.Commands; }
        set
        {
            OnPropertyChanged(EntityProperty.Commands, value,true);
            spawn.Commands = value;
        }
    }

    public float LifeTime
    {
        get { return spawn.LifeTime; }
        set { spawn.LifeTime = value; }
    }
    public float LifeTimeLeft
    {
        get { return spawn.LifeTimeLeft; }
    }

    public SpawnType TypeOfSpawn
    {
        get { return spawn.TypeOfSpawn; }
    }

    public bool IsSelfDestruct
    {
        get { return spawn.IsSelfDestruct; }
    }

    public Skill Skill
    {
        get { return spawn.Skill; }
    }

    /// <summary>
    /// Sends an action table with type CastSkill before running the skill locally.
    /// </summary>
    public void UseSkill()
    {
        var hash = new Hashtable();
        hash[ActionProperty.ActionType] = EntityAction.CastSkill;
        SendAction(hash);
        spawn.UseSkill();
    }

    public IEntityControllable SpawnOwner
    {
        get { return spawn.SpawnOwner; }
        set {
            OnPropertyChanged(EntityProperty.OwnerID, value != null ? value.Id : -1,true);
            spawn.SpawnOwner = value;
        }
    }

    public SpawnSpecialisation SpecialistationOfSpawn
    {
        get { return spawn.SpecialistationOfSpawn; }
    }
}
