/*
 * After startTime, passes the elapsed fraction of lifeTime to a virtual hook once per
 * updateInterval.
 */
using System.Collections;
using UnityEngine;

public class MaterialUpdateOverLifetime : MaterialUpdater {

	public float lifeTime = 1f;

	protected override void OnEnable()
	{
		base.OnEnable();

		StartCoroutine( UpdateLifeTime() );
	}

	IEnumerator UpdateLifeTime()
	{
		yield return new WaitForSeconds(startTime);
		float lifeStartTime = Time.time;
		float progress = 0f;

		while (progress < 1f) {

			OnLifeTimeProgressChange(progress);
			yield return new WaitForSeconds(updateInterval);
			// With lifeTime 2 and 0.66 s elapsed, progress is 0.33. The loop stops once progress
			// reaches 1, so the hook never receives 1.
			progress = (Time.time - lifeStartTime) / lifeTime;
		}
	}

	protected virtual void OnLifeTimeProgressChange(float progress) {}
}
