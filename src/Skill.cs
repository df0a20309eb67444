/*
 * Holds one attacking entity's copy of a skill definition, prepares the assets the skill needs,
 * and fires bullets when the skill is cast. Initialize must run first. It deep-copies the data,
 * attaches the skill under its sender, picks the targeting type from the skill type and requests
 * the skill's data package. OnTakeSkillDataPackage later fills in the sounds and registers the
 * effects. Each Activate overload checks the targeting type, lets an attached scriptable skill
 * veto the cast, shoots a bullet through EffectManager, hooks its events, spends the cost and
 * stamps the activation time. Level changes apply upgrade deltas to the copy while keeping the
 * cooldown that is left, and ability strings are parsed into the boosts and values used by Dmg,
 * Heal and Description.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Controllable._EntityPreferences;
using Assets._Characteristics._Skills;
using Assets._Characteristics._Effects;
using ScriptableSkills;

public class Skill : MonoBehaviour {
	/// <summary>
	/// Scales the range circle: its local X and Z are rangeScale * (Range + sender radius), so a
	/// range of 10 with a radius of 0.5 gives 0.205 * 10.5 = 2.1525.
	/// </summary>
	public  const float rangeScale = 0.205f;
	
	/// <summary>
	/// Per-instance deep copy made in Initialize; level changes and the property setters below
	/// change only this copy.
	/// </summary>
	public SkillData skillData;

	// localy based on pointer nad global position, server is managing global instances
	private float activationTime = 0;
	private IAttackerControllable	sender;
	/// <summary>
	/// Set in Initialize to the spawn's owner when the sender is a spawn, otherwise to the sender
	/// itself; it supplies the cooldown reduction and is the source given to boosts.
	/// </summary>
	private IAttackerControllable	trueSender; // sender can be spawn, Speed, ..etc of Hero
	private int lvl = 0; 
	private Renderer rangeCircle;
	/// <summary>
	/// Built in Initialize from the sender and this skill, and passed to the interpreter for every
	/// ability expression and description tag.
	/// </summary>
	private AbilityCalculator.InterpretationData interpreterData;

	// hit and explode can be usefull to detect target and make AOE smooth 
	// for example: every arrow hit matters separetly 
	// in case of AOE skills, we are only using explode and hit event of bullet to dont damage target multiple times
	// Mage can be example of use for both, Alivia only for Hit and HOOK for Explode..etc
	public BulletHitEvent onCurrentBulletHit;
	public BulletPosEvent onCurrentBulletExplode;
	public BulletSpawnEvent onCurrentBulletSpawn;
	/// <summary>
	/// These two also receive lastBullet, which is the bullet most recently shot by this skill,
	/// whichever bullet actually raised the event.
	/// </summary>
	public Action<Skill, BulletEffect, Vector3> onSkillBulletExplode;
	public Action<Skill, BulletEffect, IEntityControllable> onSkillBulletHit;
    
	// allows you to check it in external callbacks (mainly scriptable skills)
	protected BulletEffect lastBullet;
	
	/// <summary>
	/// Chosen in Initialize from the skill type; each Activate overload accepts only its own
	/// targeting type.
	/// </summary>
	public enum TargetType { Pos, Entity, None, Line, Curve };

	/// <summary>
	/// Hash of the skill name, added to the boost type in GetBoosts to form each boost's id.
	/// </summary>
	private int nameHashCode = 0;
	
	/// <summary>
	/// Separate skill created from skillData.passiveSkill; its level follows this skill's level and
	/// UpdatePassiveAbility casts it on a timer.
	/// </summary>
	private Skill passiveSkill;

	// Scriptable Skill
	private ScriptableSkills.ScriptableSkill scriptableSkill;
	/// <summary>
	/// Created on first read of ScriptableData.
	/// </summary>
	private Dictionary<int, object> scriptableData = null;

	// events
	public event OnSkillLevelChange onSkillLevelChange;
	public event OnSkillLevelChanged onSkillLevelChanged;
	public event Action<Skill> onEnable;
	public event Action<Skill> onDisable;

	// common data
	private SkillDataPackage skillDataPackage;
	/// <summary>
	/// Created in Initialize and filled per event code once the data package arrives; a later sound
	/// with the same code replaces an earlier one.
	/// </summary>
	private Dictionary<SkillAudioEventCode, SkillAudioEvent> audioEvents;

	// debug
	private AudioEvent startAudioEvent;
	/// <summary>
	/// Both are null until the data package arrives, so start and hit sounds are skipped before
	/// then.
	/// </summary>
	private AudioEvent hitAudioEvent;

	// cache
	private int myId = -1;
	/// <summary>
	/// -1 marks that MyId has not yet looked up this skill's index on the sender.
	/// </summary>
	private int globalId = 0;

	public delegate void AfterTimeRunFun();
	public delegate void AfterTimeRunFunArg(object arg);
	
	/// <summary>
	/// Set when Initialize runs on an inactive GameObject, where coroutines cannot start; OnEnable
	/// then starts the passive loops.
	/// </summary>
	private bool isSkillToInitialize = false;

	// for additional bullet clamping
	private List<IEntityControllable> lastEnemiesHit;
	
	/// <summary>
	/// Repeats the range circle setup because the local hero may not have been ready during
	/// Initialize; the null check in InitRangeCircle stops a second circle.
	/// </summary>
	void Start () {
		InitRangeCircle ();
	}

	/// <summary>
	/// -999 puts the last activation far in the past, so IsActivable passes the time check for any
	/// cooldown shorter than that.
	/// </summary>
	public void ResetCooldown () {
		ActivationTime = -999;
	}

	public void Initialize (IAttackerControllable sender, SkillData initData) {
		try	{
			if(gameObject == null) return;

			if (sender == null) {
				throw new Exception ("Unable to initialize skill without any sender");
			}
			
			// copy data... DAFUQ WHY FUCKIN UNITY SCRIPTABLEOBJECTS ARE NOT CLONABLE! Pain! DAFAQ?!
			skillData = (SkillData)ObjectCopier.DeepCopy(initData);

			lvl = 0;

			name = SkillName;
			nameHashCode = SkillName.GetHashCode();
			// The skill object is parented to the sender, offset by a fifth of the sender's shoot
			// offset.
			transform.parent = sender.Trans;

			transform.localPosition = sender.ShootOffset * 0.2f;
			
			this.sender = sender;

			audioEvents = new Dictionary<SkillAudioEventCode, SkillAudioEvent>();

			// waiting for other spawns and skilsl, hacky LoL
			if(GameStateManager.Current.Type == GameStateType.LoadingGame) {
				((LoadingGameState)GameStateManager.Current.State).AddMeToWaitingList(this);
			}

			InitUsedSpawns();

			// Because skin of spawns can be modificatioon of entity, we can have more than one type of spawn per skill
			// After this we will setup our spawns skins and remove entity which are providing
			if(sender.EntityType == EType.Spawn) {
				IAttackerControllable spawnOwner = (IAttackerControllable)((ISpawnControllable)sender).SpawnOwner;

				if(spawnOwner == null) throw new Exception("Spawn has to have spawn owner!");

				trueSender = spawnOwner;
			} else {
				trueSender = sender;
			}

			// Makes the skill usable at once after initialization.
			ActivationTime = -999;
			
			InitRangeCircle ();
						
			switch (Type) {
			case SkillType.TargetShot:
			case SkillType.TargetSupport:
			case SkillType.TargetAny:
				TargetingType = TargetType.Entity;
				break;
			case SkillType.AreaTarget:
				TargetingType = TargetType.Pos;
				break;
			case SkillType.FrontShot:
			case SkillType.LineShot:
			case SkillType.LineShotCutTarget:
			case SkillType.Wall:
				TargetingType = TargetType.Line;
				break;
			case SkillType.Drawed:
				TargetingType = TargetType.Curve;
				break;
			default:
				TargetingType = TargetType.None;
				break;
			}

			interpreterData = new AbilityCalculator.InterpretationData(sender, this);

			// Passive scriptable skills are driven by a timed loop, delayed until OnEnable if the
			// object is inactive now.
			if(!string.IsNullOrEmpty(skillData.scriptableSkill)) {
				
				scriptableSkill = ScriptableSkillManager.CreateScriptableSkill(skillData.scriptableSkill, this);
				scriptableSkill.OnEnableSkill(this);

				if(Type == SkillType.Passive) {
					if(gameObject.activeInHierarchy == false) {
						isSkillToInitialize = true;
					} else	StartCoroutine(UpdatePassiveScriptableAbility());
				}
				
			}
			
			if(!string.IsNullOrEmpty(skillData.passiveSkill)) {
				// passive skill has to have sender
				passiveSkill = SkillManager.CreateSkill(skillData.passiveSkill, sender);

				if(gameObject.activeInHierarchy == false) {
					isSkillToInitialize = true;
				} else	StartCoroutine(UpdatePassiveAbility());
			}
			
			// The package arrives through OnTakeSkillDataPackage, possibly later; until then
			// Bullet and Icon return null.
			Singleton<DataPackageManager>.instance.TakeSkillPackage(sender.LocalEntity.SkillDataPackageName, skillData.skillDataPackage, OnTakeSkillDataPackage);
		} catch(Exception init) {
			Debug.LogError("Skill" + name + " init problem:\n" + init);
		}
	}

	/// <summary>
	/// Requests the entity packages for the main spawn and every other listed spawn so SpawnManager
	/// has their prefabs.
	/// </summary>
	private void InitUsedSpawns() {
		
		// first load the main spawn
		if(!string.IsNullOrEmpty(skillData.spawnUnit)) {
			// No break here: every spawn entry whose name matches the main spawn is requested.
			foreach(SpawnInitValues spawnData in PersistentSingleton<InitDataManager>.instance.Spawns) {
				
				if(skillData.spawnUnit == spawnData.entityName) {
					Singleton<DataPackageManager>.instance.TakeEntityPackage(spawnData.dataPackage, OnTakeSpawnDataPackage);
				}
			}
		}
		
		if(skillData.usedSpawns == null) return;
		
		// then all other spawns which are using
		foreach(var unitSkin in skillData.usedSpawns) {
			
			// this is to prevent of double packaging and instantiating already loaded spawns
			if(unitSkin == skillData.spawnUnit) continue;
			
			// Each listed skin stops at its first matching spawn entry.
			foreach(SpawnInitValues spawnData in PersistentSingleton<InitDataManager>.instance.Spawns) {
				if(unitSkin == spawnData.entityName) {
					Singleton<DataPackageManager>.instance.TakeEntityPackage(spawnData.dataPackage, OnTakeSpawnDataPackage);
					break;
				}
			}
		}
	}
	
	void OnDestroy () {
		if(scriptableSkill != null) scriptableSkill.OnSkillDestroy ();
	}
    
	void OnEnable () {
		if (onEnable != null) onEnable (this);

		// Runs once the object becomes active after an Initialize that deferred its coroutines.
		if(isSkillToInitialize && gameObject.activeInHierarchy) {
			isSkillToInitialize = false;
			
			if(!string.IsNullOrEmpty(skillData.scriptableSkill)) {
				if(Type == SkillType.Passive) {
					StartCoroutine(UpdatePassiveScriptableAbility());
				}
			}

			if(!string.IsNullOrEmpty(skillData.passiveSkill)) {
				StartCoroutine(UpdatePassiveAbility());
			}
			
		}
	}
	
	void OnDisable () {
		if (onDisable != null) onDisable (this);
	}

	/// <summary>
	/// Callback for the skill package: stores it, attaches it under the skill, indexes its sounds,
	/// registers its bullets, morphs, FX and stacks with EffectManager, and then hides it.
	/// </summary>
	private void OnTakeSkillDataPackage(SkillDataPackage skillDataPackage) {

		this.skillDataPackage = skillDataPackage; 

		// A package whose GameObject is gone is still stored, but none of the steps below run.
		if(skillDataPackage.gameObject == null) return;

		skillDataPackage.transform.parent = transform;
		skillDataPackage.transform.localPosition = Vector3.zero; 

		// Sounds
		if (skillDataPackage.sounds != null) {
			foreach (SkillAudioEvent skillAudioEvent in skillDataPackage.sounds.skillEvents) {
				// Each skill sound is moved into the global sound category before it is indexed.
				skillAudioEvent.audioEvent.m_AudioCategory = Singleton<AudioManager>.instance.categorySounds;
				audioEvents[skillAudioEvent.eventCode] = skillAudioEvent;
			}
		}
		startAudioEvent = GetAudioEvent(SkillAudioEventCode.StartSkill);
		hitAudioEvent = GetAudioEvent (SkillAudioEventCode.BulletHit);

		// FX
		foreach (var eff in skillDataPackage.bullets) {
			Singleton<EffectManager>.instance.AddBulletEffectToList (eff);
		}
		foreach (var morph in skillDataPackage.morphs) {
			Singleton<EffectManager>.instance.AddMorphToList (morph);
		}
		foreach (var fx in skillDataPackage.effects) {
			if(fx == null) {
				Debug.LogError("Null FX in " + name, this);
				continue;
			}

			// Null FX entries are logged and skipped; other lists are passed through as they are.
			Singleton<EffectManager>.instance.AddFXToList (fx);
		}
		foreach (var stack in skillDataPackage.stacks) {
			Singleton<EffectManager>.instance.AddStackToList (stack);
		}
		
		// disable package which is not globaly instantiated
		skillDataPackage.gameObject.SetActive (false);

		if(GameStateManager.Current.Type == GameStateType.LoadingGame) {
			((LoadingGameState)GameStateManager.Current.State).RemovedMeFromWaitingList(this);
		}
		
		// PostInitialize waits until the end of the frame, after this frame's other setup.
		StartCoroutine(RunScriptablePostInitialize());
	}

	private IEnumerator RunScriptablePostInitialize() {
		yield return new WaitForEndOfFrame();

		if(scriptableSkill != null) scriptableSkill.PostInitialize();
	}

	/// <summary>
	/// Registers the spawn skin's Entity as a spawn prefab and moves the package under
	/// DataPackageManager.
	/// </summary>
	private void OnTakeSpawnDataPackage(EntityDataPackage spawnDataPackage){
		Entity spawn = spawnDataPackage.skin.GetComponent<Entity>();
		
		spawnDataPackage.transform.parent = Singleton<DataPackageManager>.instance.transform;
		
		Singleton<SpawnManager>.instance.AddSpawnToPrefabs(spawn);
	}
	
	/// <summary>
	/// Creates a hidden range circle only for skills whose sender is the initialized local hero and
	/// whose range is finite; errors are logged, not thrown.
	/// </summary>
	public void InitRangeCircle () {
		try {
			// dont load range circle if it is infinity
			if (rangeCircle == null  && Range != float.PositiveInfinity 
				&& Singleton<PlayerManager>.instance.LocalHero != null && Singleton<PlayerManager>.instance.LocalHero.Inited
				&& sender.Id == Singleton<PlayerManager>.instance.LocalHero.Id) {

				// Loads the ExplosionRange prefab from Resources and keeps it hidden until
				// SetCircleRangeVisibility shows it.
				GameObject rangeCircleGObj = (GameObject)Instantiate(Resources.Load("ExplosionRange"));
				rangeCircleGObj.transform.parent = transform;
				rangeCircleGObj.transform.localPosition = Vector3.zero;
				rangeCircle = rangeCircleGObj.GetComponent<Renderer>();
				rangeCircleGObj.SetActive(false);
			}
		} catch (Exception e) {
			Debug.LogError("Skill error[" + name + "]:\n" + e);
		}
	}
	
	public void PlayStartSound () {
		if (startAudioEvent != null) {
			sender.Audio.PlaySpecialEvent (startAudioEvent);
		}
	}

	/// <summary>
	/// Returns null for codes with no sound, which every caller checks for.
	/// </summary>
	public AudioEvent GetAudioEvent(SkillAudioEventCode code) {
		SkillAudioEvent sae;
		if (audioEvents.TryGetValue(code, out sae)) {
			return sae.audioEvent;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Cast for untargeted skills. A scriptable veto stops everything; HitEmAll, Passive and None
	/// shoot nothing but still spend the cost and start the cooldown.
	/// </summary>
	public void Activate () {
		if (TargetingType != TargetType.None) {
			Debug.LogWarning("Wrong method for this skill type ("+ Type + "," + TargetingType + ") - NONE targeting only");
			return;
		}

		if (scriptableSkill != null && !scriptableSkill.Activate()) {
			return;
		}

		switch (Type) {
		case SkillType.HitEmAll:
			break;
		case SkillType.Aura:
		case SkillType.SelfSupport:
			// Aura and SelfSupport bullets are attached to the sender's transform, while Area is
			// shot at the sender's position at this moment.
			BulletEffect bullet = EffectManager.ShotBullet(Bullet, sender.Trans, sender, Dmg, this);
			SetBulletEvents(bullet);
			break;
		case SkillType.Passive:
			break;
		case SkillType.Area:
			BulletEffect area = EffectManager.ShotBullet(Bullet, sender.Position, sender, Dmg, this);
			SetBulletEvents(area);
			break;
		case SkillType.None:
			break;
		default:
			Debug.LogWarning("Unable to activate skill with type: " + Type + " because usability is not definied!");
			break;
		}
		
		ActivationTime = Time.time; 
		SpendSkillCost();
		
		PlayStartSound();
	}
	
	/// <summary>
	/// Routes dispatcher parameters to the overload that matches this skill's targeting type,
	/// casting the loosely typed fields to that overload's argument type.
	/// </summary>
	public void Activate (Assets._Controller.Dispatcher.SkillParams data) {
		if (TargetingType == TargetType.None) {
			Activate();
		} else if (TargetingType == TargetType.Entity) {
			Activate((IEntityControllable)data.targetEntity);
		} else if (TargetingType == TargetType.Pos) {
			Activate((Vector3)data.targetPosition);
		} else if (TargetingType == TargetType.Line) {
			Activate((Vector3) data.startPosition, (Vector3) data.endPosition);
		} else if (TargetingType == TargetType.Curve) {
			Activate((Vector3[]) data.points);
		}
	}
	
	/// <summary>
	/// Cast at an entity. A bullet is shot only at an enemy, or at anyone for TargetSupport and
	/// TargetAny; a null or friendly target still costs and starts the cooldown.
	/// </summary>
	public void Activate (IEntityControllable target) {
		if (TargetingType != TargetType.Entity) {
			Debug.LogWarning("Wrong method for this skill type ("+ Type + "," + TargetingType + ") - Entity targeting only");
			return;
		}

		if (scriptableSkill != null && !scriptableSkill.Activate(target)) {
			return;
		}
		
		try {
			if (target != null && (target.EntityTeam != sender.EntityTeam || Type == SkillType.TargetSupport || Type == SkillType.TargetAny)) {
				if (this.CasterEffect != EntitySkillEffect.None) {
					CauseEntityEffect(this.CasterEffect, sender, target.Position);
				}
				
				BulletEffect bullet = EffectManager.ShotBullet(Bullet, target.Trans, sender, Dmg, this);
				SetBulletEvents(bullet);
			} 
		} catch(Exception e) {
			Debug.LogError("Activation skill error: " + e + "\nFor:" + name, this);
		}
		
		SpendSkillCost();
		
		ActivationTime = Time.time;
		PlayStartSound();
	}
	
	public void Activate (Vector3 targetPos) {
		if (TargetingType != TargetType.Pos) {
			Debug.LogWarning("Wrong method for this skill type ("+ Type + "," + TargetingType + ") - Position targeting only");
			return;
		}

		// Pulls an off-navmesh target back toward the sender in steps of 10% of the original
		// offset, at most ten times, until the nearest graph point lies within sqrt(0.2), about
		// 0.45, in XZ; with a sender at the origin and a target at (10,0,0), each step moves the
		// target by 1.
		Vector3 dif = targetPos - sender.Position;
		for (int i=0; i<10; i++) {
			Vector3 temp = AstarPath.active.GetNearest(targetPos).clampedPosition; temp.y = 0;
			Vector3 temp2 = targetPos; temp2.y = 0;
			if ((temp2-temp).sqrMagnitude > 0.2f) {
				targetPos -= dif*0.1f;
			} else {
				break;
			}
		}

		// The scriptable skill sees the target after this clamping.
		if (scriptableSkill != null && !scriptableSkill.Activate(targetPos)) {
			return;
		}

		if (this.CasterEffect != EntitySkillEffect.None) {
			CauseEntityEffect(this.CasterEffect, sender, targetPos);
		}
		BulletEffect bullet = EffectManager.ShotBullet(Bullet, targetPos, sender, Dmg, this);
		SetBulletEvents(bullet);
		
		SpendSkillCost();
		
		ActivationTime = Time.time;
		PlayStartSound();
	}
	
	/// <summary>
	/// Cast along a line from beg to end; Wall spawns at the line's midpoint, and line shots start
	/// from the sender, not from beg.
	/// </summary>
	public void Activate (Vector3 beg, Vector3 end) { // line skill cast
		if (TargetingType != TargetType.Line) {
			Debug.LogWarning("Wrong method for this skill type ("+ Type + "," + TargetingType + ") - Line targeting only");
			return;
		}

		Vector3 sPos = (beg + end) * 0.5f;
		sPos.y = 0;

		Vector3 dif = end - beg;

		if (scriptableSkill != null && !scriptableSkill.Activate(beg, end)) {
			return;
		}

		if (Type == SkillType.Wall) {
			if(!string.IsNullOrEmpty(SpawnUnit)) {
				// At is the line direction turned 90 degrees in XZ, so a line with dif (4,0,0)
				// gives At (0,0,-4); the wall spawn at the midpoint is turned by this point and
				// scaled to ExplosionRange along X.
				Vector3 At = new Vector3(dif.z, 0, -dif.x);
				Singleton<SpawnManager>.instance.CreateSpawn(this, sPos, At+sPos, new Vector3(ExplosionRange, 1, 1), string.Empty);
			}

			BulletEffect bullet = EffectManager.ShotBullet(Bullet, end, sender, Dmg, this);
			SetBulletEvents(bullet);
		} else if (Type == SkillType.LineShot || Type == SkillType.LineShotCutTarget) {
			// The line's length is capped at Range and then measured from the sender: a 20-unit
			// line with a range of 8 ends 8 units from the sender in the line's direction.
			Vector3 temp = end - beg;
			if (Range < temp.magnitude) {
				temp = temp.normalized * Range;
			}
			Vector3 realPos = sender.Position + temp;

			if (this.CasterEffect != EntitySkillEffect.None) {
				CauseEntityEffect(this.CasterEffect, sender, realPos);
			}

			BulletEffect bullet = EffectManager.ShotBullet(Bullet, realPos, sender, Dmg, this);
			SetBulletEvents(bullet);
		} else if (Type == SkillType.FrontShot) { // my targets always have collider, feel free to add esle in IF statement in case of colliderless target
			// line cast
			Vector3 temp = end - beg;
			if (Range < temp.magnitude) {
				temp = temp.normalized * Range;
			}

			Vector3 realPos = sender.Position + temp;

			if (this.CasterEffect != EntitySkillEffect.None) {
				CauseEntityEffect(this.CasterEffect, sender, realPos);
			}

			BulletEffect bullet = EffectManager.ShotBullet(Bullet, realPos, sender, Dmg, this);
			SetBulletEvents(bullet);
		} else {
			Debug.LogWarning("Unkown line cast skill type");
		}
		SpendSkillCost();
		
		ActivationTime = Time.time;
		PlayStartSound();
	}
	
	/// <summary>
	/// Cast along a drawn curve; points needs at least one entry, because the last point is the
	/// target.
	/// </summary>
	public void Activate (Vector3[] points) {
		if (TargetingType != TargetType.Curve) {
			Debug.LogWarning("Wrong method for this skill type ("+ Type + "," + TargetingType + ") - Curve targeting only");
			return;
		}

		if (scriptableSkill != null && !scriptableSkill.Activate(points)) {
			return;
		}

		if (this.CasterEffect != EntitySkillEffect.None) {
			CauseEntityEffect(this.CasterEffect, sender, points[points.Length - 1]);
		}

		BulletEffect bullet = EffectManager.ShotBullet(Bullet, points[points.Length - 1], sender, Dmg, this);
		SetBulletEvents(bullet);
		// Only tracking bullets take the waypoints; for any other bullet the failed cast is
		// ignored.
		try { ((TrackingBulletEffect)bullet).DefineWaypoints(points); } catch { };
		SpendSkillCost();
		
		ActivationTime = Time.time;
		PlayStartSound();
	}
	
	/// <summary>
	/// Only the game master charges, and only heroes. Mana-like energy types add ManaCost to
	/// LostMana, Life adds it to LostLife, and other types only log.
	/// </summary>
	private void SpendSkillCost() {
		if (!((sender.EntityType == EType.Hero) && NetworkManager.IsGameMaster)) return;

		IHeroControllable tempHero = (IHeroControllable)sender;
		
		if (tempHero.SkillEnergyType == EnergyType.Leadership || tempHero.SkillEnergyType == EnergyType.Energy || tempHero.SkillEnergyType == EnergyType.Rage
			|| tempHero.SkillEnergyType == EnergyType.Focus || tempHero.SkillEnergyType == EnergyType.Stamina) {
			tempHero.LostMana += ManaCost;
		} else if (tempHero.SkillEnergyType == EnergyType.Life) {
			tempHero.LostLife += ManaCost;
		} else {
			Debug.LogWarning("Unsupported cost type");
		}
	}
	
	/// <summary>
	/// Replaces each {a:b:c} group with the entry at index id, so "Deals {10:20:30} damage" with id
	/// 1 becomes "Deals 20 damage"; on any error the input string is returned unchanged.
	/// </summary>
	public string ParseStringForSelectableValue(string str, int id) {

		try {
			string[] parsedSkillInfoFirst = str.Split('{');

			string res = parsedSkillInfoFirst[0];
			for(int i = 1; i < parsedSkillInfoFirst.Length; i++) {
				
				string[] parsedSkillInfo = parsedSkillInfoFirst[i].Split('}');
				string[] splitedValues = parsedSkillInfo[0].Split(':');
				
				// An id past the group's last entry throws, which sends the whole string back
				// unparsed.
				if(splitedValues.Length <= id) throw new Exception("Id is bigger than count of selectable values");
				
				res += splitedValues[id];
				
				if(parsedSkillInfo.Length > 1) res += parsedSkillInfo[1];
			}
			
			return res;
		} catch(Exception e) {
			Debug.LogWarning(name + " Unable to parse selective: " + str + " for id " + id + "\n" + e);

			return str;
		}
	}
	
	private void SetBulletEvents(BulletEffect b) {
		if (b == null) {
			Debug.LogError("Null bullet for events in skill " + name);
			return;
		}

		// Each new bullet starts a fresh list, so LastEnemiesHit covers only the latest shot.
		lastEnemiesHit = new List<IEntityControllable>();

		StartCoroutine(PlaySoundOnBulletRelease(b));
		if (onCurrentBulletSpawn != null) onCurrentBulletSpawn(b);
		b.onHit += OnCurrentBulletHit;
		b.onExplode += OnCurrentBulletExplode;
		lastBullet = b;
	}
	
	/// <summary>
	/// Unhooks this skill's handlers from a finished bullet and clears lastBullet if it was that
	/// bullet.
	/// </summary>
	public void ReleaseBullet(BulletEffect b) {
		b.onHit -= OnCurrentBulletHit;
		b.onExplode -= OnCurrentBulletExplode;
		if (lastBullet == b) lastBullet = null;

		if(scriptableSkill != null) scriptableSkill.ReleaseBullet(b);
	}
	
	/// <summary>
	/// Polls every 0.02 s while the bullet is still being sent, then plays the release sound at the
	/// sender and the move sound following the bullet, unless the bullet has gone back to the pool.
	/// </summary>
	private IEnumerator PlaySoundOnBulletRelease (BulletEffect b) {
		AudioEvent aeBMove = GetAudioEvent(SkillAudioEventCode.BulletMove);
		AudioEvent aeBRelease = GetAudioEvent(SkillAudioEventCode.BulletRelease);
		if ((aeBRelease == null && aeBMove == null) || b == null) yield break;

		while (b != null && b.IsSending) {
			yield return new WaitForSeconds(0.02f);
		}
		if (b != null && !b.IsInPool) {
			if (aeBRelease != null) Singleton<AudioManager>.instance.PlaySpecialEvent(sender, aeBRelease, sender.Position);
			if (aeBMove != null) Singleton<AudioManager>.instance.PlaySpecialEvent(sender, aeBMove, b.transform);
		}
	}
	
	protected void OnCurrentBulletHit(IEntityControllable victim) {
		if (onCurrentBulletHit != null) onCurrentBulletHit(victim);
		if (onSkillBulletHit != null) onSkillBulletHit(this, lastBullet, victim);

		// Only enemies of the sender are recorded; allies hit are still reported through the
		// events.
		if(sender.IsEnemy(victim)) {
			lastEnemiesHit.Add(victim);
		}

		if (hitAudioEvent != null) Singleton<AudioManager>.instance.PlaySpecialEvent(sender, hitAudioEvent, victim.Position);
	}
	
	protected void OnCurrentBulletExplode(Vector3 pos) {
		if (onCurrentBulletExplode != null) onCurrentBulletExplode(pos);
		if (onSkillBulletExplode != null) onSkillBulletExplode(this, lastBullet, pos);
		
		AudioEvent aeExplosion = GetAudioEvent(SkillAudioEventCode.Explosion);
		if (aeExplosion != null) Singleton<AudioManager>.instance.PlaySpecialEvent(sender, aeExplosion, pos);
	}
	
	/// <summary>
	/// Each stance owns a block of four skills, so index 1 in stance 2 reads skill 1 + 4 * 2 = 9.
	/// </summary>
	public static Skill GetSkillForHero(int index, IHeroControllable Hero) {
		if (Hero == null) return null;
		if (Hero.Stance == 0) {
			return Hero.GetSkill(index);
		} else {
			return Hero.GetSkill(index + 4 * Hero.Stance);
		}
	}

	/// <summary>
	/// Slide and Push move the entity through its controller, and entities without one are silently
	/// left alone; Teleport sets the position directly; other effects do nothing.
	/// </summary>
	public static void CauseEntityEffect(EntitySkillEffect effect, IEntityControllable entity, Vector3 pos) {
		switch(effect) { 
		case EntitySkillEffect.Slide:
		case EntitySkillEffect.Push:
			try {
				((IMoverControllable)entity).Controller.SlideToPosition(pos);
			} catch {
			}
			break;
		case EntitySkillEffect.Teleport:
			entity.Position = pos;
			break;
		}
	}
	
	/// <summary>
	/// Looked up on the sender on first use and then cached.
	/// </summary>
	public int MyId {
		get {
			if (myId == -1) {
				myId = sender.FindSkillId(this);
			}
			return myId;
		}
	}

	// local only
	public bool IsActivable {
		get {
			// Needs the cooldown to have passed, a level above 0 and the activable flag; with a
			// cooldown of 8 cast at t=100, it turns true only after t=108.
			return Time.time > ActivationTime + CoolDown && lvl > 0 && activable;
		}
		set {
			activable = value;
		}
	}

	bool activable = true;

	public TargetType TargetingType {
		get;
		protected set;
	}
	
	/// <summary>
	/// Moves one level up or down. A step up at MaxLvl is ignored, and an Aura with no work time is
	/// recast on every step.
	/// </summary>
	private void ChangeLvl (float factor) {
		if (factor != -1 && factor != 1) {
			Debug.LogWarning("Wrong changeLevel factor");
			return;
		}
		if (factor > 0 && lvl == MaxLvl) return;

		int oldLevel = lvl;

		lvl += (int)factor;

		// The cooldown left is kept across the change: a cooldown of 10 cast at t=95 leaves 5 at
		// t=100, and if it drops to 8 the activation time becomes 100 + 5 - 8 = 97, still leaving
		// 5.
		float cooldownLeftTime = ActivationTime + CoolDown - Time.time;

		if (Type == SkillType.Aura && WorkTime <= 0) {
			Activate();
		}

		// Stats move by AfterLevelUpgrade times factor only when neither level of the step is 0, so
		// level 1 uses the base data. For example, a base manaCost of 50 with an upgrade of 10
		// gives 70 after stepping from 0 to 3.
		if (Math.Min(oldLevel, lvl) != 0) {
			skillData.manaCost += AfterLevelUpgrade.manaCost * factor;
			skillData.coolDown += AfterLevelUpgrade.coolDown * factor;
			skillData.range += AfterLevelUpgrade.range * factor;
			skillData.explosionRange += AfterLevelUpgrade.explosionRange * factor;
			skillData.additionalBullets += (int)(AfterLevelUpgrade.additionalBullets * factor);
			skillData.workTime += AfterLevelUpgrade.workTime * factor;
		}
		ActivationTime = Time.time + cooldownLeftTime - CoolDown;

		// The passive sub-skill follows this skill's level.
		if(passiveSkill != null) passiveSkill.Level = lvl;
	}

	public int Level {
		get {
			return lvl;
		}
		set {
			// Targets above MaxLvl are refused; other changes go one step at a time, with each
			// event raised once around the whole change.
			if (lvl == value || value > MaxLvl) return;

			if (onSkillLevelChange != null)	onSkillLevelChange(lvl, value, this);

			while (value > lvl) {
				ChangeLvl(1);
			}
			while (value < lvl) {
				ChangeLvl(-1);
			}

			if (onSkillLevelChanged != null) onSkillLevelChanged(lvl, value, this);
		}
	}

	public float ActivationTime {
		get {
			return activationTime;
		}
		set {
			activationTime = value;
		}
	}

	public void SetCircleRangeVisibility (bool ON) {
		// Skills with zero or infinite range, and those with no circle, show nothing.
		if (Range == 0 || Range == float.PositiveInfinity || rangeCircle == null) {
			return;
		}
		rangeCircle.gameObject.SetActive(ON);
		if (ON) {
			rangeCircle.transform.localScale = new Vector3(rangeScale * (Range + Sender.Radius), 1, rangeScale * (Range + Sender.Radius));
			rangeCircle.transform.rotation = Quaternion.identity;
			rangeCircle.enabled = ON;
		}
	}
	
	/// <summary>
	/// Casts the passive sub-skill each interval until this skill or its sender is gone or the
	/// sender is a dead spawn. The interval is the cooldown for Passive skills with a nonzero
	/// cooldown, otherwise the sender's attack interval.
	/// </summary>
	public IEnumerator UpdatePassiveAbility () {
		while (this != null && sender != null && !(sender.EntityType == EType.Spawn && sender.State == EntityState.Dead)) {
			yield return new WaitForSeconds(Type == SkillType.Passive && CoolDown != 0 ? CoolDown : sender.AttackInterval);
				if (passiveSkill.Level > 0 && Sender.State != EntityState.Dead) {
				switch (passiveSkill.TargetingType) {
				case TargetType.Entity:
					passiveSkill.Activate(sender.AttackTarget);
					break;
				case TargetType.Pos: 
					passiveSkill.Activate(sender.Position);
					break;
				// Line and Curve passives land here, and Activate() only logs a warning for them.
				default:
					passiveSkill.Activate();
					break;
				}
			} 
			
		}
	}

	/// <summary>
	/// The same timed loop for passive scriptable skills, here gated on this skill's own level
	/// rather than a sub-skill's.
	/// </summary>
	public IEnumerator UpdatePassiveScriptableAbility () {
		while (this != null && sender != null && !(sender.EntityType == EType.Spawn && sender.State == EntityState.Dead)) {
			yield return new WaitForSeconds(CoolDown != 0 ? CoolDown : sender.AttackInterval);
				if (Level > 0 && Sender.State != EntityState.Dead) {
					scriptableSkill.Activate();
			} 
		}
	}

	/// <summary>
	/// The call runs as a coroutine on this skill, so it is bound to this object's lifetime.
	/// </summary>
	public void RunFunAfterTime(AfterTimeRunFun fun, float time) {
		StartCoroutine(RunFunAfterTimeCoroutine(fun, time));
	}
	
	private IEnumerator RunFunAfterTimeCoroutine(AfterTimeRunFun fun, float time) {
		yield return new WaitForSeconds(time);
		
		fun();
	}
	
	public void RunFunAfterTime(AfterTimeRunFunArg fun, float time, object arg) {
		StartCoroutine(RunFunAfterTimeCoroutine(fun, time, arg));
	}
	
	private IEnumerator RunFunAfterTimeCoroutine(AfterTimeRunFunArg fun, float time, object arg) {
		yield return new WaitForSeconds(time);
		
		fun(arg);
	}

	/// <summary>
	/// A calculated ability: its value, its duration (0 when untimed) and its stack size.
	/// </summary>
	public struct IterpretationOut {
		public float val;
		public float time;
		public int stackSize;
	}

	/// <summary>
	/// Evaluates every ally or enemy ability entry that is timed when getTimed is set, or untimed
	/// otherwise, keyed by boost type; two kept entries with the same type make Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<BoostType, IterpretationOut>  CalcAllAbilities(bool ally, bool getTimed) {
		Dictionary<BoostType, IterpretationOut> result = new Dictionary<BoostType, IterpretationOut>();

		if (skillData == null) return result;

		AbilitySkillEffect[] ef = skillData.allyAbilityEffect;
		
		if(!ally) ef = skillData.enemyAbilityEffect;

		if (ef == null) return result;

		BoostType interpreted = BoostType.None;

		string timeStr = string.Empty;
		string valStr = string.Empty;

		for(int i = 0; i < ef.Length; i++) {
			SplitAbilityString(ef[i].value, ref interpreted, ref timeStr, ref valStr);

			if(getTimed && timeStr.Length == 0) continue;

			if(!getTimed && timeStr.Length > 0) continue;

			IterpretationOut val;
			if(timeStr.Length > 0)  {
				val.time = SkillManager.Interpreter.Calculate(timeStr, interpreterData);
			} else {
				val.time = 0;
			}
			
			val.stackSize = ef[i].stackSize;
			
			val.val = SkillManager.Interpreter.Calculate(valStr, interpreterData);
			result.Add(interpreted, val);
		}

		return result;
	}

	/// <summary>
	/// Same filtering as CalcAllAbilities, but it stops at the first entry of the requested boost
	/// type.
	/// </summary>
	private bool TryFindAndCalcAbility(out IterpretationOut interp, BoostType bType, bool ally, bool getTimed) {
		interp = new IterpretationOut();

		AbilitySkillEffect[] ef = skillData.allyAbilityEffect;
		
		if(!ally) ef = skillData.enemyAbilityEffect;

		BoostType interpreted = BoostType.None;
		string timeStr = string.Empty;
		string valStr = string.Empty;

		if (ef == null) return false;

		for(int i= 0; i<ef.Length; i++) {
			SplitAbilityString(ef[i].value, ref interpreted, ref timeStr, ref valStr);

			if(getTimed && timeStr.Length == 0) continue;

			if(!getTimed && timeStr.Length > 0) continue;

			if(interpreted != bType) continue;

			interp.stackSize = ef[i].stackSize;

			interp.val = SkillManager.Interpreter.Calculate(valStr, interpreterData);
			if(timeStr.Length > 0) interp.time =  SkillManager.Interpreter.Calculate(timeStr, interpreterData);
			else interp.time = 0;

			return true;
		}
		
		return false;
	}

	// for some performance you can split attribute and get some answers
	private void SplitAbilityString(string toSplit, ref BoostType interpreted, ref string timeStr, ref string valStr) {
		try {
			string[] typeSplit = toSplit.Split('=');
			
			string[] timeSplit = typeSplit[0].Split('(');
			interpreted = (BoostType)System.Enum.Parse(typeof(BoostType), timeSplit[0]);
			if(timeSplit.Length > 1) {
				string[] closingBraket = timeSplit[1].Split(')');
				timeStr = closingBraket[0];
			} else	timeStr = string.Empty;

			valStr = typeSplit[1];

		} catch(Exception e) {
			Debug.LogError("Unable to parse skill ability from " + toSplit + "\n" + e);
		}
	}

	/// <summary>
	/// Builds one boost per timed ability. HPChange becomes LifeRegen, stack sizes below 2 become
	/// 1, and the id is nameHashCode plus the boost type's number.
	/// </summary>
	private List<EntityBoost> GetBoosts(bool ally) {
		List<EntityBoost> result = new List<EntityBoost>();

		Dictionary<BoostType, IterpretationOut> dictTimed = CalcAllAbilities(ally, true);

 
		foreach(var kv in dictTimed) {
			BoostType bType = kv.Key;
			IterpretationOut iout = kv.Value;
			
			if(kv.Key == BoostType.HPChange) bType = BoostType.LifeRegen;
			
			int stackSize = 1;
			if(iout.stackSize > 1) stackSize = iout.stackSize;

			EntityBoost tempBoost = new EntityBoost(iout.val, ally, bType, iout.time, 
			                                        TrueSender, this, string.Empty,
			                                        nameHashCode + (int)(bType), stackSize);
			
			result.Add(tempBoost);
		}

		return result;
	}

	// only main abilities like hpchange, speedchange, lifedr, regen
	public List<EntityBoost> AllyBoosts {
		get {
			return GetBoosts(true);
		}
	}

	public List<EntityBoost> EnemyBoosts {
		get {
			return GetBoosts(false);
		}
	}

	/// <summary>
	/// Only the package's first bullet is shot by the Activate overloads.
	/// </summary>
	public BulletEffect Bullet {
		get {
			if(skillDataPackage) {
				if(skillDataPackage.bullets != null && skillDataPackage.bullets.Length > 0) {
					return skillDataPackage.bullets[0];
				}
			}
			return null;
		}
	}

	public BulletEffect[] Bullets {
		get {
			return skillDataPackage.bullets;
		}
	}

	public StackEffect[] StackEffects {
		get {
			return skillDataPackage.stacks;
		}
	}

	public Transform[] FXEffects {
		get {
			return skillDataPackage.effects;
		}
	}
	
	public Transform[] Morphs {
		get {
			return skillDataPackage.morphs;
		}
	}
	
	public float CoolDown {
		get {
			// Reduced by the true sender's reduction: a base of 10 with 0.25 reduction gives 7.5.
			return skillData.coolDown * (1-TrueSender.CooldownReduction);
		}
	}

	public void ChangeCoolDown(float valueToAdd) {
		skillData.coolDown += valueToAdd;
	}

	public float CastTime {
		get {
			return skillData.castTime;
		}
		set {
			skillData.castTime = value;
		}
	}

	public float CoolDownLeft {
		get {
			// Goes negative once the skill is ready again.
			return CoolDown - (Time.time - ActivationTime);
		}
	}

	// Because Alivia have skills with different properties based on her stance, no cache
	public string Description {
		// Fills the localized text in order: selectable groups by level (index level-1, with level
		// 0 using 0), then fixed tags, then enemy and ally boost tags, then each <expression>
		// evaluated by the interpreter.
		get {
			// parsing description
			string desc = skillData.LocalizedDescription;  
            
			// first, values from skill
			desc = ParseStringForSelectableValue(desc, Level == 0 ? 0 : Level - 1); 
			desc = desc.Replace("[dmg]", Dmg.ToString());
			desc = desc.Replace("[heal]", Heal.ToString());
			desc = desc.Replace("[range]", Range.ToString());
			desc = desc.Replace("[explosionrange]", ExplosionRange.ToString());
			desc = desc.Replace("[manacost]", ManaCost.ToString());
			desc = desc.Replace("[worktime]", WorkTime.ToString());

			desc = desc.Replace("[cust0]", GetCustomizationValue(0).ToString());
			desc = desc.Replace("[cust1]", GetCustomizationValue(1).ToString());
			desc = desc.Replace("[cust2]", GetCustomizationValue(2).ToString());
			
			desc = desc.Replace("[pcust0]", (1 + GetCustomizationValue(0)).ToString());
			desc = desc.Replace("[pcust1]", (1 + GetCustomizationValue(1)).ToString());
			desc = desc.Replace("[pcust2]", (1 + GetCustomizationValue(2)).ToString());

			// abilities on enemy
			List<EntityBoost> enemyBoosts = EnemyBoosts;
			foreach(EntityBoost b in enemyBoosts) { 
				if(b.type == BoostType.LifeRegen) {
					if(!b.isPositive) desc = desc.Replace("[enemylifedegen]", (-b.val).ToString());
					desc = desc.Replace("[enemyhpchange]", b.val.ToString());
				}

				desc = desc.Replace("[enemy" + b.type.ToString().ToLower() + "]", b.val.ToString());
			}
                
			// abilities on ally
			List<EntityBoost> allyBoosts = AllyBoosts;
			foreach(EntityBoost b in allyBoosts) {
				
				if(b.type == BoostType.LifeRegen) {
					if(!b.isPositive) desc = desc.Replace("[allylifedegen]", (-b.val).ToString());
					desc = desc.Replace("[allyhpchange]", b.val.ToString());
				}

				desc = desc.Replace("[ally" + b.type.ToString().ToLower() + "]", b.val.ToString());
			}

			string[] splitted = desc.Split('<');
			desc = splitted[0];
			for(int i = 1; i < splitted.Length; ++i){
				var splittedTag = splitted[i].Split('>');
				
				// A piece without exactly one closing '>' is kept as written, with its '<'
				// restored.
				if (splittedTag.Length != 2){
					desc += "<" + splitted[i];	
				continue;
				}// tag error
                
				desc += SkillManager.Interpreter.Calculate(splittedTag[0], interpreterData);
				desc += splittedTag[1];
			} 

			return desc;
		}
    }

	/// <summary>
	/// The hero's stored choice minus 2 times the configured step, so choice 3 with step 0.1 gives
	/// 0.1 and choice 0 gives -0.2; a non-hero sender or a bad index is logged and gives 0.
	/// </summary>
	public float GetCustomizationValue(int valueId) {

		try {
			byte customValue = 0;

			IHeroControllable hero = (IHeroControllable)Sender;

			switch(valueId) {
			case 0: customValue = hero.HeroProfileParams.skillCustomizations[MyId].first;
				break;
			case 1: customValue = hero.HeroProfileParams.skillCustomizations[MyId].second;
				break;
			case 2: customValue = hero.HeroProfileParams.skillCustomizations[MyId].third;
				break;
			default: Debug.LogError("Unknown valueId " + valueId);
				break;
			}

			float multiplier = customValue - 2;


			return CustomizationData[valueId].value * multiplier;
		} catch(Exception e) {
			Debug.LogError(e);
		}

		return 0;

	}

	public string GetScriptableValue(SkillDescriptionStatisticType type) {
		return skillData.FindScriptableStatistic(type).Values;
	}

	public string GetScriptableValue(int id) {
		return skillData.ScriptableSkillStats[id].Values;
	}

	public float Dmg {
		get {
			IterpretationOut io;
			if(TryFindAndCalcAbility(out io, BoostType.HPChange, false, false)) {
				// Damage is the negated untimed enemy HPChange, so "HPChange=-50" reads as 50.
				return -io.val;
			}
			return 0;
		}
	}
	
	public float Heal {
		get {
			IterpretationOut io;
			if(TryFindAndCalcAbility(out io, BoostType.HPChange, true, false)) {
				return io.val;
			}
			return 0;
		}
	}
	public Texture2D Icon {
		get {
			if(skillDataPackage) {
				return skillDataPackage.icon;
			}
			return null;
		}
	}
	public float ManaCost {
		get {
			return skillData.manaCost;
		}
		set {
			skillData.manaCost = value;
		}
	}
	public float Range {
		get {
			return skillData.range;
		}
		set {
			skillData.range = value;
		}
	}
	public float WorkTime {
		get {
			return skillData.workTime;
		}
		set {
			skillData.workTime = value;
		}
	}
	public float ExplosionRange {
		get {
			return skillData.explosionRange;
		}
		set {
			skillData.explosionRange = value;
		}
	}
	public float SecondaryRange {
		get {
			return skillData.secondaryRange;
		}
	}
	public int AdditionalBullets {
		get {
			return skillData.additionalBullets;
		}
	}
	public string SkillName {
		get {
			return skillData.skillName;
		}
	}

	public string LocalizedSkillName {
		get {
			return skillData.LocalizedSkillName;
		}
	}

	public SkillType Type {
		get {
			return skillData.type;
		}
	}
	public SkillData.AfterLevelUpgrade AfterLevelUpgrade {
		get {
			return skillData.afterLevelUpgrade;
		}
	}
	// could point on UnityEngine.Object (if its final input point)
	public IAttackerControllable Sender {
		get {
			return sender;
		}
	}

	public IAttackerControllable TrueSender {
		get {
			return trueSender;
		}
		set {
			trueSender = value;
		}
	}

	public string SpawnUnit {
		get {
			return skillData.spawnUnit;
		}
	}
	public string[] UsedSpawns {
		get {
			return skillData.usedSpawns;
		}
	}
	public EntitySkillEffect CasterEffect {
		get {
			return skillData.casterEffect;
		}
	}
	public EntitySkillEffect TargetEffect {
		get {
			return skillData.targetEffect;
		}
	}
	public float AbilityScale {
		get {
			return skillData.abilityScale;
		}
	}

	public AbilityCalculator.InterpretationData InterpreterData {
		get {
			return interpreterData;
		}
	}

	public int NameHashCode {
		get {
			return nameHashCode;
		}
	}

	public bool CanBeCastedInRun {
		get {
			return skillData.canBeCastedInRun;
		}
	}

	/// <summary>
	/// Setting it also registers this skill with SkillManager under the new id.
	/// </summary>
	public int GlobalId {
		get {
			return globalId;
		}
		set {
			globalId = value;
			Singleton<SkillManager>.instance.SetupSkillForGlobalId(globalId, this);
		}
	}
	
	
	public bool IsCastLocking {
		get {
			// Depends only on the latest bullet shot.
			if(lastBullet == null) return false;

			return lastBullet.IsLockingCast;
		}
	}

	public BehaviourAfterCast AfterCastBehaviour {
		get {
			return skillData.behaviourAfterCast;
		}
	}

	public List<IEntityControllable> LastEnemiesHit {
		get {
			return lastEnemiesHit;
		}
	}

	private bool locallyLocked = false;

	public bool LocallyLocked {
		get {
			return locallyLocked;
		}
		set {
			locallyLocked = value;
		}
	}

	public ScriptableSkills.ScriptableSkill ScriptableSkill {
		get {
			return scriptableSkill;
		}
	}

	// Data, which are set only in runtime and are not saved, can be used by scriptables ..eg. spell steal
	public Dictionary<int, object> ScriptableData {
		get {
			// Filled through the setter on first read, so it is never null when read.
			if(scriptableData == null) ScriptableData = new Dictionary<int, object>();

			return scriptableData;
		}
		set {
			scriptableData = value;
		}
	}
	
		public SkillCustomizationData[] CustomizationData {
		get {
			return skillData.customization;
		}
	}
	
	public int MaxLvl {
		get {
			// Heroes not using an ultimate get 4; otherwise the skill at position 2 of each group
			// of four caps at 2, so MyId 6 gives 2.
			if(Sender.EntityType == EType.Hero && ((IHeroControllable)Sender).NotUsingUltimateSkill) return 4;

			return MyId % 4 == 2 ? 2 : 4;
		}
	}


	public override string ToString() {
		// Delegates to the data's tooltip text, using this skill's interpreter data.
		return skillData.ToString(OutGameDisplayType.Tooltip, interpreterData);
	}
}
