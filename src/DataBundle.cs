/*
 * Property store keyed by BundleProperty values cast to byte, holding values in a Photon Hashtable
 * with one change callback slot per key. Typed getters return the stored value only when its
 * runtime type matches, and the supplied default otherwise. Each setter stores the value first,
 * then invokes that key's callback with the key, the value and a type. The setters are virtual, so
 * subclasses can track changes.
 */
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

public class DataBundle : IDataBundle
{
    public delegate void OnChangeDelegate(BundleProperty key, object value, System.Type type);
    protected string id;

    public Hashtable data = new Hashtable();
    /// <summary>
    /// The array has 64 slots, so any key used with setters or events must cast to a byte below 64.
    /// </summary>
    public OnChangeDelegate[] events = new OnChangeDelegate[64];

    public DataBundle(string id)
    {
        this.id = id;
    }

    public T getValue<T>(BundleProperty key, T defaultValue) where T : class
    {
        if (data.ContainsKey((byte)key))
        {
            // No conversion is done: a value of another type under this key yields defaultValue.
            return data[(byte)key] is T ? (T)data[(byte)key] : defaultValue;
        }

        return defaultValue;
    }

    public virtual void setValue<T>(BundleProperty key, T value) where T : class
    {
        data[(byte)key] = value;

        if (events[(byte)key] != null)
        {
            // The reported type is the static T, not the value's runtime type.
            events[(byte)key](key, value, typeof(T));
        }
    }

    /// <summary>
    /// Several handlers on one key combine into one multicast delegate and run in the order they
    /// were added.
    /// </summary>
    public virtual void addOnChangeEvent(BundleProperty key, OnChangeDelegate action)
    {
        if (events[(byte)key] != null)
        {
            events[(byte)key] += action;
        }
        else
        {
            events[(byte)key] = action;
        }
    }

    public virtual void delOnChangeEvent(BundleProperty key, OnChangeDelegate action)
    {
        if (events[(byte)key] != null)
        {
            // Removing the last handler leaves the slot null, so setters skip the call.
            events[(byte)key] -= action;
        }    
    }

    public int getInt(BundleProperty key, int defaultValue)
    {
        if (data.ContainsKey((byte)key))
        {
            // Example: after setFloat(key, 2f), getInt(key, 0) returns 0, not 2.
            return data[(byte)key] is int ? (int)(data[(byte)key]) : defaultValue;
        }

        return defaultValue;
    }

    public float getFloat(BundleProperty key, float defaultValue = 0)
    {
        if (data.ContainsKey((byte)key))
        {
            return data[(byte)key] is float ? (float)(data[(byte)key]) : defaultValue;
        }

        return defaultValue;
    }

    public Vector3 getVector3(BundleProperty key, Vector3 defaultValue = default(Vector3))
    {
        if (data.ContainsKey((byte)key))
        {
            return data[(byte)key] is Vector3 ? (Vector3)(data[(byte)key]) : defaultValue;
        }

        return defaultValue;
    }

    public virtual void setInt(BundleProperty key, int value)
    {
        data[(byte)key] = value;

        if (events[(byte)key] != null)
        {
            events[(byte)key](key, value, typeof(int));
        }
    }

    public virtual void setFloat(BundleProperty key, float value)
    {
        data[(byte)key] = value;

        if (events[(byte)key] != null)
        {
            events[(byte)key](key, value, typeof(float));
        }
    }

    public virtual void setVector3(BundleProperty key, Vector3 value)
    {
        data[(byte)key] = value;

        if (events[(byte)key] != null)
        {
            events[(byte)key](key, value, typeof(Vector3));
        }
    }

    /// <summary>
    /// No-op here; DataBundleSender overrides it to mark every stored value as modified.
    /// </summary>
    public virtual void ForceFullResend()
    {
    }
}
