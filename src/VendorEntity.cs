/*
 * A shop vendor entity. On initialization it creates its shop through ShopManager and registers
 * itself as a vendor, and when the game starts it attaches a CustomerListener for the local hero's
 * team. Vendors on the newbie team take no damage and cannot be targeted. An intel-holding vendor
 * warns its own team when it is hit and, when a hero kills it, gives that hero a long-lived "Enemy
 * intel" boost and announces the theft. Opening and closing the shop only raise events and set
 * IsShopOpened.
 */
using System;
using Assets._Client;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Others.TempComponents;
using Assets._Shop;
using Assets._Visuals;
using Assets._Controllable._EntityPreferences;

using UnityEngine;

using _GUI._COIN;
using _GUI._Daikon.HUD;

public class VendorEntity : Entity, IVendorEntityControllable
{
	public const float vendorRespawnTime = 120f;
	
	public event Action<IAttackerControllable> onIntelSteal;
	public event Action<VendorEntity> onShopOpen;
	public event Action<VendorEntity> onShopClose;

    public ShopType ShopType;
    public int shopNumber;
    public float VendorShopRange = 3f;
    public bool isIntelHolder;

    /// <summary>
    /// Game time of the latest damaging hit, used to rate-limit the under-attack warning.
    /// </summary>
    private float vendorLastHitTime;
    private IShop _shop;

    protected VendorVisual _vendorVisual;
    /// <summary>
    /// Built from the data package for intel holders and reused for each kill, with its owner
    /// reassigned to the killer.
    /// </summary>
    private EntityBoost careBoost;

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.Vendor;
    }

    public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);

        InitializeShop();
        ShopManager.instance.AddVendor(this);
    }

    public override void PostInitialize()
    {
        base.PostInitialize();

        // Removed again in OnDestroy, which skips the removal once the GameManager instance is
        // gone.
        Assets.game.GameManager.instance.onGameStartEvent  += AddCustomerListener;
    }

    protected override void OnDestroy()
    {
        if (Assets.game.GameManager.instance)
            Assets.game.GameManager.instance.onGameStartEvent -= AddCustomerListener;

        base.OnDestroy();
    }
    
    //  ----------|  Initialization

    private void InitializeShop()
    {
        _shop = ShopManager.instance.AddShop(ShopType, this);
    }

    protected override void OnTakeEntityDataPackage(EntityDataPackage pack)
    {
        base.OnTakeEntityDataPackage(pack);

        if (isIntelHolder)
        {
            // Value 1, not positive, no boost type and a 100000 second lifetime, with no owner
            // until a hero steals the intel; the icon comes from the data package.
            careBoost = new EntityBoost(1f, false, BoostType.None, 100000f, null, null, "Enemy intel")
            {
                boostIcon = pack.icon
            };
        }
    }

    //  ----------|  Processing
    
    public override float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
    {
        if (EntityTeam == Team.NewbieTeam)
            return 0f;

        float receivedDamage = base.ReceiveHit(dmg, attacker, skill);

        if (receivedDamage > 0f && isIntelHolder && EntityTeam == PlayerManager.instance.LocalHeroTeam)
        {
            // The warning needs 60 quiet seconds, and every hit restarts that window: with hits at
            // 100, 130 and 200 it shows at 200 but not at 130, and at 100 only if the hit before
            // came before 40.
            if (vendorLastHitTime + 60f < Time.time)
            {
                PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(1.5f, "Your intel is attacked by " + attacker.EntityName);
            }

            vendorLastHitTime = Time.time;
        }

        return receivedDamage;
    }

    protected override void OnStateChange(EntityState before, EntityState after)
    {
        base.OnStateChange(before, after);

        if (after == EntityState.Dead && isIntelHolder)
        {
            IAttackerControllable lastKiller = ComputeLastKiller();

            // Intel passes only to heroes; other killers trigger nothing further.
            if (lastKiller.EntityType != EType.Hero)
                return;

            if (onIntelSteal != null)
                onIntelSteal(lastKiller);

            // The boost goes to the killer's controller, and the reward prompt appears only on the
            // killer's own client.
            careBoost.Owner = lastKiller;
            lastKiller.Controller.HandleEntityBoost(careBoost);

            if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHero.Id == lastKiller.Id)
            {
                PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(1.5f, "Go to spawn point and get your reward - you must not die!");
            }

            EffectManager.CreateStack("Enemy intel", lastKiller);

            PersistentSingleton<GUIManager>.instance.GameLayout.HUDGameMessage.AddMessage(lastKiller, GameMessageType.INTEL_STOLEN);
        }
    }

    public override bool IsTargetable
    {
        get
        {
            if (EntityTeam == Team.NewbieTeam)
                return false;

            return base.IsTargetable;
        }
        set
        {
            base.IsTargetable = value;
        }
    }

    //  ----------|  Getters/setters

    public IShop Shop
    {
        get { return _shop; }
    }

    public bool IsShopOpened { get; set; }

    //  --------|

    protected override void InitVisuals(EntityInitValues initValues)
    {
        entityVisual = this.AddComponentIfMissing<VendorVisual>().Initialize(this, initValues);
        _vendorVisual = entityVisual as VendorVisual;
    }

    public override void ReactOnClick(Vector3 pos)
    {
        base.ReactOnClick(pos);

        if (NetworkManager.instance.Spectator)
            return;

        // Clicks are ignored for spectators and for players with no hero or a hero on another
        // team; otherwise the hero walks to the clicked point.
        if (PlayerManager.InputDispatcher.Hero == null || EntityTeam != PlayerManager.InputDispatcher.Hero.EntityTeam)
            return;

        PlayerManager.InputDispatcher.MoveToPositionOnMap(pos);
    }

    private void AddCustomerListener()
    {
        if (PlayerManager.instance.LocalHero == null)
            return;

        // Adds at most one listener, and only when this vendor is on the input hero's team.
        if (gameObject.GetComponent<CustomerListener>() == null && EntityTeam == PlayerManager.InputDispatcher.Hero.EntityTeam)
        {
            CustomerListener listener = gameObject.AddComponent<CustomerListener>();
            listener.Setup((PlayerManager.InputDispatcher.Hero.LocalEntity as Attacker), this);
        }
    }

    public void OpenShop(CustomerListener listener = null)
    {
        if (onShopOpen != null)
            onShopOpen(this);

        IsShopOpened = true;
    }

    public void CloseShop(CustomerListener listener = null)
    {
        if (onShopClose != null)
            onShopClose(this);

        IsShopOpened = false;
    }

    public ShopType GetShopType()
    {
        return ShopType;
    }
}
