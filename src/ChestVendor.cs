/*
 * A chest vendor keeps a per-entity record in a Hashtable keyed by entity Id: whether the chest is
 * open to that entity and its next opening time. Initialize creates that table and registers a
 * chest shop with the ShopManager, so every Get/Set call needs Initialize to have run. The local
 * hero is captured as soon as PlayerManager has one. Listeners for chest closing are attached
 * through the add and remove wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Assets._Manager;
using Assets._Controllable;
using Assets._Shop;
using Assets._Network;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
public class ChestVendor : Entity, IEntityControllable, IChestVendorControllable
{
	[Serializable]
	public class ChestVendorData
	{
		/// <summary>
		/// Each new record defaults to the current sync time and to open.
		/// </summary>
		public int openTime = SyncTools.Time;
		public bool isOpened = true;
	}

	public delegate void ChestCloseForEntity(int entityId);

    public GameObject LockGameObject = null;

	public float ChestRange = 3f;

	public float UpdateTimeInterval = 0.1f;

	Hashtable data;

	IHeroControllable _localHero;
	ChestShop _chestShop;

	public event ChestCloseForEntity OnChestClosed;

	public Hashtable Data
	{
		get
		{
			return data;
		}
	}

	public ChestVendor() : base() { }


	public override void Awake()
	{
		base.Awake();
		EntityType = EType.ChestVendor;
	}

	public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId = 0)
	{
		base.Initialize(controller, initValues, team, entityId);
		data = new Hashtable();

		InitializeShop();
	}

	public float Range
	{
		get { return ChestRange; }
		private set { ChestRange = value; }
	}

	public float UpdateInterval
	{
		get { return UpdateTimeInterval; }
		private set { UpdateTimeInterval = value; }
	}

	public ChestShop ChestShop
	{
		get
		{
			return _chestShop;
		}
		private set
		{
			_chestShop = value;
		}
	}

	public void Start()
	{
		// If no local hero exists yet, the vendor waits for PlayerManager's event; otherwise it
		// takes the hero now.
		if (Singleton<PlayerManager>.instance.LocalHero == null)
		{
			Singleton<PlayerManager>.instance.onLocalHeroSet += OnLocalHeroSet;
		}
		else
		{
			OnLocalHeroSet();
		}
	}

	protected override void OnDestroy()
	{
		// Skips unsubscribing when the manager no longer exists during teardown.
		if (Singleton<PlayerManager>.instance)
		{
			Singleton<PlayerManager>.instance.onLocalHeroSet -= OnLocalHeroSet;
		}

		base.OnDestroy();
	}

	void OnLocalHeroSet()
	{
		_localHero = Singleton<PlayerManager>.instance.LocalHero;
	}

	IEnumerator LockCheck()
	{
		while (true)
		{
			foreach (ShopCategory category in _localHero.HeroItemPreferences.Keys)
			{
				if (ChestShop.CanBuyItem(_localHero.HeroItemPreferences.GetItem(category), _localHero.Wallet, _localHero.ConsumableInventory))
				{
					UnlockChest();
				}
				else
				{
					LockChest();
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	void InitializeShop()
	{
		// Null if the shop returned is not a ChestShop.
		ChestShop = Singleton<ShopManager>.instance.AddChestShop(this) as ChestShop;
	}

	public bool GetIsOpenedForEntity(IEntityControllable entity)
	{
		// An entity with no record counts as open.
		return !data.ContainsKey(entity.Id) || ((ChestVendorData)data[entity.Id]).isOpened;
	}

	public void SetIsOpenedForEntity(IEntityControllable entity, bool value)
	{
		SetIsOpenedForEntity(entity.Id, value);
	}

	public void SetIsOpenedForEntity(int entityId, bool value)
	{
		// A new record keeps the default openTime, the current sync time.
		if (!data.ContainsKey(entityId))
			data.Add(entityId, new ChestVendorData());

		((ChestVendorData)Data[entityId]).isOpened = value;
	}

	public int GetNextOpenTimeForEntity(IEntityControllable entity)
	{
		// A null entity or one with no record reads as 0.
		if (entity == null)
			return 0;

		return data.ContainsKey(entity.Id) ? ((ChestVendorData)data[entity.Id]).openTime : 0;
	}

	public void SetNextOpenTimeForEntity(IEntityControllable entity, int time)
	{
		SetNextOpenTimeForEntity(entity.Id, time);
	}

	public void SetNextOpenTimeForEntity(int entityId, int time)
	{
		// A new record keeps the default open flag, true.
		if (!data.ContainsKey(entityId))
			data.Add(entityId, new ChestVendorData() { openTime = time });
		else
			((ChestVendorData)data[entityId]).openTime = time;
	}

	public void LockChest()
	{
	}

	public void UnlockChest()
	{
	}

	public void AddOnCloseChestEvent(ChestCloseForEntity onChestClosed)
	{
		OnChestClosed += onChestClosed;
	}

	public void RemoveOnCloseChestEvent(ChestCloseForEntity onChestClosed)
	{
		OnChestClosed -= onChestClosed;
	}
}
