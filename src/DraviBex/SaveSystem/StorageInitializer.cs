/*
 * Copies saved data from the file-system store into the IStorage resolved from the container. It
 * first registers the default SQLite storage. It copies only when the new store is empty and the
 * legacy store is not. The user profile, commands and player id are copied in that order inside
 * one transaction, which is committed at the end.
 */
using System;
using DraviBex.SaveSystem.FileSystemStorage;
using DraviBex.ServerLogClient;
using UnityDI;

namespace DraviBex.SaveSystem
{
	public static class StorageInitializer
	{
		public static void TryInitStorage()
		{
			SQLiteStorage.Storage.TryRegisterDefaultSqLiteStorage();

			var newStorage = ContainerHolder.Container.Resolve<IStorage>(null);

			var legacyStorage = FileSystemStorage.Storage.MakeDefaultStorage();

			// Both checks matter: an empty legacy store has nothing to copy, and a new store that
			// already holds data is never overwritten.
			if (newStorage.IsStorageEmpty && !legacyStorage.IsStorageEmpty)
			{
				// All three copies are committed together by the Commit call below.
				newStorage.BeginTransaction();

				MigrateUserProfile(legacyStorage, newStorage);

				MigrateCommands(legacyStorage, newStorage);

				MigratePlayerId(legacyStorage, newStorage);

				newStorage.Commit();

				ServerLog.LogInfo("SaveSystem", "Migration from FileSystemStorage to SQLiteStorage completed");
			}
		}

		private static void MigratePlayerId(FileSystemStorage.Storage legacyStorage, IStorage sqLiteStorage)
		{
			// A missing legacy id reads as String.Empty, which is still written.
			sqLiteStorage.SetString("PlayerId", legacyStorage.GetString("PlayerId", String.Empty));
		}

		private static void MigrateCommands(FileSystemStorage.Storage legacyStorage, IStorage sqLiteStorage)
		{
			// Fetches the whole serial range, first to last; adding in list order keeps the
			// command sequence.
			var commands = legacyStorage.GetCommands(legacyStorage.FirstCommandSerial, legacyStorage.LastCommandSerial);

			for (int i = 0; i < commands.Count; i++)
			{
				sqLiteStorage.AddCommand(commands[i]);
			}
		}

		private static void MigrateUserProfile(FileSystemStorage.Storage legacyStorage, IStorage sqLiteStorage)
		{
			sqLiteStorage.UserProfile = legacyStorage.UserProfile;
		}
	}
}
