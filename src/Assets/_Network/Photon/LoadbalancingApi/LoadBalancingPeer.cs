/*
 * Turns each LoadBalancing request into a byte-keyed parameter dictionary and hands it to OpCustom
 * with an operation code, a reliability flag and sometimes a channel. Optional entries are added
 * only when their inputs are set, so null or empty arguments leave keys out rather than being sent
 * as nulls. The two room-property methods share one request shape; the custom variant filters the
 * keys first and then delegates to the other.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// PhotonPeer with the LoadBalancing operations: each builds the parameter table the server
    /// expects and queues it. Results come back to the listener.
    /// </summary>
    public class LoadBalancingPeer : PhotonPeer
    {
        public LoadBalancingPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
            : base(listener, protocolType)
        {
        }

        public virtual bool OpAuthenticate(string appId, string appVersion, string userId)
        {
            var op = new Dictionary<byte, object>();
            op[ParameterCode.ApplicationId] = appId;
            op[ParameterCode.AppVersion] = appVersion;
            // A null or empty userId is left out of the request entirely.
            if (!string.IsNullOrEmpty(userId))
                op[ParameterCode.UserId] = userId;
            return OpCustom(OperationCode.Authenticate, op, true, 0);
        }

        public virtual bool OpJoinLobby()
        {
            // This operation carries no parameters, so null is passed instead of a parameter
            // table.
            return OpCustom(OperationCode.JoinLobby, null, true);
        }

        /// <summary>
        /// Creates a room. propsListedInLobby names the custom properties the lobby list shows.
        /// </summary>
        public virtual bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customRoomProperties, string[] propsListedInLobby, Hashtable playerProperties)
        {
            var op = new Dictionary<byte, object>();
            if (!string.IsNullOrEmpty(roomName))
                op[ParameterCode.RoomName] = roomName;

            // The built-in room values are written after the custom properties are merged, so they
            // always come from the arguments.
            Hashtable gameProperties = new Hashtable();
            gameProperties.MergeStringKeys(customRoomProperties);
            gameProperties[GamePropertyKey.IsOpen] = isOpen;
            gameProperties[GamePropertyKey.IsVisible] = isVisible;
            gameProperties[GamePropertyKey.MaxPlayers] = maxPlayers;
            if (propsListedInLobby != null)
                gameProperties[GamePropertyKey.PropsListedInLobby] = propsListedInLobby;
            op[ParameterCode.GameProperties] = gameProperties;

            if (playerProperties != null)
                op[ParameterCode.PlayerProperties] = playerProperties;
            // Both flags are fixed to true here, and no argument controls them.
            op[ParameterCode.Broadcast] = true;
            op[ParameterCode.CleanupCacheOnLeave] = true;
            return OpCustom(OperationCode.CreateGame, op, true);
        }

        public virtual bool OpJoinRoom(string roomName, Hashtable playerProperties, bool createIfNotExists)
        {
            var op = new Dictionary<byte, object>();
            op[ParameterCode.RoomName] = roomName;
            // When createIfNotExists is false, the key is omitted rather than sent as false.
            if (createIfNotExists)
                op[ParameterCode.CreateIfNotExists] = true;
            if (playerProperties != null)
                op[ParameterCode.PlayerProperties] = playerProperties;
            op[ParameterCode.Broadcast] = true;
            return OpCustom(OperationCode.JoinGame, op, true);
        }

        public virtual bool OpLeave()
        {
            return OpCustom(OperationCode.Leave, null, true);
        }

        /// <summary>
        /// Sends an event to the receiver group, or only to targetActors when given.
        /// </summary>
        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, byte channelId, int[] targetActors, ReceiverGroup receivers, EventCaching cache)
        {
            var op = new Dictionary<byte, object>();
            op[ParameterCode.Code] = eventCode;
            if (customEventContent != null)
                op[ParameterCode.Data] = customEventContent;
            // An actor list overrides the receiver group. With targetActors {2, 5} and receivers
            // All, only ActorList is sent. Without a list, Others is left out and any other group
            // is sent as its byte value.
            if (targetActors != null)
                op[ParameterCode.ActorList] = targetActors;
            else if (receivers != ReceiverGroup.Others)
                op[ParameterCode.ReceiverGroup] = (byte)receivers;
            // DoNotCache is expressed by omitting the Cache key.
            if (cache != EventCaching.DoNotCache)
                op[ParameterCode.Cache] = (byte)cache;
            // Unlike the other operations here, reliability and channel come from the caller.
            return OpCustom(OperationCode.RaiseEvent, op, sendReliable, channelId);
        }

        public virtual bool OpSetPropertiesOfActor(int actorNr, Hashtable actorProperties)
        {
            var op = new Dictionary<byte, object>();
            op[ParameterCode.Properties] = actorProperties;
            // ActorNr selects whose properties change, and the request is sent reliably on channel
            // 0.
            op[ParameterCode.ActorNr] = actorNr;
            op[ParameterCode.Broadcast] = true;
            return OpCustom(OperationCode.SetProperties, op, true, 0);
        }

        public virtual bool OpSetCustomPropertiesOfRoom(Hashtable gameProperties)
        {
            // StripToStringKeys keeps only string keys, so this path cannot change byte-keyed
            // values such as IsOpen. A table holding "map" and the IsOpen key sends only "map".
            return OpSetPropertiesOfRoom(gameProperties.StripToStringKeys());
        }

        public virtual bool OpSetPropertiesOfRoom(Hashtable gameProperties)
        {
            var op = new Dictionary<byte, object>();
            // No keys are filtered here, so byte-keyed server values such as IsOpen can be set
            // through this method.
            op[ParameterCode.Properties] = gameProperties;
            op[ParameterCode.Broadcast] = true;
            return OpCustom(OperationCode.SetProperties, op, true, 0);
        }
    }
}
