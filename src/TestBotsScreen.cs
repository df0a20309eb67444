using Assets._Client;
using UnityEngine;

/// <summary>
/// Debug screen opened by the "testbots" console command: lists the bots of the room and switches
/// their AI on and off.
/// </summary>
public class TestBotsScreen : MonoBehaviour
{
	void OnGUI()
	{
		GUILayout.BeginVertical();
		if (BotManager.instance != null)
		{
			foreach (PlayerInfo bot in BotManager.instance.GetBotsInRoom())
			{
				GUILayout.Label(bot.Name + " (" + bot.CharacterName + ", " + bot.Team + ")");
			}
		}
		if (GUILayout.Button("Enable bots"))
		{
			BotManager.Commands.EnableBots();
		}
		if (GUILayout.Button("Disable bots"))
		{
			BotManager.Commands.DisableBots();
		}
		if (GUILayout.Button("Close"))
		{
			Destroy(gameObject);
		}
		GUILayout.EndVertical();
	}
}
