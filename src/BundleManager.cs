/*
 * Keeps named data bundles in sync between the multiplayer game master and the other clients.
 * Bundles live in one static dictionary keyed by the owner type's name plus an optional number. On
 * the game master each entry is a DataBundleSender, and Update sends the changed values of every
 * bundle and then clears them. On other clients the incoming tables are queued by timestamp and
 * applied once server time minus the interpolation lag reaches that timestamp. ForceFullSync sends
 * the full data of every bundle to given receivers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System;

using UnityEngine;

using Photon;
using ExitGames.Client.Photon;

using Assets._Manager;
using Assets._Network.Codes;
using Assets._Debug;

class BundleManager : Singleton<BundleManager>
{

    /// <summary>
    /// Incoming tables waiting to be applied, each paired with its timestamp and kept in arrival
    /// order.
    /// </summary>
    protected LinkedList<KeyValuePair<int, Hashtable>> propertiesQueue = new LinkedList<KeyValuePair<int, Hashtable>>();

    /// <summary>
    /// Static, so it is shared by all instances; OnDestroy clears it.
    /// </summary>
    private static readonly Dictionary<string, IDataBundle> bundles = new Dictionary<string, IDataBundle>();

    public static IDataBundle NewBundle(int id = 0)
    {
        // Frame 1 is the method that called this one, so the bundle is named after the class of
        // that caller.
        StackFrame stackframe = new StackFrame(1);
        var parent = stackframe.GetMethod().ReflectedType;

        return NewBundle(parent, id);
    }

    public static IDataBundle NewBundle(Type parent, int id = 0)
    {
        // For a type Foo, id 0 gives "Foo" and id 3 gives "Foo3".
        string bundleId = id == 0 ? parent.ToString() : parent.ToString() + id;

        return NewBundle(bundleId);
    }

    public static IDataBundle GetBundle(Type parent, int id = 0)
    {
        string bundleId = id == 0 ? parent.ToString() : parent.ToString() + id;

        return GetBundle(bundleId);
    }

    static IDataBundle NewBundle(string bundleId)
    {
        // A second bundle with the same id throws instead of replacing the first one.
        if (bundles.ContainsKey(bundleId))
        {
            throw new Exception("Bundle " + bundleId + " already exists!");
        }

        // The bundle type is fixed when the bundle is created, based on whether this client is the
        // multiplayer game master at that moment.
        IDataBundle bundle = NetworkManager.IsMultiplayerGameMaster ? (IDataBundle)new DataBundleSender(bundleId) : new DataBundle(bundleId);

        bundles[bundleId] = bundle;

        return bundle;
    }

    static IDataBundle GetBundle(string bundleId)
    {
        if (bundles.ContainsKey(bundleId))
        {
            return bundles[bundleId];
        }
        else
        {
            throw new KeyNotFoundException();
        }
    }

    void Update()
    {
        UpdateOrSendBundleDataNow();
    }

    public void UpdateOrSendBundleDataNow()
    {
        if (NetworkManager.IsMultiplayerGameMaster)
        {
            Hashtable hashtable = new Hashtable();

            foreach (KeyValuePair<string, IDataBundle> a in bundles)
            {
                // The cast treats every bundle as a sender, so this branch expects each bundle to
                // have been created while this client was game master.
                if (((DataBundleSender)a.Value).modified.Count > 0)
                {
                    hashtable[a.Key] = ((DataBundleSender)a.Value).modified;
                }
            }

            if (hashtable.Count > 0)
            {
                NetworkManager.instance.SendBundleData(hashtable);

                // The table holds the senders' own modified tables, so clearing them here resets
                // each sender's pending changes after the send.
                foreach (System.Collections.DictionaryEntry kvp in hashtable)
                {
                    ((Hashtable)kvp.Value).Clear();
                }
            }
        }
        else
        {
            if (NetworkManager.instance.isMultiplayer)
            {
                UpdateBundleData();
            }
        }
    }

    public virtual void UpdateQueues(Hashtable hashtable)
    {
        // Key 1 holds the timestamp and key 2 the bundle payload that UpdateBundleData applies
        // later.
        int timestamp = (int)hashtable[(byte)1];

        propertiesQueue.AddLast(new KeyValuePair<int, Hashtable>(timestamp, hashtable));
    }

    public void UpdateBundleData()
    {
        // With server time 10000 ms and a lag of 100 ms, only entries stamped at or before 9900
        // are applied. Only the front entry is checked, so later entries wait behind it.
        int timestamp = NetworkManager.instance.ServerTimeInMilliSeconds - NetworkManager.InterpolationTimeLagInMilliseconds;

        while (propertiesQueue.Count != 0 && propertiesQueue.First.Value.Key <= timestamp)
        {
            Hashtable h = propertiesQueue.First.Value.Value;
            UpdateProperties((Hashtable)(h[(byte)2]));

            propertiesQueue.RemoveFirst();

        }
    }

    public void UpdateProperties(Hashtable prop)
    {
        foreach (System.Collections.DictionaryEntry kvp in prop)
        {
            Hashtable properties = (Hashtable)kvp.Value;
            var key = (string)kvp.Key;

            if (bundles.ContainsKey(key))
            {
                var bundle = bundles[key];
                foreach (System.Collections.DictionaryEntry kv in properties)
                {
                    // Inner keys are bytes cast to BundleProperty, each value set on its bundle;
                    // names of unknown bundles are only logged.
                    bundle.setValue((BundleProperty)(byte)kv.Key, kv.Value);
                }
            }
            else
            {
                DebugManager.LogWarning("Bundle " + key + "does not exist", this);
            }
        }
    }

    public void ForceFullSync(int[] receivers)
    {
        Hashtable hashtable = new Hashtable();

        foreach (KeyValuePair<string, IDataBundle> a in bundles)
        {
            // Sends each bundle's full data, not just the changed values, and casts every bundle
            // to a sender just as the update does.
            hashtable[a.Key] = ((DataBundleSender)a.Value).data;
        }

        if (hashtable.Count > 0)
        {
            DebugManager.LogCommand(this);
            NetworkManager.instance.SendBundleData(hashtable, receivers);
        }
    }

    protected override void OnDestroy()
    {
        // Clearing the static dictionary lets a new manager register the same bundle ids without
        // NewBundle throwing.
        bundles.Clear();
        base.OnDestroy();
    }
}
