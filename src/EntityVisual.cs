/*
 * Presents one entity on screen by turning the entity's events into material colors and shader
 * progress, minimap pawns and effects, fog-of-war components, death and respawn effects, and
 * audio. Initialize wires the handlers. The pawn is created there for non-heroes and attempted
 * again at game start, guarded by pawnId staying -1 until a pawn exists. Update polls visibility
 * once per second, redraws the pawn when the entity moves, and ends a ping after 3 seconds.
 * Fog-of-war setup waits for the entity's post-initialize event, whose handler unhooks itself
 * after its first run.
 */
using Assets;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Debug;
using Assets._Manager;
using Assets._Manager._PersistentManagers;
using Assets.game;
using System;
using System.Collections;
using UnityEngine;

public class EntityVisual : MonoBehaviour
{
	public const float updateVisibilityInterval = 1f;

	private Entity entity;

	private float lastVisibilityUpdate;

	private float pingStartTime;

	private bool isPinged;

	/// <summary>
	/// Stays -1 until InitPawn creates a minimap pawn; UpdatePawn does nothing while it is -1.
	/// </summary>
	protected int pawnId = -1;

	protected Vector3 lastPos;

	private BoostVisual lastArmorBoostVisual;

	private BoostVisual lastMResistBoostVisual;

	private bool inited;

	protected FOWRenderers fowRenderer;

	public Transform Trans => entity.Trans;

	public bool IsPinged => isPinged;

	public virtual EntityVisual Initialize(global::Assets._Controllable.BasicEntity.Entity entity, EntityInitValues initVals)
	{
		// Gameplay handlers attach only on the first call, so repeated Initialize calls on a
		// reused visual do not double them.
		if (!inited)
		{
			this.entity = entity;
			entity.onBoostReceive += OnBoostRecieve;
			entity.onBoostRemove += OnBoostRemove;
			entity.onDyingProgressChange += OnDyingProgressChange;
			entity.onStateChanged += OnStateChange;
			entity.onRespawn += OnRespawn;
			entity.onUpdateRendering += OnUpdateRendering;
			entity.onRenderVisibleChange += OnVisibilityChange;
			entity.onRecieveHit += OnRecieveHit;
			entity.onRecieveSupport += OnRecieveSupport;
			entity.onDeath += OnDeath;
			entity.onCommand += OnCommand;
		}
		if (entity.forceAvatarTexture != null)
		{
			entity.Icon = entity.forceAvatarTexture;
		}
		entity.onPostInitialize += OnPostInitialize;
		GameManager.instance.onGameStartEvent += OnGameStart;
		// Heroes get their pawn only when the game start event fires. For other entities,
		// InitPawn's pawnId check stops a second pawn from being created.
		if (entity.EntityType != EType.Hero)
		{
			InitPawn();
		}
		inited = true;
		return this;
	}

	private void OnPostInitialize()
	{
		entity.onPostInitialize -= OnPostInitialize;
		UpdateFowComponent();
	}

	private void OnGameStart()
	{
		InitPawn();
	}

	private void InitPawn()
	{
		if (pawnId == -1)
		{
			pawnId = MinimapScreener.instance.pawnDrawer.CreatePawn(entity);
			// The first draw hides entities of a team other than the player's unless they are
			// neutral, a base or a tower. The next UpdatePawn call, such as one on movement,
			// recomputes this.
			UpdatePawn(entity.EntityTeam != NetworkManager.instance.PlayerTeam && entity.EntityTeam != Team.None && entity.EntityType != EType.Base && entity.EntityType != EType.Tower);
		}
	}

	protected virtual void Update()
	{
		UpdateVisibility();
		// The pawn is redrawn only when the position changed since the last frame, not every
		// frame.
		if (lastPos != entity.Position)
		{
			lastPos = entity.Position;
			UpdatePawn();
		}
		// A ping lasts 3 seconds, the same lifetime OnPing gives its minimap effect.
		if (isPinged && pingStartTime + 3f <= Time.time)
		{
			isPinged = false;
		}
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void UpdateVisibility(bool forceUpdate = false)
	{
		// Throttled to once per second unless forced. The timestamp is taken before the null
		// check, so a missing entity also waits out the interval.
		if (lastVisibilityUpdate + 1f >= Time.time && !forceUpdate)
		{
			return;
		}
		lastVisibilityUpdate = Time.time;
		if (entity == null)
		{
			return;
		}
		if (entity.isColorable && entity.State != EntityState.Dead)
		{
			Color white = Color.white;
			white.a = entity.ChanceToBeSeen;
			if (PlayerManager.instance == null)
			{
				return;
			}
			// Alpha follows ChanceToBeSeen, but the local player's own team never sees the entity
			// below 0.5. For example, 0.2 stays 0.2 for enemies and becomes 0.5 for allies.
			if (white.a < 0.5f && PlayerManager.instance.LocalHeroTeam == entity.EntityTeam)
			{
				white.a = 0.5f;
			}
			if (entity.MainRenderer == null)
			{
				return;
			}
			// Writing to sharedMaterial tints every renderer that uses the same material asset,
			// not just this entity.
			entity.MainRenderer.sharedMaterial.SetColor("_MultiplyColor", white);
			if (!(entity.MainRendererComponent != null) || entity.MainRendererComponent.otherImportant == null)
			{
				return;
			}
			{
				foreach (Renderer item in entity.MainRendererComponent.otherImportant)
				{
					if (item != null && item.sharedMaterial != null)
					{
						item.sharedMaterial.SetColor("_MultiplyColor", white);
					}
				}
				return;
			}
		}
	}

	public virtual void OnUpdateRendering(IEntityControllable ientity)
	{
		if (entity.isColorable)
		{
			// Renderer.material gives this renderer its own material copy, so the team color stays
			// per-instance.
			entity.MainRenderer.material.SetColor("_Color", entity.TeamColor);
		}
	}

	public void UpdateFowComponent(bool updaterendering = true)
	{
		// Bridge supports keep whatever fog-of-war components they already have.
		if (entity.EntityType == EType.BridgeSupport)
		{
			return;
		}
		try
		{
			// When the entity's team has its TeamFlags entry set, any FOWRenderers hider is
			// removed and the renderers are re-enabled, skipping objects named "ExplosionRange"
			// and bullet effects.
			if (FogOfWar.instance.TeamFlags[(byte)entity.EntityTeam])
			{
				FOWRenderers fOWRenderers = base.gameObject.GetComponent<FOWRenderers>();
				if (fOWRenderers != null)
				{
					UnityEngine.Object.Destroy(fOWRenderers);
				}
				if (entity.Renderers != null)
				{
					Renderer[] renderers = entity.Renderers;
					foreach (Renderer renderer in renderers)
					{
						if (!base.name.Contains("ExplosionRange") && !(base.GetComponent<BulletEffect>() != null) && renderer != null)
						{
							renderer.enabled = true;
						}
					}
				}
			}
			// The entity reveals fog when its team is flagged and its visibility range is above
			// 0.01, or when it is marked AlwaysRevealer. A FOWRevealer is added only if none is
			// present.
			if ((FogOfWar.instance.TeamFlags[(byte)entity.EntityTeam] && entity.VisibilityRange > 0.01f) || entity.fowVisibility == FowVisibilityState.AlwaysRevealer)
			{
				FOWRenderers fOWRenderers2 = base.gameObject.GetComponent<FOWRenderers>();
				if (fOWRenderers2 != null)
				{
					UnityEngine.Object.Destroy(fOWRenderers2);
				}
				if (updaterendering)
				{
					entity.UpdateRendering();
				}
				if (base.gameObject.GetComponent<FOWRevealer>() == null)
				{
					if (entity.Renderers != null)
					{
						Renderer[] renderers2 = entity.Renderers;
						foreach (Renderer renderer2 in renderers2)
						{
							if (!base.name.Contains("ExplosionRange") && !(base.GetComponent<BulletEffect>() != null) && renderer2 != null)
							{
								renderer2.enabled = true;
							}
						}
					}
					FOWRevealer fOWRevealer = base.gameObject.AddComponent<FOWRevealer>();
					fOWRevealer.range.y = entity.VisibilityRange;
					if (entity.EntityType != EType.Hero)
					{
						fOWRevealer.isRareryRefreshed = true;
					}
					if (entity.EntityType == EType.Base)
					{
						// Bases reveal their full radius at once. Other entities get an inner
						// range of a tenth of VisibilityRange, so 20 gives 2, and non-heroes are
						// refreshed rarely.
						fOWRevealer.range.x = fOWRevealer.range.y;
					}
					else
					{
						fOWRevealer.range.x = fOWRevealer.range.y * 0.1f;
					}
					fOWRevealer.lineOfSightCheck = FOWSystem.LOSChecks.EveryUpdate;
				}
			}
			else if (entity.fowVisibility == FowVisibilityState.AlwaysVisible)
			{
				FOWRevealer fOWRevealer2 = base.gameObject.GetComponent<FOWRevealer>();
				if (fOWRevealer2 != null)
				{
					UnityEngine.Object.Destroy(fOWRevealer2);
				}
			}
			else if (entity.fowVisibility == FowVisibilityState.Concealed)
			{
				// Concealed entities get a single FOWRenderers hider in place of any revealer,
				// starting from the main renderer's current enabled state.
				if (base.gameObject.GetComponent<FOWRenderers>() == null)
				{
					FOWRevealer fOWRevealer3 = base.gameObject.GetComponent<FOWRevealer>();
					if (fOWRevealer3 != null)
					{
						UnityEngine.Object.Destroy(fOWRevealer3);
					}
					fowRenderer = base.gameObject.AddComponent<FOWRenderers>();
					fowRenderer.mIsVisible = entity.MainRenderer != null && entity.MainRenderer.enabled;
				}
			}
			else
			{
				FOWRevealer fOWRevealer4 = base.gameObject.GetComponent<FOWRevealer>();
				if (fOWRevealer4 != null)
				{
					UnityEngine.Object.Destroy(fOWRevealer4);
				}
			}
		}
		catch (Exception ex)
		{
			// Failures, such as a team byte outside TeamFlags, are logged as warnings, and the
			// components stay as far as the setup got.
			UnityEngine.Debug.LogWarning("UpdateFowComponent error: " + ex);
		}
	}

	protected virtual void OnStateChange(EntityState before, EntityState after, IEntityControllable entity)
	{
		// Entering and leaving death both hide the pawn; Update's redraw on the next position
		// change brings it back.
		if (after == EntityState.Dead)
		{
			UpdatePawn(forceHide: true);
		}
		else if (before == EntityState.Dead)
		{
			UpdatePawn(forceHide: true);
		}
	}

	protected virtual void OnRecieveHit(IEntityControllable ientity, float dmg, IAttackerControllable supporter, Skill skill)
	{
		if (skill != null)
		{
			float num = 0f;
			System.Collections.Generic.List<EntityBoost> enemyBoosts = skill.EnemyBoosts;
			for (int i = 0; i < enemyBoosts.Count; i++)
			{
				if (num < enemyBoosts[i].activeTime)
				{
					num = enemyBoosts[i].activeTime;
				}
			}
		}
	}

	protected virtual void OnRecieveSupport(IEntityControllable ientity, float heal, IAttackerControllable supporter, Skill skill)
	{
		if (skill != null)
		{
			System.Collections.Generic.List<EntityBoost> allyBoosts = skill.AllyBoosts;
			float num = 0f;
			for (int i = 0; i < allyBoosts.Count; i++)
			{
				if (num < allyBoosts[i].activeTime)
				{
					num = allyBoosts[i].activeTime;
				}
			}
		}
	}

	protected virtual void OnBoostRecieve(IEntityControllable sender, EntityBoost boost)
	{
		// Stealth boosts refresh visibility immediately. A negative one on an entity not on the
		// local hero's team also hides its renderers until it is seen.
		if (boost.type == BoostType.ChanceToBeSeen)
		{
			UpdateVisibility(forceUpdate: true);
			if (PlayerManager.instance.LocalHero != null && entity.EntityTeam != PlayerManager.instance.LocalHero.EntityTeam && boost.val < 0f)
			{
				StartCoroutine(HideForEnemies());
			}
		}
		// Armor and magic resist reductions each spawn one crush effect, and only while no effect
		// is stored for that type.
		if (boost.type == BoostType.Armor && lastArmorBoostVisual == null && boost.val < 0f)
		{
			lastArmorBoostVisual = EffectManager.SetArmorCrush(entity);
		}
		if (boost.type == BoostType.MagicResist && lastMResistBoostVisual == null && boost.val < 0f)
		{
			lastMResistBoostVisual = EffectManager.SetMResistCrush(entity);
		}
	}

	protected virtual void OnBoostRemove(IEntityControllable sender, EntityBoost boost)
	{
		if (boost.type == BoostType.ChanceToBeSeen)
		{
			UpdateVisibility(forceUpdate: true);
			if (fowRenderer != null)
			{
				fowRenderer.UpdateNow();
			}
		}
	}

	/// <summary>
	/// Hides the entity and any morph effect, then polls every 0.1 seconds until IsVisible. It
	/// stays hidden for at least one interval before the renderers return and the fog hider
	/// updates.
	/// </summary>
	private IEnumerator HideForEnemies()
	{
		float startTime = Time.time;
		if (entity != null && entity.MainRendererComponent != null)
		{
			entity.MainRendererComponent.HideAllRenderers();
		}
		if (entity.CurrentMorphEffect != null && entity.CurrentMorphEffect.MainRendererComponent != null)
		{
			entity.CurrentMorphEffect.MainRendererComponent.HideAllRenderers();
		}
		do
		{
			yield return new WaitForSeconds(0.1f);
		}
		while (entity != null && !entity.IsVisible);
		if (entity != null && entity.MainRendererComponent != null)
		{
			entity.MainRendererComponent.ShowAllRenderers();
		}
		if (entity.CurrentMorphEffect != null && entity.CurrentMorphEffect.MainRendererComponent != null)
		{
			entity.CurrentMorphEffect.MainRendererComponent.ShowAllRenderers();
		}
		if (fowRenderer != null)
		{
			fowRenderer.UpdateNow();
		}
	}

	protected void OnDyingProgressChange(IEntityControllable sender, float dyingProgress)
	{
		if (!(entity.MainRenderer == null))
		{
			// Fading starts once dyingProgress passes deadHidingStart / deadHidingEnd and is
			// remapped to the range 0 to 1 after that. For example, 1 / 4 gives 0.25, so progress
			// 0.625 yields 0.5 and anything below 0.25 yields 0.
			float num = entity.deadHidingStart / entity.deadHidingEnd;
			float num2 = (dyingProgress - num) / (1f - num);
			if (num2 < 0f)
			{
				num2 = 0f;
			}
			if (!(entity.MainRenderer.sharedMaterial == null) && entity.MainRenderer.sharedMaterial.HasProperty("_Progress"))
			{
				if (entity.MainRendererComponent != null)
				{
					entity.MainRenderer.sharedMaterial.SetFloat("_Progress", num2);
					{
						foreach (Renderer item in entity.MainRendererComponent.otherImportant)
						{
							if (!(item == null) && !(item.sharedMaterial == null) && item.sharedMaterial.HasProperty("_Progress"))
							{
								// Renderers whose name contains "operator" take dyingProgress
								// times 10 instead of the remapped value.
								float value = ((!item.name.Contains("operator")) ? num2 : (dyingProgress * 10f));
								item.material.SetFloat("_Progress", value);
							}
						}
						if ((bool)entity.MainRendererComponent.shadow)
						{
							entity.MainRendererComponent.shadow.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					entity.MainRenderer.material.SetFloat("_Progress", num2);
				}
				// Animation freezes once the remapped fade exceeds 0.01.
				if (num2 > 0.01f)
				{
					entity.animationController.SetSpeed(0f);
				}
			}
		}
	}

	protected void OnRespawn(IEntityControllable ientity)
	{
		if (entity.MainRendererComponent != null)
		{
			if ((bool)entity.MainRendererComponent.shadow)
			{
				entity.MainRendererComponent.shadow.gameObject.SetActive(true);
			}
			entity.MainRendererComponent.SetMainMaterial();
		}
		TrailRenderer[] componentsInChildren = entity.Trans.GetComponentsInChildren<TrailRenderer>();
		foreach (TrailRenderer trailRenderer in componentsInChildren)
		{
			// OnDeath makes positive trail times negative; respawn flips them back, restoring the
			// original length.
			if (trailRenderer.time < 0f)
			{
				trailRenderer.time = 0f - trailRenderer.time;
			}
		}
	}

	private void OnDeath(IEntityControllable ientity)
	{
		if (entity.Audio != null)
		{
			entity.Audio.PlayDeath();
		}
		TrailRenderer[] componentsInChildren = entity.Trans.GetComponentsInChildren<TrailRenderer>();
		foreach (TrailRenderer trailRenderer in componentsInChildren)
		{
			// Negated rather than zeroed so OnRespawn can restore the same value.
			if (trailRenderer.time > 0f)
			{
				trailRenderer.time = 0f - trailRenderer.time;
			}
		}
	}

	private void OnCommand(IEntityControllable ientity)
	{
		if (entity.Audio != null)
		{
			entity.Audio.PlayAttack();
		}
	}

	public void SetSpecialColor(Color color)
	{
		// The property is checked on the shared material, but the color goes to this renderer's
		// own copy.
		if (entity.MainRenderer.sharedMaterial.HasProperty("_SpecialColor"))
		{
			entity.MainRenderer.material.SetColor("_SpecialColor", color);
		}
	}

	public virtual void UpdatePawn(bool forceHide = false)
	{
		if (!DebugManager.options[DebugOption.minimap] || pawnId == -1)
		{
			return;
		}
		if (entity.State != EntityState.Dead && ((entity.MainRenderer.enabled || (PlayerManager.instance.LocalHero != null && entity.Id == PlayerManager.instance.LocalHero.Id)) && !forceHide))
		{
			Color teamColor = entity.TeamColor;
			if (entity.EntityTeam == Team.West || entity.EntityTeam == Team.East)
			{
				if (PlayerManager.instance.LocalHero != null)
				{
					// West and East entities are colored by their relation to the local hero:
					// westColor for allies and eastColor for enemies. With no local hero, they are
					// colored by their actual side.
					teamColor = ((!entity.IsEnemy(PlayerManager.instance.LocalHero)) ? Entity.westColor : Entity.eastColor);
				}
				else
				{
					teamColor = ((entity.EntityTeam == Team.West) ? Entity.westColor : Entity.eastColor);
				}
			}
			teamColor.a *= entity.ChanceToBeSeen;
			// Alpha is scaled by ChanceToBeSeen, then forced to 1 for the local hero's team and to
			// 0 for enemies that are not visible to them.
			if (PlayerManager.instance.LocalHeroTeam == entity.EntityTeam)
			{
				teamColor.a = 1f;
			}
			else if (!entity.IsVisibleForEnemies)
			{
				teamColor.a = 0f;
			}
			if ((bool)MinimapScreener.instance && (bool)MinimapScreener.instance.pawnDrawer)
			{
				MinimapScreener.instance.pawnDrawer.SetPawnSettings(pawnId, entity, Trans.position, teamColor);
			}
		}
		else if ((bool)MinimapScreener.instance && (bool)MinimapScreener.instance.pawnDrawer)
		{
			MinimapScreener.instance.pawnDrawer.SetPawnSettings(pawnId, entity, Trans.position, Color.clear);
		}
	}

	public virtual void SetupMinimapEffect(Transform prefab, float lifeTime)
	{
		// Mirrors UpdatePawn's rules, skipping dead, unrendered or enemy-hidden entities.
		if (!DebugManager.options[DebugOption.minimap] || entity.State == EntityState.Dead || (!entity.MainRenderer.enabled && (PlayerManager.instance.LocalHero == null || entity.Id != PlayerManager.instance.LocalHero.Id)) || (!entity.IsVisibleForEnemies && PlayerManager.instance.LocalHeroTeam != entity.EntityTeam))
		{
			return;
		}
		if ((bool)MinimapScreener.instance && (bool)MinimapScreener.instance.effectDrawer)
		{
			MinimapEffectDrawer.MinimapEffect minimapEffect = MinimapScreener.instance.effectDrawer.CreateMinimapEffect(prefab, Trans, lifeTime);
			Renderer renderer = minimapEffect.effect.renderer;
			if (renderer.sharedMaterial.HasProperty("_Color"))
			{
				Color color = renderer.material.GetColor("_Color");
				// Red and green are merged into one channel: green for the local team and red
				// otherwise. For example, (0.6, 0.3) becomes (0, 0.9) for allies and (0.9, 0) for
				// enemies.
				float num = color.r + color.g;
				if (PlayerManager.instance.LocalHeroTeam == entity.EntityTeam)
				{
					color.g = num;
					color.r = 0f;
				}
				else
				{
					color.r = num;
					color.g = 0f;
				}
				renderer.material.SetColor("_Color", color);
			}
		}
	}

	public virtual void OnVisibilityChange(IEntityControllable ientity, bool isVisible)
	{
		if (PersistentSingleton<GUIManager>.instance != null && PersistentSingleton<GUIManager>.instance.GameLayout != null && _GUI._Daikon.HUD.HUDUnits.instance != null)
		{
			_GUI._Daikon.HUD.HUDUnits.instance.OnUnitVisiblityChange(entity, isVisible);
		}
	}

	public void OnPing(PingType type)
	{
		isPinged = true;
		pingStartTime = Time.time;
		// Every ping marks the entity for 3 seconds. Only Attack and Defend pings add a minimap
		// effect in enemy or ally color and play a GUI sound.
		if (type == PingType.Attack || type == PingType.Defend)
		{
			MinimapEffectDrawer.MinimapEffect minimapEffect = MinimapScreener.instance.effectDrawer.CreateMinimapEffect(PingTargetManager.instance.pingMinimapPrefab, Trans, 3f);
			Renderer renderer = minimapEffect.effect.renderer;
			if (type == PingType.Attack)
			{
				renderer.material.SetColor("_Color", Entity.enemyColor);
			}
			else
			{
				renderer.material.SetColor("_Color", Entity.allyColor);
			}
			AudioManager.instance.PlayGUI(GUIAudioEventCode.MESSAGE);
		}
	}
}
