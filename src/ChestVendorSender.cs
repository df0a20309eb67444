/*
 * Wraps a chest vendor so that each entity's open state and next open time are replicated as one
 * table. Each setter updates that entity's entry in newData, reports the whole table under
 * ChestData, and then applies the value to the chest. ResetReliableModified starts a fresh table.
 * Getters, shop data and close-event hooks pass straight through.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Photon;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;
using ExitGames.Client.Photon;
using Assets._Network.Sender.BasicEntity;
using Assets._Network;
using Assets._Shop;

public class ChestVendorSender : Assets._Network.Sender.BasicEntity.EntitySender, IEntityControllable, IChestVendorControllable
{
    private readonly ChestVendor _chest;

    /// <summary>
    /// Pending chest data keyed by entity Id, with one ChestVendorData per entity that both setters
    /// fill field by field. For example, opening the chest for one entity and then setting its time
    /// to 30 leaves a single entry with both fields set.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable newData;
    public ChestVendorSender(ChestVendor entity) : base(entity, 0.3f)
    {
        _chest = entity;
        newData = new ExitGames.Client.Photon.Hashtable();
    }

    public float Range
    {
        get
        {
            return _chest.Range;

        }
        // The private setter is empty, so this value always comes from the chest; the same holds
        // for the two properties below.
        private set
        {
        }
    }
    public float UpdateInterval
    {
        get
        {
            return _chest.UpdateInterval;
        }
        private set
        {
        }
    }
    public ChestShop ChestShop
    {
        get
        {
            return _chest.ChestShop;
        }
        private set
        {
        }
    }

    public bool GetIsOpenedForEntity(IEntityControllable entity)
    {
        return _chest.GetIsOpenedForEntity(entity);
    }

    public void SetIsOpenedForEntity(IEntityControllable entity, bool value)
    {
        // The entry is created on first use, so the cast below always finds a ChestVendorData for
        // this entity.
        if (!newData.ContainsKey(entity.Id))
        {
            newData.Add(entity.Id, new ChestVendor.ChestVendorData());
        }
        ((ChestVendor.ChestVendorData)newData[entity.Id]).isOpened = value;

        OnPropertyChanged(EntityProperty.ChestData, newData, false);

        _chest.SetIsOpenedForEntity(entity, value);
    }

    public int GetNextOpenTimeForEntity(IEntityControllable entity)
    {
        return _chest.GetNextOpenTimeForEntity(entity);
    }

    public void SetNextOpenTimeForEntity(IEntityControllable entity, int time)
    {
        if (!newData.ContainsKey(entity.Id))
        {
            newData.Add(entity.Id, new ChestVendor.ChestVendorData());
        }
        ((ChestVendor.ChestVendorData)newData[entity.Id]).openTime = time;
        OnPropertyChanged(EntityProperty.ChestData, newData, false);

        _chest.SetNextOpenTimeForEntity(entity, time);

    }

    public void AddOnCloseChestEvent(ChestVendor.ChestCloseForEntity onChestClosed)
    {
        _chest.AddOnCloseChestEvent(onChestClosed);
    }

    public void RemoveOnCloseChestEvent(ChestVendor.ChestCloseForEntity onChestClosed)
    {
        _chest.RemoveOnCloseChestEvent(onChestClosed);
    }

    protected override void ResetReliableModified()
    {
        // The table is dropped before the base reset, so entries accumulate only until this runs.
        newData = new ExitGames.Client.Photon.Hashtable();
        base.ResetReliableModified();
    }
}
