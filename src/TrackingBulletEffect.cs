using UnityEngine;

/// <summary>
/// A bullet that flies along a curve: through each of its waypoints in turn, then on to its target.
/// </summary>
public class TrackingBulletEffect : BulletEffect
{
	private Vector3[] waypoints = new Vector3[0];
	private int nextWaypoint;

	public void DefineWaypoints(Vector3[] points)
	{
		waypoints = points ?? new Vector3[0];
		nextWaypoint = 0;
	}

	protected override void Update()
	{
		if (IsSending && !IsExploded && nextWaypoint < waypoints.Length)
		{
			Vector3 toPoint = waypoints[nextWaypoint] - transform.position;
			float step = speed * Time.deltaTime;
			if (speed <= 0 || toPoint.magnitude <= step)
			{
				transform.position = waypoints[nextWaypoint];
				nextWaypoint++;
			}
			else
			{
				transform.position += toPoint.normalized * step;
			}
			return;
		}
		base.Update();
	}
}
