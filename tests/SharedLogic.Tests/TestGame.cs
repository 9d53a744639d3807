using System;
using System.IO;
using DraviBex.SaveSystem;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityDI;
using Xunit;

// The container of UnityDI is shared by the whole program, so tests that register in it don't run
// beside others.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharedLogic.Tests
{
    /// <summary>
    /// The program's own joins, as the host makes them: the shipped tables loaded through
    /// DefinitionsUtils, a SharedLogicCore on a new profile, commands made with MakeCommand and run
    /// with ProcessCommand.
    /// </summary>
    internal static class TestGame
    {
        public static readonly DateTime Start = new DateTime(2026, 1, 5, 12, 0, 0);

        public static Definitions LoadDefs()
        {
            var data = new S.DefsData();
            foreach (var page in JObject.Parse(File.ReadAllText(Paths.Repo("data/defs.json"))).Properties())
            {
                data.PageName.Add(page.Name);
                data.Json.Add(page.Value.ToString(Formatting.None));
            }

            var defs = new Definitions();
            DefinitionsUtils.UpdateDefinitions(data, defs);
            return defs;
        }

        public static SharedLogicCore NewCore(string playerId = "player-1")
        {
            return new SharedLogicCore(new S.UserProfile { PlayerId = playerId }, LoadDefs());
        }

        public static T Run<T>(this SharedLogicCore core, object command, DateTime time)
        {
            return core.ProcessCommand<T>(SharedLogicCore.MakeCommand(command, time));
        }

        public static void Run(this SharedLogicCore core, object command, DateTime time)
        {
            core.ProcessCommand<object>(SharedLogicCore.MakeCommand(command, time));
        }

        /// <summary>
        /// Runs the body with a new temporary folder as the save folder, then puts back the save
        /// folder and the container and deletes the folder.
        /// </summary>
        public static void InSaveFolder(Action<string> body)
        {
            var folder = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));
            var previousFolder = StorageSettings.DefaultFolder;
            var previousContainer = ContainerHolder.Container;
            try
            {
                StorageSettings.DefaultFolder = folder;
                body(folder);
            }
            finally
            {
                ContainerHolder.Container = previousContainer;
                StorageSettings.DefaultFolder = previousFolder;
                SqliteConnection.ClearAllPools();
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
