// Stand-in for the game's backend server: its catalogue (starting heroes, the rotation pool, the
// price list, the item kinds it hands out and the redeem codes it accepts), read from a JSON data file, by default
// data/gameserver/catalogue.json beside Program.sln (or the file the environment variable
// PROGRAM_GAMESERVER_CATALOGUE names).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GameServer
{
    public class Catalogue
    {
        public List<string> StartingHeroes = new List<string>();
        public List<string> RotationPool = new List<string>();
        public int RotationSize = 3;
        public List<ProductDefinition> Products = new List<ProductDefinition>();
        public List<ItemDefinition> ItemDefinitions = new List<ItemDefinition>();
        public List<RedeemCode> RedeemCodes = new List<RedeemCode>();
    }

    public partial class BackendServer
    {
        /// <summary>The default server: a new one holding the catalogue file's entries, when the file is there.</summary>
        /// <summary>
        /// The server of this run, or null when the setting PROGRAM_GAMESERVER is "down": then the
        /// backend cannot be reached.
        /// </summary>
        static BackendServer CreateDefault()
        {
            if (Environment.GetEnvironmentVariable("PROGRAM_GAMESERVER") == "down")
                return null;
            var server = new BackendServer();
            string path = CatalogueFile;
            if (path != null && File.Exists(path))
                server.LoadCatalogue(File.ReadAllText(path));
            return server;
        }

        public static string CatalogueFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("PROGRAM_GAMESERVER_CATALOGUE");
                if (!string.IsNullOrEmpty(file))
                    return file;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        if (File.Exists(Path.Combine(dir.FullName, "Program.sln")))
                            return Path.Combine(dir.FullName, "data", "gameserver", "catalogue.json");
                    }
                }
                return null;
            }
        }

        /// <summary>Adds the catalogue's heroes, products, item kinds and redeem codes to what the server holds.</summary>
        public void LoadCatalogue(string json)
        {
            Catalogue catalogue = JsonConvert.DeserializeObject<Catalogue>(json) ?? new Catalogue();
            lock (sync)
            {
                StartingHeroes.AddRange(catalogue.StartingHeroes);
                RotationPool.AddRange(catalogue.RotationPool);
                RotationSize = catalogue.RotationSize;
            }
            foreach (var product in catalogue.Products)
                AddProduct(product);
            foreach (var definition in catalogue.ItemDefinitions)
                AddItemDefinition(definition);
            foreach (var code in catalogue.RedeemCodes)
                AddRedeemCode(code);
        }
    }
}
