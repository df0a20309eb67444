/*
 * Carries entity property tables over Photon events in both directions. For sending, AddData
 * collects one table per call, and GetAllData(servertime) packs them as an array under DATA
 * together with the time and a reliability flag. Clear empties everything for reuse, and
 * AddDataBundle instead places one table under BUNDLE_DATA. For receiving, the Hashtable
 * constructor strips the control keys, and the enumerator yields each entity table found in the
 * DATA array.
 */
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections;
using System.Collections.Generic;
namespace Assets._Network
{
    public class PropertiesPacket : IEnumerable
    {
        private const byte TIME = 0;
        private const byte RELIABLE = 1;
        private const byte CONTAINS_ALL = 2;
        private const byte DATA = 244;
        private const byte BUNDLE_DATA = 255;

        public bool Reliable { get; private set; }
        public int ServerTime { get; set; }
        public Hashtable bundleData { get; private set; }

        public int lastSendTime;

        private bool containsAllEntities;
        /// <summary>
        /// The setter writes straight into evData, so it must be set after Clear and before
        /// sending, because Clear erases it. It also logs the number of tables collected.
        /// </summary>
        public bool ContainsAllEntities
        {
            get
            {
                return containsAllEntities;
            }
            set
            {
                evData[CONTAINS_ALL] = value;
                containsAllEntities = value;
                UnityEngine.Debug.Log("Sending " + hashtables.Count+" properies");
            }
        }

        public bool SomethingToSend
        {
            get { return hashtables.Count > 0; }
        }

        public byte Channel
        {
            // Channel 0 carries reliable packets and channel 1 unreliable ones.
            get { return Reliable ? (byte)0 : (byte)1; }
        }

        private Hashtable evData = new Hashtable();
        private List<Hashtable> hashtables = new List<Hashtable>(40);
        private bool isReadyToSend;

        private Hashtable receivedHashtable;

        /// <summary>
        /// Clears the listed collection properties inside each table before clearing the table
        /// itself. It then resets Reliable and the ready flag so the packet can be refilled.
        /// </summary>
        public void Clear()
        {
            evData.Clear();

            foreach (var table in hashtables)
            {
                // clear all collections in unreliable properties
                table.ClearCollection(Codes.EntityProperty.Inventory);
                table.ClearCollection(Codes.EntityProperty.ConsumableInventory);
                table.ClearCollection(Codes.EntityProperty.Wallet);
                table.ClearCollection(Codes.EntityProperty.DamageRedirectList);
                table.ClearCollection(Codes.EntityProperty.Actions);
                table.Clear();
            }

            hashtables.Clear();
            Reliable = false;
            isReadyToSend = false;
        }

        public Hashtable GetAllData(int servertime)
        {
            evData[TIME] = servertime;
            evData[DATA] = hashtables.ToArray();

            // The RELIABLE key is written only when true, and the receiving constructor treats its
            // mere presence as reliable.
            if (Reliable) evData[RELIABLE] = Reliable;

            isReadyToSend = true;

            return evData;
        }

        public Hashtable GetAllData()
        {
            // Throws until GetAllData(int) or AddDataBundle has prepared evData.
            if (!isReadyToSend)
                throw new System.Exception("Call GetAllData(int servertime) first");
            return evData;
        }

        public void AddData(Hashtable data, bool reliable)
        {
            // Reliable only moves from false to true: one reliable table makes the whole packet
            // reliable until Clear.
            if (reliable) Reliable = reliable;
            hashtables.Add(data);
        }

        public PropertiesPacket()
        {


        }

        public PropertiesPacket(Hashtable receivedHashtable)
        {
            this.receivedHashtable = receivedHashtable;
            // TIME must be present as a boxed int or this throws. It and the other control keys
            // are removed, leaving DATA for the enumerator.
            ServerTime = (int)receivedHashtable[TIME];
            receivedHashtable.Remove(TIME);

            if (receivedHashtable.Contains(RELIABLE))
            {
                Reliable = true;
                receivedHashtable.Remove(RELIABLE);
            }

            if( receivedHashtable.Contains(CONTAINS_ALL))
            {
                containsAllEntities = (bool)receivedHashtable[CONTAINS_ALL];
                receivedHashtable.Remove(CONTAINS_ALL);
            }

            if (receivedHashtable.Contains(BUNDLE_DATA))
            {
                bundleData = (Hashtable)receivedHashtable[BUNDLE_DATA];
                receivedHashtable.Remove(BUNDLE_DATA);
            }
        }

        public void AddDataBundle(Hashtable data, int servertime)
        {
            evData[TIME] = servertime;
            evData[BUNDLE_DATA] = data;
            isReadyToSend = true;
        }

        public IEnumerator GetEnumerator()
        {
            // DATA holds an array of tables whose values are entity tables; e.g. two tables of
            // three entries each yield six entity tables.
            foreach (var hastable in (Hashtable[])receivedHashtable[DATA])
            {
                foreach (Hashtable entity in hastable.Values)
                {
                    yield return entity;
                }
            }
        }
    }
}
