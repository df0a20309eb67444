namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// State of a store purchase on the server after its receipt was sent.
    /// </summary>
    public enum StatusType
    {
        Start,
        Pending,
        Done,
        Restored,
        FailedPayment,
        FailedInsert
    }
}
