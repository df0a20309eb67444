/*
 * Mirrors a hero on a client that follows server state. Initialize caches the Hero component once
 * and seeds its respawn interval from the current settings. UpdateProperties applies hero-specific
 * properties after the mover and attacker ones: mana, score, inventories, wallet, stance, skill
 * levels, queued skill or item, kill streak and drop pickups. PlayAction handles teleport and item
 * use, then still passes the action to the base class. HandleHit adds a hit effect that is shown
 * only for the local player's own hero.
 */
using Assets._Common;
using Assets._Controller;
using Assets._Controllable.BasicEntity;
using Assets._Debug;
using Assets._Inventory.New;
using Assets._Manager;
using Assets._Network;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;

internal class HeroSlaveController : MoverSlaveController {
    public HeroSlaveController() {
    }

    protected IHeroControllable Hero { get; set; }

    public override event OnHandleKill onHandleKill;
    public override IEntityControllable Entity {
        get {
            return this.Hero;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Hero;
        }
    }

    protected override IMoverControllable Mover {
        get {
            return this.Hero;
        }
    }

    public override void Initialize() {
        // Returns early once the controller is initialized, so a second call does not reset
        // RespawnInterval over a value already received from the network.
        if (isInitialized) return;

        this.Hero = GetEntityComponent<Hero>();
        // This is only the starting value; a RESPAWN_INTERVAL property overwrites it later.
        this.Hero.RespawnInterval = RespawnSettings.currentInstance.startRespawnInterval;

        base.Initialize();
    }

    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.LOST_MANA)) {
            this.Hero.LostMana = (float)hashtable[(byte)Property.LOST_MANA];
        }

        if (hashtable.ContainsKey((byte)Property.RESPAWN_INTERVAL)) {
            this.Hero.RespawnInterval = (float)hashtable[(byte)Property.RESPAWN_INTERVAL];
        }

        // Score is applied only while the score debug option is on. Otherwise a received score is
        // ignored and no score-change event fires.
        if (hashtable.ContainsKey((byte)Property.SCORE) && DebugManager.options[DebugOption.score]) {
            this.Hero.Score = (Score)hashtable[(byte)Property.SCORE];
            EntityManager.instance.FireScoreChange(this.Hero);
        }

        // The inventory, the consumable inventory and the wallet each receive a nested hashtable
        // and read their own entries from it.
        if (hashtable.ContainsKey((byte)Property.INVENTORY)) {
            this.Hero.Inventory.UpdateProperties((Hashtable)hashtable[(byte)Property.INVENTORY]);
        }

        if (hashtable.ContainsKey((byte)Property.CONSUMABLE_INVENTORY)) {
            this.Hero.ConsumableInventory.UpdateProperties((Hashtable)hashtable[(byte)Property.CONSUMABLE_INVENTORY]);
        }

        if (hashtable.ContainsKey((byte)Property.WALLET)) {
            this.Hero.Wallet.UpdateProperties((Hashtable)hashtable[(byte)Property.WALLET]);
        }

        if (hashtable.ContainsKey((byte)Property.STANCE)) {
            int stance = (int)hashtable[(byte)Property.STANCE];
            this.Hero.Stance = stance;
        }

        if (hashtable.ContainsKey((byte)Property.SKILL_LEVELS)) {
            // Each entry's byte key and boxed byte value go to SetSkillLvl. Skills missing from
            // the dictionary keep their current level.
            Dictionary<byte, object> skillLevels = (Dictionary<byte, object>)hashtable[(byte)Property.SKILL_LEVELS];

            foreach (KeyValuePair<byte, object> pair in skillLevels) {
                this.Hero.SetSkillLvl(pair.Key, (byte)pair.Value);
            }
        }

        if (hashtable.ContainsKey((byte)Property.SKILL_IN_QUEUE)) {
            int skillId = (int)hashtable[(byte)Property.SKILL_IN_QUEUE];
            // A skill id of -1 means nothing is queued.
            if (skillId != -1) {
                this.Hero.SkillInQueue = this.Hero.GetSkill(skillId);
            } else {
                this.Hero.SkillInQueue = null;
            }
        }

        if (hashtable.ContainsKey((byte)Property.ITEM_IN_QUEUE)) {
            string itemId = (string)hashtable[(byte)Property.ITEM_IN_QUEUE];

            // An empty or null id, or a hero without a consumable inventory, clears the queued
            // item. An id that matches no slot clears it as well.
            if (!itemId.IsEmptyOrNull() && this.Hero.ConsumableInventory != null) {
                ISlot<IBaseItem> itemSlot = Hero.ConsumableInventory.GetSlotByItemId(new Id(itemId));
                this.Hero.ItemInQueue = itemSlot == null ? null : itemSlot.Item;
            } else {
                this.Hero.ItemInQueue = null;
            }
        }

        if (hashtable.ContainsKey((byte)Property.KILLS_IN_ROW)) {
            Hero.KillsInRow = (int)hashtable[(byte)Property.KILLS_IN_ROW];
        }

        if (hashtable.ContainsKey((byte)Property.DROP_PICK_UP)) {
            int dropId = (int)hashtable[(byte)Property.DROP_PICK_UP];
            // A pickup deactivates the drop entity with that id. If this client has no Drop under
            // that id, the pickup is only logged.
            Drop drop = EntityManager.instance.GetEntity(dropId) as Drop;

            if (drop != null) {
                drop.Active = false;
            } else {
                Debug.Log("[DropSync] Drop does not exist on this client.");
            }
        }
        return hashtable;
    }

    protected override Hashtable PlayAction(Hashtable hashtable) {
        if (hashtable.Contains((byte)Action.KEY)) {
            // TELEPORT and ITEM are handled here, and both still reach base.PlayAction afterwards.
            if ((byte)hashtable[(byte)Action.KEY] == (byte)Action.TELEPORT) {
                this.Hero.StartTeleport((Vector3)hashtable[(byte)Property.POSITION], (float)hashtable[(byte)Action.BY_POSITION]);
            } else if ((byte)hashtable[(byte)Action.KEY] == (byte)Action.ITEM) {
                Assets._Controller.Dispatcher.SkillParams skillParams = GetSkillData(hashtable);

                string id = (string)hashtable[(byte)Action.ID];
                int slotNumber = (int)hashtable[(byte)Action.NUMBER];

                // The item comes from the consumable slot numbered by NUMBER. If that slot holds
                // no Item, the error is logged and the action goes to the base without any item
                // being used.
                var item = this.Hero.ConsumableInventory.GetSlot(slotNumber).Item as Item;

                if (item == null) {
                    DebugManager.LogError("EntityAction.UseItem, Item == NULL", this, this.gameObject);
                    return base.PlayAction(hashtable);
                }

                this.Hero.UseItem(item, slotNumber, skillParams);
            }
        }

        return base.PlayAction(hashtable);
    }

    public override void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false) {
        // The local after-hit effect plays only when this hero is the local player's hero, is
        // alive and was hit by a skill that has a bullet effect.
        if (Entity.IsAlive && skill != null && PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHero.Id == Hero.Id) {
            BulletEffect bulletEffect = skill.Bullet;

            if (bulletEffect != null) {
                bulletEffect.StartAfterHitLocalHeroEffect(Hero.Position);
            }
        }

        // The base is always called with forceDmg false, whatever the caller passed.
        base.HandleHit(dmg, attacker, skill, false);
    }

    public override void HandleEntityDeath(IEntityControllable victim, IAttackerControllable attacker, IEnumerable<HitInfo> assisters) {
        if (this.Hero.IsControlledByLocalInput) {
        }
    }
}
