/*
 * Loads the game's initial data (skills, heroes, buildings, units, items, settings) into one
 * static ModelsContainer and exposes it through properties and lookup helpers. Start creates the
 * container and, until data has been loaded once, runs LoadData. LoadData waits for the language
 * file and then reads either a local file or a download. Every load path goes through
 * LoadDataModelsContainer and then RefreshJsonData, and for downloads optionally through
 * LoadLocalizationData. The Export methods send the current data back out as a file upload or a
 * database update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets._GalmetecServerEngine;
using Assets._Inventory.New;
using Assets._Manager;
using Assets._OutGame;
using Assets._Shop;
using Assets._Others.Tools;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;
using Assets._Common;

// ReSharper disable once CheckNamespace
public class InitDataManager : PersistentSingleton<InitDataManager>
{
    /// <summary>
    /// When true, a successful download is also logged as a warning, with all spaces and newlines
    /// stripped.
    /// </summary>
    public bool printInitData = false;

    /// <summary>
    /// Chooses the branch LoadData takes. Only LocalJson and JsonWWW do anything there; any other
    /// value loads nothing.
    /// </summary>
    public LoadInitDataType LoadInitType;
    /// <summary>
    /// Static, so every instance and every static caller shares one container. It stays null until
    /// the first Start runs, and the property getters below dereference it without a check.
    /// </summary>
    public static ModelsContainer ModelsContainer;

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public SkillData[] skills;

    /// <summary>
    /// Each wrapper property below reads and writes ModelsContainer and also mirrors the value into
    /// its public field. Array getters return a fresh copy of the list on every access, so changing
    /// that array does not change the container.
    /// </summary>
    public SkillData[] Skills
    {
        get { return ModelsContainer.SkillsData.ToArray(); }
        set
        {
            ModelsContainer.SkillsData = value.ToList();
            skills = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public HeroInitValues[] heroes;

    public HeroInitValues[] Heroes
    {
        get { return ModelsContainer.HeroesInitValues.ToArray(); }
        set
        {
            ModelsContainer.HeroesInitValues = value.ToList();
            heroes = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public EntityInitValues baseBuilding;

    public EntityInitValues BaseBuilding
    {
        get { return ModelsContainer.BaseBuildingValues; }
        set
        {
            ModelsContainer.BaseBuildingValues = value;
            baseBuilding = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public MoveAttackerInitValues commanderEast;

    public MoveAttackerInitValues CommanderEast
    {
        get { return ModelsContainer.CommanderEastValues; }
        set
        {
            ModelsContainer.CommanderEastValues = value;
            commanderEast = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public MoveAttackerInitValues commanderWest;

    public MoveAttackerInitValues CommanderWest
    {
        get { return ModelsContainer.CommanderWestValues; }
        set
        {
            ModelsContainer.CommanderWestValues = value;
            commanderWest = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public AttackerInitValues healingTower;

    public AttackerInitValues HealingTower
    {
        get { return ModelsContainer.HealingTowerValues; }
        set
        {
            ModelsContainer.HealingTowerValues = value;
            healingTower = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public AttackerInitValues conquestPoint;

    public AttackerInitValues ConquestPoint
    {
        get { return ModelsContainer.ConquestPointValues; }
        set
        {
            ModelsContainer.ConquestPointValues = value;
            conquestPoint = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public AttackerInitValues[] towers;

    public AttackerInitValues[] Towers
    {
        get { return ModelsContainer.TowersValues.ToArray(); }
        set
        {
            ModelsContainer.TowersValues = value.ToList();
            towers = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public AttackerInitValues siege;

    public AttackerInitValues Siege
    {
        get { return ModelsContainer.SiegeValues; }
        set
        {
            ModelsContainer.SiegeValues = value;
            siege = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public EntityInitValues vendor;

    public EntityInitValues Vendor
    {
        get { return ModelsContainer.VendorValues; }
        set
        {
            ModelsContainer.VendorValues = value;
            vendor = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public EntityInitValues chest;

    public EntityInitValues Chest
    {
        get { return ModelsContainer.ChestValues; }
        set
        {
            ModelsContainer.ChestValues = value;
            chest = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public MoveAttackerInitValues minionRange;

    public MoveAttackerInitValues MinionRange
    {
        get { return ModelsContainer.MinionRangeValues; }
        set
        {
            ModelsContainer.MinionRangeValues = value;
            minionRange = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public MoveAttackerInitValues minionMelee;

    public MoveAttackerInitValues MinionMelee
    {
        get { return ModelsContainer.MinionMeleeValues; }
        set
        {
            ModelsContainer.MinionMeleeValues = value;
            minionMelee = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public SpawnInitValues[] spawns;

    public SpawnInitValues[] Spawns
    {
        get { return ModelsContainer.SpawnsValues.ToArray(); }
        set
        {
            ModelsContainer.SpawnsValues = value.ToList();
            spawns = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public MonsterInitValues[] monsters;

    public MonsterInitValues[] Monsters
    {
        get { return ModelsContainer.MonstersValues.ToArray(); }
        set
        {
            ModelsContainer.MonstersValues = value.ToList();
            monsters = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public AttackerInitValues[] entityActivators;

    public AttackerInitValues[] EntityActivators
    {
        get { return ModelsContainer.EntityActivatorsValues.ToArray(); }
        set
        {
            ModelsContainer.EntityActivatorsValues = value.ToList();
            entityActivators = value;
        }
    }

    [Obsolete("Only temproray for adding data to skillData. Do not use this you little...!")]
    public InGameSettings[] inGameSettings;

    public InGameSettings[] InGameSettings
    {
        // If the container has no settings list, this returns a one-element array holding null
        // rather than throwing.
        get { return ModelsContainer.InGameSettings == null ? new InGameSettings[1] : ModelsContainer.InGameSettings.ToArray(); }
        set
        {
            ModelsContainer.InGameSettings = value.ToList();
            inGameSettings = value;
        }
    }

    public List<HUDPreset> HudPresets
    {
        // Returns a new empty list when the container has none; that empty list is not stored
        // back.
        get { return ModelsContainer.HUDPresets ?? new List<HUDPreset>(); }
        set { ModelsContainer.HUDPresets = value; }
    }

    public List<EquipmentItem> OutGameInventoryItems
    {
        // Unlike OutGameHeroes, this getter has no null check, so callers such as the localization
        // loop receive null if the container holds no list.
        get { return ModelsContainer.OutGameItems; }
    }

    public List<Hero> OutGameHeroes
    {
        get
        {
            // Lazily creates and stores the list, so later calls return the same instance.
            if (ModelsContainer.OutGameHeroes == null)
                ModelsContainer.OutGameHeroes = new List<Hero>();

            return ModelsContainer.OutGameHeroes;
        }
        set { ModelsContainer.OutGameHeroes = value; }
    }

    public List<EquipmentItemModifier> OutGameEquipmentItemModifiers
    {
        get
        {
            if (ModelsContainer.OutGameEquipmentItemModifiers == null)
                ModelsContainer.OutGameEquipmentItemModifiers = new List<EquipmentItemModifier>();

            return ModelsContainer.OutGameEquipmentItemModifiers;
        }
    }

    public List<Item> Items
    {
        get { return ModelsContainer.InGameItems; }
        set { ModelsContainer.InGameItems = value; }
    }

    static List<Hero> _outGameHeroData = null;

    public static List<Hero> OutGameHeroData
    {
        // The getter always returns a new empty list and does not read _outGameHeroData; only the
        // setter touches the field.
        get { return new List<Hero>(); }
        set { _outGameHeroData = value; }
    }

    private readonly List<BaseItem> allItems = new List<BaseItem>();

    /// <summary>
    /// Holds the last downloaded or exported text, exposed through ImportedInitText; local file
    /// loads leave it unchanged.
    /// </summary>
    private string importedInitText = string.Empty;

    /// <summary>
    /// A relative path, so LoadDataFromJson resolves it against the process working directory.
    /// </summary>
    public static string InitDataJsonFileName = "initData.json.xml";

    /// <summary>
    /// Static, so once any instance has loaded data, a later instance's Start skips loading. It is
    /// set even when parsing throws.
    /// </summary>
    static bool dataLoaded = false;

    private void Start()
    {
        // Creates the container before any load path or property getter can dereference it. This
        // also covers a retry started from the error popup.
        if (ModelsContainer == null)
        {
            ModelsContainer = new ModelsContainer();
        }

        if (!dataLoaded)
            StartCoroutine(LoadData());
    }

    private IEnumerator LoadData()
    {
        // Polls once per frame until localization is ready, because loaded data may be localized
        // right afterward.
        while (!LanguageManager.IsLanguageFileLoaded)
            yield return new WaitForEndOfFrame();

        switch (LoadInitType)
        {
            case LoadInitDataType.LocalJson:
                LoadDataFromJson();
                break;
            case LoadInitDataType.JsonWWW:
                DownloadDataFromWWW(LoadInitDataType.JsonWWW);
                break;
        }
    }

    private void LoadHeroLocalizationData()
    {
        foreach (var hero in Heroes)
            LanguageManager.LocalizeHeroInitValues(hero);
    }

    /// <summary>
    /// Downloads content from the provided URL
    /// </summary>
    /// <param name="loadDataType">Specifies deserialization type version</param>
    /// <param name="catchFileDownloadFun">A callback function that gets invoked after the file is downloaded. (Optional)</param>
    public void DownloadDataFromWWW(LoadInitDataType loadDataType, FileDownloader.OnFileDownload catchFileDownloadFun = null)
    {
        // Offline mode with cached data skips the network. An empty cached string logs an error
        // and returns without loading, so dataLoaded stays false.
        if (NetworkManager.isOfflineMode && Assets._Others.Tools.GalmetecPrefs.HasKey("init_data"))
        {
            string data = Assets._Others.Tools.GalmetecPrefs.GetString("init_data");
            if (data.IsEmptyOrNull())
            {
                Debug.LogError("Error retrieving XML init data FROM PREFS!");
                return;
            }
            LoadDataModelsContainer(data, true, LoadInitDataType.JsonWWW);
            RefreshJsonData();

            if (PersistentSingleton<LanguageManager>.instance.LoadLanguages)
                LoadLocalizationData();
            return;
        }

        // Builds the file name. For example, with Stage STABLE and WorkingVersion "5", the URL
        // ends in "_initData/stable/initData_5.json.xml". DEV uses no subdirectory and asks for
        // the latest version at WorkingTime.
        var version = string.Empty;
        string stableDir = string.Empty; // The subdirectory under _initData/ where stable initData resides:
        switch (UpdateManager.instance.Stage)
        {
            case Stage.DEV:
                var okVersion = InitDataVersionManager.GetLatestVersion(UpdateManager.instance.WorkingTime);
                version = okVersion.ToString();
                break;
            case Stage.STABLE:
                stableDir = "stable/";
                version = UpdateManager.instance.WorkingVersion;
                break;
            case Stage.PRODUCTION:
                stableDir = "stable/";
                version = UpdateManager.instance.WorkingVersion;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // These branch names override the stage. The version becomes empty, giving
        // "_initData/SubmissionIOSv2/initData_.json.xml".
        if (UpdateManager.instance.WorkingBranch == "SubmissionIOSv2" || UpdateManager.instance.WorkingBranch == "SubmissionIOSv3" || UpdateManager.instance.WorkingBranch == "AndroidSub" || UpdateManager.instance.WorkingBranch == "RegionSelect")
        {
            stableDir = "SubmissionIOSv2/";
            version = string.Empty;
        }

        Debug.Log("InitData version: " + version);

        switch (loadDataType)
        {
            case LoadInitDataType.JsonWWW:
                string url = UpdateManager.baseDataUrl + UpdateManager.DataDir + "_initData/" + stableDir + "initData_" + version + ".json.xml";
                // The optional callback replaces OnDataDownload entirely. A caller that passes one
                // must load the data itself.
                Singleton<FileDownloader>.instance.DownloadFile(url, catchFileDownloadFun == null ? OnDataDownload : catchFileDownloadFun, 3);
                break;
        }
    }

    public void LoadDataFromJson()
    {
        // A missing file returns silently, leaving dataLoaded false and the container as it was.
        if (!File.Exists(InitDataJsonFileName))
            return;

        var data = string.Empty;

        var streamReader = new StreamReader(InitDataJsonFileName);
        data = streamReader.ReadToEnd();
        LoadDataModelsContainer(data, true, LoadInitDataType.LocalJson);

        RefreshJsonData();
    }

    /// <summary>
    /// Writes each container value back through its property, which refreshes the mirrored public
    /// fields. Each list the container holds must be non-null, because ToArray on a null list
    /// throws.
    /// </summary>
    private void RefreshJsonData()
    {
        Skills = ModelsContainer.SkillsData.ToArray();
        Heroes = ModelsContainer.HeroesInitValues.ToArray();
        BaseBuilding = ModelsContainer.BaseBuildingValues;
        CommanderEast = ModelsContainer.CommanderEastValues;
        CommanderWest = ModelsContainer.CommanderWestValues;
        HealingTower = ModelsContainer.HealingTowerValues;
        ConquestPoint = ModelsContainer.ConquestPointValues;
        Towers = ModelsContainer.TowersValues.ToArray();
        Siege = ModelsContainer.SiegeValues;
        Vendor = ModelsContainer.VendorValues;
        Chest = ModelsContainer.ChestValues;
        MinionRange = ModelsContainer.MinionRangeValues;
        MinionMelee = ModelsContainer.MinionMeleeValues;
        Spawns = ModelsContainer.SpawnsValues.ToArray();
        Monsters = ModelsContainer.MonstersValues.ToArray();
        EntityActivators = ModelsContainer.EntityActivatorsValues.ToArray();
        InGameSettings = ModelsContainer.InGameSettings.ToArray();
        HudPresets = ModelsContainer.HUDPresets;
    }

    /// <summary>
    /// The parser instance is not kept. Afterward, items without a DefId are removed from the
    /// container's out-game items. Any exception is only logged, and loading is still marked done.
    /// </summary>
    private void LoadDataModelsContainer(string data, bool b, LoadInitDataType loadDataType)
    {
        try
        {
            var dataParser = new XMLDataParser(data, loadDataType);
            if (ModelsContainer != null)
            {
                if (ModelsContainer.OutGameItems != null)
                    ClearOutGameItemsWithNoId(ModelsContainer.OutGameItems);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        dataLoaded = true;
    }

    private void ClearOutGameItemsWithNoId(List<EquipmentItem> outGameItems)
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited. With three
        // items, removing index 1 still leaves index 0 to check.
        for (var i = outGameItems.Count - 1; i >= 0; i--)
            if (outGameItems[i].DefId.IsEmptyOrNull())
                outGameItems.RemoveAt(i);
    }

    private void OnDataDownload(string url, WWW www)
    {
        // A failed request leaves result null, so the debug print below is skipped on error.
        string result = www.error == null ? www.text : null;
        Debug.Log("Data downloaded: " + url);
        if(printInitData && result != null)
            Debug.LogWarning(result.Replace(" ", string.Empty).Replace("\n", string.Empty));
        // On a network error the method falls back to the previously cached download. With no
        // cache it shows a critical popup whose button calls Start again, and the method returns
        // without loading anything.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (Assets._Others.Tools.GalmetecPrefs.HasKey("init_data"))
            {
                result = Assets._Others.Tools.GalmetecPrefs.GetString("init_data");
            }
            else
            {
                _GUI._Daikon.Popup.UIPopup.instance.Show(_GUI._Daikon.Popup.UIPopup.PopupType.CRITICAL_SERVER_ERROR, new[] { new _GUI._Daikon.Popup.UIDialog.OnButtonClick(Start) }, false, false);
                return;
            }
        }
        else
        {
            // Only a successful download refreshes the encrypted cache that the offline and error
            // paths read.
            Assets._Others.Tools.GalmetecPrefs.SetString("init_data", result, ContainerType.FileEncrypted);
            Assets._Others.Tools.GalmetecPrefs.Save();
        }

        importedInitText = result;
        LoadDataModelsContainer(result, true, LoadInitDataType.JsonWWW);
        RefreshJsonData();

        if (PersistentSingleton<LanguageManager>.instance.LoadLanguages)
            LoadLocalizationData();
    }

    /// <summary>
    /// Localizes heroes, in-game items, out-game items and modifiers in that order. It clears the
    /// language manager's localization data only after all four have used it.
    /// </summary>
    public void LoadLocalizationData()
    {
        LoadHeroLocalizationData();
        LoadItemLocalizationData();
        LoadOutGameItemLocalizationData();
        LoadModifiersLocalizationData();
        PersistentSingleton<LanguageManager>.instance.ClearLocalizationData();
    }

    private void LoadOutGameItemLocalizationData()
    {
        foreach (var outGameItem in OutGameInventoryItems)
            LanguageManager.LocalizeOutGameItem(outGameItem);
    }

    private void LoadItemLocalizationData()
    {
        foreach (var inGameItem in Items)
            LanguageManager.LocalizeInGameItem(inGameItem);
    }

    private void LoadModifiersLocalizationData()
    {
        foreach (var itemModifier in OutGameEquipmentItemModifiers)
            LanguageManager.LocalizeItemsModifiers(itemModifier);
    }

    public void ExportInit()
    {
        // Uploads into "_initData/" named by WorkingTime and then records a new version. That is
        // the naming the DEV download path looks up by time.
        var text = XMLDataParser.ExportAllInitDataToModelsContainer();
        importedInitText = text;

        Singleton<FileUploader>.instance.UploadFileFromString(text, UpdateManager.DataDir + "_initData/", "initData_" + UpdateManager.instance.WorkingTime + ".json.xml");
        UpdateManager.instance.AddInitDataVersion();
    }

    public void ExportInitForStable()
    {
        // Uses a different exporter from ExportInit and writes into "_initData/stable/" under
        // LatestStableVersion. That matches where the STABLE and PRODUCTION download paths look.
        var text = XMLDataParser.ExportAllInitData();
        importedInitText = text;

        Singleton<FileUploader>.instance.UploadFileFromString(text, UpdateManager.DataDir + "_initData/stable/", "initData_" + UpdateManager.instance.LatestStableVersion + ".json.xml");
    }

    public HeroInitValues[] GetAviableHeroes()
    {
        return Heroes;
    }

    public bool DataLoaded
    {
        get { return dataLoaded; }
    }

    /// <summary>
    /// Returns at most four skills, in slot order skill1 to skill4. Each slot takes the first skill
    /// whose name matches, and unmatched names are skipped. A null slot throws, because Equals is
    /// called on it.
    /// </summary>
    public List<SkillData> GetHeroSkills(HeroInitValues heroValues)
    {
        string[] skillsStrings =
        {
            heroValues.skill1,
            heroValues.skill2,
            heroValues.skill3,
            heroValues.skill4
        };

        var heroSkills = new List<SkillData>();
        for (var i = 0; i < skillsStrings.Length; i++)
            for (var j = 0; j < Skills.Length; j++)
            {
                if (skillsStrings[i].Equals(Skills[j].skillName))
                {
                    heroSkills.Add(Skills[j]);
                    break;
                }
            }

        return heroSkills;
    }

    public SkillData GetSkillByName(string skillName)
    {
        // Returns null when no skill matches. A skill with a null skillName throws inside the
        // predicate.
        return Skills.FirstOrDefault(skillData => skillData.skillName.Equals(skillName));
    }

    public HeroInitValues GetHeroInitValuesByName(string heroName)
    {
        // Calls Equals on heroName, so a null name throws rather than returning null.
        return Heroes.FirstOrDefault(heroInitValuese => heroName.Equals(heroInitValuese.entityName));
    }

    public string DefaulHeroPotion
    {
        get { return "GreenHealingPotionNormal"; }
    }

    public IBaseItem GetRandomItem(int seed)
    {
        // The same seed always gives the same item for an unchanged Items list, so callers can
        // reproduce a pick.
        var rnd = new System.Random(seed);
        return Items[rnd.Next(0, Items.Count)];
    }

    public SkillData GetSkill(Id id)
    {
        return Skills.FirstOrDefault(skill => skill.skillName.Equals(id.Value));
    }

    public SkillData GetSkillById(Id passiveSkillsId)
    {
        return Skills.FirstOrDefault(skill => skill.skillName.Equals(passiveSkillsId.Value));
    }

    public SkillData GetSkillDataById(Id skillId)
    {
        // Unlike GetSkill and GetSkillById, this one returns null for a null id or null value
        // instead of matching against it.
        if (skillId == null || skillId.Value == null)
            return null;

        return Skills.FirstOrDefault(skillData => skillData.skillName.Equals(skillId.Value));
    }

    public IBaseItem GetItemById(Id id)
    {
        // Matching uses the == operator of Id.
        return Items.FirstOrDefault(item => item.Id == id);
    }

    public IBaseItem GetItemCopyById(Id id)
    {
        // Returns null when nothing is found or the item is not an Item; otherwise returns the
        // result of Item.ShallowCopy.
        return (GetItemById(id) as Item)?.ShallowCopy();
    }

    public List<Item> GetItems(ShopCategory shopCategory, ItemTier itemTier)
    {
        return Items.Where(item => (item.ShopCategory == shopCategory) && (item.ItemTier == itemTier)).ToList();
    }

    public float itemRarityStatsMultiplier = 1.5f;

    public void ExportInitToDB()
    {
        // Does nothing when the archive service is missing; the callback is then never called.
        if (ServiceManager.instance.JsonArchiveService != null)
        {
            ServiceManager.instance.UpdateInitDataToDB(XMLDataParser.ExportAllInitDataToModelsContainer(), OnJsonExportRecieve);
        }
    }

    private void OnJsonExportRecieve(object obj, AsyncTask task)
    {
        // A null result means the update failed. Otherwise the result is cast to bool, so any
        // other type would throw here.
        if (obj == null)
        {
            Debug.LogError("Error while updating json to db");
            return;
        }

        Debug.Log("Exported json to db: " + (bool)obj);
    }

    public string ImportedInitText
    {
        get { return importedInitText; }
    }
}
