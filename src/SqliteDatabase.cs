using System.IO;
using UnityEngine;

/// <summary>
/// The local save: a SQLite file under Application.persistentDataPath, built from
/// StreamingAssets/clicker.sql the first time. Each query opens the file, runs and closes it.
/// </summary>
public class SqliteDatabase
{
	private string connection_string;

	public SqliteDatabase(string db_name)
	{
		string path = Path.Combine(Application.persistentDataPath, db_name);
		connection_string = "Data Source=" + path;
		if (File.Exists(path))
		{
			return;
		}

		//初回はスキーマと初期データを作成
		Directory.CreateDirectory(Application.persistentDataPath);
		string sql = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "clicker.sql"));
		try
		{
			using (var connection = Open())
			using (var transaction = connection.BeginTransaction())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
				transaction.Commit();
			}
		}
		catch (Mono.Data.Sqlite.SqliteException e)
		{
			// A half-built file would be taken for a save next time.
			File.Delete(path);
			throw new SqliteException(e.Message);
		}
	}

	private Mono.Data.Sqlite.SqliteConnection Open()
	{
		var connection = new Mono.Data.Sqlite.SqliteConnection(connection_string);
		connection.Open();
		return connection;
	}

	/// <summary>
	/// Runs one statement and returns its rows (INT columns as int, text as string, NULL as null);
	/// a statement without rows gives an empty table.
	/// </summary>
	public DataTable ExecuteQuery(string query)
	{
		DataTable table = new DataTable();
		try
		{
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = query;
				using (var reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						table.Columns.Add(reader.GetName(i));
					}
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						for (int i = 0; i < values.Length; i++)
						{
							values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
						}
						table.AddRow(values);
					}
				}
			}
		}
		catch (Mono.Data.Sqlite.SqliteException e)
		{
			throw new SqliteException(e.Message + " (" + query + ")");
		}
		return table;
	}
}
