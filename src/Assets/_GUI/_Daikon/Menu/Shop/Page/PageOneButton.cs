/*
 * Base for shop pages with one action button. Start hooks PurchasingStarted to
 * BindPurchasingEvents and PurchasingEnded to UnbindPurchasingEvents, so a subclass raises these
 * two delegates to bracket a purchase and its server event handlers; OnDestroy unhooks them.
 */
using System;
using _GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Threading;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public abstract class PageOneButton : Page
    {
        protected System.Action PurchasingStarted;
        protected System.Action<bool> PurchasingEnded;

        protected abstract void BindPurchasingEvents();

        protected abstract void UnbindPurchasingEvents(bool success);

        #region clicks

        public abstract void FirstButton_Click(dfControl control, dfMouseEventArgs mouseEvent);

        protected abstract void OnPurchaseResultDialogSuccess(string message);

        protected abstract void OnPurchaseResultDialogFailed(string error);

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Overrides must call base.Start, or the two delegates stay unhooked.
        /// </summary>
        protected virtual void Start()
        {
            PurchasingStarted += BindPurchasingEvents;
            PurchasingEnded += UnbindPurchasingEvents;
        }

        protected virtual void OnDestroy()
        {
            PurchasingStarted -= BindPurchasingEvents;
            PurchasingEnded -= UnbindPurchasingEvents;
        }

        #endregion

        public dfControl Control
        {
            get { return GetComponent<dfControl>(); }
        }

        protected void ShowPurchaseResultDialog(object success, string message)
        {
            // Success needs a non-null boxed true; null or false goes to the failure path, and a
            // non-bool value throws InvalidCastException.
            if (success != null && (bool)success)
            {
                OnPurchaseResultDialogSuccess(message);
            }
            else
            {
                OnPurchaseResultDialogFailed(message);
            }
        }

    }
}
