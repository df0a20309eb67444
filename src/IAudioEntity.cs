/// <summary>
/// The sounds an entity can make; AudioEntity plays them, AudioEntityEmpty stands for entities
/// without sounds.
/// </summary>
public interface IAudioEntity
{
	void PlayAttack();
	void PlayCast();
	void PlayDeath();
	void PlayCommand();
	void PlayTeleport();
	void PlaySimpleShoot();
	void PlaySpecialEvent(AudioEvent audioEvent);
}
