/*
 * Collects the settings for a workspace report and passes them to Documentation.CreateReport when
 * OK is pressed. The settings are a template picked from .htm and .txt files in two Templates
 * folders, a destination file, five property checkboxes and a viewer option. The constructor
 * builds the controls first. InitializeStrings then fills the format combo box and two lists that
 * run parallel to its items, and LoadPreferences restores the saved choices over the defaults.
 * SavePreferences writes the same option keys back before each report, and a timer cycles the
 * progress bar while the report is being created.
 */
namespace NationalInstruments.TestStand.WorkspaceDocumentation
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Collections.Generic;

	using NationalInstruments.TestStand;
	using NationalInstruments.TestStand.Interop.API;
	using NationalInstruments.TestStand.TSUtils;

	/// <summary>
	/// Class Documentation
	/// </summary>
	public class DocumentationForm : Form
	{
		// Data members
		private TextBox mDestinationPath;
		private Label mDestinationLabel;
		private CheckBox mIncludeNumberOfFiles;
		private CheckBox mIncludeAbsolutePaths;
		private CheckBox mIncludeFileVersions;
		private CheckBox mIncludeFileFormats;
		private CheckBox mIncludeFileModificationTimes;
		private CheckBox mLaunchViewer;
		private GroupBox mPropertiesGroupBox;
		private Label mFileFormatLabel;
		private ComboBox mFileFormat;
		// List of documentation file path and the type of each file report
		private List<String> mTemplateFilePathList;
		/// <summary>
		/// Entry i of this list and of mTemplateFilePathList describes combo item i. Every handler
		/// indexes both lists with mFileFormat.SelectedIndex, so items and list entries must always
		/// be added together.
		/// </summary>
		private List<DocumentType> mTemplateTypeList;
		// Buttons
		private Button mOKButton;
		private Button mCancelButton;
		private Button mDestinationButton;
		private Button mHelpButton;
		// Progress Bar stuff
		private StatusStrip mStatusStrip;
		private ToolStripStatusLabel mProgressBarLabel;
		private ToolStripProgressBar mProgressBar;
		// Timer for progress bar.
		private Timer mProgressBarTimer;


		private System.ComponentModel.IContainer components;
		/// <summary>
		/// One dialog is reused for every browse, and its DefaultExt and Filter are reset each time
		/// from the selected template's type.
		/// </summary>
		private SaveFileDialog mDestinationDialog;

		// Engine object.
		private Engine mEngine;

		/// <summary>
		/// Initialization
		/// </summary>
		public DocumentationForm(Engine engine)
		{
			// Both lists must exist before InitializeStrings, which appends to them while it fills
			// the combo box.
			mEngine = engine;
			mTemplateFilePathList = new List<string>();
			mTemplateTypeList = new List<DocumentType>();

			Icon = TSImages.GetTestStandIcon(engine);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This must run after InitializeComponent because it translates the created controls
			// and adds items to mFileFormat.
			InitializeStrings();
			// Runs last because the saved format index is checked against the number of combo
			// items that InitializeStrings added.
			LoadPreferences();
		}


		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentationForm));
			this.mDestinationPath = new System.Windows.Forms.TextBox();
			this.mDestinationLabel = new System.Windows.Forms.Label();
			this.mIncludeNumberOfFiles = new System.Windows.Forms.CheckBox();
			this.mIncludeAbsolutePaths = new System.Windows.Forms.CheckBox();
			this.mIncludeFileVersions = new System.Windows.Forms.CheckBox();
			this.mIncludeFileFormats = new System.Windows.Forms.CheckBox();
			this.mIncludeFileModificationTimes = new System.Windows.Forms.CheckBox();
			this.mLaunchViewer = new System.Windows.Forms.CheckBox();
			this.mPropertiesGroupBox = new System.Windows.Forms.GroupBox();
			this.mFileFormatLabel = new System.Windows.Forms.Label();
			this.mFileFormat = new System.Windows.Forms.ComboBox();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mDestinationButton = new System.Windows.Forms.Button();
			this.mHelpButton = new System.Windows.Forms.Button();
			this.mStatusStrip = new System.Windows.Forms.StatusStrip();
			this.mProgressBarLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.mProgressBarTimer = new System.Windows.Forms.Timer(this.components);
			this.mDestinationDialog = new System.Windows.Forms.SaveFileDialog();
			this.mPropertiesGroupBox.SuspendLayout();
			this.mStatusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// mDestinationPath
			// 
			this.mDestinationPath.HideSelection = false;
			this.mDestinationPath.Location = new System.Drawing.Point(15, 68);
			this.mDestinationPath.Name = "mDestinationPath";
			this.mDestinationPath.ReadOnly = true;
			this.mDestinationPath.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.mDestinationPath.Size = new System.Drawing.Size(389, 20);
			this.mDestinationPath.TabIndex = 1;
			// 
			// mDestinationLabel
			// 
			this.mDestinationLabel.AutoSize = true;
			this.mDestinationLabel.Location = new System.Drawing.Point(12, 51);
			this.mDestinationLabel.Name = "mDestinationLabel";
			this.mDestinationLabel.Size = new System.Drawing.Size(80, 13);
			this.mDestinationLabel.TabIndex = 1;
			this.mDestinationLabel.Text = "DESTINATION";
			// 
			// mIncludeNumberOfFiles
			// 
			this.mIncludeNumberOfFiles.AutoSize = true;
			this.mIncludeNumberOfFiles.Checked = true;
			this.mIncludeNumberOfFiles.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mIncludeNumberOfFiles.Location = new System.Drawing.Point(17, 18);
			this.mIncludeNumberOfFiles.Name = "mIncludeNumberOfFiles";
			this.mIncludeNumberOfFiles.Size = new System.Drawing.Size(128, 17);
			this.mIncludeNumberOfFiles.TabIndex = 0;
			this.mIncludeNumberOfFiles.Text = "NUMBER_OF_FILES";
			this.mIncludeNumberOfFiles.UseVisualStyleBackColor = true;
			// 
			// mIncludeAbsolutePaths
			// 
			this.mIncludeAbsolutePaths.AutoSize = true;
			this.mIncludeAbsolutePaths.Checked = true;
			this.mIncludeAbsolutePaths.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mIncludeAbsolutePaths.Location = new System.Drawing.Point(17, 41);
			this.mIncludeAbsolutePaths.Name = "mIncludeAbsolutePaths";
			this.mIncludeAbsolutePaths.Size = new System.Drawing.Size(118, 17);
			this.mIncludeAbsolutePaths.TabIndex = 1;
			this.mIncludeAbsolutePaths.Text = "ABSOLUTE_PATH";
			this.mIncludeAbsolutePaths.UseVisualStyleBackColor = true;
			// 
			// mIncludeFileVersions
			// 
			this.mIncludeFileVersions.AutoSize = true;
			this.mIncludeFileVersions.Checked = true;
			this.mIncludeFileVersions.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mIncludeFileVersions.Location = new System.Drawing.Point(17, 64);
			this.mIncludeFileVersions.Name = "mIncludeFileVersions";
			this.mIncludeFileVersions.Size = new System.Drawing.Size(102, 17);
			this.mIncludeFileVersions.TabIndex = 2;
			this.mIncludeFileVersions.Text = "FILE_VERSION";
			this.mIncludeFileVersions.UseVisualStyleBackColor = true;
			// 
			// mIncludeFileFormats
			// 
			this.mIncludeFileFormats.AutoSize = true;
			this.mIncludeFileFormats.Checked = true;
			this.mIncludeFileFormats.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mIncludeFileFormats.Location = new System.Drawing.Point(157, 18);
			this.mIncludeFileFormats.Name = "mIncludeFileFormats";
			this.mIncludeFileFormats.Size = new System.Drawing.Size(99, 17);
			this.mIncludeFileFormats.TabIndex = 3;
			this.mIncludeFileFormats.Text = "FILE_FORMAT";
			this.mIncludeFileFormats.UseVisualStyleBackColor = true;
			// 
			// mIncludeFileModificationTimes
			// 
			this.mIncludeFileModificationTimes.AutoSize = true;
			this.mIncludeFileModificationTimes.Checked = true;
			this.mIncludeFileModificationTimes.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mIncludeFileModificationTimes.Location = new System.Drawing.Point(157, 41);
			this.mIncludeFileModificationTimes.Name = "mIncludeFileModificationTimes";
			this.mIncludeFileModificationTimes.Size = new System.Drawing.Size(138, 17);
			this.mIncludeFileModificationTimes.TabIndex = 4;
			this.mIncludeFileModificationTimes.Text = "MODIFICATION_DATE";
			this.mIncludeFileModificationTimes.UseVisualStyleBackColor = true;
			// 
			// mLaunchViewer
			// 
			this.mLaunchViewer.AutoSize = true;
			this.mLaunchViewer.Checked = true;
			this.mLaunchViewer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mLaunchViewer.Location = new System.Drawing.Point(15, 192);
			this.mLaunchViewer.Name = "mLaunchViewer";
			this.mLaunchViewer.Size = new System.Drawing.Size(119, 17);
			this.mLaunchViewer.TabIndex = 4;
			this.mLaunchViewer.Text = "LAUNCH_VIEWER";
			this.mLaunchViewer.UseVisualStyleBackColor = true;
			// 
			// mPropertiesGroupBox
			// 
			this.mPropertiesGroupBox.Controls.Add(this.mIncludeFileVersions);
			this.mPropertiesGroupBox.Controls.Add(this.mIncludeFileModificationTimes);
			this.mPropertiesGroupBox.Controls.Add(this.mIncludeAbsolutePaths);
			this.mPropertiesGroupBox.Controls.Add(this.mIncludeFileFormats);
			this.mPropertiesGroupBox.Controls.Add(this.mIncludeNumberOfFiles);
			this.mPropertiesGroupBox.Location = new System.Drawing.Point(15, 94);
			this.mPropertiesGroupBox.Name = "mPropertiesGroupBox";
			this.mPropertiesGroupBox.Size = new System.Drawing.Size(422, 92);
			this.mPropertiesGroupBox.TabIndex = 3;
			this.mPropertiesGroupBox.TabStop = false;
			this.mPropertiesGroupBox.Text = "PROPERTIES_TO_DOCUMENT";
			// 
			// mFileFormatLabel
			// 
			this.mFileFormatLabel.AutoSize = true;
			this.mFileFormatLabel.Location = new System.Drawing.Point(12, 11);
			this.mFileFormatLabel.Name = "mFileFormatLabel";
			this.mFileFormatLabel.Size = new System.Drawing.Size(52, 13);
			this.mFileFormatLabel.TabIndex = 1;
			this.mFileFormatLabel.Text = "FORMAT";
			// 
			// mFileFormat
			// 
			this.mFileFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mFileFormat.FormattingEnabled = true;
			this.mFileFormat.Location = new System.Drawing.Point(15, 28);
			this.mFileFormat.MaxDropDownItems = 2;
			this.mFileFormat.Name = "mFileFormat";
			this.mFileFormat.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.mFileFormat.Size = new System.Drawing.Size(422, 21);
			this.mFileFormat.TabIndex = 0;
			this.mFileFormat.SelectedIndexChanged += new System.EventHandler(this.mFileFormat_SelectedIndexChanged);
			// 
			// mOKButton
			// 
			this.mOKButton.Location = new System.Drawing.Point(285, 228);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.Size = new System.Drawing.Size(75, 23);
			this.mOKButton.TabIndex = 6;
			this.mOKButton.Text = "OK_BTN_LABEL";
			this.mOKButton.UseVisualStyleBackColor = true;
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(366, 228);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 7;
			this.mCancelButton.Text = "CANCEL_BTN_LABEL";
			this.mCancelButton.UseVisualStyleBackColor = true;
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mDestinationButton
			// 
			this.mDestinationButton.Image = global::NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Browse.ico"];
			this.mDestinationButton.Location = new System.Drawing.Point(410, 65);
			this.mDestinationButton.Name = "mDestinationButton";
			this.mDestinationButton.Size = new System.Drawing.Size(27, 23);
			this.mDestinationButton.TabIndex = 2;
			this.mDestinationButton.UseVisualStyleBackColor = true;
			this.mDestinationButton.Click += new System.EventHandler(this.mDestinationBtn_Click);
			// 
			// mHelpButton
			// 
			this.mHelpButton.Location = new System.Drawing.Point(15, 228);
			this.mHelpButton.Name = "mHelpButton";
			this.mHelpButton.Size = new System.Drawing.Size(75, 23);
			this.mHelpButton.TabIndex = 5;
			this.mHelpButton.Text = "HELP_BTN_LABEL";
			this.mHelpButton.UseVisualStyleBackColor = true;
			this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
			// 
			// mStatusStrip
			// 
			this.mStatusStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mStatusStrip.AutoSize = false;
			this.mStatusStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.mStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mProgressBarLabel,
            this.mProgressBar});
			this.mStatusStrip.Location = new System.Drawing.Point(0, 252);
			this.mStatusStrip.MaximumSize = new System.Drawing.Size(453, 22);
			this.mStatusStrip.MinimumSize = new System.Drawing.Size(453, 22);
			this.mStatusStrip.Name = "mStatusStrip";
			this.mStatusStrip.Size = new System.Drawing.Size(453, 22);
			this.mStatusStrip.SizingGrip = false;
			this.mStatusStrip.TabIndex = 8;
			this.mStatusStrip.Visible = false;
			// 
			// mProgressBarLabel
			// 
			this.mProgressBarLabel.Name = "mProgressBarLabel";
			this.mProgressBarLabel.Size = new System.Drawing.Size(101, 17);
			this.mProgressBarLabel.Text = "PROGRESS_LABEL";
			// 
			// mProgressBar
			// 
			this.mProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.mProgressBar.Name = "mProgressBar";
			this.mProgressBar.Size = new System.Drawing.Size(300, 16);
			// 
			// mProgressBarTimer
			// 
			this.mProgressBarTimer.Interval = 10;
			this.mProgressBarTimer.Tick += new System.EventHandler(this.mProgressBarTimer_Tick);
			// 
			// DocumentationForm
			// 
			this.AcceptButton = this.mOKButton;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(453, 274);
			this.Controls.Add(this.mStatusStrip);
			this.Controls.Add(this.mHelpButton);
			this.Controls.Add(this.mDestinationButton);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mFileFormat);
			this.Controls.Add(this.mLaunchViewer);
			this.Controls.Add(this.mDestinationLabel);
			this.Controls.Add(this.mFileFormatLabel);
			this.Controls.Add(this.mDestinationPath);
			this.Controls.Add(this.mPropertiesGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocumentationForm";
			this.Text = "Workspace Documentation";
			this.mPropertiesGroupBox.ResumeLayout(false);
			this.mPropertiesGroupBox.PerformLayout();
			this.mStatusStrip.ResumeLayout(false);
			this.mStatusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		private void InitializeStrings()
		{
			MiscUtil.Translate(mEngine, "WORKSPACE_DOCUMENTATION", this);
			MiscUtil.Translate(mEngine, "COMMON_DLG", this);
			// The label's design-time text serves as the resource symbol for its translated text.
			mProgressBarLabel.Text = this.RString("WORKSPACE_DOCUMENTATION", mProgressBarLabel.Text);

			// load file types for the report generation
			// report templates are in the Templates subdirectory of the tool folder.
			string templatesFolder = Path.Combine(mEngine.GetTestStandPath(TestStandPaths.Components), "Tools", "WorkspaceDocumentation", "Templates");
			// Templates from the components folder are added before those from the application
			// data folder, and HTML comes before text within each folder. For example, A.htm and
			// B.txt in components plus C.htm locally give combo items A, B, C, and index 2 maps to
			// C's full path with type Html.
			string localTemplatesFolder = Path.Combine(mEngine.GetTestStandPath(TestStandPaths.ApplicationData), "Tools", "WorkspaceDocumentation", "Templates");
			// A list of pairs is used because each document type appears once per folder, so a
			// dictionary keyed by type would reject the second folder.
			List<KeyValuePair<DocumentType, FileInfo[]>> reportTemplates = new List<KeyValuePair<DocumentType, FileInfo[]>>();
			//Get Report files from the components folder
			if (Directory.Exists(templatesFolder))
			{
				DirectoryInfo templatesDir = new DirectoryInfo(templatesFolder);
				reportTemplates.Add(new KeyValuePair<DocumentType, FileInfo[]>(DocumentType.Html, templatesDir.GetFiles("*.htm")));
				reportTemplates.Add(new KeyValuePair<DocumentType, FileInfo[]>(DocumentType.Text, templatesDir.GetFiles("*.txt")));
			}
			//Get Report files from the local templates folder
			if (Directory.Exists(localTemplatesFolder))
			{
				DirectoryInfo localTemplatesDir = new DirectoryInfo(localTemplatesFolder);
				reportTemplates.Add(new KeyValuePair<DocumentType, FileInfo[]>(DocumentType.Html, localTemplatesDir.GetFiles("*.htm")));
				reportTemplates.Add(new KeyValuePair<DocumentType, FileInfo[]>(DocumentType.Text, localTemplatesDir.GetFiles("*.txt")));
			}

			// Add to file format combo box drop down 
			foreach (KeyValuePair<DocumentType, FileInfo[]> templatePair in reportTemplates)
			{
				DocumentType templateType = templatePair.Key;
				foreach (FileInfo templatePath in templatePair.Value)
				{
					string templateName = Path.GetFileNameWithoutExtension(templatePath.Name); //report name without extension
					bool found;
					// The template file name is looked up as a resource symbol, and the raw file
					// name is shown when no translation is found.
					string templateString = this.RString("WORKSPACE_DOCUMENTATION", templateName, out found);
					if (found)
						mFileFormat.Items.Add(templateString);
					else
						mFileFormat.Items.Add(templateName);

					// store the template paths and types.
					mTemplateFilePathList.Add(templatePath.FullName);
					mTemplateTypeList.Add(templateType);
				}
			}
			// Selecting item 0 raises SelectedIndexChanged, which sets the dialog's default
			// extension for that template's type.
			if (mFileFormat.Items.Count > 0)
				mFileFormat.SelectedIndex = 0;
		}

		private void LoadPreferences()
		{
			PropertyObject options = mEngine.GetEngineConfigFile(PropertyObjectFileTypes.UserOptions).Data;

			// The stored number is truncated to int. An index at or beyond the item count is
			// ignored; for example, a saved 3 with only two templates leaves item 0 selected.
			if (options.Exists("WorkspaceDocumentation.FileFormatIndex", 0) && (int)options.GetValNumber("WorkspaceDocumentation.FileFormatIndex", 0) < mFileFormat.Items.Count)
				mFileFormat.SelectedIndex = (int)options.GetValNumber("WorkspaceDocumentation.FileFormatIndex", 0);
			// The destination is restored after the index. The extension change triggered by the
			// index change therefore acts on the still-empty text, and the saved path keeps its
			// own extension.
			if (options.Exists("WorkspaceDocumentation.Destination", 0))
				mDestinationPath.Text = options.GetValString("WorkspaceDocumentation.Destination", 0);
			if (options.Exists("WorkspaceDocumentation.IncludeNumberOfFiles", 0))
				mIncludeNumberOfFiles.Checked = options.GetValBoolean("WorkspaceDocumentation.IncludeNumberOfFiles", 0);
			if (options.Exists("WorkspaceDocumentation.IncludeAbsolutePaths", 0))
				mIncludeAbsolutePaths.Checked = options.GetValBoolean("WorkspaceDocumentation.IncludeAbsolutePaths", 0);
			if (options.Exists("WorkspaceDocumentation.IncludeFileVersions", 0))
				mIncludeFileVersions.Checked = options.GetValBoolean("WorkspaceDocumentation.IncludeFileVersions", 0);
			if (options.Exists("WorkspaceDocumentation.IncludeFileFormat", 0))
				mIncludeFileFormats.Checked = options.GetValBoolean("WorkspaceDocumentation.IncludeFileFormat", 0);
			// This key spelling must match the one written in SavePreferences exactly, or the
			// saved value is never read back.
			if (options.Exists("WorkspaceDocumentation.IncludeFileModicicationTimes", 0))
				mIncludeFileModificationTimes.Checked = options.GetValBoolean("WorkspaceDocumentation.IncludeFileModicicationTimes", 0);
			if (options.Exists("WorkspaceDocumentation.LaunchViewer", 0))
				mLaunchViewer.Checked = options.GetValBoolean("WorkspaceDocumentation.LaunchViewer", 0);
		}

		private void SavePreferences()
		{
			PropertyObjectFile options = mEngine.GetEngineConfigFile(PropertyObjectFileTypes.UserOptions);
			PropertyObject optionsData = options.Data;

			// InsertIfMissing creates each option the first time it is saved, so LoadPreferences'
			// Exists checks fail only before the first report.
			optionsData.SetValNumber("WorkspaceDocumentation.FileFormatIndex", (int)PropertyOptions.PropOption_InsertIfMissing, mFileFormat.SelectedIndex);
			optionsData.SetValString("WorkspaceDocumentation.Destination", (int)PropertyOptions.PropOption_InsertIfMissing, mDestinationPath.Text);
			optionsData.SetValBoolean("WorkspaceDocumentation.IncludeNumberOfFiles", (int)PropertyOptions.PropOption_InsertIfMissing, mIncludeNumberOfFiles.Checked);
			optionsData.SetValBoolean("WorkspaceDocumentation.IncludeAbsolutePaths", (int)PropertyOptions.PropOption_InsertIfMissing, mIncludeAbsolutePaths.Checked);
			optionsData.SetValBoolean("WorkspaceDocumentation.IncludeFileVersions", (int)PropertyOptions.PropOption_InsertIfMissing, mIncludeFileVersions.Checked);
			optionsData.SetValBoolean("WorkspaceDocumentation.IncludeFileFormat", (int)PropertyOptions.PropOption_InsertIfMissing, mIncludeFileFormats.Checked);
			optionsData.SetValBoolean("WorkspaceDocumentation.IncludeFileModicicationTimes", (int)PropertyOptions.PropOption_InsertIfMissing, mIncludeFileModificationTimes.Checked);
			optionsData.SetValBoolean("WorkspaceDocumentation.LaunchViewer", (int)PropertyOptions.PropOption_InsertIfMissing, mLaunchViewer.Checked);
			options.IncChangeCount();
			options.WriteFile(WriteFileFormat.PropOptionForceXMLFileFormat);
		}

		private void mDestinationBtn_Click(object sender, EventArgs e)
		{
			//determine dialog property
			if (mTemplateTypeList[mFileFormat.SelectedIndex] == DocumentType.Html)
			{
				mDestinationDialog.DefaultExt = "htm";
				mDestinationDialog.Filter = "Html files (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*";
			}
			else//text file
			{
				mDestinationDialog.DefaultExt = "txt";
				mDestinationDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			}
			// The proposed name is the workspace file name, a space, the DEFAULT_REPORT_NAME
			// string, a dot and the extension. For example, workspace C:\ws\Line.tsw with an HTML
			// template gives "Line <report name>.htm".
			if (mEngine.CurrentWorkspaceFile != null)
				mDestinationDialog.FileName = Path.GetFileNameWithoutExtension(mEngine.CurrentWorkspaceFile.AsPropertyObjectFile().Path) + " " 
					+ this.RString("WORKSPACE_DOCUMENTATION", "DEFAULT_REPORT_NAME")+ "."
					+ mDestinationDialog.DefaultExt;

			//Change destination based on what the user returns
			if (mDestinationDialog.ShowDialog() == DialogResult.OK && mDestinationDialog.FileName != "")
			{
				// The destination changes only when the user confirms with a non-empty name;
				// cancelling keeps the previous path.
				mDestinationPath.Text = mDestinationDialog.FileName;
			}
		}

		private void mOKButton_Click(object sender, EventArgs e)
		{
			if (mEngine.CurrentWorkspaceFile != null)
			{
				// An empty destination opens the browse dialog first. If the user cancels it, the
				// text stays empty, nothing is generated and the form stays open.
				if (string.IsNullOrEmpty(mDestinationPath.Text))
					mDestinationBtn_Click(this, new EventArgs());
				if (!string.IsNullOrEmpty(mDestinationPath.Text))
				{
					try
					{
						// Feedback is shown before the preferences are saved, so it is already
						// visible if saving or report creation throws.
						Cursor = Cursors.WaitCursor;
						mStatusStrip.Visible = true;
						mProgressBarTimer.Enabled = true;

						// save preferences and create report
						this.SavePreferences();
						Documentation doc = new Documentation(mEngine);
						// The same SelectedIndex selects both the document type and the template
						// path from the parallel lists.
						doc.CreateReport(mTemplateTypeList[mFileFormat.SelectedIndex],
										mTemplateFilePathList[mFileFormat.SelectedIndex],
										mDestinationPath.Text,
										mIncludeNumberOfFiles.Checked,
										mIncludeAbsolutePaths.Checked,
										mIncludeFileVersions.Checked,
										mIncludeFileFormats.Checked,
										mIncludeFileModificationTimes.Checked,
										true);

						mProgressBarTimer.Enabled = false;
						// The bar is set to full to show completion, since the timer only cycles
						// it.
						mProgressBar.Value = mProgressBar.Maximum;

						//Launch if present otherwise write pop up message
						if (mLaunchViewer.Checked)
						{
							mEngine.LaunchExternalViewer(mDestinationPath.Text);
						}
						else
						{
							string Title = this.RString("WORKSPACE_DOCUMENTATION", "TITLE");
							MessageBox.Show(this.RString("WORKSPACE_DOCUMENTATION", "REPORT_FINISHED"), Title,
										MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}

						// The form closes only after a successful report. On an exception the
						// message is shown and the form stays open so the settings can be changed.
						Close();
						return;
					}
					catch (Exception error)
					{
						string Title = this.RString("WORKSPACE_DOCUMENTATION", "TITLE");
						MessageBox.Show(error.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					finally
					{
						// The finally block also runs after the return statements above, so the
						// status strip is hidden and the cursor restored on both success and
						// failure.
						mProgressBarTimer.Enabled = false;
						mStatusStrip.Visible = false;
						Cursor = Cursors.Default;
					}
				}
			}
			else
			{
				string Title = this.RString("WORKSPACE_DOCUMENTATION", "TITLE");
				MessageBox.Show(this.RString("WORKSPACE_DOCUMENTATION", "ERROR_NOWORKSPACE"), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Button Cancel pressed.
		/// </summary>
		private void mCancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Set save as dialog properties based on the selected format.
		/// </summary>
		private void mFileFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Switching format rewrites the current destination's extension; for example,
			// C:\r\Line.htm becomes C:\r\Line.txt. An empty path stays empty.
			if (mTemplateTypeList[mFileFormat.SelectedIndex] == DocumentType.Html)
			{
				mDestinationPath.Text = Path.ChangeExtension(mDestinationPath.Text, ".htm");
				mDestinationDialog.DefaultExt = "htm";
			}
			else
			{
				mDestinationPath.Text = Path.ChangeExtension(mDestinationPath.Text, ".txt");
				mDestinationDialog.DefaultExt = "txt";
			}
		}

		private void mHelpButton_Click(object sender, EventArgs e)
		{
			// parameter values are from <tshelpnavigator_command.h>
			mEngine.DisplayHelpTopic(4310, //tshntMakePropertyReport
												"", //URL
												"", //keyword
												"", //htmlQueryString
												"", //windowType
												""); //search                     
		}

		/// <summary>
		/// Alias of MiscUtil.RString(engine, category, symbol)
		/// </summary>
		public string RString(string category, string symbol)
		{
			// Looks up localized strings with this form's engine and is used throughout the form
			// for titles and messages.
			return MiscUtil.RString(mEngine, category, symbol);
		}

		/// <summary>
		/// Alias of MiscUtil.RString(engine, category, symbol, out found)
		/// </summary>
		public string RString(string category, string symbol, out bool found)
		{
			return MiscUtil.RString(mEngine, category, symbol, out found);
		}

		private void mProgressBarTimer_Tick(object sender, EventArgs e)
		{
			// Each tick adds 5. With the bar's default 0 to 100 range it wraps back to the minimum
			// after 20 ticks, so the bar repeats instead of showing real progress.
			mProgressBar.Increment(5);
			if (mProgressBar.Value >= mProgressBar.Maximum)
				mProgressBar.Value = mProgressBar.Minimum;
		}

		/// <summary>
		/// Shows a modal dialog.
		/// </summary>
		public DialogResult ShowModalDialog(SequenceContext sequenceContext)
		{
			bool shouldAbort;
			DialogResult result = DialogResult.Cancel;

			// The engine is notified before the dialog appears. If it reports shouldAbort, the
			// dialog is not shown and Cancel is returned.
			int handle = mEngine.NotifyStartOfModalDialogEx(sequenceContext, out shouldAbort);

			if (!shouldAbort)
				result = ShowDialog();

			// The end notification is always paired with the start handle, including when the
			// dialog was skipped.
			mEngine.NotifyEndOfModalDialog(handle);

			return result;
		}
	}
}
