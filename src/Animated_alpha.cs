/*
 * Oscillates the material's alpha on a sine of game time or unscaled time, keeping the current RGB
 * and replacing only the alpha.
 */
using UnityEngine;

public class Animated_alpha : MonoBehaviour {
	public float value_flux;
	public float valueoffset;
	public float timeoffset;
	public bool timescaleIndependant;
	public float timemulti=1.0f;

	float alp=1;
	Color col=Color.white;
	void Update()
	{
			float physicsDeltaTime=(timescaleIndependant)? Time.unscaledTime:Time.time;

		alp=Mathf.Sin((physicsDeltaTime)*(timemulti)+timeoffset)*value_flux+valueoffset;
		// Reflects the value around valueoffset: with an offset of 0.5, a value of 0.8 becomes
		// 0.2.
		alp=alp* -1+2* valueoffset;
		renderer.material.color=new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,alp);

	}

}
