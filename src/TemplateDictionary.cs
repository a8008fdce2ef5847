using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.WorkspaceDocumentation
{
	/// <summary>
	/// Maps template names to templates. A name that appears twice, even across two AddRaw calls,
	/// makes Add throw ArgumentException.
	/// </summary>
	public class TemplateDictionary : Dictionary<string,Template>
	{

        public void AddRaw(string raw, DocumentType documentType)
        {
            // Singleline lets '.' span line breaks. The lazy '.*?' ends each match at the first
            // closing tag, so templates cannot nest.
            Regex findTemplate = new Regex(@"<tstemplate.*?/tstemplate[/s]*>", RegexOptions.Singleline);
            foreach (Match m in findTemplate.Matches(raw))
            {
                Template template = new Template(m.ToString(), documentType);
                this.Add(template.mName, template);
            }
        }
	}

	//represents a tag in a string buffer
	public class TSTag
	{
		public string mName;
		public string mText;
		public bool mIsBegin;
		public bool mIsEnd;
		public System.Collections.Specialized.StringDictionary mAttributes;

		public TSTag ()
		{
			mAttributes = new System.Collections.Specialized.StringDictionary();
		}
		public TSTag (string tag)
		{
			//parse the name and attributes from tstext
            Regex tagRegEx = new Regex(@"<\s*(?<name>ts\w*)(\s+(?<attr>\w*=(""[^""]*""|\d*)))*\s*(?<end>/)?\s*>");
			Regex attrRegEx = new Regex(@"(?<attr>\w*)=(""(?<value>[^""]*)""|(?<value>\d*))");

			mText = tag;
			Match m = tagRegEx.Match (tag);
			mName = m.Groups["name"].Value;
			mIsBegin = true;	//assume starting tag to make gets easier
			mIsEnd = m.Groups["end"].Success;		//in caase its an enmd tag, includes the ending '>'


			mAttributes = new System.Collections.Specialized.StringDictionary();
			foreach (Capture attr in m.Groups["attr"].Captures)
			{	
				//find 'attr' name in 'attr=value' and its 'value'
				Match attrMatch = attrRegEx.Match (attr.Value);
				// StringDictionary keys are case-insensitive, and Add throws on a repeated
				// attribute name. Unquoted values are digits only.
				mAttributes.Add (attrMatch.Groups["attr"].Value, attrMatch.Groups["value"].Value);
			}
		}
	}
	public enum DocumentType
	{
		Html,
		Text
	};
}
