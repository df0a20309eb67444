/*
 * Parameterless callback for cash changes, so listeners must read the new amount from elsewhere.
 */
namespace Assets._Inventory.New
{
    public delegate void CashChangeHandler();
}
