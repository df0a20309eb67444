using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using AudioSystem;
using UnityEngine;

/// <summary>
/// Keeps what plays (music, GUI, announcer and pooled special emitters) and the volume of each
/// category. Events for the codes come from the AudioEvents component.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	public AudioEvents audioEvents;

	public bool debugPooledEmitters = false;

	/// <summary>
	/// How many pooled emitters of one emission category may play at once; a further request gets
	/// no emitter.
	/// </summary>
	public int maxSpecialEmitters = 32;
	public int maxVoiceOverEmitters = 4;

	public AudioCategory categoryMusic = new AudioCategory("Music");
	public AudioCategory categorySounds = new AudioCategory("Sounds");
	public AudioCategory categoryAnnouncer = new AudioCategory("Announcer");
	public AudioCategory categoryGUI = new AudioCategory("GUI");
	public AudioCategory categoryVoiceovers = new AudioCategory("Voiceovers");

	[System.NonSerialized]
	public Transform trans;

	private AudioEmitter musicEmitter;
	private AudioEmitter guiEmitter;
	private AudioEmitter announcerEmitter;

	private readonly Queue<AudioEmitterManaged> pool = new Queue<AudioEmitterManaged>();
	private readonly Dictionary<AudioEmitterManaged, AudioEmissionCategory> emitterCategories = new Dictionary<AudioEmitterManaged, AudioEmissionCategory>();

	protected override void Awake()
	{
		base.Awake();
		trans = transform;
		musicEmitter = CreateEmitter("Music");
		guiEmitter = CreateEmitter("GUI");
		announcerEmitter = CreateEmitter("Announcer");
	}

	private AudioEmitter CreateEmitter(string emitterName)
	{
		GameObject go = new GameObject(emitterName);
		go.transform.parent = transform;
		return go.AddComponent<AudioEmitter>();
	}

	#region Volumes
	public float VolumeMusic
	{
		get { return categoryMusic.m_Volume; }
		set { categoryMusic.m_Volume = value; }
	}

	public float VolumeSounds
	{
		get { return categorySounds.m_Volume; }
		set { categorySounds.m_Volume = value; }
	}

	public float VolumeAnnouncer
	{
		get { return categoryAnnouncer.m_Volume; }
		set { categoryAnnouncer.m_Volume = value; }
	}

	public float VolumeGUI
	{
		get { return categoryGUI.m_Volume; }
		set { categoryGUI.m_Volume = value; }
	}

	public float VolumeVoiceovers
	{
		get { return categoryVoiceovers.m_Volume; }
		set { categoryVoiceovers.m_Volume = value; }
	}
	#endregion

	private AudioEvents Events
	{
		get
		{
			if (audioEvents == null)
			{
				audioEvents = FindObjectOfType<AudioEvents>();
			}
			return audioEvents;
		}
	}

	#region Music
	/// <summary>
	/// A code with no event leaves the current music playing.
	/// </summary>
	public void PlayMusic(MusicAudioEventCode code)
	{
		AudioEvent ae = Events != null ? Events.GetMusicAudioEvent(code) : null;
		if (ae == null)
		{
			return;
		}
		ae.m_AudioCategory = categoryMusic;
		musicEmitter.Play(ae);
	}

	public bool IsMusicPlaying(MusicAudioEventCode code)
	{
		AudioEvent ae = Events != null ? Events.GetMusicAudioEvent(code) : null;
		return ae != null && musicEmitter.GetIsPlaying(ae);
	}
	#endregion

	#region GUI
	public void PlayGUI(GUIAudioEventCode code)
	{
		PlayGUI(Events != null ? Events.GetGUIAudioEvent(code) : null);
	}

	public void PlayGUI(AudioEvent ae)
	{
		if (ae == null)
		{
			return;
		}
		ae.m_AudioCategory = categoryGUI;
		guiEmitter.Play(ae);
	}

	public bool IsGUIPlaying(GUIAudioEventCode code)
	{
		AudioEvent ae = Events != null ? Events.GetGUIAudioEvent(code) : null;
		return ae != null && guiEmitter.GetIsPlaying(ae);
	}
	#endregion

	#region Announcer
	public void PlayAnnouncer(AnnouncerAudioEventCode code)
	{
		AudioEvent ae = Events != null ? Events.GetAnnouncerAudioEvent(code) : null;
		if (ae == null)
		{
			return;
		}
		ae.m_AudioCategory = categoryAnnouncer;
		announcerEmitter.Play(ae);
	}
	#endregion

	#region Special events
	/// <summary>
	/// Plays at a fixed position. With a finite lifeTime the sound is stopped after that many
	/// seconds; returns null when there is no event or no free emitter.
	/// </summary>
	public AudioEmitterManaged PlaySpecialEvent(IEntityControllable sender, AudioEvent audioEvent, Vector3 position, float lifeTime = Mathf.Infinity)
	{
		if (audioEvent == null)
		{
			return null;
		}
		AudioEmitterManaged emitter = DequeueAudioEmitterFromPool(AudioEmissionCategory.Special, IsLocal(sender), position);
		if (emitter == null)
		{
			return null;
		}
		emitter.SetPosition(position);
		return StartSpecial(emitter, audioEvent, lifeTime);
	}

	/// <summary>
	/// Plays following the target while it exists.
	/// </summary>
	public AudioEmitterManaged PlaySpecialEvent(IEntityControllable sender, AudioEvent audioEvent, Transform target, float lifeTime = Mathf.Infinity)
	{
		if (audioEvent == null || target == null)
		{
			return null;
		}
		AudioEmitterManaged emitter = DequeueAudioEmitterFromPool(AudioEmissionCategory.Special, IsLocal(sender), target.position);
		if (emitter == null)
		{
			return null;
		}
		emitter.SetTarget(target);
		return StartSpecial(emitter, audioEvent, lifeTime);
	}

	private AudioEmitterManaged StartSpecial(AudioEmitterManaged emitter, AudioEvent audioEvent, float lifeTime)
	{
		emitter.Play(audioEvent);
		if (!float.IsInfinity(lifeTime))
		{
			emitter.TimedStop(lifeTime);
		}
		return emitter;
	}

	private static bool IsLocal(IEntityControllable sender)
	{
		return sender != null && PlayerManager.instance != null && PlayerManager.instance.LocalHero != null && sender.Id == PlayerManager.instance.LocalHero.Id;
	}
	#endregion

	#region Pool
	/// <summary>
	/// Hands out a pooled emitter (a new one when the pool is empty) placed at the predicted
	/// position, or null when the category already has its limit playing. Local emissions are
	/// never refused.
	/// </summary>
	public AudioEmitterManaged DequeueAudioEmitterFromPool(AudioEmissionCategory category, bool isLocalEmission, Vector3 predictedPosition)
	{
		if (!isLocalEmission && PlayingCount(category) >= (category == AudioEmissionCategory.VoiceOver ? maxVoiceOverEmitters : maxSpecialEmitters))
		{
			return null;
		}

		AudioEmitterManaged emitter = null;
		while (emitter == null && pool.Count > 0)
		{
			emitter = pool.Dequeue();
		}
		if (emitter == null)
		{
			emitter = AudioEmitterManaged.CreateNew();
		}

		emitter.IsEnqueued = false;
		emitter.SetPosition(predictedPosition);
		emitterCategories[emitter] = category;
		return emitter;
	}

	public void EnqueueAudioEmitterToPool(AudioEmitterManaged emitter)
	{
		if (emitter == null || emitter.IsEnqueued)
		{
			return;
		}
		emitter.IsEnqueued = true;
		emitterCategories.Remove(emitter);
		pool.Enqueue(emitter);
	}

	private int PlayingCount(AudioEmissionCategory category)
	{
		int count = 0;
		foreach (KeyValuePair<AudioEmitterManaged, AudioEmissionCategory> pair in emitterCategories)
		{
			if (pair.Value == category && pair.Key != null)
			{
				count++;
			}
		}
		return count;
	}
	#endregion
}
