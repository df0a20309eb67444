namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The server's answer to whether a purchase may start (callers receive it as a boxed int).
    /// </summary>
    public enum StartPurchaseMessage
    {
        START_TRANSACTION_SUCCESS,
        INCORRECT_USER_ID,
        INCORRECT_PRODUCT_TYPE,
        USER_ALREADY_OWNS_THAT_PRODUCT,
        INSUFFICIENT_PLACE_IN_USER_INVENTORY,
        USER_REACHED_MAX_PAGES_NUMBER
    }
}
