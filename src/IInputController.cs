using System;

/// <summary>
/// One kind of player input (mouse, touch or pad): skills, teleport and ping, and its joystick.
/// </summary>
public interface IInputController
{
	event Action<int> onSkillActivate;
	event Action<int> onSkillActivateFailed;
	event Action<int> onSkillUpgrade;
	event Action onTeleportCast;
	event Action<Skill> onCurrentTargetSkillSet;

	IJoystick Joystick { get; }
	bool IsLocked { get; }
	Skill CurrentTargetSkill { get; set; }

	void Enable();
	void Disable();
	void RegisterEvents();
	void UnregisterEvents();
	void ActivateSkill(int index);
	void UseConsumable(int index);
	void UpgradeSkill(int index);
	void CastTeleport();
	void ActivatePing();
}
