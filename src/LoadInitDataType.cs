/// <summary>
/// Where InitDataManager takes the init data from: the local file or the data server.
/// </summary>
public enum LoadInitDataType
{
    LocalJson,
    JsonWWW
}
