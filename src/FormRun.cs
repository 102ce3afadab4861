/*
 * Windows form that lets the user pick a hand-history folder and then, while the run toggle is on,
 * runs a background loop that passes the folder text, the dictionary and UploadList to
 * HelperMethods.DirectoryListing and then UploadList to HelperMethods.UploadFiles. The loop sleeps
 * LoopIntervalMS between passes. The delay toggle and the delay value are written to saved
 * settings on every change. Leaving the number box sends its value through
 * HelperMethods.SQLStreamDelay. Saved settings are loaded into the controls when the form is
 * built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PokerStarsBotClientv2.Forms
{
	public class FormRun : Form
	{
		private Label labelSelectHH;

		private TextBox textBoxHH;

		private Button btnSelect;

		private Label labelRun;

		/// <summary>
		/// Pause between passes of the upload loop, in milliseconds; 1000 gives one pass a second
		/// plus however long the pass itself takes.
		/// </summary>
		private int LoopIntervalMS = 1000;

		/// <summary>
		/// Must be declared once at the top level, because we need this reference later if we update it.
		/// </summary>
		private List<System.IO.FileInfo> UploadList = new List<System.IO.FileInfo>();

		/// <summary>
		/// The dictionary keeps track of lastwritetimes to ensure that every file is only uploaded
		/// once unless it has changed.
		/// </summary>
		private Dictionary<string, DateTime> dictionary = new Dictionary<string, DateTime>();

		/// <summary>
		/// The loop's latest worker, kept so that switching Run off cancels it.
		/// </summary>
		private BackgroundWorker worker;

		private IContainer components = null;

		private MySql.Data.MySqlClient.CustomInstaller customInstaller1;

		private Label labelStreamDelay;

		private MyCheckBox toggleRun;

		private Label labelSeconds;

		private MyCheckBox toggleDelay;

		private NumericUpDown numericUpDownDelay;

		public FormRun()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it writes to controls that method creates;
			// setting toggleDelay to true here raises toggleDelay_CheckedChanged, which enables
			// the number box to match.
			LoadSavedSettings();
		}

		private void LoadSavedSettings()
		{
			if (!string.IsNullOrEmpty(Properties.Settings.Default.HandhistoryDir))
			{
				textBoxHH.Text = Properties.Settings.Default.HandhistoryDir;
			}
			if (!Properties.Settings.Default.DelaySeconds.Equals(null))
			{
				numericUpDownDelay.Value = Properties.Settings.Default.DelaySeconds;
			}
			if (Properties.Settings.Default.DelayEnabled == true)
			{
				toggleDelay.Checked = true;
			}
			else
			{
				toggleDelay.Checked = false;
			}
		}

		private void toggleRun_CheckedChanged(object sender, EventArgs e)
		{
			if (toggleRun.Checked == true)
			{
				if (HelperMethods.is_valid_run_dir(textBoxHH) == false)
				{
					// Unchecking here raises this handler again with Checked false, which leaves
					// btnSelect enabled.
					toggleRun.Checked = false;
				}
				else
				{
					// A new worker is created each time the toggle is switched on; switching it
					// off cancels the latest one, which ends after its current pass.
					BackgroundWorker backgroundWorker = new BackgroundWorker
					{
						WorkerReportsProgress = true,
						WorkerSupportsCancellation = true
					};
					backgroundWorker.DoWork += BackgroundWorkerOnDoWork;
					backgroundWorker.ProgressChanged += BackgroundWorkerOnProgressChanged;
					backgroundWorker.RunWorkerCompleted += BackgroundWorkerCompleted;
					worker = backgroundWorker;
					backgroundWorker.RunWorkerAsync(textBoxHH.Text);
					Properties.Settings.Default.HandhistoryDir = textBoxHH.Text;
					Properties.Settings.Default.Save();
					// Folder selection is locked while the loop runs, since every pass lists the
					// folder it started with.
					btnSelect.Enabled = false;
				}
			}
			else
			{
				Console.WriteLine("Unchecked Run");
				if (worker != null)
				{
					worker.CancelAsync();
				}
				btnSelect.Enabled = true;
			}
		}

		/// <summary>
		/// A pass that throws ends the loop; the error is printed and the toggle switched off.
		/// </summary>
		private void BackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Console.WriteLine(e.Error.Message);
				toggleRun.Checked = false;
			}
		}

		private void BackgroundWorkerOnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Console.WriteLine(e.ProgressPercentage);
		}

		private void BackgroundWorkerOnDoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
			// Stopping takes effect only at the end of the current pass and its sleep: switching
			// Run off calls CancelAsync, as does an unchecked toggle seen here, and this condition
			// then exits.
			while (!backgroundWorker.CancellationPending)
			{
				Console.WriteLine("\n");
				Console.WriteLine("-------------------------------");
				// The same dictionary and UploadList instances go in on every pass, so their
				// contents carry over from one pass to the next; the lock keeps a worker that is
				// still ending from running its pass alongside a new one. The folder is the one
				// the text box held when Run was switched on.
				lock (UploadList)
				{
					HelperMethods.DirectoryListing((string)e.Argument, dictionary, UploadList);
					HelperMethods.UploadFiles(UploadList);
				}
				System.Threading.Thread.Sleep(LoopIntervalMS);
				if (toggleRun.Checked == false)
				{
					backgroundWorker.CancelAsync();
				}
			}
		}

		private void buttonSelect_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folder_browser_dialog = new FolderBrowserDialog())
			{
				DialogResult dialog_result = folder_browser_dialog.ShowDialog();
				// A cancelled dialog or a blank path leaves the text box unchanged.
				if (dialog_result == DialogResult.OK && !string.IsNullOrWhiteSpace(folder_browser_dialog.SelectedPath))
				{
					string[] txt_files = System.IO.Directory.GetFiles(folder_browser_dialog.SelectedPath);
					textBoxHH.Text = folder_browser_dialog.SelectedPath;
				}
			}
		}

		/// <summary>
		/// Saving at once keeps the choice across restarts; the number box is editable only while
		/// the delay is on.
		/// </summary>
		private void toggleDelay_CheckedChanged(object sender, EventArgs e)
		{
			if (toggleDelay.Checked)
			{
				numericUpDownDelay.Enabled = true;
				Properties.Settings.Default.DelayEnabled = true;
				Properties.Settings.Default.Save();
				return;            
			}
			numericUpDownDelay.Enabled = false;
			Properties.Settings.Default.DelayEnabled = false;
			Properties.Settings.Default.Save();
		}

		private void numericUpDownDelay_ValueChanged(object sender, EventArgs e)
		{
			// Also runs when LoadSavedSettings assigns a different value, which saves the same
			// value back.
			Properties.Settings.Default.DelaySeconds = numericUpDownDelay.Value;
			Properties.Settings.Default.Save();
		}

		private void numericUpDownDelay_Leave(object sender, EventArgs e)
		{
			// Runs on focus loss rather than on each change, so stepping through values with the
			// arrows sends only the final one.
			HelperMethods.SQLStreamDelay(numericUpDownDelay.Value);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelSelectHH = new Label();
			this.textBoxHH = new TextBox();
			this.btnSelect = new Button();
			this.labelRun = new Label();
			this.customInstaller1 = new MySql.Data.MySqlClient.CustomInstaller();
			this.labelStreamDelay = new Label();
			this.labelSeconds = new Label();
			this.toggleDelay = new MyCheckBox();
			this.toggleRun = new MyCheckBox();
			this.numericUpDownDelay = new NumericUpDown();
			((ISupportInitialize)this.numericUpDownDelay).BeginInit();
			this.SuspendLayout();
			// 
			// labelSelectHH
			// 
			this.labelSelectHH.AutoSize = true;
			this.labelSelectHH.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelSelectHH.Location = new Point(86, 51);
			this.labelSelectHH.Name = "labelSelectHH";
			this.labelSelectHH.Size = new Size(378, 20);
			this.labelSelectHH.TabIndex = 0;
			this.labelSelectHH.Text = "Select PokerStars handhistory directory of your user:";
			// 
			// textBoxHH
			// 
			this.textBoxHH.BackColor = Color.White;
			this.textBoxHH.Location = new Point(90, 85);
			this.textBoxHH.Name = "textBoxHH";
			this.textBoxHH.Size = new Size(374, 20);
			this.textBoxHH.TabIndex = 1;
			// 
			// btnSelect
			// 
			this.btnSelect.BackColor = Color.DeepSkyBlue;
			this.btnSelect.FlatAppearance.BorderSize = 0;
			this.btnSelect.FlatStyle = FlatStyle.Flat;
			this.btnSelect.Location = new Point(461, 85);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new Size(92, 20);
			this.btnSelect.TabIndex = 2;
			this.btnSelect.Text = "Select";
			this.btnSelect.UseVisualStyleBackColor = false;
			this.btnSelect.Click += new EventHandler(this.buttonSelect_Click);
			// 
			// labelRun
			// 
			this.labelRun.AutoSize = true;
			this.labelRun.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelRun.Location = new Point(86, 159);
			this.labelRun.Name = "labelRun";
			this.labelRun.Size = new Size(39, 20);
			this.labelRun.TabIndex = 3;
			this.labelRun.Text = "Run";
			// 
			// labelStreamDelay
			// 
			this.labelStreamDelay.AutoSize = true;
			this.labelStreamDelay.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelStreamDelay.Location = new Point(86, 264);
			this.labelStreamDelay.Name = "labelStreamDelay";
			this.labelStreamDelay.Size = new Size(105, 20);
			this.labelStreamDelay.TabIndex = 7;
			this.labelStreamDelay.Text = "Stream Delay";
			// 
			// labelSeconds
			// 
			this.labelSeconds.AutoSize = true;
			this.labelSeconds.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelSeconds.Location = new Point(370, 294);
			this.labelSeconds.Name = "labelSeconds";
			this.labelSeconds.Size = new Size(72, 20);
			this.labelSeconds.TabIndex = 9;
			this.labelSeconds.Text = "Seconds";
			// 
			// toggleDelay
			// 
			this.toggleDelay.Appearance = Appearance.Button;
			this.toggleDelay.BackColor = Color.Transparent;
			this.toggleDelay.FlatAppearance.BorderColor = Color.RoyalBlue;
			this.toggleDelay.FlatAppearance.BorderSize = 2;
			this.toggleDelay.FlatStyle = FlatStyle.Flat;
			this.toggleDelay.Location = new Point(90, 297);
			this.toggleDelay.Name = "toggleDelay";
			this.toggleDelay.Padding = new Padding(6);
			this.toggleDelay.Size = new Size(61, 25);
			this.toggleDelay.TabIndex = 8;
			this.toggleDelay.Text = "myCheckBox2";
			this.toggleDelay.TextAlign = ContentAlignment.MiddleCenter;
			this.toggleDelay.UseVisualStyleBackColor = false;
			this.toggleDelay.CheckedChanged += new EventHandler(this.toggleDelay_CheckedChanged);
			// 
			// toggleRun
			// 
			this.toggleRun.Appearance = Appearance.Button;
			this.toggleRun.BackColor = Color.Transparent;
			this.toggleRun.FlatAppearance.BorderColor = Color.RoyalBlue;
			this.toggleRun.FlatAppearance.BorderSize = 2;
			this.toggleRun.FlatStyle = FlatStyle.Flat;
			this.toggleRun.Location = new Point(90, 192);
			this.toggleRun.Name = "toggleRun";
			this.toggleRun.Padding = new Padding(6);
			this.toggleRun.Size = new Size(61, 25);
			this.toggleRun.TabIndex = 6;
			this.toggleRun.Text = "myCheckBox1";
			this.toggleRun.TextAlign = ContentAlignment.MiddleCenter;
			this.toggleRun.UseVisualStyleBackColor = false;
			this.toggleRun.CheckedChanged += new EventHandler(this.toggleRun_CheckedChanged);
			// 
			// numericUpDownDelay
			// 
			this.numericUpDownDelay.BackColor = Color.White;
			this.numericUpDownDelay.BorderStyle = BorderStyle.FixedSingle;
			this.numericUpDownDelay.Enabled = false;
			this.numericUpDownDelay.Location = new Point(461, 297);
			this.numericUpDownDelay.Maximum = new decimal(new int[] {
			9999,
			0,
			0,
			0});
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			this.numericUpDownDelay.Size = new Size(92, 20);
			this.numericUpDownDelay.TabIndex = 11;
			this.numericUpDownDelay.TextAlign = HorizontalAlignment.Center;
			this.numericUpDownDelay.ValueChanged += new EventHandler(this.numericUpDownDelay_ValueChanged);
			this.numericUpDownDelay.Leave += new EventHandler(this.numericUpDownDelay_Leave);
			// 
			// FormRun
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size(686, 422);
			this.Controls.Add(this.numericUpDownDelay);
			this.Controls.Add(this.labelSeconds);
			this.Controls.Add(this.toggleDelay);
			this.Controls.Add(this.labelStreamDelay);
			this.Controls.Add(this.toggleRun);
			this.Controls.Add(this.labelRun);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.textBoxHH);
			this.Controls.Add(this.labelSelectHH);
			this.Margin = new Padding(1);
			this.Name = "FormRun";
			this.Text = "FormRun";
			((ISupportInitialize)this.numericUpDownDelay).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
