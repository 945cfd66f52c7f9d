using System;
using System.IO;
using System.Collections;
using System.Text;

namespace Fenlatec.Web.Parser
{
	/// <summary>
	/// Result links come only from anchors inside DIV structures, reduced to the target carried
	/// after "url=" in their href.
	/// </summary>
	public class NetscapeParser : SearchEngineParser
	{
		private string m_queryPathString;
		private string m_startQuerySearchPattern;
		private string m_startSearchPattern;
		private int m_pageIndex;
		
		public NetscapeParser(string query)
			: base (query)
		{
			m_startQuerySearchPattern = "http://search.netscape.com/ns/search?query=";
			m_startSearchPattern = "&page=";
			m_pageIndex = 1;
			m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern + m_pageIndex.ToString();
			// Web reads fetch by file name, so it must hold the full query address.
			m_fileName = m_queryPathString; 
			m_encoding = System.Text.Encoding.UTF8;
			m_source = ReadSource.Web ;
			m_baseUri = new Uri (m_fileName);
			m_addressLinkLocation = new Uri ("http://www.netscape.com");
		    base.LoadConfiguration("netscape.config");
		}	
		protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
		{			
			if (structure == null)
				return ;
			IList anchors; AddressLink aLink;
			if (structure.TagName == "DIV" && 
				structure.Anchors != null && structure.Anchors.Count != 0)
			{
				anchors = structure.Anchors;
				foreach (HtmlAnchor anchor in anchors)
				{
					// These checks run before FilterLink and are case-sensitive substring matches,
					// so a result whose title merely contains "help" or "window" is dropped too.
					if (anchor.Text.IndexOf ("netscape") >= 0)  // check for netscape image
						continue;
					if (anchor.Text.IndexOf ("updated privacy policy") >= 0)  // check for privacy policy link
						continue;
					if (anchor.Text.IndexOf ("window") >= 0)  // check for new window option
						continue;
					if (anchor.Text.IndexOf ("terms of service") >= 0)  // check for terms of service link
						continue;
					if (anchor.Text.IndexOf ("help") >= 0)  // check for help link
						continue;
					if (anchor.Href.ToString().IndexOf ("next") >= 0)  // check for next page hrefs
						continue;
					if (anchor.Href.ToString().IndexOf ("previous") >= 0)  // check for previous page hrefs
						continue;
					if (anchor.Href.ToString().IndexOf ("google.com") >= 0)  // check for google results back
						continue;				
					Uri link = FilterLink (anchor.Href);
					if (link == null)
						continue;
					aLink = new AddressLink (link.ToString(), anchor.Text);
					linkCollection.Add (aLink);
				}//foreach				
			}//if
			// Children are visited whether or not this structure is a DIV, so anchors in nested
			// DIVs are collected in document order.
			IList structCollection = structure.Structure;
			foreach (HtmlStructure strct in structCollection)
				GetLinks (strct, linkCollection);
		}
		 
		protected override int GetTotalSearchResults(HtmlStructure structure)
		{
			// Netscape does not return this information... 
			// how the hell am I suppose to know how many pages there are when the user 
			// does not ask for the last one
			return 0;
		}

		protected override bool FindTotalSearchResults(String text, out int total)
		{
			// Netscape does not return this information... 
			// how the hell am I suppose to know how many pages there are when the user 
			// does not ask for the last one
			total = -1;
			return true;
		}

		public override bool Search()
		{
			// build the link to search as a query.

			m_fileName = m_queryPathString = m_startQuerySearchPattern + 
				Uri.EscapeDataString(m_query) + m_startSearchPattern + m_pageIndex.ToString();
			// The index advances before the page is parsed, so a failed page is not retried by the
			// next call; successive calls read pages 1, 2, 3.
			m_pageIndex++;
			m_baseUri = new Uri (m_fileName);
			bool bSucceeded = base.ParseMe();
			if (bSucceeded == true)
			{
				// A fresh collection per page makes m_numberOfLinksRetrieved a per-page count,
				// while m_totalLinksRetrieved keeps growing across calls.
				m_addressLinkCollection = new AddressLinkCollection();
		
				GetLinks (RootStructure, m_addressLinkCollection);
				
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}//if (bSucceeded == true)
			return bSucceeded;
		}

		/// <summary>
		/// Leaves m_pageIndex untouched, so a later Search() continues from its own counter.
		/// </summary>
		public override bool Search (int nextIndex)
		{
			// build the link to search as a query.

			m_fileName = m_queryPathString = m_startQuerySearchPattern + 
				Uri.EscapeDataString(m_query) + m_startSearchPattern + nextIndex.ToString();
			m_baseUri = new Uri (m_fileName);
			bool bSucceeded = base.ParseMe();
			if (bSucceeded == true)
			{
				m_addressLinkCollection = new AddressLinkCollection();
		
				GetLinks (RootStructure, m_addressLinkCollection);
				
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}//if (bSucceeded == true)
			return bSucceeded;
		}

		protected override Uri FilterLink (Uri link)
		{
			string sLink = link.ToString();
			// The last "url=http" is taken, so a href wrapping several redirects yields the
			// innermost target; a href without one returns null and is skipped.
			int lastIndex = sLink.LastIndexOf ("url=http");
			if (lastIndex < 0)
				return null;
			if (lastIndex + 1 == sLink.Length)
				return null;
			// Skipping the four characters of "url=" keeps the scheme, so a match at index 10
			// gives the substring from index 14 onward.
			string newAddressString = sLink.Substring (lastIndex + "url=".Length);
			Uri newAddressUri = null;

		try
		{
			// A relative or malformed target makes the constructor throw; null then tells GetLinks
			// to skip the anchor.
			newAddressUri = new Uri (newAddressString);
		}
		catch (Exception )
		{
			newAddressUri = null;
		}
			return newAddressUri;
		}
		public override string ToString ()
		{
			return "Netscape";
		}

	}//NetscapeParser
}//Fenlatec.Web.Parser
