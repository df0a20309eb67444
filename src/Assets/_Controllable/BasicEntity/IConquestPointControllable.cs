/*
 * A capturable point that also attacks. It tracks capture progress, the current, capturing and
 * last capturing teams, capture and lock timing, and a SkillOnCapture.
 */
using Assets._Client;

namespace Assets._Controllable.BasicEntity
{
	public interface IConquestPointControllable : IAttackerControllable
	{
		float CaptureProgress { get; set; }
		Team CurrentTeamColor { get; set; }
		Team CapturingTeam { get; set; }
		Team LastCaptureTeam { get; set; }
		float LastCaptureTime { get; set; }
		float CaptureWaitTime { get; }
		float LockTime { get; }
		bool CaptureNeuralTeamOnUnlock { get; }
		Skill SkillOnCapture { get; }
	}
}
