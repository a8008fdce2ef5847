// Stand-in for TestStand's workspace (NationalInstruments.TestStand.Interop.API): read from the plain
// workspace description file of README.md instead of a TestStand .tsw file. Not TestStand itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NationalInstruments.TestStand.Interop.API
{
	/// <summary>
	/// An open workspace file.
	/// </summary>
	public class WorkspaceFile
	{
		private PropertyObjectFile mFile;
		private WorkspaceObject mRootWorkspaceObject;
		private string mProviderName;

		internal WorkspaceFile(string path)
		{
			mFile = new PropertyObjectFile(Path.GetFullPath(path));
			XmlDocument document = new XmlDocument();
			document.Load(mFile.Path);
			mProviderName = document.DocumentElement.GetAttribute("provider");
			mRootWorkspaceObject = new WorkspaceObject(document.DocumentElement, Path.GetDirectoryName(mFile.Path), mFile.Path);
		}

		public WorkspaceObject RootWorkspaceObject
		{
			get { return mRootWorkspaceObject; }
		}

		/// <summary>
		/// The source code control provider of the workspace.
		/// </summary>
		public string ProviderName
		{
			get { return mProviderName; }
		}

		public PropertyObjectFile AsPropertyObjectFile()
		{
			return mFile;
		}
	}

	/// <summary>
	/// An element of the workspace description: the workspace, a project, a folder or a file.
	/// </summary>
	public class WorkspaceObject
	{
		private XmlElement mElement;
		private string mBaseDirectory;
		private string mPath;
		private List<WorkspaceObject> mContainedObjects = new List<WorkspaceObject>();

		internal WorkspaceObject(XmlElement element, string baseDirectory, string path)
		{
			mElement = element;
			mBaseDirectory = baseDirectory;
			mPath = path;
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement != null)
					mContainedObjects.Add(new WorkspaceObject(childElement, baseDirectory, childElement.GetAttribute("path")));
			}
		}

		/// <summary>
		/// The path as the workspace file holds it.
		/// </summary>
		public string Path
		{
			get { return mPath; }
		}

		/// <summary>
		/// The path resolved against the workspace file's folder; empty for a folder.
		/// </summary>
		public string GetAbsolutePath()
		{
			if (mPath.Length == 0)
				return mPath;
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(mBaseDirectory, mPath));
		}

		/// <summary>
		/// A folder's name, else the file name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				string name = mElement.GetAttribute("name");
				return name.Length > 0 ? name : System.IO.Path.GetFileName(mPath);
			}
		}

		public bool FileExists
		{
			get { return File.Exists(GetAbsolutePath()); }
		}

		public WorkspaceObjectTypes ObjectType
		{
			get
			{
				switch (mElement.Name)
				{
					case "Workspace":
						return WorkspaceObjectTypes.WorkspaceObjType_Workspace;
					case "Project":
						return WorkspaceObjectTypes.WorkspaceObjType_Project;
					case "Folder":
						return WorkspaceObjectTypes.WorkspaceObjType_Folder;
					default:
						if (System.IO.Path.GetExtension(mPath).Equals(".seq", StringComparison.OrdinalIgnoreCase))
							return WorkspaceObjectTypes.WorkspaceObjType_SequenceFile;
						return WorkspaceObjectTypes.WorkspaceObjType_OtherFile;
				}
			}
		}

		public int NumContainedObjects
		{
			get { return mContainedObjects.Count; }
		}

		public WorkspaceObject GetContainedObject(int index)
		{
			return mContainedObjects[index];
		}

		/// <summary>
		/// The source code control status flags of the file, 0 when it is not under source code control.
		/// </summary>
		public int SourceControlStatus
		{
			get
			{
				string status = mElement.GetAttribute("scc");
				return status.Length > 0 ? int.Parse(status, CultureInfo.InvariantCulture) : 0;
			}
		}
	}

	public enum WorkspaceObjectTypes
	{
		WorkspaceObjType_Workspace,
		WorkspaceObjType_Project,
		WorkspaceObjType_Folder,
		WorkspaceObjType_SequenceFile,
		WorkspaceObjType_OtherFile
	}
}
