/*
 * Drives the redeem-code page. Textbox input is normalized to uppercase groups of four separated
 * by dashes, and the Redeem button is enabled only for 16 characters that pass the character
 * check. Clicking sends the dashless code to ServiceManager and raises PurchasingStarted. A
 * success status refreshes reagents, then heroes, then inventory, each step triggered by the
 * previous step's event, and the item event shows the success dialog and raises
 * PurchasingEnded(true). Any failure status shows the failed text with a status-specific detail
 * and ends the flow as failed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using _GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public class PageReedemCode : PageOneButton
    {
        public dfButton Reedem;
        public dfTextbox Textbox;

        /// <summary>
        /// Localized texts stay null until Start runs LoadMultiLang.
        /// </summary>
        private string authorizating;
        private string reedemSuccess;
        private string reedemFailed;
        private string refreshing;
        private string invalidCode;
        private string expiredCode;
        private string usedCode;
        private string someItemsAlreadyUsed;
        private string serverError;
        private string unexpectedError;

        /// <summary>
        /// Placeholder put into the textbox whenever the Redeem button becomes visible, and cleared
        /// on focus.
        /// </summary>
        private string defaultCode = "XXXX-XXXX-XXXX-XXXX";


        private void LoadMultiLang()
        {
            authorizating = LanguageManager.GetLocalizedString(LocalizationKey.AUTHORIZATING_CODE);
            reedemSuccess = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_SUCCESS);
            reedemFailed = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_FAILED);
            // Shown while refreshing after success: the success text, a newline, then the
            // refreshing text.
            refreshing = reedemSuccess + "\n" + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING);
            invalidCode = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_INVALID);
            expiredCode = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_EXPIRED);
            usedCode = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_USED);
            someItemsAlreadyUsed = LanguageManager.GetLocalizedString(LocalizationKey.REEDEM_CODE_SOME_ITEMS_ALREADY_USED);
            serverError = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CRITICAL_SERVER_ERROR);
            unexpectedError = LanguageManager.GetLocalizedString(LocalizationKey.UNEXPECTED_ERROR);
        }


        #region MonoBehaviour

        protected override void Start()
        {
            base.Start();
            LoadMultiLang();

            Reedem.IsVisibleChanged += Reedem_IsVisibleChanged;
        }

        protected override void BindPurchasingEvents()
        {
            UserProfile.OnReagentsChange += OnReagentsUpdated;
            UserProfile.OnHeroesRecieve += OnHeroesRecieve;
            Inventory.OnUserItemsRecieve += OnUserItemsRecieve;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            UserProfile.OnReagentsChange -= OnReagentsUpdated;
            UserProfile.OnHeroesRecieve -= OnHeroesRecieve;
            Inventory.OnUserItemsRecieve -= OnUserItemsRecieve;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Reedem.IsVisibleChanged -= Reedem_IsVisibleChanged;
        }
        #endregion

        void Reedem_IsVisibleChanged(dfControl control, bool value)
        {
            if (value)
            {
                // Resetting to the placeholder and running OnTextChanged recomputes the button's
                // enabled state for the new text.
                Textbox.Text = (defaultCode);
                OnTextChanged(control, Textbox.Text);
            }
        }

        public void OnEnterFocusTextbox(dfControl control, dfFocusEventArgs args)
        {
            if (Textbox.Text == defaultCode)
            {
                Textbox.Text = string.Empty;
            }
        }

        public void OnTextChanged(dfControl control, string value)
        {
            // Dashes are stripped so they can be re-inserted at fixed places; for example
            // "abcd1234efgh5678" becomes "ABCD1234EFGH5678", passes both checks, and is shown as
            // "ABCD-1234-EFGH-5678" with the button enabled.
            var val = value.ToUpper();
            val = val.Replace("-", string.Empty);

            if (ContainsWrondCharacters(val) || val.Length != 16)
            {
                // Partial input still gets dashes: "abcde" becomes "ABCD-E" and the button stays
                // disabled. The text is written only when it differs, and then the cursor moves to
                // the end.
                val = AddDashes(val);
                if (Textbox.Text != val)
                {
                    Textbox.Text = val;
                    Textbox.CursorIndex = Textbox.Text.Length;
                }
                Reedem.Disable();
                return;
            }
            else
            {
                val = AddDashes(val);
                Reedem.Enable();
                Textbox.Text = val;
                Textbox.CursorIndex = Textbox.Text.Length;
            }
        }

        private bool ContainsWrondCharacters(string value)
        {
            // Matches a non-word character or underscore that has a character on each side, for
            // example "AB_C" or "AB C".
            var regex = new Regex(@".[\W_].");
            return regex.IsMatch(value);
        }

        private string AddDashes(string code)
        {
            // Each insert shifts later characters by one, so 4, 9 and 14 are the dash positions in
            // the final string. 16 characters become 19, and "ABCDEFGH" becomes "ABCD-EFGH" with
            // no trailing dash, because its length is then 9.
            if (code.Length > 4)
            {
                code = code.Insert(4, "-");
            }

            if (code.Length > 9)
            {
                code = code.Insert(9, "-");
            }

            if (code.Length > 14)
            {
                code = code.Insert(14, "-");
            }

            return code;
        }

        public override void FirstButton_Click(global::dfControl control, global::dfMouseEventArgs mouseEvent)
        {
            // The service receives the code without dashes.
            string code = Textbox.Text.Replace("-", string.Empty);
            UnityEngine.Debug.Log("Reedeming Code");
            UIDialog.instance.Show(authorizating, UIDialog.DialogType.LOADING);

            ServiceManager.instance.ReedemCode(code, ReedemCodeCallback);

            // The reagent, hero and item handlers are bound only here, after the request has been
            // sent.
            PurchasingStarted();
        }

        private void ReedemCodeCallback(global::System.Object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
        {
            if (obj != null)
            {
                // The result arrives boxed as an Int32 and is cast to RedeemCodeStatus. Unlisted
                // values fall to the unexpected-error text, and a null result gives the failed
                // text with no detail.
                var status = (RedeemCodeStatus)(Int32)obj;
                switch (status)
                {
                    case RedeemCodeStatus.Success:
                        OnPurchaseResultDialogSuccess(string.Empty);
                        break;
                    case RedeemCodeStatus.InvalidCode:
                        OnPurchaseResultDialogFailed(invalidCode);
                        break;
                    case RedeemCodeStatus.ExpiredCode:
                        OnPurchaseResultDialogFailed(expiredCode);
                        break;
                    case RedeemCodeStatus.AlreadyUsedCode:
                        OnPurchaseResultDialogFailed(usedCode);
                        break;
                    case RedeemCodeStatus.SomeItemsAlreadyOwned:
                        OnPurchaseResultDialogFailed(someItemsAlreadyUsed);
                        break;
                    case RedeemCodeStatus.ServerError:
                        OnPurchaseResultDialogFailed(serverError);
                        break;
                    default:
                        OnPurchaseResultDialogFailed(unexpectedError);
                        break;
                }
            }
            else
            {
                OnPurchaseResultDialogFailed(string.Empty);
            }
        }

        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            UIDialog.instance.Show(refreshing, UIDialog.DialogType.LOADING);
            // Starts the chain: OnReagentsUpdated refreshes heroes, OnHeroesRecieve refreshes
            // items, and OnUserItemsRecieve finishes.
            ServiceManager.OutGameUserProfile.RefreshReagents();
        }

        protected override void OnPurchaseResultDialogFailed(string error)
        {
            UIDialog.instance.Show(reedemFailed + "\n" + error, UIDialog.DialogType.OK);
            // Ending as failed unbinds the reagent, hero and item handlers.
            this.PurchasingEnded(false);
        }

        private void OnReagentsUpdated(int obj)
        {
            // Each step of the chain stops silently if the page was hidden in the meantime, and
            // PurchasingEnded is not raised.
            if (!Control.IsVisible)
            {
                return;
            }
            ServiceManager.OutGameUserProfile.RefreshHeroes();
        }

        private void OnHeroesRecieve(List<Galmetec.ServerEngine.Client.Model.HeroUserData> heroUserDatas)
        {
            if (!Control.IsVisible)
            {
                return;
            }
            RefreshItems();
        }

        private void RefreshItems()
        {
            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(false, true);
        }

        private void OnUserItemsRecieve(List<Galmetec.ServerEngine.Client.Model.Item> items, List<Galmetec.ServerEngine.Client.Model.Item> list)
        {
            if (!Control.IsVisible)
            {
                return;
            }
            DisplaySuccess();
            this.PurchasingEnded(true);
        }

        private void DisplaySuccess()
        {
            UIDialog.instance.Show(reedemSuccess, UIDialog.DialogType.OK);
        }
    }
}
