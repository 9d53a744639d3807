/*
 * Loads the tuning tables and the save store, then feeds each command line of standard input to
 * SharedLogicCore and finally writes the profile back. The definitions file is split into named
 * pages that DefinitionsUtils fills a Definitions object from. The store supplies a persistent
 * player id, which is created once and then reused, and the profile, which starts fresh when none
 * is saved. Each command that is processed is appended to the store. At the end, every module
 * state is printed as JSON.
 */
using System;
using System.Globalization;
using System.IO;
using Billing;
using DraviBex.SaveSystem;
using DraviBex.ServerClientUtils;
using DraviBex.ServerShared;
using DraviBex.SharedLogic;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityDI;

namespace Host
{
    /// <summary>
    /// Does the game client's part: loads the tuning tables and the saved profile, then runs the
    /// command lines of standard input through SharedLogicCore, and saves the profile at the end.
    /// Usage: Host &lt;defs.json&gt; &lt;save folder&gt;; each line: [&lt;ISO time&gt;] &lt;CommandClass&gt; [&lt;JSON of its fields&gt;].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A wrong argument count exits with code 2 before anything is read or created.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Host <defs.json> <save folder>");
                return 2;
            }

            var defs = LoadDefinitions(args[0]);

            // This is set first because the default stores are placed under DefaultFolder.
            StorageSettings.DefaultFolder = Path.GetFullPath(args[1]);
            StorageInitializer.TryInitStorage();
            var storage = ContainerHolder.Container.Resolve<IStorage>(null);

            // An empty result means no id was saved yet. A new GUID is stored so that later runs
            // reuse the same id.
            var playerId = storage.GetString(PlayerPrefKeys.PlayerIdKey, string.Empty);
            if (string.IsNullOrEmpty(playerId))
            {
                playerId = Guid.NewGuid().ToString();
                storage.SetString(PlayerPrefKeys.PlayerIdKey, playerId);
            }

            // The core is given this same profile object, and it is the one saved at the end.
            var profile = storage.UserProfile ?? new S.UserProfile { PlayerId = playerId };

            // The stores' stand-in: it answers unpaid for every receipt.
            ContainerHolder.Container.RegisterInstance<IReceiptValidator>(new StoreReceiptValidator());

            var core = new SharedLogicCore(profile, defs);

            string line;
            // Reading stops at end of input. Blank lines are skipped, and other lines are trimmed
            // before parsing.
            while ((line = Console.ReadLine()) != null)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    RunLine(core, storage, line.Trim());
                }
            }

            // The profile is written back only once all input is consumed.
            storage.UserProfile = profile;
            foreach (var moduleState in profile.ModuleStates)
            {
                Console.WriteLine(moduleState.Key + " " + MessagePackSerializer.ConvertToJson(moduleState.Value));
            }

            return 0;
        }

        private static Definitions LoadDefinitions(string path)
        {
            var data = new S.DefsData();
            // Each top-level property of the JSON is one page. Its name and compact JSON go into
            // two parallel lists at the same index.
            foreach (var page in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                data.PageName.Add(page.Name);
                data.Json.Add(page.Value.ToString(Formatting.None));
            }

            var defs = new Definitions();
            DefinitionsUtils.UpdateDefinitions(data, defs);
            return defs;
        }

        private static void RunLine(SharedLogicCore core, IStorage storage, string line)
        {
            // The time defaults to now in UTC. A leading token that parses as a time replaces it.
            var time = DateTime.UtcNow;
            var parts = line.Split(new[] { ' ' }, 2);
            DateTime given;
            // The digit test stops a command name from being tried as a date. RoundtripKind keeps
            // the zone of an ISO time, so a Z suffix stays UTC.
            if (char.IsDigit(parts[0][0]) && DateTime.TryParse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out given))
            {
                time = given;
                // The remainder is split again into name and JSON. A line holding only a time
                // leaves an empty name, and that fails as an unknown command.
                parts = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, 2) : new[] { string.Empty };
            }

            var name = parts[0];
            try
            {
                // Command classes live in the core's assembly under namespace S, so
                // "PromoModule_UsePromo" resolves to S.PromoModule_UsePromo.
                var type = typeof(SharedLogicCore).Assembly.GetType("S." + name);
                if (type == null)
                {
                    throw new Exception("unknown command");
                }

                // With no JSON after the name, "{}" is used, so every field keeps its default.
                var command = JsonConvert.DeserializeObject(parts.Length > 1 ? parts[1] : "{}", type);
                var container = SharedLogicCore.MakeCommand(command, time);
                var result = core.ProcessCommand<object>(container);
                // The command is stored only after it is processed without throwing. A failure
                // prints a message, and the loop goes on to the next line.
                storage.AddCommand(container);
                Console.WriteLine(name + " -> " + JsonConvert.SerializeObject(result));
            }
            catch (Exception e)
            {
                Console.WriteLine(name + " failed: " + e.Message);
            }
        }
    }
}
