using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Circle around the selected attacker that shows how far it attacks.
/// </summary>
public class RangeViewerShadered : MonoBehaviour
{
	private IAttackerControllable attacker;

	public void Init(IAttackerControllable attacker)
	{
		this.attacker = attacker;
		UpdateCircle();
	}

	private void LateUpdate()
	{
		UpdateCircle();
	}

	private void UpdateCircle()
	{
		if (attacker == null || attacker.Trans == null)
			return;
		transform.position = attacker.Position;
		float diameter = (attacker.AttackRange + attacker.Radius) * 2f;
		transform.localScale = new Vector3(diameter, 1f, diameter);
	}
}
