using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.WorkspaceDocumentation
{
	/// <summary>
	/// A named documentation template and the ts tags it contains.
	/// </summary>
	public class Template
	{
        public string mName;
        public StringBuilder mText;
		public Dictionary<string, List<TSTag>> mTSTags;
		public DocumentType mDocumentType;

		public Template (string raw,DocumentType docType)
		{
			mDocumentType = docType;
			//find 'tstemplate'
            Regex startTagRegEx = new Regex(@"<tstemplate.*?>");
			// Takes only the first start tag; the raw text must contain a tstemplate tag with a
			// name attribute, or the XML load or name lookup throws.
			string startTag = startTagRegEx.Match(raw).ToString();
			//find '/tstemplate'
			Regex endTagRegEx = new Regex(@"<\s*/\s*tstemplate\s*>");

			XmlDocument xmlDom = new XmlDocument();
			//using xml we can easily parse text from a the tstemplate tag
			xmlDom.LoadXml(startTag + "</tstemplate>"); //need to close the tag or xml.load fails, only do it for the close tag
			mName = xmlDom.FirstChild.Attributes["name"].Value;


            //NOW remove start/end tags
            raw = startTagRegEx.Replace(raw, "");
            // Removes every start and end tag, not just the first pair.
            raw = endTagRegEx.Replace(raw, "");

            mText = new StringBuilder(raw);
            // Text templates are converted from HTML before scanning, so tstab tags inserted there
            // are collected too.
            if (docType == DocumentType.Text)
            {
                mText = EncodeText(mText);
            }

			//get tags
			mTSTags = new Dictionary<string, List<TSTag>>();
            GetTags(mText);
        }

        /// <summary>
        /// Text is taken as given: no tstemplate stripping and no HTML conversion.
        /// </summary>
        public Template (string name, string text, DocumentType reportType)
		{
			mName = name;
			mText = new StringBuilder(text);
            mDocumentType = reportType;

			//get tags
			mTSTags = new Dictionary<string, List<TSTag>>();
            GetTags(mText);
        }
		public Template (char[] name, char[] text,DocumentType reportType)
		{
			mName = new string(name);
			mText = new StringBuilder(new string(text));
            mDocumentType = reportType;
            //get tags
            mTSTags = new Dictionary<string, List<TSTag>>();
			GetTags(mText);
		}

		private void GetTags(StringBuilder text)
		{
			//get all TS tags
            Regex tagRegEx = new Regex(@"<\s*ts\w*(\s+\w*=(""[^""]*""|\d*))*\s*(?<end>/)?\s*>");

			// Tags are grouped by name, and each list keeps document order.
			foreach (Match m in tagRegEx.Matches (text.ToString()))
			{
				TSTag tag = new TSTag(m.ToString());

				if(mTSTags.ContainsKey(tag.mName))
				{
					List<TSTag> tags = mTSTags[tag.mName];
					tags.Add (tag);
				}
				else
				{
					List<TSTag> tags = new List<TSTag>();
					tags.Add (tag);
					mTSTags.Add (tag.mName, tags);

				}
			}
		}

        private static StringBuilder EncodeText(StringBuilder taggedTextSB)
        {
            string taggedText = taggedTextSB.ToString();
                                                         //does 'html to text'
                                                         //replace leading and trailing spaces with 'nothing'

            Regex leadTrailSpaces = new Regex(@"(^\s*|\s*$)");
            // Without Multiline, ^ and $ match only the ends of the whole text, so inner lines
            // keep their indentation until the next step.
            taggedText = leadTrailSpaces.Replace(taggedText, "");

            //remove newlines
            //replace mulitple spaces between tags with a single space
            Regex newLines = new Regex(@"(\n|\r)+");
            // Line breaks are dropped rather than replaced by spaces, so only br and hr produce
            // line breaks in the output.
            taggedText = newLines.Replace(taggedText, "");
            Regex doubleSpace = new Regex(@"( |\t)+");
            taggedText = doubleSpace.Replace(taggedText, " ");

            //replace lead/trail tag whitepace, whitespace means spaces or tabs in this case
            //note: must occur after double space removal
            Regex tagSpaces = new Regex(@"(?<tag><\s*/?\s*\w+\s*(\w*\s*=\s*(""[^""]*""|\d*)\s*)*/?\s*>)\s*");
            // String.Replace changes every occurrence of each matched text, not just the match
            // position.
            foreach (Match m in tagSpaces.Matches(taggedText))
            {
                taggedText = taggedText.Replace(m.Value, m.Groups["tag"].Value);
            }
            //convert <BR>(ignore attributes) to newline(all flavors)
            Regex breakRE = new Regex(@"<\s*br\s*.*?>", RegexOptions.IgnoreCase);
            taggedText = breakRE.Replace(taggedText, "\r\n");

            Regex horRE = new Regex(@"<\s*hr\s*.*?>", RegexOptions.IgnoreCase);
            taggedText = horRE.Replace(taggedText, "--------------------------------------------------------------------------------\n");

            //only format the following html tags, ignore all others
            //remove doctype, html,body,head,title,meta,<!-- -->
            Regex removeRE = new Regex(@"(<!--.*?-->|<(\s|!|/)*(doctype|html|body|head|title|meta)\s*.*?>)", RegexOptions.IgnoreCase);
            taggedText = removeRE.Replace(taggedText, "");

            //remove b,i,h[1-9],style
            Regex removeRE2 = new Regex(@"<(\s|/)*(b|i|h[0-9]|style|del)\b.*?>", RegexOptions.IgnoreCase);
            taggedText = removeRE2.Replace(taggedText, "");

            //blockquote BECOMES tab,blockquote,ul,ol,li,dt,dd
            Regex tabRE = new Regex(@"<\s*(blockquote|ul|ol|li|dt|dd)\b\s*.*?>", RegexOptions.IgnoreCase);
            // Each opening list or quote tag adds one relative tab, and its closing tag ends it,
            // so nesting indents further.
            taggedText = tabRE.Replace(taggedText, "<tstab count=1 type=\"relative\">");

            //closing blockquote,ul,ol,li,dt,dd become the closing tab
            Regex tabCloseRE = new Regex(@"<\s*/(blockquote|ul|ol|li|dt|dd)\s*.*?>", RegexOptions.IgnoreCase);
            taggedText = tabCloseRE.Replace(taggedText, "</tstab>");

            //remove all other tags,a,address,link,dl
            Regex removeRE3 = new Regex(@"<(\s|/)*(a|address|link|dl)\s*.*?>", RegexOptions.IgnoreCase);
            taggedText = removeRE3.Replace(taggedText, "");

            return (new StringBuilder(taggedText));
        }

	}
}
