// Stand-in for TestStand's PropertyObject and PropertyObjectFile (NationalInstruments.TestStand.Interop.API):
// named values kept in memory and written to, and read back from, a plain XML file. Not TestStand itself; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NationalInstruments.TestStand.Interop.API
{
	/// <summary>
	/// Values by their lookup name, such as "WorkspaceDocumentation.Destination".
	/// </summary>
	public class PropertyObject
	{
		internal Dictionary<string, object> mValues = new Dictionary<string, object>();

		public bool Exists(string lookupString, int options)
		{
			return mValues.ContainsKey(lookupString);
		}

		public double GetValNumber(string lookupString, int options)
		{
			return (double)mValues[lookupString];
		}

		public string GetValString(string lookupString, int options)
		{
			return (string)mValues[lookupString];
		}

		public bool GetValBoolean(string lookupString, int options)
		{
			return (bool)mValues[lookupString];
		}

		public void SetValNumber(string lookupString, int options, double newValue)
		{
			mValues[lookupString] = newValue;
		}

		public void SetValString(string lookupString, int options, string newValue)
		{
			mValues[lookupString] = newValue;
		}

		public void SetValBoolean(string lookupString, int options, bool newValue)
		{
			mValues[lookupString] = newValue;
		}
	}

	/// <summary>
	/// A file of values.
	/// </summary>
	public class PropertyObjectFile
	{
		private string mPath;
		private PropertyObject mData = new PropertyObject();
		private int mChangeCount;

		internal PropertyObjectFile(string path)
		{
			mPath = path;
		}

		public string Path
		{
			get { return mPath; }
		}

		public PropertyObject Data
		{
			get { return mData; }
		}

		public void IncChangeCount()
		{
			mChangeCount++;
		}

		/// <summary>
		/// Writes the values to the file as XML, each under its name and type.
		/// </summary>
		public void WriteFile(WriteFileFormat format)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("PropertyObjectFile");
			root.SetAttribute("changeCount", mChangeCount.ToString(CultureInfo.InvariantCulture));
			document.AppendChild(root);
			foreach (KeyValuePair<string, object> value in mData.mValues)
			{
				XmlElement element = document.CreateElement("Value");
				element.SetAttribute("name", value.Key);
				element.SetAttribute("type", value.Value.GetType().FullName);
				element.InnerText = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
				root.AppendChild(element);
			}
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(mPath));
			document.Save(mPath);
		}

		/// <summary>
		/// Reads back the values that WriteFile wrote, when the file exists.
		/// </summary>
		internal void ReadFile()
		{
			if (!File.Exists(mPath))
				return;
			XmlDocument document = new XmlDocument();
			document.Load(mPath);
			foreach (XmlElement element in document.DocumentElement.ChildNodes)
			{
				mData.mValues[element.GetAttribute("name")] = Convert.ChangeType(element.InnerText, Type.GetType(element.GetAttribute("type")), CultureInfo.InvariantCulture);
			}
		}
	}

	public enum PropertyOptions
	{
		PropOption_InsertIfMissing = 1
	}

	public enum WriteFileFormat
	{
		PropOptionForceXMLFileFormat
	}
}
