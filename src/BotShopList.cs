/// <summary>
/// The items a bot playing one hero buys, in buying order.
/// </summary>
[System.Serializable]
public class BotShopList
{
    public string characterName;
    public string[] itemNames = new string[0];
}
