/*
 * Builds reports straight through Documentation.CreateReport, without the dialog, and checks the
 * text written into mFolder. Some tests run the shipped HTML and Text templates on the sample
 * Station workspace. Others write a small base template and a template file of their own, and
 * sometimes a workspace description, to pin down one tag at a time. The expected strings fix the
 * template language: tsinsert, tstemplate, tsgroup, tstab, tsspace, ul and br, the ReportValue_
 * names, indentation per level, CRLF line ends, and the images copied beside the report.
 */
using System;
using System.Globalization;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.WorkspaceDocumentation.Tests
{
	public class ReportTests : TestHost
	{
		/// <summary>
		/// The same Components folder beside the assemblies that Engine.GetTestStandPath returns
		/// for Components.
		/// </summary>
		private static string mShippedTemplates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Components", "Tools", "WorkspaceDocumentation", "Templates");

		/// <summary>
		/// One flag sets all six include options, so a report shows every optional part or none; it
		/// is written to mFolder/report with no extension.
		/// </summary>
		private string CreateReport(Engine engine, DocumentType documentType, string templateFilePath, bool include)
		{
			string destination = Path.Combine(mFolder, "report");
			new Documentation(engine).CreateReport(documentType, templateFilePath, destination, include, include, include, include, include, include);
			return File.ReadAllText(destination);
		}

		/// <summary>
		/// Reports the test workspace, or the one given, with a base template and a template file of the test's own.
		/// </summary>
		private string CreateReport(DocumentType documentType, string baseTemplate, string templates, string workspace = null)
		{
			// NewEngine opens Station.tsw only when no workspace text is given; otherwise the
			// test's own description is written and opened.
			Engine engine = NewEngine(workspace == null);
			if (workspace != null)
			{
				File.WriteAllText(Path.Combine(mFolder, "workspace.tsw"), workspace);
				engine.OpenWorkspaceFile(Path.Combine(mFolder, "workspace.tsw"));
			}
			string template = Path.Combine(mFolder, "Templates", "template");
			Directory.CreateDirectory(Path.GetDirectoryName(template));
			// The base template goes in mFolder, the folder above the template's, as basehtml or
			// basetxt, wrapped in a tstemplate named base, which CreateReport is expected to start
			// from.
			File.WriteAllText(Path.Combine(mFolder, documentType == DocumentType.Html ? "basehtml" : "basetxt"), "<tstemplate name=\"base\">\n" + baseTemplate + "\n</tstemplate>");
			File.WriteAllText(template, templates);
			return CreateReport(engine, documentType, template, true);
		}

		[Fact]
		public void HtmlReportHoldsTheWorkspaceAndItsIcons()
		{
			// The sample workspace is expected to hold five files with one missing; Main.seq has
			// format version 2.1 and is checked out by you, and notes.txt has no format version,
			// so it shows Unknown file format.
			string report = CreateReport(NewEngine(true), DocumentType.Html, Path.Combine(mShippedTemplates, "HtmlReport.htm"), true);
			string notes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workspace", "notes.txt");
			Assert.Contains("Station.tsw</h2>", report);
			Assert.Contains("<th>Source Control Provider</th><td>Test SCC</td>", report);
			Assert.Contains("<th>Number of Files</th><td>5</td>", report);
			Assert.Contains("<th>Number of Missing Files</th><td>1</td>", report);
			// Locations run from the workspace down with backslashes, and a folder's name carries
			// its element count.
			Assert.Contains("Sequences (2)</td><td>Folder</td><td>\\Station.tsw\\Station.tsp</td>", report);
			Assert.Contains("Main.seq</td><td>Sequence File</td><td>\\Station.tsw\\Station.tsp\\Sequences</td><td>Main.seq</td>", report);
			Assert.Contains("<td>2.1</td>", report);
			// Modified times use the current culture, with each space written as &nbsp;.
			Assert.Contains("notes.txt</td><td>File</td><td>\\Station.tsw\\Station.tsp</td><td>notes.txt</td>\n<td>" + notes + "</td>\n<td></td>\n<td>Unknown file format</td>\n<td>"
				+ File.GetLastWriteTime(notes).ToString(CultureInfo.CurrentCulture).Replace(" ", "&nbsp;") + "</td>", report);
			Assert.Contains("<td>1.0.0.0</td>", report);
			Assert.Contains("Checked out by you</td><td>True</td>", report);
			// Each icon is saved as a PNG in images beside the report: file icons by extension,
			// named images by their last part, so ni_SCC_Checked_Out.ico becomes
			// ni_SCC_Checked_Out.png.
			foreach (string icon in new string[] { ".tsw.png", ".seq.png", ".txt.png", "ni_folder_opened.png", "ni_file_not_found.png", "ni_SCC_Checked_Out.png" })
			{
				Assert.Contains("src=\".\\images\\" + icon + "\"", report);
				Assert.True(File.Exists(Path.Combine(mFolder, "images", icon)), icon);
			}
		}

		[Fact]
		public void TextReportIsAnIndentedOutline()
		{
			string report = CreateReport(NewEngine(true), DocumentType.Text, Path.Combine(mShippedTemplates, "TextReport.txt"), true);
			Assert.StartsWith("Workspace Documentation\r\nDate: ", report);
			Assert.Contains("-\nWorkspace Station.tsw\r\n  Path: ", report);
			Assert.Contains("\r\n  Number of Files: 5\r\n  Number of Missing Files: 1\r\n", report);
			// Each nesting level adds a tab, and an object's details are indented two spaces past
			// its heading.
			Assert.Contains("\r\n\tProject Station.tsp (3 Elements)\r\n\t  Location: \\Station.tsw\r\n\t  Path: Station.tsp\r\n", report);
			Assert.Contains("\r\n\t\tFolder Sequences (2 Elements)\r\n", report);
			Assert.Contains("\r\n\t\t\tSequence File Main.seq\r\n", report);
			Assert.Contains("\r\n\t\t\t  File Format Version: 2.1\r\n", report);
			Assert.Contains("\r\n\t\t\t  Source Control: Checked out by you\r\n\t\t\t  Exists: True\r\n\t\t\tSequence File Missing.seq\r\n", report);
			Assert.Contains("\r\n\t\tFile notes.txt\r\n", report);
			Assert.DoesNotContain("<", report);
		}

		[Fact]
		public void OptionsOffHideTheirParts()
		{
			// With every option off, dates, counts, absolute paths, versions and modified times
			// disappear while names remain.
			string report = CreateReport(NewEngine(true), DocumentType.Html, Path.Combine(mShippedTemplates, "HtmlReport.htm"), false);
			Assert.Contains("Main.seq", report);
			foreach (string part in new string[] { "Date:", "Number of Files", "Number of Missing Files", "Absolute Path", "File Version", "File Format Version", "Modified", Path.Combine("Workspace", "notes.txt"), "1.0.0.0", ">2.1<" })
			{
				Assert.DoesNotContain(part, report);
			}
		}

		[Fact]
		public void InsertTagsTakeTypesEveryObjectOrItemsAndOtherTemplates()
		{
			// Trace: the base's '*' inserts the workspace, W inserts its project, P's Folder
			// insert gives the Sequences folder, whose '*' gives both sequence files, and item
			// gives only the project's two files. The base's Project insert adds nothing at top
			// level, Footer adds the dot, and newlines just inside each tstemplate are dropped.
			string report = CreateReport(DocumentType.Text, "<tsinsert name=\"*\"><tsinsert name=\"Footer\"><tsinsert name=\"WorkspaceObjType_Project\">",
				"<tstemplate name=\"WorkspaceObjType_Workspace\">\nW[<tsinsert name=\"WorkspaceObjType_Project\">]\n</tstemplate>\n" +
				"<tstemplate name=\"WorkspaceObjType_Project\">\nP(ReportValue_Name)[<tsinsert name=\"WorkspaceObjType_Folder\">|<tsinsert name=\"item\">]\n</tstemplate>\n" +
				"<tstemplate name=\"WorkspaceObjType_Folder\">\nF[<tsinsert name=\"*\">]\n</tstemplate>\n" +
				"<tstemplate name=\"WorkspaceObjType_SequenceFile\">\nS(ReportValue_Name)\n</tstemplate>\n" +
				"<tstemplate name=\"WorkspaceObjType_OtherFile\">\nO(ReportValue_Name)\n</tstemplate>\n" +
				"<tstemplate name=\"Footer\">\n.\n</tstemplate>");
			Assert.Equal("W[P(Station.tsp)[F[S(Main.seq)S(Missing.seq)]|O(notes.txt)O(WorkspaceDocumentation.dll)]].", report);
			// A br becomes CRLF, and the Footer's text lands where its tsinsert stands.
			Assert.Equal("A.\r\n", CreateReport(DocumentType.Text, "A<tsinsert name=\"Footer\">", "<tstemplate name=\"Footer\">.<br></tstemplate>"));
		}

		[Fact]
		public void GroupsShowOnlyWhenTrue()
		{
			// Trace: A, B kept under True, C dropped under "0", D kept, E dropped under false, F
			// kept under 1, and G kept because the include flag is on.
			Assert.Equal("ABDFG", CreateReport(DocumentType.Text, "A<tsgroup if=\"True\">B<tsgroup if=\"0\">C</tsgroup>D</tsgroup><tsgroup if=false>E</tsgroup>"
				+ "<tsgroup if=1>F</tsgroup><tsgroup if=\"ReportValue_Include_DateTime\">G</tsgroup>", ""));
		}

		[Fact]
		public void TabsAndSpacesIndent()
		{
			// A tstab or tsspace without a type indents only the line it starts, each ul adds one
			// tab until it closes, and a relative tsspace adds two spaces to every line until it
			// closes.
			Assert.Equal("\t\ta\r\n   b\r\n\tc\r\n\t\td\r\n\te\r\n  f\r\n  g\r\nh", CreateReport(DocumentType.Text,
				"<tstab count=2>a<br><tsspace count=3>b<br><ul>c<br><ul>d<br></ul>e<br></ul><tsspace count=2 type=\"relative\">f<br>g<br></tsspace>h", ""));
			// Head content such as the stylesheet link is dropped from text output.
			Assert.Equal("a", CreateReport(DocumentType.Text, "<head><link rel=\"stylesheet\" href=\"report.css\"></head>a", ""));
		}

		[Fact]
		public void SourceControlStatesShowTheirTextAndIcon()
		{
			// The test maps scc 4098 to checked out by you, 4102 to you and another user, 2 to
			// another user, 1 to checked in, and no scc to an empty status and icon.
			string report = CreateReport(DocumentType.Html, "<tsinsert name=\"*\">",
				"<tstemplate name=\"WorkspaceObjType_Workspace\">\n<tsinsert name=\"item\">\n</tstemplate>\n"
				+ "<tstemplate name=\"WorkspaceObjType_OtherFile\">\n[ReportValue_Name ReportValue_SCCStatus ReportValue_SCCIcon]\n</tstemplate>",
				"<Workspace><File path=\"a\" scc=\"4098\"/><File path=\"b\" scc=\"4102\"/><File path=\"c\" scc=\"2\"/><File path=\"d\" scc=\"1\"/><File path=\"e\"/></Workspace>");
			Assert.Contains("[a Checked out by you <img class=\"icon\" src=\".\\images\\ni_SCC_Checked_Out.png\" alt=\"Scc.CheckedOutByYou\">]", report);
			Assert.Contains("[b Checked out by you and another user <img class=\"icon\" src=\".\\images\\ni_SCC_Dual_Checked_Out.png\" alt=\"Scc.CheckedOutByYouAndOther\">]", report);
			Assert.Contains("[c Checked out by another user <img class=\"icon\" src=\".\\images\\ni_SCC_Locked_Other_Checkout.png\" alt=\"Scc.CheckedOutByOther\">]", report);
			Assert.Contains("[d Checked in <img class=\"icon\" src=\".\\images\\ni_SCC_Locked.png\" alt=\"Scc.CheckedIn\">]", report);
			Assert.Contains("[e  ]", report);
			// Only the four SCC images used are written.
			Assert.Equal(4, Directory.GetFiles(Path.Combine(mFolder, "images"), "ni_SCC_*.png").Length);
		}

		[Fact]
		public void ErrorsThrowTheirMessages()
		{
			string template = Path.Combine(mShippedTemplates, "TextReport.txt");
			string destination = Path.Combine(mFolder, "report.txt");
			// Each missing input fails with a plain Exception carrying its message.
			Assert.Equal("No workspace is open. Open a workspace file and try again.", Assert.Throws<Exception>(() => new Documentation(NewEngine(false)).CreateReport(DocumentType.Text, template, destination)).Message);
			Assert.Equal("The template file is empty.", Assert.Throws<Exception>(() => new Documentation(NewEngine(true)).CreateReport(DocumentType.Text, "", destination)).Message);
			Assert.Equal("The report destination is empty.", Assert.Throws<Exception>(() => new Documentation(NewEngine(true)).CreateReport(DocumentType.Text, template, "")).Message);
			// A tsinsert without a name raises InvalidDataException.
			Assert.Throws<InvalidDataException>(() => CreateReport(DocumentType.Text, "<tsinsert>", ""));
		}
	}
}
