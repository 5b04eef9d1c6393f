// Stand-in for the SqliteDatabase/DataTable plug-in scripts: runs queries with Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class DataRow
{
	private Dictionary<string, object> cells = new Dictionary<string, object>();

	/// <summary>
	/// The cell of that column: int for INTEGER, string for TEXT, null for NULL or an unknown column.
	/// </summary>
	public object this[string column]
	{
		get
		{
			object value;
			cells.TryGetValue(column, out value);
			return value;
		}
		set { cells[column] = value; }
	}
}

public class DataTable
{
	public List<string> Columns = new List<string>();
	public List<DataRow> Rows = new List<DataRow>();
}

public class SqliteDatabase
{
	private string connectionString;

	/// <summary>
	/// Uses dbName in the persistent data folder, copied there from StreamingAssets the first time.
	/// </summary>
	public SqliteDatabase(string dbName)
	{
		string path = Path.Combine(Application.persistentDataPath, dbName);
		if (!File.Exists(path))
		{
			string source = Path.Combine(Application.dataPath, "StreamingAssets", dbName);
			if (File.Exists(source))
				File.Copy(source, path);
			else
				Debug.LogError("SqliteDatabase: no " + source + " to copy");
		}
		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = path;
		builder.Pooling = false;
		connectionString = builder.ToString();
	}

	public DataTable ExecuteQuery(string query)
	{
		DataTable table = new DataTable();
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i));
					while (reader.Read())
					{
						DataRow row = new DataRow();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							object value = reader.GetValue(i);
							if (value is System.DBNull)
								value = null;
							else if (value is long)
								value = (int)(long)value;
							row[table.Columns[i]] = value;
						}
						table.Rows.Add(row);
					}
				}
			}
		}
		return table;
	}

	/// <summary>
	/// Runs the statement, binding values to @p0, @p1, ... in order.
	/// </summary>
	public void ExecuteNonQuery(string query, params object[] values)
	{
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i]);
				command.ExecuteNonQuery();
			}
		}
	}
}
