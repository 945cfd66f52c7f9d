using System;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

namespace Fenlatec.Web.Parser
{
	public class AskParser : SearchEngineParser
	{
		/// <summary>
		/// The URL prefix, page parameter and m_pageIndex come from field initializers. These run
		/// before the base constructor, so they are already set here.
		/// </summary>
		public AskParser(string query) : base(query)
		{
			
			// Set the start my path string point
			m_queryPathString = m_startQuerySearchPattern +
				Uri.EscapeDataString(m_query) + m_startSearchPattern + m_pageIndex.ToString();

			// Set the path and file to be parser
			m_fileName = m_queryPathString;
			
			// Set the encoding style
			m_encoding = Encoding.UTF8;
			
			// set the source to read from 
			m_source = ParserBasics.ReadSource.Web;
			m_baseUri = new System.Uri(m_fileName);
			m_addressLinkLocation = new System.Uri("http://www.ask.com");
			
			// Load Configuration
			this.LoadConfiguration("ask.config");

		}

		protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
		{



			// if the structure is null return.
			if (structure == null)			
				return;
			

			// if it is a div block then we look for anchors.  
			if (structure.TagName == "DIV" && structure.Anchors != null && structure.Anchors.Count != 0)
			{
				IList anchors = structure.Anchors;
				// find all the anchor blocks in this div block and retieve all the links in them.
				foreach (HtmlAnchor anchor in anchors)
				{
					// Show only the links that is related to search result
					if (anchor.Text.IndexOf("products") >= 0)
						continue;
					if(anchor.Href.ToString().IndexOf("ask.com") >= 0)
						continue;

					// Hrefs are used as they are, with no FilterLink unwrapping.
					AddressLink addressLink = new AddressLink(anchor.Href.ToString(), anchor.Text);
					linkCollection.Add(addressLink);
				}
			}
			// Go through all the structure in this structure.
			IList structureList = structure.Structure;
			foreach (HtmlStructure htmlStructure in structureList)
				this.GetLinks(htmlStructure, linkCollection);


		}
		protected override int GetTotalSearchResults(HtmlStructure structure)
		{
			int total = -1;
			
			// if the structure is null return.
			if (structure == null)
				return -1;

			
			if (structure.TagName == "TD")
				if(this.FindTotalSearchResults(structure.TextArray, out total))
				{
					m_totalSearchResults = total;
					m_isTotaSearchResultsFound = true;
					return total;
				}

			// Search in the next structure for total result
			IList structureList = structure.Structure;
			foreach (HtmlStructure htmlStructure in structureList)
			{
				total = this.GetTotalSearchResults(htmlStructure);
				// if it is found go out.
				if (total >= 0)
				{
					break;
				}
			}

			return total;
		}
		protected override bool FindTotalSearchResults(string text, out int total)
		{
			
			total = -1;

			// Without Singleline, '.' does not cross line breaks, so "results" and "of" must be on
			// the same line. For example, "Results 1-10 of 2,345 for x" gives 2345.
			Match searchResult = Regex.Match(text, AskParser.TotalSearchResultPattern, RegexOptions.IgnoreCase|RegexOptions.Multiline);
			// The match is checked explicitly here, so a failed match returns false without
			// reaching int.Parse.
			if (!searchResult.Success)	
				return false;

			try
			{
				string totalSearchResults = searchResult.Groups["total"].Value;
				totalSearchResults = totalSearchResults.Replace(",", "");
				total = int.Parse(totalSearchResults);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Search from the first page on.
		/// </summary>
		/// <returns></returns>
		public override bool Search()
		{
			// Set the start my path string point
			m_queryPathString = m_fileName = m_startQuerySearchPattern +
				Uri.EscapeDataString(m_query) + m_startSearchPattern + m_pageIndex.ToString();

			// Switch to the next page  
			++m_pageIndex;

			// Set the path and file to be parser
			
			m_baseUri = new System.Uri(m_fileName);
			

			// Parser the file
			bool parseSucces = this.ParseMe ();

			if (parseSucces == true)
			{
				// Get all the links
				m_addressLinkCollection = new AddressLinkCollection();
				this.GetLinks (this.RootStructure, m_addressLinkCollection);
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}

			return parseSucces;
		}
		public override bool Search(int nextIndex)
		{
			// Set the start my path string point
			m_queryPathString = m_fileName = m_startQuerySearchPattern +
				Uri.EscapeDataString(m_query) + m_startSearchPattern + nextIndex.ToString();



			// Set the path and file to be parser

			m_baseUri = new System.Uri(m_fileName);


			// Parser the file
			bool parseSucces = this.ParseMe ();

			if (parseSucces == true)
			{
				// Get all the links
				m_addressLinkCollection = new AddressLinkCollection();
				this.GetLinks (this.RootStructure, m_addressLinkCollection);
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}

			return parseSucces;
		}
		public override string ToString()
		{
			return "Ask";
		}


		private string m_queryPathString;
		private string m_startQuerySearchPattern = "http://web.ask.com/web?o=0&qsrc=1&q=";
		private string m_startSearchPattern = "&page=";
		/// <summary>
		/// Starts at 1 because the page parameter counts pages, not results.
		/// </summary>
		private int m_pageIndex = 1;
	
		/// <summary>
		/// This variable holds the search pattern to find how many search was returned
		/// </summary>
		private static readonly string TotalSearchResultPattern = @"results.*of\s+(?<total>.*?)\s+.*";
	
	}
}
