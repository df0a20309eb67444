/*
 * Fills the team slots of a match loading screen and, in multiplayer, drives per-player loading
 * bars. Setup matches each player's character name against the heroes marked as used in game. It
 * writes that hero's icon and portrait and the player's name into the slot chosen by team and slot
 * number, and highlights the local player's slot. When the game is multiplayer and not
 * reconnecting, a coroutine reads the shared progress table under its lock each frame. It finds
 * slots again by the displayed name, so the names that Setup writes are what link progress values
 * to slots.
 */
using _GUI._Daikon.Common;
using _GUI._Daikon.Core;
using Assets._Client;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets._Manager;
using P31._Client;
using P31.QuickGame;
using UnityEngine;

namespace _GUI._Daikon.Screen
{
    public class UIGameLoadingScreen : UIElement
    {
        /// <summary>
        /// Indexed by IPlayer.SlotNumber, which Setup forces into 0–2, so each list needs at least
        /// three entries.
        /// </summary>
        public List<UILoadingScreenPlayerSlot> westTeamSlots;
        public List<UILoadingScreenPlayerSlot> eastTeamSlots;

        public dfLabel loadingGameLabel;

        public void Setup(ICollection<IPlayer> players)
        {
            // Only heroes with isUsedInGame are considered, so a player whose character matches
            // none of them leaves every slot untouched.
            var initDataHeroes = PersistentSingleton<InitDataManager>.instance.GetAviableHeroes().Where(x => x.isUsedInGame).ToArray();

            foreach (var player in players)
            {
                foreach (var hero in initDataHeroes)
                {
                    if (hero.entityName == player.CharacterName)
                    {
                        // An out-of-range slot number is logged and replaced with 0 on the player
                        // object itself, so the change persists after Setup and that player is
                        // written into slot 0.
                        if (player.SlotNumber < 0 || player.SlotNumber > 2)
                        {
                            Debug.LogError(player.Name + " slots number is out of range: " + player.SlotNumber);
                            player.SlotNumber = 0;
                        }

                        // A player on neither West nor East matches a hero but fills no slot.
                        if (player.Team == Team.West)
                        {
                            westTeamSlots[player.SlotNumber].playerAvatar.Texture = GUIManager.GetEntityIcon(hero.lobbyDataPackage);
                            westTeamSlots[player.SlotNumber].playerPortrait.Texture = GUIManager.GetEntityPortrait(hero.lobbyDataPackage);
                            westTeamSlots[player.SlotNumber].playerName.Text = player.Name;
                            // The local player is found by comparing names with PlayerManager's
                            // name. Every other filled slot has its highlight hidden, which also
                            // clears a highlight left there by an earlier Setup.
                            if (PlayerManager.instance.PlayerName == player.Name)
                            {
                                westTeamSlots[player.SlotNumber].selectHighlight.Show();
                                westTeamSlots[player.SlotNumber].selectHighlightFrame.Show();
                            }
                            else
                            {
                                westTeamSlots[player.SlotNumber].selectHighlight.Hide();
                                westTeamSlots[player.SlotNumber].selectHighlightFrame.Hide();
                            }
                        }
                        else if (player.Team == Team.East)
                        {
                            eastTeamSlots[player.SlotNumber].playerAvatar.Texture = GUIManager.GetEntityIcon(hero.lobbyDataPackage);
                            eastTeamSlots[player.SlotNumber].playerPortrait.Texture = GUIManager.GetEntityPortrait(hero.lobbyDataPackage);
                            eastTeamSlots[player.SlotNumber].playerName.Text = player.Name;
                            if (PlayerManager.instance.PlayerName == player.Name)
                            {
                                eastTeamSlots[player.SlotNumber].selectHighlight.Show();
                                eastTeamSlots[player.SlotNumber].selectHighlightFrame.Show();
                            }
                            else
                            {
                                eastTeamSlots[player.SlotNumber].selectHighlight.Hide();
                                eastTeamSlots[player.SlotNumber].selectHighlightFrame.Hide();
                            }
                        }
                        // Stops at the first matching hero so that each player fills at most one
                        // slot.
                        break;
                    }
                }
            }

            if (NetworkManager.instance.isMultiplayer && !NetworkManager.instance.reconnecting)
            {
                StartCoroutine(UpdateLoadingProgress(players));
            }
        }

        private IEnumerator UpdateLoadingProgress(ICollection<IPlayer> playersOnStart)
        {
            var rand = new System.Random();
            // A single factor in [0.99, 1.0) is chosen per coroutine run and scales every reported
            // progress value. For example, 0.995 turns a reported 1.0 into 0.995, so a reported
            // bar can stay just short of full.
            var randLoad = (float)rand.NextDouble() * 0.01f + 0.99f;
            var loadQuantity = playersOnStart.Count;

            var info = NetworkManager.instance.updateGameProgressInfo;
            // Runs until the progress table holds entries for all but one player, after which the
            // bars keep their last values. The target starts at the initial player count and is
            // refreshed each frame from Room.global.Players. For example, with 6 players the loop
            // ends once 5 entries exist.
            while (info.Count < loadQuantity - 1)
            {
                // Yields before reading, so the first bar update happens a frame after Setup.
                yield return null;
                loadQuantity = Room.global.Players.Count;

                // The table is shared with NetworkManager and read only while holding its
                // updateProgressLock. Only the players passed to Setup are checked, even if the
                // room's count changes.
                lock (NetworkManager.instance.updateProgressLock)
                {
                    foreach (var player in playersOnStart)
                    {
                        // When the lookup yields no float value, the else branch below sets this
                        // player's bar straight to 1.
                        var progress = NetworkManager.instance.updateGameProgressInfo.GetValue(player.FullName) as float?;
                        if (progress != null)
                        {
                            // Slots are found by the name that Setup wrote, west first and then
                            // east; a name found on no slot is only logged.
                            var westSlot = westTeamSlots.FirstOrDefault(x => x.playerName.Text == player.Name);
                            if (westSlot != default(UILoadingScreenPlayerSlot))
                            {
                                westSlot.loadingProgressBar.Value = (float)progress * randLoad;
                            }
                            else
                            {
                                var eastSlot = eastTeamSlots.FirstOrDefault(x => x.playerName.Text == player.Name);
                                if (eastSlot != default(UILoadingScreenPlayerSlot))
                                {
                                    eastSlot.loadingProgressBar.Value = (float)progress * randLoad;
                                }
                                else
                                {
                                    Debug.LogWarning("no slot for " + player.Name);
                                }
                            }
                        }
                        else
                        {
                            // Same west-then-east lookup as above, but the bar is filled
                            // completely.
                            var westSlot = westTeamSlots.FirstOrDefault(x => x.playerName.Text == player.Name);
                            if (westSlot != default(UILoadingScreenPlayerSlot))
                            {
                                westSlot.loadingProgressBar.Value = 1f;
                            }
                            else
                            {
                                var eastSlot = eastTeamSlots.FirstOrDefault(x => x.playerName.Text == player.Name);
                                if (eastSlot != default(UILoadingScreenPlayerSlot))
                                {
                                    eastSlot.loadingProgressBar.Value = 1f;
                                }
                                else
                                {
                                    Debug.LogWarning("no slot for " + player.Name);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
