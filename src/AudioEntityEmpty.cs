/*
 * Implements IAudioEntity with empty bodies, so every call does nothing; PlaySpecialEvent can be
 * reached only through the interface.
 */
using UnityEngine;

public class AudioEntityEmpty : MonoBehaviour, IAudioEntity
{
	#region IAudioEntity implementation

	void IAudioEntity.PlaySpecialEvent (AudioEvent audioEvent)
	{
		
	}

	public void PlayAttack ()
	{
		
	}

	public void PlayCast ()
	{
		
	}

	public void PlayDeath ()
	{
		
	}

	public void PlayCommand ()
	{
		
	}

	public void PlayTeleport ()
	{
	}

	public void PlaySimpleShoot ()
	{
		
	}

	#endregion

	public void CopyDataTo(AudioEntity entity)
	{
		
	}
}
