using System.Collections.Generic;
using System.IO;
using MessagePack;
using Microsoft.Data.Sqlite;
using UnityDI;

namespace DraviBex.SaveSystem.SQLiteStorage
{
	/// <summary>
	/// The store in one SQLite database file: the profile as one MessagePack blob, the commands as
	/// MessagePack blobs numbered by an autoincrement serial, and a key/value table of strings.
	/// </summary>
	public class Storage : IStorage
	{
		private readonly SqliteConnection _connection;

		// Open between BeginTransaction and Commit; every command runs in it while it is open.
		private SqliteTransaction _transaction;

		/// <summary>Opens the database file at path, creating it and its tables if missing.</summary>
		public Storage(string path)
		{
			var connectionString = new SqliteConnectionStringBuilder
			{
				DataSource = path,
				Mode = SqliteOpenMode.ReadWriteCreate
			}.ToString();

			_connection = new SqliteConnection(connectionString);
			_connection.Open();

			using (var command = CreateCommand(
				"CREATE TABLE IF NOT EXISTS profile (id INTEGER PRIMARY KEY, data BLOB NOT NULL);" +
				"CREATE TABLE IF NOT EXISTS commands (serial INTEGER PRIMARY KEY AUTOINCREMENT, data BLOB NOT NULL);" +
				"CREATE TABLE IF NOT EXISTS strings (key TEXT PRIMARY KEY, value TEXT NOT NULL);"))
			{
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Registers a Storage on storage.db in <see cref="StorageSettings.DefaultFolder"/> as IStorage,
		/// creating the folder if needed, unless an IStorage is already registered.
		/// </summary>
		public static void TryRegisterDefaultSqLiteStorage()
		{
			if (ContainerHolder.Container.Resolve<IStorage>(null) != null)
			{
				return;
			}

			Directory.CreateDirectory(StorageSettings.DefaultFolder);
			var storage = new Storage(Path.Combine(StorageSettings.DefaultFolder, "storage.db"));
			ContainerHolder.Container.RegisterInstance<IStorage>(storage);
		}

		public bool IsStorageEmpty
		{
			get
			{
				using (var command = CreateCommand(
					"SELECT NOT EXISTS (SELECT 1 FROM profile) AND NOT EXISTS (SELECT 1 FROM commands) AND NOT EXISTS (SELECT 1 FROM strings)"))
				{
					return (long)command.ExecuteScalar() != 0;
				}
			}
		}

		public void BeginTransaction()
		{
			_transaction = _connection.BeginTransaction();
		}

		public void Commit()
		{
			_transaction.Commit();
			_transaction.Dispose();
			_transaction = null;
		}

		/// <summary>The saved profile, or null when none is saved; setting null removes it.</summary>
		public S.UserProfile UserProfile
		{
			get
			{
				using (var command = CreateCommand("SELECT data FROM profile WHERE id = 1"))
				{
					var data = (byte[])command.ExecuteScalar();
					return data == null ? null : MessagePackSerializer.Deserialize<S.UserProfile>(data);
				}
			}
			set
			{
				if (value == null)
				{
					using (var command = CreateCommand("DELETE FROM profile"))
					{
						command.ExecuteNonQuery();
					}
					return;
				}

				using (var command = CreateCommand("INSERT OR REPLACE INTO profile (id, data) VALUES (1, $data)"))
				{
					command.Parameters.AddWithValue("$data", MessagePackSerializer.Serialize(value));
					command.ExecuteNonQuery();
				}
			}
		}

		public void AddCommand(S.CommandContainer command)
		{
			using (var sql = CreateCommand("INSERT INTO commands (data) VALUES ($data)"))
			{
				sql.Parameters.AddWithValue("$data", MessagePackSerializer.Serialize(command));
				sql.ExecuteNonQuery();
			}
		}

		public List<S.CommandContainer> GetCommands(long first, long last)
		{
			var commands = new List<S.CommandContainer>();
			using (var sql = CreateCommand("SELECT data FROM commands WHERE serial >= $first AND serial <= $last ORDER BY serial"))
			{
				sql.Parameters.AddWithValue("$first", first);
				sql.Parameters.AddWithValue("$last", last);
				using (var reader = sql.ExecuteReader())
				{
					while (reader.Read())
					{
						commands.Add(MessagePackSerializer.Deserialize<S.CommandContainer>((byte[])reader[0]));
					}
				}
			}
			return commands;
		}

		public long FirstCommandSerial
		{
			get
			{
				using (var command = CreateCommand("SELECT COALESCE(MIN(serial), 1) FROM commands"))
				{
					return (long)command.ExecuteScalar();
				}
			}
		}

		public long LastCommandSerial
		{
			get
			{
				using (var command = CreateCommand("SELECT COALESCE(MAX(serial), 0) FROM commands"))
				{
					return (long)command.ExecuteScalar();
				}
			}
		}

		public void SetString(string key, string value)
		{
			using (var command = CreateCommand("INSERT OR REPLACE INTO strings (key, value) VALUES ($key, $value)"))
			{
				command.Parameters.AddWithValue("$key", key);
				command.Parameters.AddWithValue("$value", value);
				command.ExecuteNonQuery();
			}
		}

		public string GetString(string key, string defaultValue)
		{
			using (var command = CreateCommand("SELECT value FROM strings WHERE key = $key"))
			{
				command.Parameters.AddWithValue("$key", key);
				return (string)command.ExecuteScalar() ?? defaultValue;
			}
		}

		private SqliteCommand CreateCommand(string sql)
		{
			var command = _connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = _transaction;
			return command;
		}
	}
}
