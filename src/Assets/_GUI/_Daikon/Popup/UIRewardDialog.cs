/*
 * Runs the post-match reward popup. DisplayWindow resets the panels, hooks the salvage buttons and
 * asks ServiceManager for the match's rewards. OnRewardsRecieve merges the plunder item, the chest
 * item or an extra inventory page into the local profile, and then Show fills the panels and
 * counts experience and reagents up. OnBagShowed and OnItemsShowed reveal the plunder and chest
 * panels after their delays, each reading the reward kept in _lastReward. Salvage by click or pad
 * button sends the shown item to the server; on reply, the returned reagents are added and the
 * item is dropped from the inventory lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._GUI._Daikon.Menu.Summary;
using _GUI._Daikon.Popup;
using _OutGame;
using Assets._Manager;
using Assets._Others.Tools;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;

namespace Assets._GUI._Daikon.Popup
{
    #region

    using global::_GUI._Daikon.Core;

    #endregion _GUI._Daikon.Core

    public class UIRewardDialog : UIElement
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null whenever no dialog object is alive.
        /// </summary>
        public static UIRewardDialog instance;
        /// <summary>
        /// Invoked by Close, which includes the path where the reward download fails.
        /// </summary>
        public Action onRewardsClosed;
        public dfLabel ExperienceLabel;
        public UIReagent mainReagent;
        public GameObject reagentParticles;
        public GameObject itemsParticles;
        public GameObject chestParticles;
        public GameObject higherItemParticles;
        public GameObject lowerItemParticles;
        public dfControl PlunderItemPanel;
        public dfLabel PlunderItemName;
        public dfRichTextLabel PlunderItemDescription;
        public dfTextureSprite PlunderItemTexture;
        public dfControl MysteriousChestPanel;
        public dfLabel MysteriousChestItemName;
        public dfRichTextLabel MysteriousChestDescription;
        public dfTextureSprite MysteriousChestItemTexture;
        public float itemsDelay = 0.5f;
        public float chestDelay = 0.5f;
        public dfControl bagIcon;
        public dfControl itemsIcon;
        public dfControl chestIcon;
        public dfControl MysteriousChestSalvageButton;
        public dfControl PlunderSalvageButton;
        public dfControl claimButton;
        public dfTweenGroup bagTween;
        public dfTweenGroup itemsTween;
        public dfTweenFloat plunderTween;
        public dfTweenGroup chestTween;
        public dfTweenFloat mysteriousChestTween;
        public dfSprite InventoryExpanderTexture;

        /// <summary>
        /// Written into the w component of the lower particles' _Circle2 vector when the chest roll
        /// is not an inventory expander; the expander case writes 0 instead.
        /// </summary>
        private float inventoryExpanderVFXCutoff = 0.068f;
        public UISummary Summary;

        /// <summary>
        /// _plunderItem and _mysteriousChestItem are set by SetupPlunder and SetupMysteriousChest
        /// and cleared in Close; salvage by click or pad does nothing while the matching field is
        /// null.
        /// </summary>
        private Item _plunderItem;
        private Item _mysteriousChestItem;
        /// <summary>
        /// Kept by Show so the delayed reveal coroutines can rebuild the panels from the same
        /// reward.
        /// </summary>
        private Reward _lastReward;
        /// <summary>
        /// Only OnSalvageItem reads it; while it is null a successful reply changes neither
        /// reagents nor inventory.
        /// </summary>
        private Item itemToRemove;
        public dfControl XControl;
        public dfControl YControl;

        public UIRewardDialog()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        protected override void Start()
        {
            base.Start();
            // Paired with the removal in OnDestroy so the persistent ServiceManager does not keep
            // calling into a destroyed dialog.
            PersistentSingleton<ServiceManager>.instance.AfterSessionErrorOnReconnectClick += HideOnReconnectPress;
            reagentParticles.SetActive(false);
            itemsParticles.SetActive(false);
            chestParticles.SetActive(false);
            higherItemParticles.SetActive(false);
            lowerItemParticles.SetActive(false);
        }

        private void OnDestroy()
        {
            instance = null;
            // The check covers shutdown order, where the persistent ServiceManager may already be
            // gone when this dialog is destroyed.
            if (PersistentSingleton<ServiceManager>.instance != null)
            {
                PersistentSingleton<ServiceManager>.instance.AfterSessionErrorOnReconnectClick -=
                    HideOnReconnectPress;
            }
        }

        /// <summary>
        /// A reconnect after a session error hides the dialog and its particles without running
        /// Close, so onRewardsClosed is not invoked on this path.
        /// </summary>
        private void HideOnReconnectPress()
        {
            Hide();
            HideParticles();
        }

        private void HideParticles()
        {
            reagentParticles.SetActive(false);
            itemsParticles.SetActive(false);
            chestParticles.SetActive(false);
            higherItemParticles.SetActive(false);
            lowerItemParticles.SetActive(false);
        }

        /// <summary>
        /// Panels start at zero opacity so the tweens can fade them in. The Click handlers added
        /// here are removed only in Close, so each DisplayWindow needs a matching Close. No request
        /// is sent if ServiceManagerCheck fails, and the dialog then stays as reset.
        /// </summary>
        public void DisplayWindow(long lastMatchId)
        {
            bagIcon.Opacity = 0f;
            itemsIcon.Opacity = 0f;
            chestIcon.Opacity = 0f;
            PlunderItemPanel.Opacity = 0f;
            MysteriousChestPanel.Opacity = 0f;
            PlunderItemPanel.Show();
            MysteriousChestPanel.Show();
            PlunderSalvageButton.Click += SalvagePlunder;
            MysteriousChestSalvageButton.Click += SalvageMysteriousChest;
            if (ServiceManager.ServiceManagerCheck())
            {
                PersistentSingleton<ServiceManager>.instance.GetAfterMatchRewards(lastMatchId, OnRewardsRecieve);
            }
        }

        #region Key Down Events
        /// <summary>
        /// Polled every frame while the dialog's object is active: pad button Y salvages the
        /// plunder item and X the chest item, with Y taking priority if both are pressed; the
        /// salvage methods themselves ignore presses when there is no salvageable item.
        /// </summary>
        public void Update()
        {
            if (InputManager.InputType == InputType.Pad)
            {
                if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTY))
                {
                    SalvagePlunder();
                }
                else if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTX))
                {
                    SalvageMysteriousChest();
                }
            }
        }
        #endregion

        /// <summary>
        /// Callback for GetAfterMatchRewards. A null result closes the dialog at once. Otherwise
        /// the reward is merged into the local profile before the dialog is shown: the plunder item
        /// is added, and a chest roll adds either its item or, only when no item was rolled, a new
        /// inventory page.
        /// </summary>
        private void OnRewardsRecieve(object obj, AsyncTask task)
        {
            if (obj == null)
            {
                Debug.LogError("Error: Couldn't download rewards from database!");
                Close();
                return;
            }

            Reward lastReward = (Reward) obj;
            if (lastReward.Plunder != null)
            {
                ServiceManager.OutGameUserProfile.Inventory.Items.Add(lastReward.Plunder);
            }
            if (lastReward.MysteriousChestRolled != null)
            {
                if (lastReward.MysteriousChestRolled.ItemRolled != null)
                {
                    ServiceManager.OutGameUserProfile.Inventory.Items.Add(lastReward.MysteriousChestRolled.ItemRolled);
                }
                else if (lastReward.MysteriousChestRolled.InventoryExpanderRolled)
                {
                    ServiceManager.OutGameUserProfile.Inventory.AddNewPage();
                }
            }

            // The overflow request goes out before Show, and its reply refreshes the inventory
            // again once overflow items are stored.
            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(true);
            PersistentSingleton<ServiceManager>.instance.GetOverflowItemsForCurrentUser(OnOverflowRecieve);
            Show((Reward) obj);
        }

        /// <summary>
        /// A non-empty list replaces the stored overflow items; an empty list leaves the earlier
        /// value in place, and the inventory is refreshed either way.
        /// </summary>
        private void OnOverflowRecieve(object obj, AsyncTask task)
        {
            if (obj == null)
            {
                Debug.LogError("Couldn't download overflow items.");
                return;
            }

            var overflow = (List<Item>) obj;
            if (overflow.Count > 0)
            {
                Debug.LogWarning("You have items in overflow! You cant start game!");
                ServiceManager.OutGameUserProfile.Inventory.OverflowItems = overflow;
            }

            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(true);
        }

        /// <summary>
        /// If the summary screen is not visible, the method returns before activating anything, so
        /// the reward stays merged into the profile but is never displayed. A null reward activates
        /// the object but shows no panels.
        /// </summary>
        private void Show(Reward reward)
        {
            if (!Summary.IsVisible)
            {
                return;
            }
            gameObject.SetActive(true);
            if (reward == null)
            {
                return;
            }

            StartCoroutine(UpdateRewardsValues(reward.SpoilsOfWar, reward.Experience));
            _lastReward = reward;
            // The plunder and chest panels are filled here and filled again by ShowItemsDelayed
            // and ShowChestDelayed after their delays.
            bagTween.Play();
            // SetupMysteriousChest reads IsRolled directly, so it is called only for a non-null
            // MysteriousChestRolled.
            if (reward.MysteriousChestRolled != null)
            {
                SetupMysteriousChest(reward.MysteriousChestRolled);
            }
            SetupPlunder(reward.Plunder);
            Show();
            reagentParticles.SetActive(true);
            itemsParticles.SetActive(true);
            if (InputManager.InputType == InputType.Pad)
            {
                claimButton.Focus();
                XControl.Show();
                YControl.Show();
            }
            else
            {
                XControl.Hide();
                YControl.Hide();
            }
            Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.REWARDS_APPEAR);
        }

        /// <summary>
        /// Logs the prefix and suffix names of the plunder item and, if present, the chest item. It
        /// dereferences Plunder and MysteriousChestRolled directly, so both must be non-null.
        /// </summary>
        private void PrintSuffixes(Reward userReward)
        {
            var suffixes = string.Empty;

            foreach (var name in userReward.Plunder.PrefixName)
            {
                suffixes = suffixes + name + " ";
            }
            Debug.LogWarning("userReward.Plunder prefixes : " + suffixes + " userReward.Plunder suffixes: " +
                             userReward.Plunder.SuffixName);

            suffixes = string.Empty;
            if (userReward.MysteriousChestRolled.ItemRolled != null)
            {
                foreach (var name in userReward.MysteriousChestRolled.ItemRolled.PrefixName)
                {
                    suffixes = suffixes + name + " ";
                }
                Debug.LogWarning("userReward.MysteriousChestRolled prefixes : " + suffixes +
                                 " userReward.Plunder suffixes: " + userReward.MysteriousChestRolled.ItemRolled.SuffixName);
            }
        }

        /// <summary>
        /// Nothing is shown unless IsRolled is set. A rolled item is looked up in the init data by
        /// DefId for its texture and size; if no entry matches, the error is logged and
        /// _mysteriousChestItem stays unset, so that item cannot be salvaged. An inventory expander
        /// roll overwrites the name and description with the localized expander text and hides the
        /// salvage button.
        /// </summary>
        private void SetupMysteriousChest(MysteriousChest mysteriousChestRolled)
        {
            if (mysteriousChestRolled.IsRolled)
            {
                if (mysteriousChestRolled.ItemRolled != null)
                {
                    var itemData =
                        PersistentSingleton<InitDataManager>.instance.OutGameInventoryItems.FirstOrDefault(
                            item => item.DefId == mysteriousChestRolled.ItemRolled.DefId);

                    if (itemData == null)
                    {
                        Debug.LogError("Couldn't find item from mysterious chest in init data: " +
                                       mysteriousChestRolled.ItemRolled.DefId);
                        return;
                    }

                    _mysteriousChestItem = mysteriousChestRolled.ItemRolled;
                    MysteriousChestItemTexture.Texture = itemData.Texture;
                    SetTextureRatio(MysteriousChestItemTexture, itemData.Size);

                    InventoryItemTooltip.SetItemName(mysteriousChestRolled.ItemRolled, MysteriousChestItemName);
                    InventoryItemTooltip.SetItemDescription(mysteriousChestRolled.ItemRolled,
                        MysteriousChestDescription, new EnergyType());
                    Singleton<UIColors>.instance.SetUpLabelGradient(mysteriousChestRolled.ItemRolled, MysteriousChestItemName);
                    MysteriousChestPanel.Show();
                    MysteriousChestSalvageButton.Show();
                    Singleton<UIColors>.instance.SetupIconTint(mysteriousChestRolled.ItemRolled,
                        MysteriousChestItemTexture);
                }
                if (mysteriousChestRolled.InventoryExpanderRolled)
                {
                    MysteriousChestItemName.Text = LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_EXPANDER);
                    MysteriousChestDescription.Text = LanguageManager.GetLocalizedString("ExtraPage");
                    MysteriousChestPanel.Show();
                    InventoryExpanderTexture.IsVisible = true;
                    MysteriousChestSalvageButton.Hide();
                }
            }
        }

        /// <summary>
        /// Skipped for a null item or a null DefId. _plunderItem is assigned before the init-data
        /// lookup, so a missing entry only leaves the old texture in place while salvage still
        /// works.
        /// </summary>
        private void SetupPlunder(Item plunder)
        {
            if (plunder != null && plunder.DefId != null)
            {
                if (plunder.ItemType == EquipmentItemType.Armor || plunder.ItemType == EquipmentItemType.Weapon)
                {
                    MysteriousChestSalvageButton.Hide();
                }
                InventoryItemTooltip.SetItemName(plunder, PlunderItemName);
                InventoryItemTooltip.SetItemDescription(plunder, PlunderItemDescription, new EnergyType());
                Singleton<UIColors>.instance.SetUpLabelGradient(plunder, PlunderItemName);
                _plunderItem = plunder;
                var itemData =
                    PersistentSingleton<InitDataManager>.instance.OutGameInventoryItems.FirstOrDefault(
                        item => item.DefId == plunder.DefId);
                if (itemData == null)
                {
                    return;
                }

                PlunderItemTexture.Texture = itemData.Texture;
                SetTextureRatio(PlunderItemTexture, itemData.Size);
                Singleton<UIColors>.instance.SetupIconTint(plunder, PlunderItemTexture);
            }
        }

        /// <summary>
        /// Fits the sprite into a 234-unit box while keeping the aspect ratio, so the longer side
        /// becomes 234. For size (468, 234) the ratio is 2 and the sprite becomes 234 by 117; for
        /// (100, 200) the ratio is 0.5 and it becomes 117 by 234. A zero height with a non-zero
        /// width gives height 0, because 234 divided by an infinite ratio is 0.
        /// </summary>
        private static void SetTextureRatio(dfTextureSprite textureSprite, Vector2 size)
        {
            const int fixedSize = 234;
            var ratio = size.x / size.y;
            if (size.x != size.y)
            {
                if (size.x > size.y)
                {
                    textureSprite.Size = new Vector2(fixedSize, fixedSize / ratio);
                }
                else
                {
                    textureSprite.Size = new Vector2(fixedSize * ratio, fixedSize);
                }
            }
            else
            {
                textureSprite.Size = new Vector2(fixedSize, fixedSize);
            }
        }

        /// <summary>
        /// Sets the reagent counter straight to the floored sixth of all reagent quantities: for
        /// example, quantities 10, 8 and 7 sum to 25, and 25 / 6 = 4.17 gives 4.
        /// </summary>
        private void SetupReagents(List<Reagent> spoilsOfWar)
        {
            var sum = 0f;
            foreach (var reagent in spoilsOfWar)
            {
                sum += reagent.Quantity;
            }

            sum = sum / 6 ;

            mainReagent.SetValue((int)Math.Floor(sum));
        }

        private void SetupExperience(int experience)
        {
            ExperienceLabel.Text = experience.ToString();
        }

        /// <summary>
        /// Counts the experience label up from 0 and moves the reagent counter towards the same
        /// floored sixth of the reagent total that SetupReagents uses. The label text is parsed
        /// back each tick, so it must hold only the number. Experience 600 gives step 10 and a wait
        /// of 4 / 600 seconds per tick, so the label reaches 600 after 60 ticks; experience 0 gives
        /// step 1 and a 4-second wait, and the label branch never runs.
        /// </summary>
        private IEnumerator UpdateRewardsValues(List<Reagent> spoilsOfWar, int experience)
        {
            float time = 4.0f / Math.Max(1, experience);
            var step = Math.Max(1, experience / 60);
            ExperienceLabel.Text = "0";
            var sum = 0f;
            foreach (var item in spoilsOfWar)
            {
                sum += item.Quantity;
            }

            sum = sum / 6;
            sum = (float)Math.Floor(sum);
            var updated = true;
            while (updated)
            {
                updated = false;
                if (int.Parse(ExperienceLabel.Text) < experience)
                {
                    ExperienceLabel.Text = Math.Min(int.Parse(ExperienceLabel.Text) + step, experience).ToString();
                    updated = true;
                }

                // The reagent counter moves by one per tick towards its target, and the loop runs
                // until both counters reach their targets.
                if (sum != mainReagent.value)
                {
                    mainReagent.SetValue(mainReagent.value + (sum > mainReagent.value ? 1 : -1));
                    updated = true;
                }

                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Clears both salvage targets first so that pad presses do nothing afterwards. It then
        /// removes the Click handlers added by DisplayWindow, stops the tweens and hides all
        /// particles. Finally it runs onRewardsClosed before hiding the tutorial popup and
        /// deactivating the object.
        /// </summary>
        public void Close()
        {
            StopCoroutine("UpdateRewardsValues");
            _plunderItem = null;
            _mysteriousChestItem = null;
            PlunderSalvageButton.Click -= SalvagePlunder;
            MysteriousChestSalvageButton.Click -= SalvageMysteriousChest;
            itemsTween.Stop();
            mysteriousChestTween.Stop();
            plunderTween.Stop();
            reagentParticles.SetActive(false);
            chestParticles.SetActive(false);
            itemsParticles.SetActive(false);
            higherItemParticles.SetActive(false);
            lowerItemParticles.SetActive(false);
            if (onRewardsClosed != null)
            {
                onRewardsClosed();
            }

            UITutorialPopup.instance.HideOnBack();
            Hide();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts the plunder reveal only when the last reward has a plunder item; OnItemsShowed
        /// likewise starts the chest reveal only when the roll produced an item or an inventory
        /// expander.
        /// </summary>
        public void OnBagShowed()
        {
            if (_lastReward != null && _lastReward.Plunder != null)
            {
                StartCoroutine(ShowItemsDelayed());
            }
        }

        public void OnItemsShowed()
        {
            if (_lastReward != null && _lastReward.MysteriousChestRolled != null)
            {
                if (_lastReward.MysteriousChestRolled.ItemRolled != null ||
                    _lastReward.MysteriousChestRolled.InventoryExpanderRolled)
                {
                    StartCoroutine(ShowChestDelayed());
                }
            }
        }

        /// <summary>
        /// After itemsDelay the plunder panel is rebuilt and tweened in, and the upper particles
        /// are placed on the ItemIcon child of the plunder tween, offset by -0.1 on z. Their x and
        /// y are then copied into the _Circle1 vector of the renderer's material; Renderer.material
        /// returns the renderer's own instance, so the shared asset is not changed.
        /// </summary>
        private IEnumerator ShowItemsDelayed()
        {
            yield return new WaitForSeconds(itemsDelay);
            SetupPlunder(_lastReward.Plunder);
            itemsTween.Play();
            plunderTween.Play();
            var itemIconTransform = plunderTween.transform.FindChild("ItemIcon");
            higherItemParticles.SetActive(true);
            higherItemParticles.transform.position = itemIconTransform.position + new Vector3(0, 0, -0.1f);
            var ps = higherItemParticles.GetComponent<ParticleSystemRenderer>();
            var mat = ps.material;

            var circle1 = mat.GetVector("_Circle1");
            circle1.x = higherItemParticles.transform.position.x;
            circle1.y = higherItemParticles.transform.position.y;
            mat.SetVector("_Circle1", circle1);
        }

        /// <summary>
        /// After chestDelay the chest panel is rebuilt and tweened in. The w component of _Circle2
        /// on the lower particles' material is set to 0 for a rolled inventory expander and to
        /// inventoryExpanderVFXCutoff otherwise, keeping x, y and z, before those particles are
        /// turned on.
        /// </summary>
        private IEnumerator ShowChestDelayed()
        {
            yield return new WaitForSeconds(chestDelay);
            SetupMysteriousChest(_lastReward.MysteriousChestRolled);
            chestTween.Play();
            mysteriousChestTween.Play();
            chestParticles.SetActive(true);
            var ps = lowerItemParticles.GetComponent<ParticleSystem>();
            var v = ps.renderer.material.GetVector("_Circle2");
            if (_lastReward.MysteriousChestRolled.IsRolled && _lastReward.MysteriousChestRolled.InventoryExpanderRolled)
            {
                ps.renderer.material.SetVector("_Circle2", new Vector4(v.x, v.y, v.z, 0.0f));
            }
            else
            {
                ps.renderer.material.SetVector("_Circle2", new Vector4(v.x, v.y, v.z, inventoryExpanderVFXCutoff));
            }
            lowerItemParticles.SetActive(true);
        }

        /// <summary>
        /// Click-handler form added in DisplayWindow; it ignores the event data and forwards to the
        /// parameterless method that the pad input also uses.
        /// </summary>
        private void SalvagePlunder(dfControl dfControl, dfMouseEventArgs mouseevent)
        {
            SalvagePlunder();
        }

        /// <summary>
        /// Armor and weapons are never salvaged here. Until the ArmorSalvagePopup pref key exists,
        /// a press only shows the salvage notice and returns, so the item stays and a second press
        /// is needed. The key is written only when the notice is closed with its don't-show-again
        /// flag.
        /// </summary>
        public void SalvagePlunder()
        {
            if (_plunderItem != null && _plunderItem.ItemType != EquipmentItemType.Armor &&
                _plunderItem.ItemType != EquipmentItemType.Weapon)
            {
                higherItemParticles.SetActive(false);
                if (!GalmetecPrefs.HasKey(PrefsKeys.ArmorSalvagePopup))
                {
                    UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_SALVAGE),
                        DialogSize.Medium, OnCloseSalvagePopup, DialogType.OneOkButton);
                    return;
                }

                // Each reply sets itemToRemove to the item it was sent for before OnSalvageItem
                // removes it.
                var salvagedPlunder = _plunderItem;
                PersistentSingleton<ServiceManager>.instance.SalvageItem((o, t) =>
                {
                    itemToRemove = salvagedPlunder;
                    OnSalvageItem(o, t);
                }, salvagedPlunder.Id);
                PlunderItemPanel.Hide();
                YControl.Hide();
            }
        }

        private void OnCloseSalvagePopup(bool dontshowagain)
        {
            if (dontshowagain)
            {
                GalmetecPrefs.SetInt(PrefsKeys.ArmorSalvagePopup, 1);
                GalmetecPrefs.Save();
            }
        }

        /// <summary>
        /// Reply to SalvageItem: a null result means failure and changes nothing. Otherwise the
        /// result is the reagent list to add to the profile. The item with itemToRemove's Id is
        /// then removed from both the overflow and normal inventory lists before an open equipment
        /// menu is refreshed.
        /// </summary>
        private void OnSalvageItem(object obj, AsyncTask task)
        {
            if (obj == null)
            {
                Debug.LogError("Couldn't salvate item!");
                return;
            }

            if (itemToRemove != null)
            {
                ServiceManager.OutGameUserProfile.SumReagents((List<Reagent>) obj);
                ServiceManager.OutGameUserProfile.Inventory.OverflowItems.RemoveAll(item => item.Id == itemToRemove.Id);
                ServiceManager.OutGameUserProfile.Inventory.Items.RemoveAll(item => item.Id == itemToRemove.Id);
                if (EquipmentMenu.instance != null)
                {
                    EquipmentMenu.instance.OnItemsRefresh(ServiceManager.OutGameUserProfile.Inventory.Items,
                        ServiceManager.OutGameUserProfile.Inventory.OverflowItems);
                }
            }
        }

        private void SalvageMysteriousChest(dfControl dfControl, dfMouseEventArgs mouseevent)
        {
            SalvageMysteriousChest();
        }

        /// <summary>
        /// Mirrors SalvagePlunder for the chest item, using the lower particles, the chest panel
        /// and the X hint.
        /// </summary>
        public void SalvageMysteriousChest()
        {
            if (_mysteriousChestItem != null && _mysteriousChestItem.ItemType != EquipmentItemType.Armor &&
                _mysteriousChestItem.ItemType != EquipmentItemType.Weapon)
            {
                lowerItemParticles.SetActive(false);
                if (!GalmetecPrefs.HasKey(PrefsKeys.ArmorSalvagePopup))
                {
                    UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_SALVAGE),
                        DialogSize.Medium, OnCloseSalvagePopup, DialogType.OneOkButton);
                    return;
                }
                var salvagedChestItem = _mysteriousChestItem;
                PersistentSingleton<ServiceManager>.instance.SalvageItem((o, t) =>
                {
                    itemToRemove = salvagedChestItem;
                    OnSalvageItem(o, t);
                }, salvagedChestItem.Id);
                MysteriousChestPanel.Hide();
                XControl.Hide();
            }
        }
    }
}
