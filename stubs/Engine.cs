// Stand-in for TestStand's Engine (NationalInstruments.TestStand.Interop.API), the host program:
// the open workspace, the host's folders and user options, file information, and the host's viewer,
// help and modal dialog calls. Not TestStand itself; see README.md.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace NationalInstruments.TestStand.Interop.API
{
	/// <summary>
	/// The engine members that the tool reaches through the IEngine interface.
	/// </summary>
	public interface IEngine
	{
		WorkspaceFile CurrentWorkspaceFile { get; }
		PropertyObjectFile GetEngineConfigFile(PropertyObjectFileTypes fileType);
		void LaunchExternalViewer(string path);
		void DisplayHelpTopic(int helpContextID, string url, string keyword, string htmlQueryString, string windowType, string search);
	}

	/// <summary>
	/// The host's engine.
	/// </summary>
	public class Engine : IEngine
	{
		private WorkspaceFile mCurrentWorkspaceFile;
		private PropertyObjectFile mUserOptions;
		private int mLastModalDialogHandle;

		/// <summary>
		/// The workspace open in the host, null when none.
		/// </summary>
		public WorkspaceFile CurrentWorkspaceFile
		{
			get { return mCurrentWorkspaceFile; }
		}

		/// <summary>
		/// Opens a workspace description file (see README.md) as the host's open workspace.
		/// </summary>
		public WorkspaceFile OpenWorkspaceFile(string path)
		{
			mCurrentWorkspaceFile = new WorkspaceFile(path);
			return mCurrentWorkspaceFile;
		}

		/// <summary>
		/// Components: the Components folder beside the running assemblies. ApplicationData: a TestStand folder in the user's application data folder.
		/// </summary>
		public string GetTestStandPath(TestStandPaths testStandPath)
		{
			if (testStandPath == TestStandPaths.Components)
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Components");
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TestStand");
		}

		/// <summary>
		/// The user's options, read back from the file that their WriteFile last wrote.
		/// </summary>
		public PropertyObjectFile GetEngineConfigFile(PropertyObjectFileTypes fileType)
		{
			if (mUserOptions == null)
			{
				mUserOptions = new PropertyObjectFile(Path.Combine(GetTestStandPath(TestStandPaths.ApplicationData), "UserOptions.xml"));
				mUserOptions.ReadFile();
			}
			return mUserOptions;
		}

		public FileInformation GetFileInformation(string path)
		{
			return new FileInformation(path);
		}

		/// <summary>
		/// TestStand's viewer is not rebuilt: names the file on standard output.
		/// </summary>
		public void LaunchExternalViewer(string path)
		{
			Console.WriteLine("LaunchExternalViewer: " + path);
		}

		/// <summary>
		/// TestStand's help is not rebuilt: names the topic on standard output.
		/// </summary>
		public void DisplayHelpTopic(int helpContextID, string url, string keyword, string htmlQueryString, string windowType, string search)
		{
			Console.WriteLine("DisplayHelpTopic: " + helpContextID);
		}

		public int NotifyStartOfModalDialogEx(SequenceContext sequenceContext, out bool shouldAbort)
		{
			shouldAbort = false;
			return ++mLastModalDialogHandle;
		}

		public void NotifyEndOfModalDialog(int modalID)
		{
		}
	}

	/// <summary>
	/// Facts about a file on disk.
	/// </summary>
	public class FileInformation
	{
		private string mPath;

		internal FileInformation(string path)
		{
			mPath = path;
		}

		/// <summary>
		/// The file version from the file's version resource; false when it has none.
		/// </summary>
		public bool GetFileVersion(out string version)
		{
			version = FileVersionInfo.GetVersionInfo(mPath).FileVersion ?? "";
			return version.Length > 0;
		}

		/// <summary>
		/// The version attribute of the file's root XML element; a COMException when the file has none.
		/// </summary>
		public string GetFileFormatVersion()
		{
			string version = null;
			try
			{
				using (XmlReader reader = XmlReader.Create(mPath))
				{
					reader.MoveToContent();
					version = reader.GetAttribute("version");
				}
			}
			catch (XmlException)
			{
			}
			if (version == null)
				throw new COMException("The file has no file format version: " + mPath);
			return version;
		}
	}

	/// <summary>
	/// The execution context that the host hands to a tool; the tool only passes it on.
	/// </summary>
	public interface SequenceContext
	{
	}

	public enum TestStandPaths
	{
		Components,
		ApplicationData
	}

	public enum PropertyObjectFileTypes
	{
		UserOptions
	}
}
