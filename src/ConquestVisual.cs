/*
 * Drives the on-screen state of a capturable point from its capture events and a throttled
 * per-frame poll. Initialize subscribes once to the point's progress and owner-change events.
 * Update repaints renderer colors and the "_Progress" shader value, tilts a lever's pivot, and
 * toggles the click target while a ping target is being picked. Progress events feed the HUD and
 * keep a single pooled "captured" effect alive while progress exceeds 0.9. An owner change
 * announces the capture and swaps effects, and when the point has a lock time it starts a
 * coroutine that announces the unlock.
 */
using Assets;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Debug;
using Assets._Manager;
using System.Collections;
using UnityEngine;

public class ConquestVisual : AttackerVisual
{
	private ConquestPoint conquest;

	private Transform rendererTrans;

	private ConquestVFX conquestVFX;

	private Transform currentCapturedVFX;

	private IPoolableEffect currentPoolableVFX;

	private Transform currentCaptureVFX;

	private float lastCaptureUpdate;

	private bool inited;

	/// <summary>
	/// Handlers are attached only on the first call, so re-initializing a reused visual does not
	/// fire them twice. rendererTrans is the main renderer's parent, the pivot that UpdateCapture
	/// rotates for levers.
	/// </summary>
	public override EntityVisual Initialize(global::Assets._Controllable.BasicEntity.Entity entity, EntityInitValues initVals)
	{
		conquest = (ConquestPoint)entity;
		base.Initialize(entity, initVals);
		if (!inited)
		{
			conquest.onCaptureProgressChange += OnCaptureProgressChange;
			conquest.onLastCaptureTeamChange += OnLastCaptureTeamChange;
		}
		UpdatePawn();
		rendererTrans = conquest.MainRenderer.transform.parent;
		inited = true;
		return this;
	}

	protected override void Update()
	{
		base.Update();
		UpdateCapture();
		if (conquest.clickableObject != null)
		{
			if (PingTargetManager.instance.IsCatchingTarget && !conquest.clickableObject.gameObject.activeSelf)
			{
				conquest.clickableObject.gameObject.SetActive(true);
			}
			else if (!PingTargetManager.instance.IsCatchingTarget && conquest.clickableObject.gameObject.activeSelf)
			{
				conquest.clickableObject.gameObject.SetActive(false);
			}
		}
	}

	private void UpdateCapture()
	{
		// Runs only when more than 0.01 seconds of game time have passed since the last run.
		if (!(lastCaptureUpdate + 0.01f < Time.time))
		{
			return;
		}
		lastCaptureUpdate = Time.time;
		if (conquest.MainRendererComponent.otherImportant == null)
		{
			return;
		}
		Color black;
		// The local hero's team always shows in westColor and any other owning team in eastColor,
		// so the colors mean ally or enemy rather than a fixed side.
		if (conquest.CurrentTeamColor != Team.None)
		{
			black = ((conquest.CurrentTeamColor != PlayerManager.instance.LocalHeroTeam) ? Entity.eastColor : Entity.westColor);
		}
		else
		{
			black = Entity.noneColor;
		}
		conquest.MainRenderer.material.SetColor("_Color", black);
		if (conquest.MainRendererComponent.otherImportant.Count > 0)
		{
			foreach (Renderer item in conquest.MainRendererComponent.otherImportant)
			{
				item.material.SetColor("_Color", black);
			}
		}
		// The displayed value is 0 while the lock window (LastCaptureTime + LockTime) is still
		// running on the server clock, and 1 - CaptureProgress afterwards. For example,
		// CaptureProgress 0.25 after the lock gives 0.75.
		float num = ((!(conquest.LastCaptureTime + conquest.LockTime < NetworkManager.instance.ServerTimeInSeconds)) ? 0f : (1f - conquest.CaptureProgress));
		if (conquest.conquestType == ConquestPointType.Lever)
		{
			conquest.MainRenderer.material.SetFloat("_Progress", num);
			// The pivot turns 180 degrees times the value, so 0.75 gives 135 degrees.
			// Quaternion.Lerp clamps its factor, so once Time.time is above 1 the pivot lands on
			// the target at once.
			Vector3 eulers = new Vector3(rendererTrans.localRotation.eulerAngles.x, rendererTrans.localRotation.eulerAngles.y, 180f * num);
			rendererTrans.localRotation = Quaternion.Lerp(rendererTrans.localRotation, Quaternion.Euler(eulers), Time.time);
		}
		else
		{
			// The main renderer receives the complement (0.25 in the example above, 1 while
			// locked), while the other important renderers receive the value itself.
			conquest.MainRenderer.material.SetFloat("_Progress", 1f - num);
			if (conquest.MainRendererComponent.otherImportant.Count > 0)
			{
				foreach (Renderer item2 in conquest.MainRendererComponent.otherImportant)
				{
					item2.material.SetFloat("_Progress", num);
				}
			}
		}
		if ((bool)MinimapScreener.instance && (bool)MinimapScreener.instance.pawnDrawer)
		{
			MinimapScreener.instance.pawnDrawer.SetPawnSettings(pawnId, conquest, conquest.Position, black, num);
		}
	}

	public override void UpdatePawn(bool forceHide = false)
	{
		if (!DebugManager.options[DebugOption.minimap])
		{
			return;
		}
	}

	private void InitConquestVFX()
	{
		if (conquestVFX == null && conquest != null)
		{
			conquestVFX = conquest.GetComponentInChildren<ConquestVFX>();
		}
	}

	protected void OnCaptureProgressChange(float progress)
	{
		if ((bool)PersistentSingleton<GUIManager>.instance.GameLayout && PersistentSingleton<GUIManager>.instance.GameLayout.HudConquest != null)
		{
			PersistentSingleton<GUIManager>.instance.GameLayout.HudConquest.SetProgress(conquest.CurrentTeamColor, progress, base.transform.position, conquest.CapturingTeam);
		}
		UpdatePawn();
		if (conquestVFX == null)
		{
			InitConquestVFX();
		}
		// Above 0.9 one captured effect is kept alive, chosen by whether the local hero's team
		// matches CurrentTeamColor. At 0.9 or below it is released back to its pool.
		if (progress > 0.9f)
		{
			Transform transform = ((PlayerManager.instance.LocalHeroTeam != conquest.CurrentTeamColor) ? conquestVFX.eastPrefabCaptured : conquestVFX.westPrefabCaptured);
			if ((bool)transform && !currentCapturedVFX)
			{
				Vector3 position = conquest.Position;
				if (conquest.MainRendererComponent.shootOffsetTransform != null)
				{
					position = conquest.MainRendererComponent.shootOffsetTransform.position;
				}
				currentCapturedVFX = EffectManager.CreateFxEffect(transform, EffectManager.instance.trans, position, conquest.Rotation);
				currentPoolableVFX = currentCapturedVFX.GetComponent<IPoolableEffect>() ?? currentCapturedVFX.gameObject.AddComponent<IPoolableEffect>();
			}
		}
		else if ((bool)currentCapturedVFX)
		{
			currentPoolableVFX.Release();
			currentCapturedVFX = null;
			currentPoolableVFX = null;
		}
	}

	protected void OnLastCaptureTeamChange(Team before, Team after)
	{
		// Only a real change to an actual team counts; a change to Team.None still refreshes the
		// pawn below.
		if (before != after && after != Team.None)
		{
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDGameMessage.AddMessage(after, _GUI._Daikon.HUD.GameMessageType.CONQUEST_CAPTURED);
			AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.CONQUEST_LOCKED);
			if (conquest.LockTime > 0f)
			{
				StartCoroutine(ConquestUnlockInfo(conquest.LockTime));
			}
			// The captured effect is dropped first so the OnCaptureProgressChange call below can
			// respawn it in the new owner's colors.
			if ((bool)currentCapturedVFX)
			{
				currentPoolableVFX.Release();
				currentCapturedVFX = null;
				currentPoolableVFX = null;
			}
			if (conquestVFX == null)
			{
				InitConquestVFX();
			}
			Transform transform = ((PlayerManager.instance.LocalHeroTeam != conquest.CurrentTeamColor) ? conquestVFX.eastPrefabOnCapture : conquestVFX.westPrefabOnCapture);
			if ((bool)transform)
			{
				Vector3 position = conquest.Position;
				if (conquest.MainRendererComponent.shootOffsetTransform != null)
				{
					position = conquest.MainRendererComponent.shootOffsetTransform.position;
				}
				EffectManager.CreateFxEffect(transform, EffectManager.instance.trans, position, Quaternion.identity);
			}
			OnCaptureProgressChange(conquest.CaptureProgress);
			conquest.Audio.PlayCommand();
		}
		UpdatePawn();
	}

	private IEnumerator ConquestUnlockInfo(float time)
	{
		// Waits out the lock time, then polls every 0.1 seconds until the point reports unlocked
		// before announcing it. Any type other than ConquestPoint is announced as "Lever".
		yield return new WaitForSeconds(time);
		while (conquest.IsLocked)
		{
			yield return new WaitForSeconds(0.1f);
		}
		string conquestName = ((conquest.conquestType == ConquestPointType.ConquestPoint) ? "Conquest Point" : "Lever");
		PersistentSingleton<GUIManager>.instance.GameLayout.HUDGameMessage.AddMessage(conquestName + " is UNLOCKED!", _GUI._Daikon.HUD.GameMessageType.CONQUEST_UNLOCKED);
		AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.CONQUEST_UNLOCKED);
	}
}
