using System.Collections.Generic;
using System.IO;
using MessagePack;

namespace DraviBex.SaveSystem.FileSystemStorage
{
	/// <summary>
	/// The legacy store, as files in one folder: profile.bin holds the profile, commands/&lt;serial&gt;.bin
	/// each command and prefs/&lt;key&gt;.txt each string. A folder that does not exist reads as an empty
	/// store; writing creates what it needs.
	/// </summary>
	public class Storage : IStorage
	{
		private readonly string _profilePath;
		private readonly string _commandsFolder;
		private readonly string _prefsFolder;

		public Storage(string folder)
		{
			_profilePath = Path.Combine(folder, "profile.bin");
			_commandsFolder = Path.Combine(folder, "commands");
			_prefsFolder = Path.Combine(folder, "prefs");
		}

		/// <summary>A store in <see cref="StorageSettings.DefaultFolder"/>.</summary>
		public static Storage MakeDefaultStorage()
		{
			return new Storage(StorageSettings.DefaultFolder);
		}

		/// <summary>True when there is no profile file, no command file and no string file.</summary>
		public bool IsStorageEmpty
		{
			get
			{
				return !File.Exists(_profilePath) && ReadSerials().Count == 0
					&& !(Directory.Exists(_prefsFolder) && Directory.GetFiles(_prefsFolder, "*.txt").Length > 0);
			}
		}

		/// <summary>Does nothing: each write is its own file.</summary>
		public void BeginTransaction()
		{
		}

		/// <summary>Does nothing: each write is its own file.</summary>
		public void Commit()
		{
		}

		/// <summary>The saved profile, or null when none is saved; setting null removes it.</summary>
		public S.UserProfile UserProfile
		{
			get
			{
				return File.Exists(_profilePath)
					? MessagePackSerializer.Deserialize<S.UserProfile>(File.ReadAllBytes(_profilePath))
					: null;
			}
			set
			{
				if (value == null)
				{
					if (File.Exists(_profilePath))
					{
						File.Delete(_profilePath);
					}
					return;
				}

				Directory.CreateDirectory(Path.GetDirectoryName(_profilePath));
				File.WriteAllBytes(_profilePath, MessagePackSerializer.Serialize(value));
			}
		}

		public void AddCommand(S.CommandContainer command)
		{
			Directory.CreateDirectory(_commandsFolder);
			File.WriteAllBytes(CommandPath(LastCommandSerial + 1), MessagePackSerializer.Serialize(command));
		}

		public List<S.CommandContainer> GetCommands(long first, long last)
		{
			var commands = new List<S.CommandContainer>();
			foreach (var serial in ReadSerials())
			{
				if (serial >= first && serial <= last)
				{
					commands.Add(MessagePackSerializer.Deserialize<S.CommandContainer>(File.ReadAllBytes(CommandPath(serial))));
				}
			}
			return commands;
		}

		public long FirstCommandSerial
		{
			get
			{
				var serials = ReadSerials();
				return serials.Count == 0 ? 1 : serials[0];
			}
		}

		public long LastCommandSerial
		{
			get
			{
				var serials = ReadSerials();
				return serials.Count == 0 ? 0 : serials[serials.Count - 1];
			}
		}

		public void SetString(string key, string value)
		{
			Directory.CreateDirectory(_prefsFolder);
			File.WriteAllText(PrefPath(key), value);
		}

		public string GetString(string key, string defaultValue)
		{
			var path = PrefPath(key);
			return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
		}

		// The serials of the command files, in ascending order; empty when the folder is missing.
		private List<long> ReadSerials()
		{
			var serials = new List<long>();
			if (Directory.Exists(_commandsFolder))
			{
				foreach (var file in Directory.GetFiles(_commandsFolder, "*.bin"))
				{
					serials.Add(long.Parse(Path.GetFileNameWithoutExtension(file)));
				}
			}
			serials.Sort();
			return serials;
		}

		private string CommandPath(long serial)
		{
			return Path.Combine(_commandsFolder, serial + ".bin");
		}

		private string PrefPath(string key)
		{
			return Path.Combine(_prefsFolder, key + ".txt");
		}
	}
}
