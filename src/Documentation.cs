using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.WorkspaceDocumentation
{
	/// <summary>
	/// Creates a report based on a template file. Supports three different modes: text, html or xml. Each mode has its own template file.
	/// </summary>
	public class Documentation
	{
		#region Private Members
		private Engine mEngine;                                             //A private reference to the TestStand engine passed to us
		private int mNumberOfWorkspaceFiles;
		private int mNumberOfMissingWorkspaceFiles;
		private WorkspaceObject mRootObject;
		private List<string> mObjectTypesList;
		private ImageHelper mImageHelper;									//A private helper class that can extract icons from files
		private TemplateDictionary mTemplateDictionary;							//A collection of templates used to generate the report
		private DocumentType mDocumentType;                                 //Whether we are writing HTML, XML, or text
		private string mTemplateFilePath;                                   //The path of the selected template (The selected option, e.g. short or full)
		private bool mIncludeNumberOfFiles;									//Whether or not to include the number of files in the report
		private bool mIncludeAbsolutePaths;									//Whether or not to include full file paths
		private bool mIncludeFileVersions;									//Whether or not to include file version numbers
		private bool mIncludeFileFormats;									//Whether or not to include file format versions
		private bool mIncludeFileModificationTimes;							//Whether or not to include file modification times
		private bool mIncludeDateTime;										//Whether or not to include the current date and time

		#endregion
        
		#region Constructors
		/// <summary>
		/// Sets up the Documentation class with a reference to the engine.
		/// </summary>
		public Documentation(Engine engine)
		{
			this.mEngine = engine;

			//Create an image helper that is ready to go, engine-wise.
			mImageHelper = new ImageHelper(mEngine);

			//Get the list of workspace file types
			mObjectTypesList = GetWorkspaceObjectTypeEnumValueStrings();
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Calls the main report creation routine.
		/// </summary>
		/// <param name="documentType">The type of report that will be generated (HTML, text, or XML)</param>
		/// <param name="templateFilePath">The full path and filename of the template file that was chosen</param>
		/// <param name="destinationPath">The path and filename of the destination file (output of the function)</param>
		public void CreateReport(DocumentType documentType, string templateFilePath, string destinationPath)
		{
			// Defaults to including every optional item.
			CreateReport(documentType, templateFilePath, destinationPath, true, true, true, true,true,true);
		}

		/// <summary>
		/// This is the report creation routine
		/// </summary>
		/// <param name="documentType">The type of report that will be generated (HTML, text, or XML)</param>
		/// <param name="templateFilePath">The full path and filename of the template file that was chosen</param>
		/// <param name="destinationPath">The path and filename of the destination file (output of the function)</param>
		/// <param name="includeNumberOfFiles">Whether or not to include the number of workspace files in the report</param>
		/// <param name="includeAbsolutePaths">Whether or not to include the full path of workspace files in the report</param>
		/// <param name="includeFileVersions">Whether or not to include the file version</param>
		/// <param name="includeFileFormats">Whether or not to include the file format version for files in the report</param>
		/// <param name="includeFileModificationTimes">Whether or not to include the workspace file modification time in the report</param>
		/// <param name="includeDateTime">Whether or not to include the current date and time in the report</param>
		public void CreateReport(DocumentType documentType, 
			string templateFilePath, 
			string destinationPath,
			bool includeNumberOfFiles,
			bool includeAbsolutePaths,
			bool includeFileVersions,
			bool includeFileFormats,
			bool includeFileModificationTimes,
			bool includeDateTime)
		{
			StringBuilder report;
			
			//Count the number of workspace-able files which use icons
			mNumberOfWorkspaceFiles = 1;	//Account for the root object
			mNumberOfMissingWorkspaceFiles = 0;

			//Is there a workspace open?!
			if (mEngine.CurrentWorkspaceFile == null)
				throw new System.Exception(MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "ERROR_NOWORKSPACE"));
			if (String.IsNullOrEmpty(templateFilePath))
				throw new System.Exception(MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "ERROR_EMPTY").Replace("%1", MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "TEMPLATE_FILE")));
			if (String.IsNullOrEmpty(destinationPath))
				throw new System.Exception(MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "ERROR_EMPTY").Replace("%1", MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "REPORT_DESTINATION")));

			//Store parameters in private members for easier passing
			mDocumentType = documentType;
			mIncludeNumberOfFiles = includeNumberOfFiles;
			mIncludeAbsolutePaths = includeAbsolutePaths;
			mIncludeFileVersions = includeFileVersions;
			mIncludeFileFormats = includeFileFormats;
			mIncludeFileModificationTimes = includeFileModificationTimes;
			mIncludeDateTime = includeDateTime;
			mTemplateFilePath = templateFilePath;

			//Load templates
			mTemplateDictionary = new TemplateDictionary();
			LoadTemplates();

			//Process the root workspace object and all of its children		
			mRootObject = mEngine.CurrentWorkspaceFile.RootWorkspaceObject;
			// Counts must be complete before any template expands, because every object's macros
			// include the workspace file totals.
			GetNumberOfWorkspaceFiles(mRootObject, ref mNumberOfWorkspaceFiles,ref mNumberOfMissingWorkspaceFiles);			
			report = ProcessInsertTags(mTemplateDictionary["base"], null, true, true, "", 0);

			//Write the generated report
			WriteReportToFile(destinationPath, report);

			//Write the icons to files
			if (mDocumentType == DocumentType.Html)
			{
				// A destination with no directory part gives "" here, so the images folder is
				// created relative to the current directory.
				mImageHelper.WriteIconsToFiles(Path.Combine(Path.GetDirectoryName(destinationPath), "images"));
			}

			return;
		}

		#endregion
        
		#region Report Creation

		/// <summary>
		/// Loads the report templates into our dictionary, which is one of the classe's members.
		/// </summary>
		void LoadTemplates()
		{
			//The raw data
			string data;  
			string baseFilePath;
			string baseFileName;

			//Find the base directory of this template collection
			string templateDirectoryPath = Path.GetDirectoryName(mTemplateFilePath);
            // The base template lives one folder above the selected template. For example,
            // C:\T\Html\full gives C:\T\basehtml.
            string templatesPath = templateDirectoryPath.Substring(0, templateDirectoryPath.LastIndexOf(Path.DirectorySeparatorChar));

			switch(mDocumentType)
			{
				case DocumentType.Html:
					baseFileName = "basehtml";
					break;
				// Every non-HTML type, XML included, shares the text base template.
				default:
					baseFileName = "basetxt";
                    break;
			}

			baseFilePath = Path.Combine(templatesPath, baseFileName);

			//Add the root template file
			StreamReader stream = new StreamReader(baseFilePath);
			data = stream.ReadToEnd();
			stream.Close();

			//Replace any constants in the file with string resources ("ReportConst_Blah")
			ExpandConstants(ref data);

			mTemplateDictionary.AddRaw(data, mDocumentType);

			//Add the "selected" template file
			stream = new StreamReader(mTemplateFilePath);
			data = stream.ReadToEnd();
			stream.Close();

			//Replace any constants in the file with string resources ("ReportConst_Blah")
			ExpandConstants(ref data);

			mTemplateDictionary.AddRaw(data, mDocumentType);
		}

		/// <summary>
		/// Create a collection of all possible workspace file types that could be included in a report
		/// </summary>
		/// <returns>A string list of all the workspace file types</returns>
		private List<string> GetWorkspaceObjectTypeEnumValueStrings()
		{
			List<string> objectTypes = new List<string>();

			// These names, such as WorkspaceObjType_Folder, are the same strings
			// ObjectType.ToString() gives, which is how tsinsert names and template keys are
			// matched against objects.
			foreach( string name in Enum.GetNames(typeof(WorkspaceObjectTypes)))
			{
				objectTypes.Add(name);
			}

			return objectTypes;
		}

		/// <summary>
		/// Counts the number of workspace-able files, so the user knows how large of a workspace he has.
		/// </summary>
		/// <param name="parent">The current workspace object we're looking at.</param>
		/// <param name="numberOfWorkspaceFiles">The number of workspace files.</param>
		/// <param name="numberOfMissingWorkspaceFiles">The number of workspace files that don't exist.</param>
		private void GetNumberOfWorkspaceFiles(WorkspaceObject parent, ref int numberOfWorkspaceFiles, ref int numberOfMissingWorkspaceFiles)
		{			
			int numChildren = parent.NumContainedObjects;
			for(int i = 0; i < numChildren; ++i)
			{
				WorkspaceObject child = parent.GetContainedObject(i);

				// Existing objects count whatever their type. Missing folders are not counted as
				// missing files.
				if (child.FileExists)
					numberOfWorkspaceFiles++;
				else if (child.ObjectType != WorkspaceObjectTypes.WorkspaceObjType_Folder) // Don't count folder objects as missing files
					numberOfMissingWorkspaceFiles++;

				GetNumberOfWorkspaceFiles(child, ref numberOfWorkspaceFiles,ref numberOfMissingWorkspaceFiles);
			}
		}

		/// <summary>
		/// Processes all <tsinsert> tags.  Once all these tags have
		/// been expanded, only macros (ReportValue_*), <tstab>, and <tsspace> tags should remain.
		/// </summary>
		/// <param name="template">The template data we're adding to the report.</param>
		/// <param name="parent">The workspace object who "owns" whatever we're adding.</param>
		/// <param name="isFirstElement">Whether or not this is the first element in our given category</param>
		/// <param name="isLastElement">Whether or not this is the last element in our given category</param>
		/// <param name="workspaceLocation">The workspace category we're processing (SequenceFile, ModuleFile, etc.)</param>
		/// <param name="workspaceDepth">The number of parents in this object's hierarchy.</param>
		/// <returns>The report with all <tsinsert> tags expanded.</returns>
		private StringBuilder ProcessInsertTags(Template template, WorkspaceObject parent, bool isFirstElement, bool isLastElement, string workspaceLocation, int workspaceDepth)
		{
			// Macros must be expanded before groups are processed, because tsgroup if= values are
			// themselves macros, such as ReportValue_Include_FileVersion, that only become True or
			// False here.
			StringBuilder report;

			//Necessary to keep the form from hanging
			Application.DoEvents();
            
			//Store 'this' level before processing all <tsinserts> which are based on object types (ModuleFile_*, SequenceFile_*, etc)
			report = ExpandMacros(template, parent, isFirstElement, isLastElement, workspaceLocation, workspaceDepth);

			//Now that we've expanded all of our macros, we can expand our <tsgroups>
			report = ProcessGroupTags(report);

			StringBuilder newReport;
			List<TSTag> insertTags;
			string name;
			List<WorkspaceObject> workspaceObjects = new List<WorkspaceObject>();

			if (parent != null)
			{
				int numChildren = parent.NumContainedObjects;
				for (int i = 0; i < numChildren; ++i)
				{
					workspaceObjects.Add(parent.GetContainedObject(i));
				}
			}
			else
				workspaceObjects.Add(mRootObject);

			// The "*" entry starts with every child, or with only the root when called for the
			// base template. Each named tsinsert moves its type out of it, so a "*" or "item" tag
			// that comes after named tags in the list only gets the leftover objects.
			Dictionary<string, List<WorkspaceObject>> objectTypesDictionary = new Dictionary<string, List<WorkspaceObject>>();
			objectTypesDictionary.Add("*", workspaceObjects);

			//Necessary to keep the form from hanging.
			Application.DoEvents();

			//Find an offspring template by name, and add it where the insert tag is
			if (parent != null)
				workspaceLocation += "\\" + parent.DisplayName;

			//Check for all the tsinsert tags. For each tsinsert tag, find the corresponding template and write it, then remove the tsinsert tag.
			template.mTSTags.TryGetValue("tsinsert", out insertTags);
			if (insertTags != null)
			{
				foreach (TSTag insertTag in insertTags)
				{
					newReport = new StringBuilder();

					//If there's no name attribute, we can't find the offspring template, so throw an exception.
					if (!insertTag.mAttributes.ContainsKey("name"))
						throw new InvalidDataException("<tsinsert> tag missing name attribute.");

					name = insertTag.mAttributes["name"];

					switch (name)
					{
						// Check for wildcard, for inserting all other types
						case "*":
							workspaceObjects = objectTypesDictionary["*"];
							// First and last are decided by position in the whole leftover list,
							// including objects skipped below for lack of a template for their
							// type.
							for (int currentObject = 0; currentObject < workspaceObjects.Count; ++currentObject)
							{
								string objectTypeName = workspaceObjects[currentObject].ObjectType.ToString();
								if (mTemplateDictionary.ContainsKey(objectTypeName))
								{
									newReport.Append(ProcessInsertTags(mTemplateDictionary[objectTypeName], // Object template
										workspaceObjects[currentObject],	// Object
										currentObject == 0,					// Is First Element
										currentObject + 1 == workspaceObjects.Count, // Is Last Element
										workspaceLocation,
										workspaceDepth + 1));
								}
							}
							// StringBuilder.Replace replaces every occurrence, so identical
							// tsinsert tags in one template all receive the first one's output.
							report.Replace(insertTag.mText, newReport.ToString());
							break;

						// Check for item wildcard, add all remaining workspace objects with the generic file template
						case "item":
							workspaceObjects = objectTypesDictionary["*"];
							for (int currentElement = 0; currentElement < workspaceObjects.Count; ++currentElement)
							{
								if (mTemplateDictionary.ContainsKey("WorkspaceObjType_OtherFile"))
								{
									newReport.Append(ProcessInsertTags(mTemplateDictionary["WorkspaceObjType_OtherFile"], // Object template
                                        workspaceObjects[currentElement], // Object
										currentElement == 0, // Is First Element
										currentElement + 1 == workspaceObjects.Count, // Is Last Element
										workspaceLocation,
										workspaceDepth + 1));
								}
							}
							report.Replace(insertTag.mText, newReport.ToString());
							break;

						// Check for a valid object type and a valid template
						default:

							// Isolate object type and template type
							if (mObjectTypesList.Contains(name) && mTemplateDictionary.ContainsKey(name))
							{
								// Split isolated workspace objects into own list
								objectTypesDictionary.Add(name, new List<WorkspaceObject>());
								workspaceObjects = objectTypesDictionary["*"];
								// The index only advances when nothing is removed, because
								// RemoveAt shifts the next object into slot i.
								for (int i = 0; i < workspaceObjects.Count; )
								{
									// Remove objects of the correct type from the general workspace objects list
									if (name == workspaceObjects[i].ObjectType.ToString())
									{
										objectTypesDictionary[name].Add(workspaceObjects[i]);
										objectTypesDictionary["*"].RemoveAt(i);
									}
									else
									{
										++i;
									}
								}

								// Append isolated workspace objects
								workspaceObjects = objectTypesDictionary[name];
								for (int currentObject = 0; currentObject < workspaceObjects.Count; ++currentObject)
								{
									newReport.Append(ProcessInsertTags(mTemplateDictionary[name], // Object template
                                        workspaceObjects[currentObject], // Object
										currentObject == 0,
										currentObject + 1 == workspaceObjects.Count,
										workspaceLocation,
										workspaceDepth + 1));
								}
							}
							// Just in case, make sure the template exists. Otherwise, we'll just insert the tsinsert tag's "normal" text
							else if (mTemplateDictionary.ContainsKey(name))
							{
								newReport.Append(mTemplateDictionary[name].mText);
							}
							report.Replace(insertTag.mText, newReport.ToString());
							break;
					}
				}
			}

            Application.DoEvents();

			//Tabs and spaces are our last step (except for removing the remaining macros, tsinserts, and any macros separated from tsgroups)
			report = ProcessTabTags(report, template);
			report = ProcessSpaceTags(report, template);

			return report;
		}

		/// <summary>
		/// Expands all known macros (tags which start with ReportValue_ and end with >)
		/// </summary>
		/// <param name="template">The template data we're adding to the report.</param>
		/// <param name="curObject">The current workspace object we're processing.</param>
		/// <param name="isFirstElement">Whether or not this is the first element in our given category</param>
		/// <param name="isLastElement">Whether or not this is the last element in our given category</param>
		/// <param name="workspaceLocation">The workspace category we're processing (SequenceFile, ModuleFile, etc.)</param>
		/// <param name="workspaceDepth">The number of parents in this object's hierarchy.</param>
		/// <returns>The report with all macros expanded.</returns>
		private StringBuilder ExpandMacros(Template template, WorkspaceObject curObject, bool isFirstElement, bool isLastElement, string workspaceLocation, int workspaceDepth)
		{
			StringBuilder report = new StringBuilder();
			report.Append(template.mText);

			if (curObject != null)
			{
				String iconRelativePath = "";
				string sccHTMLText = "";
				string sccString = "";
				string lastModifiedTime = "";
				string versionString = "";
				string formatString = "";

				string absolutePath = curObject.GetAbsolutePath();
				int numObjectsContained = curObject.NumContainedObjects;
				WorkspaceObjectTypes objectType = curObject.ObjectType;
				bool fileExists = curObject.FileExists;

				int sccStatus = curObject.SourceControlStatus;

				//Source Control Information
				if (sccStatus != 0)
				{
					//Check in/out status
					if ((sccStatus & 0x0002 /* CheckedOut */) != 0)
					{
						if ((sccStatus & 0x1000 /* LocalView */) != 0)
						{
							//File may be checked out by both you and someone else
							if ((sccStatus & 0x0004 /* MultipleCheckouts */) != 0)
							{
								sccHTMLText = "NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico";
								sccString = "Scc.CheckedOutByYouAndOther";
							}
							else
							{
								//File is checked out by you
								sccHTMLText = "NI_SequenceEditor\\Workspace\\ni_SCC_Checked_Out.ico";
								sccString = "Scc.CheckedOutByYou";
							}
						}
						else
						{
							//File is checked out by another user
							sccHTMLText = "NI_SequenceEditor\\Workspace\\ni_SCC_Locked_Other_Checkout.ico";
							sccString = "Scc.CheckedOutByOther";
						}
					}
					else
					{
						//File is checked in (hidden if not under source control)
						sccHTMLText = "NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico";
						sccString = "Scc.CheckedIn";
					}

					// The icon is referenced under .\images\, the folder that CreateReport fills
					// next to the report for HTML output. The alt text still holds the resource
					// key, and only sccString is localized afterwards.
					sccHTMLText = "<img class=\"icon\" src=\".\\images\\" + mImageHelper.AddInternalIcon(sccHTMLText) + "\" alt=\"" + sccString + "\">";
					sccString = MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", sccString);
				}

				//Get Icon path
				if (objectType == WorkspaceObjectTypes.WorkspaceObjType_Folder)
					iconRelativePath = mImageHelper.AddInternalIcon("ni_folder_opened.ico");
				else if (!fileExists)
					iconRelativePath = mImageHelper.AddInternalIcon("NI_SequenceEditor\\Workspace\\ni_file_not_found.ico");
				else
				{
					iconRelativePath = mImageHelper.AddFileIcon(absolutePath);

					FileInformation fileInformation = mEngine.GetFileInformation(absolutePath);

					// Get version of file
					if (mIncludeFileVersions)
					{
						try
						{
							// When GetFileVersion returns false, whatever it placed in
							// versionString is used unescaped.
							if (fileInformation.GetFileVersion(out versionString))
								versionString = EscapeCharactersForReportFormat(versionString);
						}
						catch (COMException)
						{
							versionString = MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "ERROR_FILE_VERSION_UNKOWN");
						}
					}

					// Get format version of file
					if (mIncludeFileFormats)
					{
						try
						{
							formatString = EscapeCharactersForReportFormat(fileInformation.GetFileFormatVersion());
						}
						catch (COMException)
						{
							formatString = MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", "ERROR_FILE_FORMAT_UNKOWN");
						}
					}

					// Get last modification time of the file
					lastModifiedTime = File.GetLastWriteTime(absolutePath).ToString(CultureInfo.CurrentCulture);
				}

				//Change iconRelativePath to serve as an HTML-based link
				iconRelativePath = "<img class=\"icon\" src=\".\\images\\" + iconRelativePath + "\" alt=\"" + objectType.ToString() + "\">";

				// Replace tags in the report with actual workspace values
				report.Replace("ReportValue_SCCIcon", sccHTMLText);
				report.Replace("ReportValue_FileIcon", iconRelativePath);
				// Spaces become &nbsp; so an HTML timestamp stays on one line. A missing file
				// leaves the time empty, which HTML output turns into "&nbsp;".
				report.Replace("ReportValue_FileModifiedTime", EscapeCharactersForReportFormat(lastModifiedTime, true));

				// Version of file
				if (mIncludeFileVersions)
					report.Replace("ReportValue_FileVersion", versionString);

				// Format version of file
				if (mIncludeFileFormats)
					report.Replace("ReportValue_FileFormatVersion", formatString);

				report.Replace("ReportValue_Exists", fileExists.ToString());
				report.Replace("ReportValue_Name", EscapeCharactersForReportFormat(curObject.DisplayName));
				report.Replace("ReportValue_NumElements", EscapeCharactersForReportFormat(numObjectsContained.ToString(CultureInfo.CurrentCulture)));
				report.Replace("ReportValue_Path", EscapeCharactersForReportFormat(curObject.Path));
				report.Replace("ReportValue_AbsolutePath", EscapeCharactersForReportFormat(absolutePath));
				report.Replace("ReportValue_ProviderName", EscapeCharactersForReportFormat(mEngine.CurrentWorkspaceFile.ProviderName));
				report.Replace("ReportValue_Type", EscapeCharactersForReportFormat(MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", objectType.ToString())));
				report.Replace("ReportValue_WorkspaceLocation", EscapeCharactersForReportFormat(workspaceLocation));
				// Ten units per level, written with the invariant culture so the value stays a
				// plain number. For example, a child of the root at depth 2 gives "20".
				report.Replace("ReportValue_WorkspaceIndent", (workspaceDepth * 10).ToString(CultureInfo.InvariantCulture));
				report.Replace("ReportValue_WorkspaceNumberOfFiles", mNumberOfWorkspaceFiles.ToString(CultureInfo.CurrentCulture));
				report.Replace("ReportValue_WorkspaceNumberOfMissingFiles", mNumberOfMissingWorkspaceFiles.ToString(CultureInfo.CurrentCulture));
				report.Replace("ReportValue_SCCStatus", sccString);
				report.Replace("ReportValue_HasElements", (numObjectsContained > 0).ToString());
			}


			// These and the following macros are expanded even for the base template, where
			// curObject is null and object macros are left as written.
			report.Replace("ReportValue_CurrentDateLong", EscapeCharactersForReportFormat(DateTime.Now.ToShortDateString()));
			report.Replace("ReportValue_CurrentTime", EscapeCharactersForReportFormat(DateTime.Now.ToLongTimeString()));

			report.Replace("ReportValue_FirstElement", isFirstElement.ToString());
			report.Replace("ReportValue_LastElement", isLastElement.ToString());

			report.Replace("ReportValue_Include_NumberOfFiles", mIncludeNumberOfFiles.ToString());
			report.Replace("ReportValue_Include_FileAbsPath", mIncludeAbsolutePaths.ToString());
			report.Replace("ReportValue_Include_FileVersion", mIncludeFileVersions.ToString());
			report.Replace("ReportValue_Include_FileFormat", mIncludeFileFormats.ToString());
			report.Replace("ReportValue_Include_FileModTime", mIncludeFileModificationTimes.ToString());
			report.Replace("ReportValue_Include_DateTime", mIncludeDateTime.ToString());
			return report;
		}

		/// <summary>
		/// Removes <tsgroup> tags if the report values inside are false.
		/// </summary>
		/// <param name="report">The report data we're processing.</param>
		/// <returns>The report without <tsgroup> tags</returns>
		private static StringBuilder ProcessGroupTags(StringBuilder report)
		{
			string workingCopy = report.ToString();

			// Tags are resolved innermost first: take the text up to the first end tag, and the
			// last start tag before it is the group that end tag closes. This handles nested
			// groups, but every </tsgroup> needs a <tsgroup if=...> before it.
			Regex groupStartRegEx = new Regex("<\\s*tsgroup\\s*(if=((?<ifvalue>\\w+)|(?<ifvalue>\\d+)|\"(?<ifvalue>[^\"]*)\"))\\s*>", RegexOptions.Singleline);
			Regex groupEndRegEx = new Regex(@"<\s*/\s*tsgroup\s*>");
			Regex removeGroupRegEx = new Regex("<\\s*tsgroup.*?/\\s*tsgroup\\s*>", RegexOptions.Singleline);

			// The search restarts from the top after each group, because the text before the
			// current end tag has just been rewritten and old match positions no longer hold.
			Match endMatch = groupEndRegEx.Match(workingCopy);
			while (endMatch.Success)
			{
				string subWorkingCopy = workingCopy.Substring(0, endMatch.Index + endMatch.Length);
				MatchCollection startMatches = groupStartRegEx.Matches(subWorkingCopy);
				Match startMatch = startMatches[startMatches.Count - 1];
				// Only "0" or "false" in any case removes a group, and any other value keeps it.
				// The case-insensitive compare matters because macros expand to "True"/"False"
				// through bool.ToString.
				string ifvalue = startMatch.Groups["ifvalue"].Value;

				// It's easiest to remove the whole group if its if= value is false
				if (ifvalue.Equals("0", StringComparison.OrdinalIgnoreCase) ||
					ifvalue.Equals("false", StringComparison.OrdinalIgnoreCase))
				{
					// The lazy pattern starts at the innermost start tag and stops at the first
					// end tag, which is the one already found, so only this group and its contents
					// are dropped.
					subWorkingCopy = removeGroupRegEx.Replace(subWorkingCopy, "", 1, startMatch.Index);
				}
				else
				{
					// Otherwise, remove only the first tsgroup and tsgroup end tags
					//   Remove end tag first so the start tag's index doesn't change
					subWorkingCopy = subWorkingCopy.Substring(0, endMatch.Index);
					subWorkingCopy = subWorkingCopy.Substring(0, startMatch.Index) + subWorkingCopy.Substring(startMatch.Index + startMatch.Length);
				}

				// The untouched tail after the processed end tag is joined back on.
				workingCopy = subWorkingCopy + workingCopy.Substring(endMatch.Index + endMatch.Length);
				endMatch = groupEndRegEx.Match(workingCopy);
			}

			return new StringBuilder(workingCopy);
		}

		/// <summary>
		/// Replaces <tstab> tags with tabs.
		/// </summary>
		/// <param name="report">The report data we're processing.</param>
		/// <param name="template">The template data we're adding to the report.</param>
		/// <returns>The report without <tstab> tags.</returns>
		private static StringBuilder ProcessTabTags(StringBuilder report, Template template)
		{
			int spacesPerTabStop;	// How many spaces does each <tstab> tag substitute
			int spacesPrinted;	// How many spaces have we actually printed
			string tabData;	// The String of spaces all tabs will be replaced with
			string reportString;
			string tabType = null;
			int index, lastIndex;
			Regex tsTabEndRegEx = new Regex("<\\s*/\\s*tstab\\s*>");

			//First, process all the <tstab> tags, by one at a time
			if (template.mTSTags.ContainsKey("tstab"))
			{
				foreach (TSTag tab in template.mTSTags["tstab"])
				{
					if (tab.mAttributes.ContainsKey("count"))
						spacesPerTabStop = Convert.ToInt32(tab.mAttributes["count"], CultureInfo.InvariantCulture);
					else
						spacesPerTabStop = 1;

					tabData = "";
					for (spacesPrinted = 0; spacesPrinted < spacesPerTabStop; spacesPrinted++)
					{
						tabData += "\t";
					}

					if (tab.mAttributes.ContainsKey("type"))
						tabType = tab.mAttributes["type"];
					else
						tabType = "insert";

					reportString = report.ToString();
					index = reportString.IndexOf(tab.mText, StringComparison.Ordinal);
					switch (tabType)
					{
						case "rel":
						case "relative":
							// A relative tab takes the last closing tag after the opening tag and
							// deletes it. It then appends the tab string after every newline from
							// the opening tag onward, which indents each following line.
							MatchCollection endMatches = tsTabEndRegEx.Matches(reportString, index);
							lastIndex = reportString.LastIndexOf(endMatches[endMatches.Count - 1].Value, StringComparison.Ordinal);
							report.Replace(endMatches[endMatches.Count - 1].Value, "", lastIndex, endMatches[endMatches.Count - 1].Value.Length);
							// The opening tag sits before every changed newline, so its index is
							// still valid for the replacement below.
							report.Replace("\n", "\n" + tabData, index, lastIndex - (index + 2));
							break;
						case "in":
						case "insert":
							// Replaces every copy of this tag text in the report, not just the
							// first.
							report.Replace(tab.mText, tabData);
							continue;
						case "abs":
						case "absolute":
						// Absolute and unrecognized types are left in the report untouched.
						default:
							continue;
					}

					// A relative tag that ends the report is removed rather than replaced with the
					// tab string.
					if (report.Length != index + tab.mText.Length)
					{
						report.Replace(tab.mText, tabData, index, tab.mText.Length);
					}
					else
					{
						report.Replace(tab.mText, "", index, tab.mText.Length);
					}
				}
			}

			return report;
		}

		/// <summary>
		/// Replaces <tsspace> tags with spaces.
		/// </summary>
		/// <param name="report">The report data we're processing.</param>
		/// <param name="template">The template data we're adding to the report.</param>
		/// <returns>The report without <tsspace> tags.</returns>
		private static StringBuilder ProcessSpaceTags(StringBuilder report, Template template)
		{
			int spacesPerSpaceStop;	// How many spaces does each <tsspace> tag substitute
			int spacesPrinted;	// How many spaces have we actually printed
			string spaceData;	// The String of spaces all spaces will be replaced with
			string reportString;
			string spaceType = null;
			int index, lastIndex;
			Regex tsSpaceEndRegEx = new Regex("<\\s*/\\s*tsspace\\s*>");
			//First, process all the <tsspace> tags, by one at a time
			if (template.mTSTags.ContainsKey("tsspace"))
			{
				foreach (TSTag space in template.mTSTags["tsspace"])
				{
					if (space.mAttributes.ContainsKey("count"))
						spacesPerSpaceStop = Convert.ToInt32(space.mAttributes["count"], CultureInfo.InvariantCulture);
					else
						spacesPerSpaceStop = 1;

					spaceData = "";
					for (spacesPrinted = 0; spacesPrinted < spacesPerSpaceStop; spacesPrinted++)
					{
						spaceData += " ";
					}

					if (space.mAttributes.ContainsKey("type"))
						spaceType = space.mAttributes["type"];
					else
						spaceType = "insert";

					reportString = report.ToString();
					index = reportString.IndexOf(space.mText, StringComparison.Ordinal);
					switch (spaceType)
					{
						case "rel":
						case "relative":
							MatchCollection endMatches = tsSpaceEndRegEx.Matches(reportString, index);
							lastIndex = reportString.LastIndexOf(endMatches[endMatches.Count - 1].Value, StringComparison.Ordinal);
							report.Replace(endMatches[endMatches.Count - 1].Value, "", lastIndex, endMatches[endMatches.Count - 1].Value.Length);
							// Same relative handling as for tabs: the closing tag goes, and spaces
							// are appended after each newline that follows the opening tag.
							report.Replace("\n", "\n" + spaceData, index, lastIndex - (index + 2));
							break;
						case "in":
						case "insert":
							report.Replace(space.mText, spaceData);
							continue;
						case "abs":
						case "absolute":
						default:
							continue;
					}
					if (report.Length != index + space.mText.Length)
					{
						report.Replace(space.mText, spaceData, index, space.mText.Length);
					}
					else
					{
						report.Replace(space.mText, "", index, space.mText.Length);
					}
				}
			}

			return report;
		}
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Expands known constants within a string. In this instance, the constants are ReportConst_* and come from Workspace Documentation.dat
		/// </summary>
		/// <param name="data">Text to expand constants in.</param>
		private void ExpandConstants(ref string data)
		{
			//Find possible constants
			Regex constantsRegEx = new Regex("ReportConst[^;]*");
			MatchCollection possibleConstants = constantsRegEx.Matches(data);

			//Replace the possible constants with known values
			foreach (Match foundConstant in possibleConstants)
			{
				bool constantFound;
				string constantValue = MiscUtil.RString(mEngine, "WORKSPACE_DOCUMENTATION", foundConstant.Value, out constantFound);

				//Did we know about that constant? If so, replace it with the value (and add back in the semicolon lost in the pattern match)
				if (constantFound)
				{
					// Constants that are not found stay in the text. Matches are taken from the
					// original text, and each replacement then applies to every copy of that
					// constant.
					data = data.Replace(foundConstant.Value + ";", constantValue);
				}
			}
		}

		/// <summary>
		/// Replaces characters such as angle brackets (<>) quotation marks (")
		/// with escape codes so they show up correctly. The list of escape codes
		/// is from http://www.w3schools.com/html/html_entities.asp
		/// </summary>
		/// <param name="text">Text to be escaped.</param>
		/// <returns>The value of the string, with escape characters.</returns>
		public string EscapeCharactersForReportFormat(string text)
		{
			return EscapeCharactersForReportFormat(text, false);
		}

		/// <summary>
		/// Replaces characters such as angle brackets (<>) quotation marks (")
		/// with escape codes so they show up correctly. The list of escape codes
		/// is from http://www.w3schools.com/html/html_entities.asp.
		/// They may also replace spaces with &nbsp; codes if desired.
		/// </summary>
		/// <param name="text">Text to be escaped.</param>
		/// <param name="nbsp">Whether or not to replace spaces with &nbsp; codes</param>
		/// <returns>The value of the string, with escape characters.</returns>
		private string EscapeCharactersForReportFormat(string text, bool nbsp)
		{
			if (mDocumentType == DocumentType.Html)
			{
				StringBuilder escapedString;
				if (!String.IsNullOrEmpty(text))
				{
					// The ampersand must go first. Otherwise the ampersands of entities added
					// later would be escaped again, so "<" would end up as "&amp;lt;".
					escapedString = new StringBuilder(text.Replace("&", "&amp;"));

					escapedString.Replace("<", "&lt;");
					escapedString.Replace(">", "&gt;");
					escapedString.Replace("'", "&apos;");
					escapedString.Replace("\"", "&quot;");

					//Non-breaking spaces only (this is not used in XML reports)
					if (nbsp)
						escapedString.Replace(" ", "&nbsp;");
				}
				else
				{
					// An empty or null value becomes a non-breaking space so HTML cells keep their
					// shape.
					escapedString = new StringBuilder("&nbsp;");
				}

				return escapedString.ToString();
			}
			else
			{
				// Text and XML output get the value unchanged, including null.
				return text;
			}
		}

		
		
		/// <summary>
		/// Writes the report.
		/// </summary>
		/// <param name="destinationPath">The path in which we are going to write the report.</param>
		/// <param name="report">What we are going to write.</param>
		private static void WriteReportToFile(string destinationPath, StringBuilder report)
		{
			// False overwrites any existing file.
			StreamWriter file = new StreamWriter(destinationPath, false);
			file.Write(report);
			file.Close();
		}

		#endregion
	}
}
