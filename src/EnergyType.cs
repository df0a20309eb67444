/// <summary>
/// Energy kinds; None is 0, the default, and EnergyColors shows it white.
/// </summary>
public enum EnergyType
{
	None,
	Mana,
	Energy,
	Rage,
	Focus,
	Stamina,
	Leadership,
	Life
}
