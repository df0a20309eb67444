/*
 * DataBundle variant that also records each value set through its setters in modified, keyed like
 * data and holding the latest value per key. ForceFullResend replaces modified with a clone of
 * data, so every stored key counts as modified.
 */
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

internal class DataBundleSender : DataBundle, IDataBundle
{
    public Hashtable modified = new Hashtable();

    public DataBundleSender(string id) : base(id)
    {
    }

    public override void setValue<T>(BundleProperty key, T value)
    {
        // The base call stores the value and raises the change callback before the key is marked
        // as modified.
        base.setValue(key, value);
        modified[(byte)key] = value;
    }

    public override void setInt(BundleProperty key, int value)
    {
        base.setInt(key, value);
        modified[(byte)key] = value;
    }

    public override void setFloat(BundleProperty key, float value)
    {
        base.setFloat(key, value);
        modified[(byte)key] = value;
    }

    public override void setVector3(BundleProperty key, Vector3 value)
    {
        base.setVector3(key, value);
        modified[(byte)key] = value;
    }

    public override void ForceFullResend()
    {
        modified = data.CloneAsHashtable();
    }
}
