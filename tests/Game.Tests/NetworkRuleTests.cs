/*
 * Checks two network rules in process: how PropertiesPacket marks itself reliable, keeps its
 * server time and entities across Protocol serialization, and clears itself, and how
 * ConnectionQualityAssesment turns packet server times into lag, jitter, a quality status and
 * NetworkManager's interpolation lag. Samples feeds one server time per engine frame, so each test
 * controls the frame count that the quality checks depend on.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Network;
using Assets._Network.Codes;
using Assets._Network.Tools;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules the online match's traffic rests on: the entity packets' reliable and unreliable
    /// split, and the connection quality measured from the packets' server times.
    /// </summary>
    public class NetworkRuleTests
    {
        /// <summary>
        /// Builds an entity table keyed by the byte values of the property codes, the form packets
        /// carry.
        /// </summary>
        static Hashtable Entity(int id, Vector3 position)
        {
            return new Hashtable { { (byte)EntityProperty.ID, id }, { (byte)EntityProperty.Position, position } };
        }

        [Fact]
        public void APacketIsReliableOnceItHoldsAReliableTableAndArrivesWithItsTimeAndEntitiesAfterSending()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // Registers the custom types so the Vector3 positions survive Protocol.Serialize and
            // Deserialize.
            Assets._Photon.CustomTypes.Register();
            var unreliable = new PropertiesPacket();
            unreliable.AddData(new Hashtable { { 11, Entity(11, new Vector3(1f, 0f, 2f)) } }, false);
            var mixed = new PropertiesPacket();
            mixed.AddData(new Hashtable { { 12, Entity(12, Vector3.zero) } }, true);
            mixed.AddData(new Hashtable { { 13, Entity(13, Vector3.one) } }, false);
            // One reliable table is enough to make the packet reliable on channel 0; the
            // all-unreliable packet stays on channel 1.
            mixed.ContainsAllEntities = true;

            // Each packet goes through a serialize and deserialize round trip as on the wire, and
            // the value passed to GetAllData comes back as ServerTime, for example 4200.
            var received = new PropertiesPacket((Hashtable)Protocol.Deserialize(Protocol.Serialize(unreliable.GetAllData(4200))));
            var receivedMixed = new PropertiesPacket((Hashtable)Protocol.Deserialize(Protocol.Serialize(mixed.GetAllData(4300))));
            List<Hashtable> tables = receivedMixed.Cast<Hashtable>().ToList();

            Assert.False(unreliable.Reliable);
            Assert.Equal(1, unreliable.Channel);
            Assert.True(mixed.Reliable);
            Assert.Equal(0, mixed.Channel);
            Assert.Equal(4200, received.ServerTime);
            Assert.False(received.Reliable);
            Assert.Equal(new Vector3(1f, 0f, 2f), (Vector3)received.Cast<Hashtable>().Single()[(byte)EntityProperty.Position]);
            Assert.Equal(4300, receivedMixed.ServerTime);
            Assert.True(receivedMixed.Reliable);
            Assert.True(receivedMixed.ContainsAllEntities);
            // The order of the received tables is not assumed, so the ids are sorted before
            // comparing.
            Assert.Equal(new[] { 12, 13 }, tables.Select(table => (int)table[(byte)EntityProperty.ID]).OrderBy(id => id));
        }

        [Fact]
        public void ClearingASentPacketEmptiesTheActionsItCarriedAndMakesItUnreliableAgain()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // The packet keeps this very dictionary, so Clear is expected to empty the caller's
            // object too.
            var actions = new Dictionary<byte, object> { { 0, new Hashtable { { (byte)ActionProperty.ActionType, (byte)EntityAction.Teleport } } } };
            var packet = new PropertiesPacket();
            packet.AddData(new Hashtable { { (byte)EntityProperty.Actions, actions } }, true);
            // GetAllData is called as a send would call it, so the clear happens after a send.
            packet.GetAllData(100);

            packet.Clear();

            Assert.Empty(actions);
            Assert.False(packet.Reliable);
            Assert.False(packet.SomethingToSend);
        }

        /// <summary>One packet a frame, its server time lag milliseconds behind this client's clock.</summary>
        static void Samples(ConnectionQualityAssesment quality, params int[] lags)
        {
            foreach (int lag in lags)
            {
                // Each sample comes one engine frame after the previous one.
                Engine.Step();
                quality.UpdateStats(NetworkManager.instance.ServerTimeInMilliSeconds - lag);
            }
        }

        [Fact]
        public void ConnectionQualityIsRatedFromEachThirtyLagsAndTheInterpolationLagFollowsItStepByStep()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // NetworkManager supplies the client's server-time clock and the interpolation lag
            // read below.
            new GameObject("NetworkManager").AddComponent<NetworkManager>();
            var quality = new ConnectionQualityAssesment();
            var statuses = new List<ConnectionQuality>();
            quality.StatusChanged += (status, previous) => statuses.Add(status);
            Engine.Step();

            // 29 alternating lags of 40 and 60 leave the first batch of 30 incomplete, so Lag is
            // still 0.
            Samples(quality, Enumerable.Range(0, 29).Select(i => i % 2 == 0 ? 40 : 60).ToArray());
            int lagBeforeBatch = quality.Lag;
            // The expected Lag of 50 and Jitter of 10 match fifteen 40s and fifteen 60s (mean 50,
            // each sample 10 away), so the negative -500 sample is not counted in the batch.
            Samples(quality, -500, 60);
            int lag = quality.Lag, jitter = quality.Jitter;
            Samples(quality, 50);
            // The interpolation lag is read after one more sample and again after two more, so the
            // test checks it moves in steps rather than jumping.
            int firstStep = NetworkManager.InterpolationTimeLagInMilliseconds;
            Samples(quality, 50, 50);
            int settled = NetworkManager.InterpolationTimeLagInMilliseconds;
            // Three 50s and 27 70s complete the next batch of 30, which is expected to rate as
            // Good.
            Samples(quality, Enumerable.Repeat(70, 27).ToArray());
            ConnectionQuality good = quality.Status;
            // Alternating 100 and 260 gives a mean of 180 with every sample 80 away, which is
            // expected to rate as Weak.
            Samples(quality, Enumerable.Range(0, 30).Select(i => i % 2 == 0 ? 100 : 260).ToArray());
            ConnectionQuality weak = quality.Status;
            // 90 frames with no packets are expected to rate as Interrupted, and 1800 more as
            // Disconnected; each rating is taken on the Update call after the frames.
            for (int i = 0; i < 90; i++)
                Engine.Step();
            quality.Update();
            ConnectionQuality silent = quality.Status;
            for (int i = 0; i < 1800; i++)
                Engine.Step();
            quality.Update();

            Assert.Equal(0, lagBeforeBatch);
            Assert.Equal(50, lag);
            Assert.Equal(10, jitter);
            Assert.Equal(ConnectionQuality.Excellent, statuses.First());
            Assert.Equal(132, firstStep);
            Assert.Equal(164, settled);
            Assert.Equal(ConnectionQuality.Good, good);
            Assert.Equal(ConnectionQuality.Weak, weak);
            Assert.Equal(ConnectionQuality.Interrupted, silent);
            Assert.Equal(ConnectionQuality.Disconnected, quality.Status);
        }
    }
}
