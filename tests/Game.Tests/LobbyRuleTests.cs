/*
 * Checks the room lobby from two sides. The first test runs the whole program in a fresh load,
 * drives its UI to create a custom room, then joins it with a second PhotonGame client. That
 * client sends room commands to the master client and reads back what the program's NetworkManager
 * holds. Serve and Command advance both sides together: the client is serviced around single
 * frames of the program. The second test calls RoomLobbyLogic directly to find default slots,
 * teams and bot places from RoomData for matchmade users.
 */
using System.Linq;
using Assets._Client;
using Assets._Network.Codes;
using Assets._Network.Photon;
using Assets._Network.Photon.LoadbalancingApi;
using ExitGames.Client.Photon;
using Galmetec.ServerEngine.Client.Model;
using QuickgameData;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The room lobby's rules, run by the game master: the program from its start creates a
    /// custom room (on the in-process room server) and runs its lobby; the test plays a second
    /// player through the game's own Photon client.
    /// </summary>
    public class LobbyRuleTests
    {
        /// <summary>
        /// Connects, waits until in the lobby, joins the named room, then waits until in the room
        /// and until the master has given the player a HeroID above 0.
        /// </summary>
        static PhotonGame Joined(InProcessRun run, string room)
        {
            var other = new PhotonGame(NetworkManager.DefaultMasterServerAdress, "Other");
            other.Connect();
            Serve(run, other, () => other.State == ClientState.JoinedLobby);
            other.OpJoinRoom(room, false);
            Serve(run, other, () => other.IsInRoom);
            Serve(run, other, () => other.LocalPlayer.HeroID > 0);
            return other;
        }

        /// <summary>
        /// Each of up to 300 rounds services the client before and after one program frame, so
        /// messages can travel both ways within a round; the final assert fails the test if the
        /// condition never became true.
        /// </summary>
        static void Serve(InProcessRun run, PhotonGame other, System.Func<bool> until)
        {
            for (int i = 0; i < 300 && !until(); i++)
            {
                other.Service();
                run.Play("frames 1");
                other.Service();
            }
            Assert.True(until());
        }

        /// <summary>
        /// Sends the command reliably to the master client only, then runs five rounds of service
        /// and frame plus one last service, so the master's answer has reached this client before
        /// the caller reads state.
        /// </summary>
        static void Command(InProcessRun run, PhotonGame other, Hashtable command)
        {
            other.OpRaiseEvent((byte)GameEvent.RoomCommands, command, true, 0, null, ReceiverGroup.MasterClient);
            for (int i = 0; i < 5; i++)
            {
                other.Service();
                run.Play("frames 1");
            }
            other.Service();
        }

        static PlayerInfo On(string name)
        {
            // Single throws unless exactly one player in the room has the name.
            return NetworkManager.instance.GetPlayersInRoom().Single(player => player.Name == name);
        }

        [Fact]
        public void TheMasterSeatsPlayersKeepsATeamsHeroesApartStartsWhenAllAreReadyAndAMinuteAfterTheFirstJoin()
        {
            // In the default load this reruns the test inside a fresh load and returns true;
            // inside that load it returns false and the test goes on.
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // Logs in, chooses the veteran path, opens Play and creates a custom game, waiting
            // between screens.
            run.Play("wait 3", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 6", "click Tutorial/veteranButton", "wait 1", "click NewsMenu/PlayButton", "wait 1",
                "click PlayMenu/CreateGameButton", "wait 1", "click CreateGame/playGameButton", "wait 2");
            // Read right after the room is created; it is later expected to lie between 55000 and
            // 60000 ms, about a minute from the first join.
            int untilStart = RoomLobbyLogic.instance.MilisecondsToStartGame;
            PhotonGame other = Joined(run, NetworkManager.instance.CurrentRoom.idName);
            PlayerInfo gerald = On("Gerald");
            // The master player's level as this client sees it, compared with the master's own
            // value at the end.
            float geraldLevelSeen = other.GetPlayer(NetworkManager.instance.LocalPlayer.ID).Level;
            Team seatedTeam = On("Other").Team;
            int seatedSlot = On("Other").SlotNumber;
            int otherHero = On("Other").HeroID;

            Team otherTeam = gerald.Team == Team.West ? Team.East : Team.West;
            // Set locally before the next command; the end checks that the master sees 0.5.
            other.LocalPlayer.Level = 0.5f;
            // Asks for the master player's own slot and team; the seat must stay where the master
            // first placed this player.
            Command(run, other, new Hashtable { { Codes.SELECT_SLOT, gerald.SlotNumber }, { Codes.SELECT_TEAM, gerald.Team } });
            float otherLevel = On("Other").Level;
            bool takenSlotRefused = On("Other").Team == seatedTeam && On("Other").SlotNumber == seatedSlot;
            // The lowest of slots 0 to 2 that the master player does not hold.
            int freeSlot = Enumerable.Range(0, 3).First(slot => slot != gerald.SlotNumber);
            Command(run, other, new Hashtable { { Codes.SELECT_SLOT, freeSlot }, { Codes.SELECT_TEAM, gerald.Team } });
            Team teammateTeam = On("Other").Team;
            int teammateSlot = On("Other").SlotNumber;
            Command(run, other, new Hashtable { { Codes.SELECT_CHARACTER, "Geralt" } });
            string teammateHero = On("Other").CharacterName;
            // The master player tries to take the character the teammate already holds; at the end
            // its character must still be null or empty.
            run.Play("click RoomLobby/ChampionCardsScrollList/Geralt", "frames 5");
            string heroOfTeammate = gerald.CharacterName;
            // After this player moves to the other team, the same character is allowed for the
            // master player.
            Command(run, other, new Hashtable { { Codes.SELECT_SLOT, 0 }, { Codes.SELECT_TEAM, otherTeam } });
            run.Play("click RoomLobby/ChampionCardsScrollList/Geralt", "frames 5");
            string heroOfOpponent = gerald.CharacterName;

            // With one player ready the state stays RoomLobby; it moves to LoadingGame only once
            // the other is ready too.
            run.Play("click RoomLobby/readyButton", "frames 5");
            GameStateType oneReady = GameStateManager.Current.Type;
            other.LocalPlayer.IsReady = true;
            Serve(run, other, () => GameStateManager.Current.Type == GameStateType.LoadingGame);

            Assert.InRange(untilStart, 55000, 60000);
            Assert.NotEqual(gerald.HeroID, otherHero);
            Assert.True(takenSlotRefused);
            Assert.Equal(gerald.Team, teammateTeam);
            Assert.Equal(freeSlot, teammateSlot);
            Assert.Equal("Geralt", teammateHero);
            Assert.Equal(string.Empty, heroOfTeammate ?? string.Empty);
            Assert.Equal("Geralt", heroOfOpponent);
            Assert.Equal(GameStateType.RoomLobby, oneReady);
            Assert.Equal(gerald.Level, geraldLevelSeen);
            Assert.Equal(0.5f, otherLevel);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void AMatchmadePlayerTakesTheSlotAndTeamOfItsPlaceInTheRoomDataAndTheEmptyPlacesAreTheBots()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // A NetworkManager is created before RoomLobbyLogic is queried in this test.
            new UnityEngine.GameObject("NetworkManager").AddComponent<NetworkManager>();
            ServiceManager.User = new User { UserId = 9 };
            // User 9 is at index 1 of FirstTeam, so slot 1 on West; user 5 is in SecondTeam, so
            // East; user 77 is in neither, so slot -1 and Team.None.
            RoomLobbyLogic.RoomData = new RoomData { FirstTeam = new[] { 4, 9 }, SecondTeam = new[] { 5 } };
            int slot = RoomLobbyLogic.GetDefaultSlot(true);
            Team team = RoomLobbyLogic.GetDefaultTeam(true);
            ServiceManager.User = new User { UserId = 5 };
            Team secondTeam = RoomLobbyLogic.GetDefaultTeam(true);
            ServiceManager.User = new User { UserId = 77 };

            Assert.Equal(1, slot);
            Assert.Equal(Team.West, team);
            Assert.Equal(Team.East, secondTeam);
            Assert.Equal(-1, RoomLobbyLogic.GetDefaultSlot(true));
            Assert.Equal(Team.None, RoomLobbyLogic.GetDefaultTeam(true));
            // West slot 1 holds user 9, so it is not a bot; West slot 2 lies past FirstTeam's two
            // entries and East slot 1 past SecondTeam's one, so both count as bots.
            Assert.False(RoomLobbyLogic.IsSlotOccupiedByBot(Team.West, 1));
            Assert.True(RoomLobbyLogic.IsSlotOccupiedByBot(Team.West, 2));
            Assert.True(RoomLobbyLogic.IsSlotOccupiedByBot(Team.East, 1));
        }
    }
}
