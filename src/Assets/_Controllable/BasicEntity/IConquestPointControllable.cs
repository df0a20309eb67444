using Assets._Client;

namespace Assets._Controllable.BasicEntity
{
	public interface IConquestPointControllable : IAttackerControllable
	{
		float CaptureProgress { get; }
		Team CurrentTeamColor { get; }
		Team CapturingTeam { get; }
		Team LastCaptureTeam { get; }
		float LastCaptureTime { get; }
		float CaptureWaitTime { get; }
		float LockTime { get; }
		bool CaptureNeuralTeamOnUnlock { get; }
		Skill SkillOnCapture { get; }
	}
}
