/*
 * Plays an entity's voice and sound events through pooled emitters or through AudioManager. Awake
 * sets each event array's category and finds the Entity. SetTargetEntity can later move the
 * component under another entity and, one second after, recompute whether that entity belongs to
 * the local player. Most voice methods pick an event by the hero's Stance modulo the array length
 * and route it through PlayVoiceOver. PlayVoiceOver's isPlayingVoiceOver flag blocks overlapping
 * attack and command lines until the emitter's onPlayingStop clears it.
 */
using System.Collections;
using Assets.Scripts.GameGui.Hud.MiniMap;
using AudioSystem;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

public class AudioEntity : MonoBehaviour, IAudioEntity
{
	protected const int maxSoundSlots = 10;
	public AudioEvent[] attackEvents;
	public AudioEvent[] castEvents;
	public AudioEvent[] deathEvents;
	public AudioEvent[] commandEvents;
	public AudioEvent[] teleportEvents;
	public AudioEvent[] simpleShootEvents;

	private Entity entity;
	private Hero hero;

	private AudioEmitter audioSpecialEmitter;

	private bool isLocalEntity = false;

	protected static int soundSlots = 0;

	public void Awake()
	{
		//Voice events use the voiceover category, the others the sounds category
		if(attackEvents != null)
		{
			// Writes into the AudioEvent objects themselves, so any other holder of these same
			// events, such as an entity filled by CopyDataTo, sees the change.
			foreach(AudioEvent ae in attackEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categoryVoiceovers;
			}
		}
		if(castEvents != null)
		{
			foreach(AudioEvent ae in castEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categoryVoiceovers;
			}
		}
		if(deathEvents != null)
		{
			foreach(AudioEvent ae in deathEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categoryVoiceovers;
			}
		}
		if(commandEvents != null)
		{
			foreach(AudioEvent ae in commandEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categoryVoiceovers;
			}
		}
		if(teleportEvents != null)
		{
			foreach(AudioEvent ae in teleportEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categorySounds;
			}
		}
		if(simpleShootEvents != null)
		{
			foreach(AudioEvent ae in simpleShootEvents)
			{
				ae.m_AudioCategory = AudioManager.instance.categorySounds;
			}
		}

		entity = GetComponent<Entity>();
	}

	void Start()
	{
		// Requires a parent transform; isLocalEntity starts from whether that parent's Hero is the
		// local hero.
		hero = transform.parent.GetComponent<Hero>();

		isLocalEntity = hero == PlayerManager.instance.LocalHero;
	}

	public void SetTargetEntity(Entity e)
	{
		entity = e;
		transform.parent = e.transform;
		transform.localPosition = Vector3.zero;

		StartCoroutine(UpdateIsLocalEntity(e));

		e.onDeath += (obj) => 
		{
			// On death the component moves under EffectManager's transform, and a
			// ChangeParentAfterTime is given the dead entity's transform and a 5-second time.
			gameObject.transform.parent = EffectManager.instance.trans;
			gameObject.AddComponent<ChangeParentAfterTime>().Init(e.Trans, 5f, true);
		};
	}

	IEnumerator UpdateIsLocalEntity(Entity e)
	{
		// The wait comes before ownership is read, so isLocalEntity keeps its earlier value for
		// that second.
		yield return new WaitForSeconds(1f);

		switch (e.EntityType)
		{
			case EType.Hero:
				isLocalEntity = PlayerManager.instance.LocalHero != null && e.Id == PlayerManager.instance.LocalHero.Id;
				break;

			case EType.Spawn:
				// A spawn counts as local when it is owned by the local hero; the cast throws if
				// the entity does not implement ISpawnControllable.
				isLocalEntity = PlayerManager.instance.LocalHero != null && ((ISpawnControllable)e).SpawnOwner.Id == PlayerManager.instance.LocalHero.Id;
				break;

			case EType.ConquestPoint:
				isLocalEntity = true;
				break;

			default:
				isLocalEntity = false;
				break;
		}
	}

	#region IAudioEntity implementation
	public void PlayAttack ()
	{
		if (!isLocalEntity || attackEvents.Length == 0 || isPlayingVoiceOver)
			return;
		
		// The length check above also keeps the modulo from dividing by zero. With three events
		// and Stance 4, the index is 4 % 3 = 1.
		AudioEvent ae = attackEvents[hero == null ? 0 :hero.Stance % attackEvents.Length];

            PlayVoiceOver(ae);
	
	}

	public void PlayCast ()
	{
	}

	public void PlayDeath ()
	{
            // Death lines skip the local and already-playing checks, so they can play for any
            // visible entity and overlap other lines.
            if (deathEvents.Length == 0)
                return;

            AudioEvent ae = deathEvents[hero == null ? 0 : hero.Stance % deathEvents.Length];

            PlayVoiceOver(ae);
	}

	public void PlayCommand ()
	{
		if (!isLocalEntity || commandEvents.Length == 0 || isPlayingVoiceOver)
			return;

		AudioEvent ae = commandEvents[hero == null ? 0 : hero.Stance % commandEvents.Length];

		PlayVoiceOver(ae);
        }

	public void PlayTeleport()
	{
		if (!isLocalEntity || teleportEvents.Length == 0)
			return;

		AudioEvent ae = teleportEvents[hero == null ? 0 : hero.Stance % teleportEvents.Length];
		// Teleport events go through PlayVoiceOver without the isPlayingVoiceOver check, so they
		// can overlap a voice line and still set that flag.
		PlayVoiceOver(ae);
	}

	bool isPlayingVoiceOver = false;
	public void PlayVoiceOver(AudioEvent ae)
	{
		// An invisible entity plays nothing and leaves isPlayingVoiceOver untouched, and so does
		// an empty pool that returns null.
		if(!entity.MainRenderer.isVisible)
			return;
		
		AudioEmitterManaged aeManaged = AudioEmitterManaged.TryGetFromPool(AudioEmissionCategory.VoiceOver, isLocalEntity, entity.Position);
		if(aeManaged != null)
		{
			aeManaged.SetTarget(entity.Trans);
			aeManaged.Play(ae);

			// This handler fires from the emitter's OnDisable, whether the sound ended, the target
			// was lost or the emitter was stopped.
			aeManaged.onPlayingStop += delegate {
				isPlayingVoiceOver = false;
			};

			isPlayingVoiceOver = true;
		}
	}

	int usedSimpleShoot = 0;
	public void PlaySimpleShoot()
	{
		if (simpleShootEvents.Length == 0 || !entity.MainRenderer.isVisible)
			return;
		
		AudioEvent ae = simpleShootEvents[hero == null ? 0 : hero.Stance % simpleShootEvents.Length];
		PlaySpecialEvent(ae);
	}
	#endregion

	public void PlaySpecialEvent(AudioEvent audioEvent)
	{
        // The entity must implement IEntityControllable, or the cast throws.
        Singleton<AudioManager>.instance.PlaySpecialEvent((IEntityControllable)entity, audioEvent, entity.Trans, Mathf.Infinity);
	}

	public void CopyDataTo(AudioEntity entity)
	{
		// Copies array references, not contents, so both components share the same arrays and
		// AudioEvent objects.
		entity.attackEvents = attackEvents;
		entity.castEvents = castEvents;
		entity.deathEvents = deathEvents;
		entity.commandEvents = commandEvents;
		entity.teleportEvents = teleportEvents;
		entity.simpleShootEvents = simpleShootEvents;
	}
}
