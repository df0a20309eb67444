/*
 * Wraps a SimpleSpawn on EntitySender, passing 0.3f to the base constructor. The reporting setters
 * (owner, commands, look-at position) call OnPropertyChanged first and then update the spawn. The
 * constructor reports owner, scale, commands and look-at position, and GetAllProperties adds those
 * four to what the base writes.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using ExitGames.Client.Photon;

// ReSharper disable once CheckNamespace
public class SimpleSpawnSender : EntitySender, ISpawnControllable
{
    private readonly SimpleSpawn spawn;


    public SimpleSpawnSender(SimpleSpawn spawn) : base(spawn, 0.3f)
    {
        this.spawn = spawn;
        OnPropertyChanged(EntityProperty.OwnerID, spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1, true);
        OnPropertyChanged(EntityProperty.Scale, spawn.transform.localScale, true);
        OnPropertyChanged(EntityProperty.Commands, spawn.Commands, true);
        OnPropertyChanged(EntityProperty.LookAtPosition, spawn.LookAtPosition, true);
    }

    public override void GetAllProperties(Hashtable toSendHashtable)
    {
        // Base properties go in first; these four keys are then added or overwritten.
        base.GetAllProperties(toSendHashtable);
        // No owner is sent as -1; otherwise the owner's Id is sent.
        toSendHashtable[EntityProperty.OwnerID] = spawn.SpawnOwner != null ? spawn.SpawnOwner.Id : -1;
        toSendHashtable[EntityProperty.Scale] = spawn.transform.localScale;
        toSendHashtable[EntityProperty.Commands] = spawn.Commands;
        toSendHashtable[EntityProperty.LookAtPosition] = spawn.LookAtPosition;
    }

    public UnityEngine.Vector3 LookAtPosition
    {
        get { return spawn.LookAtPosition; }
        set { 
            // The only report here with false as its last argument; that flag's meaning lives in
            // the base class.
            OnPropertyChanged(EntityProperty.LookAtPosition, value, false);
            spawn.LookAtPosition = value; 
        }
    }

    public virtual string[] Commands
    {
        get { return spawn.Commands; }
        set { 
            OnPropertyChanged(EntityProperty.Commands, value, true);
            spawn.Commands = value; 
        }
    }

    public float LifeTime
    {
        get { return spawn.LifeTime; }
        // LifeTime changes reach the spawn without being reported.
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

    public IEntityControllable SpawnOwner
    {
        get { return spawn.SpawnOwner; }
        set 
        {
            OnPropertyChanged(EntityProperty.OwnerID, value != null ? value.Id : -1, true);
            spawn.SpawnOwner = value; 
        }
    }

    public SpawnSpecialisation SpecialistationOfSpawn
    {
        get { return spawn.SpecialistationOfSpawn; }
    }

}
