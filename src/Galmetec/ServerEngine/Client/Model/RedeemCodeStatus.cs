namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The server's answer to a redeem code (callers receive it as a boxed int).
    /// </summary>
    public enum RedeemCodeStatus
    {
        Success,
        InvalidCode,
        ExpiredCode,
        AlreadyUsedCode,
        SomeItemsAlreadyOwned,
        ServerError
    }
}
