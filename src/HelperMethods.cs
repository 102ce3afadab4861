/*
 * Static helpers that FormRun calls: checks the chosen folder, lists its new or changed files,
 * uploads them to the handhistory table and stores the stream delay, in the database that the
 * HandHistoryDb connection string of App.config names.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace PokerStarsBotClientv2
{
	public static class HelperMethods
	{
		internal static string ConnectionString
		{
			get { return ConfigurationManager.ConnectionStrings["HandHistoryDb"].ConnectionString; }
		}

		/// <summary>
		/// True when the box names an existing folder; false for an empty box or any other path.
		/// </summary>
		public static bool is_valid_run_dir(TextBox text_box)
		{
			return Directory.Exists(text_box.Text);
		}

		/// <summary>
		/// Adds to upload_list each file directly in the folder that the dictionary doesn't hold, or
		/// whose LastWriteTime differs from the one it holds, and records that LastWriteTime.
		/// </summary>
		public static void DirectoryListing(string directory, Dictionary<string, DateTime> dictionary, List<FileInfo> upload_list)
		{
			foreach (FileInfo file in new DirectoryInfo(directory).GetFiles())
			{
				DateTime last_write_time;
				if (!dictionary.TryGetValue(file.FullName, out last_write_time) || last_write_time != file.LastWriteTime)
				{
					dictionary[file.FullName] = file.LastWriteTime;
					upload_list.Add(file);
				}
			}
		}

		/// <summary>
		/// Writes each listed file's name and text to the handhistory table, one row per file name,
		/// then empties the list.
		/// </summary>
		public static void UploadFiles(List<FileInfo> upload_list)
		{
			if (upload_list.Count == 0)
			{
				return;
			}
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				foreach (FileInfo file in upload_list)
				{
					MySqlCommand command = new MySqlCommand("REPLACE INTO handhistory (filename, content) VALUES (@filename, @content)", connection);
					command.Parameters.AddWithValue("@filename", file.Name);
					command.Parameters.AddWithValue("@content", File.ReadAllText(file.FullName));
					command.ExecuteNonQuery();
					Console.WriteLine("Uploaded " + file.Name);
				}
			}
			upload_list.Clear();
		}

		/// <summary>
		/// Stores the stream delay in seconds as the one row of the streamdelay table.
		/// </summary>
		public static void SQLStreamDelay(decimal seconds)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString))
			{
				connection.Open();
				MySqlCommand command = new MySqlCommand("REPLACE INTO streamdelay (id, seconds) VALUES (1, @seconds)", connection);
				command.Parameters.AddWithValue("@seconds", seconds);
				command.ExecuteNonQuery();
				Console.WriteLine("Stream delay set to " + seconds);
			}
		}
	}
}
