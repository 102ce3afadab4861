/*
 * The window's jobs, through FormRun as Program creates it, against the MariaDB that App.config
 * names; they need a display and the loaded schema. Settings are reset before each test.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using PokerStarsBotClientv2.Forms;
using PokerStarsBotClientv2.Properties;
using Xunit;

namespace PokerStarsBotClientv2.Tests
{
	/// <summary>
	/// Drives FormRun by setting its controls by name, as a user would, then checks the saved
	/// Settings and the handhistory and streamdelay tables through its own connection. The
	/// constructor resets Settings and makes a fresh temp folder before building the form, so each
	/// test starts from defaults, and Dispose closes the form and removes the folder and this
	/// test's rows. Run-loop tests start the worker through StartRun and poll with WaitFor, because
	/// uploads land from another thread some time after the toggle changes.
	/// </summary>
	public class FormRunTests : IDisposable
	{
		/// <summary>
		/// Names this test's folder and prefixes its file names, so its rows are its own.
		/// </summary>
		private readonly string id = Guid.NewGuid().ToString("N");

		/// <summary>
		/// Temp path plus id; Dispose deletes it recursively, taking the "sub" and "run" subfolders
		/// with it.
		/// </summary>
		private readonly string folder;

		private readonly FormRun form;

		public FormRunTests()
		{
			// Reset comes before the form is built so the form loads defaults, not values a
			// previous test saved.
			Settings.Default.Reset();
			folder = Path.Combine(Path.GetTempPath(), id);
			Directory.CreateDirectory(folder);
			form = new FormRun();
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.Delete(folder, true);
			// Only rows whose file name starts with id are removed, so rows of other tests are
			// left alone.
			Query("DELETE FROM handhistory WHERE filename LIKE @value", id + "%");
		}

		private static T Find<T>(FormRun form, string name) where T : Control
		{
			// Controls[name] searches only the form's direct children.
			return (T)form.Controls[name];
		}

		private static object Query(string sql, string value)
		{
			using (MySqlConnection connection = new MySqlConnection(HelperMethods.ConnectionString))
			{
				connection.Open();
				MySqlCommand command = new MySqlCommand(sql, connection);
				command.Parameters.AddWithValue("@value", value);
				// ExecuteScalar gives the first column of the first row, or null when no row
				// matches, which is how Uploaded reports a file that was never written.
				return command.ExecuteScalar();
			}
		}

		private static object Uploaded(string file_name)
		{
			return Query("SELECT content FROM handhistory WHERE filename = @value", file_name);
		}

		private static void WaitFor(Func<bool> condition)
		{
			// Polls at most 50 times, 200 ms apart, about ten seconds, then asserts once more so a
			// condition that never came true fails the test.
			for (int i = 0; i < 50 && !condition(); i++)
			{
				Thread.Sleep(200);
			}
			Assert.True(condition());
		}

		/// <summary>
		/// Switches Run on for the folder and returns the toggle.
		/// </summary>
		private MyCheckBox StartRun(string directory)
		{
			MyCheckBox toggle_run = Find<MyCheckBox>(form, "toggleRun");
			form.Controls["textBoxHH"].Text = directory;
			// The worker posts its end to the context it starts under; xunit's never delivers it
			// under Mono and then waits for it for ever, so the worker starts under none.
			SynchronizationContext.SetSynchronizationContext(null);
			toggle_run.Checked = true;
			return toggle_run;
		}

		[Fact]
		public void Start_ShowsEveryControl()
		{
			form.Show();
			foreach (string name in new[] { "labelSelectHH", "textBoxHH", "btnSelect", "labelRun", "toggleRun", "labelStreamDelay", "toggleDelay", "labelSeconds", "numericUpDownDelay" })
			{
				Assert.True(form.Controls[name].Visible, name);
			}
		}

		[Fact]
		public void DelayToggle_EnablesSecondsBoxAndSavesState()
		{
			Find<MyCheckBox>(form, "toggleDelay").Checked = true;
			// Reload rereads the stored values, so the assertion shows the toggle saved its state
			// and did not just set it in memory.
			Settings.Default.Reload();
			Assert.True(form.Controls["numericUpDownDelay"].Enabled);
			Assert.True(Settings.Default.DelayEnabled);

			Find<MyCheckBox>(form, "toggleDelay").Checked = false;
			Settings.Default.Reload();
			Assert.False(form.Controls["numericUpDownDelay"].Enabled);
			Assert.False(Settings.Default.DelayEnabled);
		}

		[Fact]
		public void SecondsValue_SavesEachChange()
		{
			Find<MyCheckBox>(form, "toggleDelay").Checked = true;
			foreach (decimal seconds in new[] { 5m, 7m })
			{
				Find<NumericUpDown>(form, "numericUpDownDelay").Value = seconds;
				Settings.Default.Reload();
				Assert.Equal(seconds, Settings.Default.DelaySeconds);
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Restore_ShowsSavedSettings(bool delay_enabled)
		{
			Settings.Default.HandhistoryDir = folder;
			Settings.Default.DelaySeconds = 12;
			Settings.Default.DelayEnabled = delay_enabled;
			// Saved and reloaded before the second form is built, so that form reads them back
			// from user.config.
			Settings.Default.Save();
			Settings.Default.Reload();

			using (FormRun restored = new FormRun())
			{
				Assert.Equal(folder, restored.Controls["textBoxHH"].Text);
				Assert.Equal(12, Find<NumericUpDown>(restored, "numericUpDownDelay").Value);
				Assert.Equal(delay_enabled, Find<MyCheckBox>(restored, "toggleDelay").Checked);
				Assert.Equal(delay_enabled, restored.Controls["numericUpDownDelay"].Enabled);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RunToggle_OnEmptyBoxOrFile_SpringsBackOff(bool file_in_box)
		{
			string file = Path.Combine(folder, "hand.txt");
			File.WriteAllText(file, "Hand #1");
			form.Controls["textBoxHH"].Text = file_in_box ? file : "";

			// Directory.Exists is false both for an empty string and for a file path, so both
			// cases must be refused.
			Find<MyCheckBox>(form, "toggleRun").Checked = true;

			Assert.False(Find<MyCheckBox>(form, "toggleRun").Checked);
			Assert.True(form.Controls["btnSelect"].Enabled);
		}

		[Fact]
		public void RunLoop_UploadsNewAndChangedFilesUntilSwitchedOff()
		{
			// Every name carries the id prefix, so Dispose's LIKE cleanup finds these rows.
			string a = id + "-a.txt", b = id + "-b.txt", late = id + "-late.txt", nested = id + "-nested.txt";
			File.WriteAllText(Path.Combine(folder, a), "Hand #1");
			File.WriteAllText(Path.Combine(folder, b), "Hand #2");
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			// This file sits in a subfolder, and GetFiles lists only the top folder, so it must
			// never be uploaded.
			File.WriteAllText(Path.Combine(folder, "sub", nested), "Hand #3");
			MyCheckBox toggle_run = StartRun(folder);
			Assert.False(form.Controls["btnSelect"].Enabled);
			Settings.Default.Reload();
			Assert.Equal(folder, Settings.Default.HandhistoryDir);
			WaitFor(() => "Hand #1".Equals(Uploaded(a)) && "Hand #2".Equals(Uploaded(b)));
			Assert.Null(Uploaded(nested));

			// b is unchanged, so it must not come back once its row is gone.
			Query("DELETE FROM handhistory WHERE filename = @value", b);
			File.WriteAllText(Path.Combine(folder, a), "Hand #1 changed");
			// Moving the time a minute ahead makes sure it differs from the recorded
			// LastWriteTime, which DirectoryListing compares with !=.
			File.SetLastWriteTime(Path.Combine(folder, a), DateTime.Now.AddMinutes(1));
			WaitFor(() => "Hand #1 changed".Equals(Uploaded(a)));
			// Leaves time for at least one more pass before checking that b was not uploaded
			// again.
			Thread.Sleep(1500);
			Assert.Null(Uploaded(b));

			toggle_run.Checked = false;
			Assert.True(form.Controls["btnSelect"].Enabled);
			// Lets any pass already under way finish, so the late file could only be uploaded by a
			// loop that failed to stop.
			Thread.Sleep(2500);
			File.WriteAllText(Path.Combine(folder, late), "Hand #4");
			Thread.Sleep(2500);
			Assert.Null(Uploaded(late));
		}

		[Fact]
		public void RunLoop_OffAndOnDuringPass_LeavesOneLoop()
		{
			MyCheckBox toggle_run = StartRun(folder);
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			// Lets the first loop get going before output is captured; switching off and straight
			// back on must then end the old loop rather than leave two.
			Thread.Sleep(300);
			Console.SetOut(output);
			toggle_run.Checked = false;
			toggle_run.Checked = true;
			Thread.Sleep(3500);
			toggle_run.Checked = false;
			Console.SetOut(console);
			// One loop starts a pass about once a second.
			Assert.InRange(Regex.Matches(output.ToString(), "-{31}").Count, 1, 5);
		}

		[Fact]
		public void RunLoop_FolderGone_SwitchesRunOff()
		{
			string run_folder = Directory.CreateDirectory(Path.Combine(folder, "run")).FullName;
			MyCheckBox toggle_run = StartRun(run_folder);
			// The folder is deleted while the loop runs, so the next pass finds no folder.
			Directory.Delete(run_folder);
			WaitFor(() => !toggle_run.Checked);
			Assert.True(form.Controls["btnSelect"].Enabled);
		}

		[Fact]
		public void StreamDelay_LeavingSecondsBoxStoresOneValue()
		{
			// The form must be shown for ActiveControl changes to move focus.
			form.Show();
			Find<MyCheckBox>(form, "toggleDelay").Checked = true;
			foreach (decimal seconds in new[] { 30m, 45m })
			{
				form.ActiveControl = form.Controls["numericUpDownDelay"];
				Find<NumericUpDown>(form, "numericUpDownDelay").Value = seconds;
				form.ActiveControl = form.Controls["textBoxHH"];
				// GROUP_CONCAT joins every row's seconds, so a lone "45" after storing 30 shows
				// REPLACE kept the single row with id 1.
				Assert.Equal(seconds.ToString(), Query("SELECT GROUP_CONCAT(seconds) FROM streamdelay", null));
			}
		}
	}
}
