using System;
using System.Collections.Generic;

namespace DraviBex.SaveSystem
{
	/// <summary>
	/// A save store: the player's profile, the commands applied to it in order, and named strings.
	/// </summary>
	public interface IStorage
	{
		/// <summary>True when the store holds no profile, no command and no string.</summary>
		bool IsStorageEmpty { get; }

		/// <summary>Starts a transaction that the calls up to <see cref="Commit"/> belong to.</summary>
		void BeginTransaction();

		/// <summary>Saves every change made since <see cref="BeginTransaction"/> together.</summary>
		void Commit();

		/// <summary>The saved profile, or null when none is saved.</summary>
		S.UserProfile UserProfile { get; set; }

		/// <summary>Stores the command under the next serial: 1, 2, 3... in the order added.</summary>
		void AddCommand(S.CommandContainer command);

		/// <summary>The stored commands whose serials lie from first to last, both included, in serial order.</summary>
		List<S.CommandContainer> GetCommands(long first, long last);

		/// <summary>The serial of the first stored command; 1 when the store has none.</summary>
		long FirstCommandSerial { get; }

		/// <summary>The serial of the last stored command; 0 when the store has none.</summary>
		long LastCommandSerial { get; }

		void SetString(string key, string value);

		/// <summary>The string stored under the key, or defaultValue when the key is missing.</summary>
		string GetString(string key, string defaultValue);
	}

	/// <summary>
	/// Where the default stores live.
	/// </summary>
	public static class StorageSettings
	{
		/// <summary>
		/// The folder that holds both default stores; the host program sets it to its save folder.
		/// Starts as the current directory.
		/// </summary>
		public static string DefaultFolder { get; set; } = Environment.CurrentDirectory;
	}
}
