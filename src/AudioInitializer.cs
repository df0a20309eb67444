/*
 * Sets each child AudioEmitter's event, inactive ones included, to the sounds category and
 * activates it.
 */
using UnityEngine;
using AudioSystem;

public class AudioInitializer : Singleton<AudioInitializer>
{
	public void Initialize()
	{
		AudioEmitter[] aes = gameObject.GetComponentsInChildren<AudioEmitter>(true);

		foreach (AudioEmitter ae in aes)
		{
			ae.m_AudioEvent.m_AudioCategory = AudioManager.instance.categorySounds;
			ae.gameObject.SetActive(true);
		}
	}
}
