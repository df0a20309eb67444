/*
 * Wraps a MovingSpawn on top of MoverSender. The setters for owner, commands and look-at position
 * report the new value through OnPropertyChanged and then write it to the spawn; the remaining
 * members only read or forward. The constructor reports those values plus scale at once, and
 * GetAllProperties appends the same four keys to the base snapshot.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using ExitGames.Client.Photon;

// ReSharper disable once CheckNamespace
public class MovingSpawnSender : MoverSender,IMovingSpawnControllable
{
	private readonly MovingSpawn spawn;

	public MovingSpawnSender(MovingSpawn spawn) : base(spawn)
	{
		this.spawn = spawn;
        // A missing owner is encoded as Id -1, both here and in the snapshot and the setter.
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
		// Reported with false as the final flag, unlike commands and owner; its effect is left to
		// the base class.
		set { OnPropertyChanged(EntityProperty.LookAtPosition, value,false);
			spawn.LookAtPosition = value;
		}
	}

	public virtual string[] Commands
	{
		get { return spawn.Commands; }
		set { 
            OnPropertyChanged(
                EntityProperty.Commands, value,true);
			spawn.Commands = value;
		}
	}

	public float LifeTime
	{
		get { return spawn.LifeTime;}
		// Written straight to the spawn with no report.
		set { spawn.LifeTime=value;}
	}

	public float LifeTimeLeft { get { return spawn.LifeTimeLeft; } }

    public SpawnType TypeOfSpawn
	{
		get { return spawn.TypeOfSpawn; }
	}
	public Skill Skill
	{
		get { return spawn.Skill; }
	}
	public	void UseSkill()
	{
	}

	public bool IsSelfDestruct
	{
		get { return spawn.IsSelfDestruct; }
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
