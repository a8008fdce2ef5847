/*
 * Drives the documentation dialog through its private fields and handlers, using TestHost's
 * reflection helpers Get and Invoke, and checks what the user sees and what is kept between
 * openings. ShowModalDialog blocks until the dialog closes, so tests that need the window on
 * screen act inside its Shown event and close it there. Message boxes and save dialogs raised by a
 * click are closed by AnswerModal's timer, which returns their text. Preferences go to the user
 * options file under the test's own folder, so a second form built on a fresh engine shows what
 * the first one saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.WorkspaceDocumentation.Tests
{
	/// <summary>
	/// xUnit builds a new instance for each Fact, so each test gets its own TestHost folder and
	/// starts with no saved options.
	/// </summary>
	public class DialogTests : TestHost
	{
		[Fact]
		public void OpensWithTranslatedLabels()
		{
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			string labels = null;
			// Reads the texts while the dialog is up, then closes it so ShowModalDialog can
			// return.
			form.Shown += delegate
			{
				labels = Get<Label>(form, "mFileFormatLabel").Text + "|" + Get<CheckBox>(form, "mLaunchViewer").Text + "|" + Get<Button>(form, "mOKButton").Text + "|" + Get<ComboBox>(form, "mFileFormat").Text;
				form.Close();
			};
			form.ShowModalDialog(null);
			// The last part is the selected format; with no saved options the first entry is
			// selected.
			Assert.Equal("Format:|Launch viewer|OK|HTML Report", labels);
		}

		[Fact]
		public void ListsTemplatesOfBothFolders()
		{
			// The user's templates sit in TestStand/Tools/WorkspaceDocumentation/Templates under
			// the application data folder, which TestHost points at mFolder.
			string userTemplates = Path.Combine(mFolder, "TestStand", "Tools", "WorkspaceDocumentation", "Templates");
			Directory.CreateDirectory(userTemplates);
			File.WriteAllText(Path.Combine(userTemplates, "Mine.txt"), "");
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			// Shipped formats come first, then user templates by file name without extension, so
			// Mine is index 2, and the test expects its .txt file to be typed Text.
			Assert.Equal(new object[] { "HTML Report", "Text Report", "Mine" }, Get<ComboBox>(form, "mFileFormat").Items.Cast<object>());
			Assert.Equal(DocumentType.Text, Get<List<DocumentType>>(form, "mTemplateTypeList")[2]);
			// the user's template saved as the format, then removed: the dialog opens on the first format
			Engine engine = NewEngine(true);
			((IEngine)engine).GetEngineConfigFile(PropertyObjectFileTypes.UserOptions).Data.SetValNumber("WorkspaceDocumentation.FileFormatIndex", (int)PropertyOptions.PropOption_InsertIfMissing, 2);
			// The saved index 2 now points past the two remaining formats.
			File.Delete(Path.Combine(userTemplates, "Mine.txt"));
			// A new engine rereads the saved options, and the out-of-range index is expected to
			// fall back to 0.
			Assert.Equal(0, Get<ComboBox>(new DocumentationForm(engine), "mFileFormat").SelectedIndex);
		}

		[Fact]
		public void ProposesDestinationAndSwitchesItsExtension()
		{
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			TextBox destination = Get<TextBox>(form, "mDestinationPath");
			// OK with no destination opens the save dialog first; cancelled, no report
			Assert.NotNull(AnswerModal(delegate { Invoke(form, "mOKButton_Click"); }));
			// The proposed name comes from the workspace Station.tsw and the HTML format's .htm;
			// cancelling leaves the destination empty.
			Assert.Equal("Station Documentation.htm", Get<SaveFileDialog>(form, "mDestinationDialog").FileName);
			Assert.Equal("", destination.Text);
			destination.Text = Path.Combine(mFolder, "report.htm");
			// Switching to Text Report swaps only the extension: report.htm becomes report.txt in
			// the same folder.
			Get<ComboBox>(form, "mFileFormat").SelectedIndex = 1;
			Assert.Equal(Path.Combine(mFolder, "report.txt"), destination.Text);
		}

		[Fact]
		public void OkWritesReportAndSavesPreferences()
		{
			string report = Path.Combine(mFolder, "report.txt");
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			Get<ComboBox>(form, "mFileFormat").SelectedIndex = 1;
			Get<TextBox>(form, "mDestinationPath").Text = report;
			Get<CheckBox>(form, "mIncludeFileVersions").Checked = false;
			Get<CheckBox>(form, "mLaunchViewer").Checked = false;
			// Success shows a finishing message, which AnswerModal closes.
			Assert.Equal("The workspace documentation report is finished.", AnswerModal(delegate { Invoke(form, "mOKButton_Click"); }));
			Assert.Contains("Sequence File Main.seq", File.ReadAllText(report));
			Assert.DoesNotContain("File Version:", File.ReadAllText(report));

			// A new engine rereads the options from disk, so this form shows the saved index,
			// destination and check boxes, while the untouched format box stays checked.
			form = new DocumentationForm(NewEngine(true));
			Assert.Equal(1, Get<ComboBox>(form, "mFileFormat").SelectedIndex);
			Assert.Equal(report, Get<TextBox>(form, "mDestinationPath").Text);
			Assert.False(Get<CheckBox>(form, "mIncludeFileVersions").Checked);
			Assert.True(Get<CheckBox>(form, "mIncludeFileFormats").Checked);
			Assert.False(Get<CheckBox>(form, "mLaunchViewer").Checked);
			Get<CheckBox>(form, "mLaunchViewer").Checked = true;
			// With the viewer checked, OK calls LaunchExternalViewer, which prints the report
			// path; only that line is expected on standard output.
			Assert.Equal("LaunchExternalViewer: " + report + "\n", Output(delegate { Invoke(form, "mOKButton_Click"); }));
		}

		[Fact]
		public void ErrorsShowAMessageAndKeepTheDialogOpen()
		{
			// Without an open workspace, OK shows the message and the form stays visible, so the
			// pair ends in True.
			Assert.Equal("No workspace is open. Open a workspace file and try again.|True", ClickOkWhileShown(new DocumentationForm(NewEngine(false))));
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			// Writing into a folder that doesn't exist fails; the message is expected to name the
			// path, which Path.Combine joins with '/' on Unix.
			Get<TextBox>(form, "mDestinationPath").Text = Path.Combine(mFolder, "missing", "report.htm");
			Assert.Matches("missing/report.htm.*[|]True$", ClickOkWhileShown(form));
		}

		/// <summary>
		/// Clicks OK on the shown dialog; returns the message shown and whether the dialog is still open after it.
		/// </summary>
		private static string ClickOkWhileShown(DocumentationForm form)
		{
			string seen = null;
			form.Shown += delegate
			{
				// PerformClick runs inside the modal loop, so the error box opens on top and
				// AnswerModal can close it; Visible is read afterwards.
				seen = AnswerModal(delegate { Get<Button>(form, "mOKButton").PerformClick(); }) + "|" + form.Visible;
				form.Close();
			};
			form.ShowModalDialog(null);
			return seen;
		}

		[Fact]
		public void HelpShowsItsTopicAndCancelCloses()
		{
			DocumentationForm form = new DocumentationForm(NewEngine(true));
			DialogResult result = DialogResult.None;
			form.Shown += delegate
			{
				Get<Button>(form, "mHelpButton").PerformClick();
				Get<Button>(form, "mCancelButton").PerformClick();
			};
			// Help prints context ID 4310 through DisplayHelpTopic; Cancel then ends the modal
			// loop with DialogResult.Cancel.
			Assert.Equal("DisplayHelpTopic: 4310\n", Output(delegate { result = form.ShowModalDialog(null); }));
			Assert.Equal(DialogResult.Cancel, result);
		}
	}
}
