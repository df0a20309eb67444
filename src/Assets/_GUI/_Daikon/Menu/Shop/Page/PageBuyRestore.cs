/*
 * Runs the restore-purchases button. A click shows a loading dialog, raises PurchasingStarted to
 * bind the hero and item handlers, and asks InAppPurchaseManager to restore, reporting progress as
 * it goes. A successful restore refreshes heroes, and once heroes arrive it refreshes the
 * inventory; item arrival shows the success dialog and raises PurchasingEnded(true). A null hero
 * list offers a retry, and a hidden page ends the flow as failed.
 */
using System.Collections.Generic;
using _GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public class PageBuyRestore : PageOneButton
    {
        public static PageBuyRestore instance;

        #region Rrecieving 

        protected override void BindPurchasingEvents()
        {
            UserProfile.OnHeroesRecieve += OnHeroesRecieve;
            Inventory.OnUserItemsRecieve += OnUserItemsRecieve;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            UserProfile.OnHeroesRecieve -= OnHeroesRecieve;
            Inventory.OnUserItemsRecieve -= OnUserItemsRecieve;
        }

        #endregion

        public void Init()
        {
            Control.Show();
        }

        public override void FirstButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Clicks while a restore is already running are dropped, so a second click cannot
            // start another restore.
            if(InAppPurchaseManager.instance.IsRestoringItems)
            {
                return;
            }

            ShowDialogRestore();
        }

        protected void ShowDialogRestore()
        {
            ShowRestoring();
            this.PurchasingStarted();

            // The first callback receives the final result, the second receives progress counts.
            InAppPurchaseManager.instance.Restore(ShowRestoreResultDialog, UpdateRestoring);
        }

        private static void ShowRestoring()
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.RESTORING), UIDialog.DialogType.LOADING);
        }

        private static void UpdateRestoring(int todo, int all)
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.RESTORED) + (all - todo) + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_X_OF_Y) + all, UIDialog.DialogType.LOADING);
        }

        private void ShowRestoreResultDialog(object success, string message)
        {
            // Only null counts as failure here; unlike ShowPurchaseResultDialog, the value is not
            // read as a bool.
            if (success != null)
            {
                OnPurchaseResultDialogSuccess(message);
            }
            else
            {
                OnPurchaseResultDialogFailed(message);
            }
        }

        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING_HEROES), UIDialog.DialogType.LOADING);
            ServiceManager.OutGameUserProfile.RefreshHeroes();
        }

        protected override void OnPurchaseResultDialogFailed(string error)
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.RESTORE_FAILED), UIDialog.DialogType.OK);
        }

        private void OnHeroesRecieve(List<HeroUserData> heroUserDatas)
        {
            if(heroUserDatas == null)
            {
                // A null list means the hero refresh failed; the first callback retries it, and
                // the second ends the purchase as failed and unbinds the handlers.
                UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.RESTORE_FAILED), UIDialog.DialogType.OK_RETRY, new UIDialog.OnButtonClick[] { (UIDialog.OnButtonClick) (() =>
                    {
                        UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING_HEROES), UIDialog.DialogType.LOADING);
                        ServiceManager.OutGameUserProfile.RefreshHeroes();
                    }), (UIDialog.OnButtonClick) (() =>
                    {
                        this.PurchasingEnded(false);
                    }) }, null);
                return;
            }

            // When the page was closed in the meantime, the flow ends as failed without refreshing
            // items.
            if(!Control.IsVisible)
            {
                this.PurchasingEnded(false);
                return;
            }
            
            OnRestoreHeroesSuccess();
        }

        private void OnRestoreHeroesSuccess()
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING_ITEMS), UIDialog.DialogType.LOADING);
            // The resulting Inventory.OnUserItemsRecieve completes the restore.
            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(false, true);
        }

        private void OnUserItemsRecieve(List<Item> items, List<Item> list)
        {
            // A hidden page still ends the flow, but as failed and without a dialog.
            if(!Control.IsVisible)
            {
                this.PurchasingEnded(false);
                return;
            }
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.RESTORE_SUCCESS), UIDialog.DialogType.OK);
            this.PurchasingEnded(true);
        }

    }
}
