/*
 * Shows the end-of-match result panel. It starts hidden, and when shown it compares the game's
 * winner with the local hero's team to reveal either the victory or the defeat sprite and play the
 * matching announcer line.
 */
using UnityEngine;
using Assets._Manager;
using Assets.game;
using Assets._GUI._Daikon.HUD;

namespace _GUI._Daikon.HUD
{
public class HUDScore : HUDElement
{
	public dfSprite victory;
	public dfSprite defeat;

	protected override void Start()
	{
		Hide();
	}

	public override void Show()
	{
		base.Show();

		// draw victory or defeat
		if(GameManager.instance.Winner == PlayerManager.instance.LocalHeroTeam)
		{
			victory.IsVisible = true;
			defeat.IsVisible = false;
			defeat.gameObject.SetActive(false);

			AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.VICTORY);
		}
		else if(GameManager.instance.Winner != Assets._Client.Team.None)
		{
			victory.IsVisible = false;
			defeat.IsVisible = true;
			victory.gameObject.SetActive(false);
			AudioManager.instance.PlayAnnouncer(AnnouncerAudioEventCode.DEFEAT);
		}
		else
		{
			// When the winner is Team.None, neither sprite is shown and no announcer line plays.
			victory.IsVisible = false;
			defeat.IsVisible = false;
			victory.gameObject.SetActive(false);
		}
	}
}
}
