/*
 * Builds a Google results URL from the query and a start offset, has the base parser fetch and
 * parse that page, then walks the parsed HTML tree to collect result links and the reported result
 * count. Search() pages forward using the running count of links already retrieved, while
 * Search(int) takes the offset from the caller.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections;

namespace Fenlatec.Web.Parser
{
	///<summary>
	/// Used to search Google for a particular query
	///</summary>
	public class GoogleParser : SearchEngineParser
	{
		public GoogleParser(string query) : 
			base(query)
		{
			m_startQuerySearchPattern = "http://www.google.com/search?hl=en&hs=23e&lr=&rls=en&ie=utf-8&oe=utf-8&sa=N&q=";
			m_startSearchPattern = "&start=";
			
			// The first request starts at offset zero. EscapeDataString percent-encodes the query,
			// so "a b" becomes "a%20b" and an ampersand in the query cannot split the query
			// string.
			m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern + 0.ToString();

			m_fileName = m_queryPathString;
			m_encoding = Encoding.UTF8;
			m_source = ReadSource.Web;
			m_baseUri = new Uri(m_fileName);

			m_addressLinkLocation = new Uri("http://www.google.com");
			LoadConfiguration("google.config");

		}

		/// <summary>
		/// Walks the tree depth-first and keeps anchors found inside PARAGRAPH nodes. It skips
		/// anchors whose text contains "cached", "similar" or "view as", or whose href contains
		/// "google". These checks are case-sensitive. It then recurses into every child, so nested
		/// paragraphs are scanned too.
		/// </summary>
		protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
		{
			if (structure != null)
			{
				if (structure.TagName == "PARAGRAPH")
				{
					if (structure.Anchors != null && structure.Anchors.Count > 0)
					{
						IList links = structure.Anchors;
						foreach (HtmlAnchor link in links)
						{
							if (link.Text.IndexOf("cached") >= 0)
								continue;
							if (link.Text.IndexOf("similar") >= 0)
								continue;
							if (link.Text.IndexOf("view as") >= 0)
								continue;
							if( link.Href.ToString().IndexOf( "google" ) >= 0 )
								continue;

							AddressLink addressLink = new AddressLink(link.Href.ToString(), link.Text);
							linkCollection.Add(addressLink);
						}
					}
				}

				IList structures = structure.Structure;
				foreach (HtmlStructure childStructure in structures)
					GetLinks(childStructure, linkCollection);

			}
		}


		private static readonly string TotalSearchResultPattern = @".*?about\s+(?<total>.*?)\s+for.*";
		private static readonly string SearchResultTermPattern = @"of about";


		/// <summary>
		/// Checks only TABLE nodes and returns the first total found in depth-first order, storing
		/// it and setting the found flag. It returns -1 when no node yields a total.
		/// </summary>
		protected override int GetTotalSearchResults(HtmlStructure structure)
		{
			int total = -1;
			if (structure == null)
				return -1;


			if ( structure.TagName == "TABLE" )
			{
				if ( this.FindTotalSearchResults( structure.TextArray, out total ))
				{
					m_totalSearchResults = total;
					m_isTotaSearchResultsFound = true;
					return total;
				}
			}	

			IList structures = structure.Structure;
			
			foreach (HtmlStructure childStructure in structures)
			{
				total = GetTotalSearchResults(childStructure);
				if ( total >= 0 )
					break;
			}

			return total;
		}

		/// <summary>
		/// For example, "Results 1 - 10 of about 1,230 for cats" captures "1,230", which becomes
		/// 1230 once the commas are removed. If there is no match, the group is empty and int.Parse
		/// throws, so the method returns false with total left at -1.
		/// </summary>
		protected override bool FindTotalSearchResults(string text, out int total )
		{
			total = -1;
			if ( text.IndexOf( SearchResultTermPattern ) < 0 )
				return false;

			Match match = Regex.Match(text, TotalSearchResultPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
			try
			{
				String totalStr = match.Groups["total"].Value;

				totalStr = totalStr.Replace(",","");
				total = int.Parse(totalStr); 
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		string m_queryPathString;
		string m_startQuerySearchPattern;
		string m_startSearchPattern;


		public override bool Search()
		{

			// The offset is the number of links kept so far, so after 10 links the next request
			// uses start=10.
			m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + this.m_startSearchPattern + m_totalLinksRetrieved.ToString();
			m_baseUri = new Uri(m_fileName);


			bool parsed = base.ParseMe();
			if (parsed)
			{
				// A fresh collection holds only this page's links, while m_totalLinksRetrieved
				// keeps accumulating across calls.
				m_addressLinkCollection = new AddressLinkCollection();
				GetLinks(this.RootStructure, m_addressLinkCollection);
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}
			return parsed;
		}
		public override bool Search(int nextIndex)
		{

			m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + this.m_startSearchPattern + nextIndex.ToString();
			m_baseUri = new Uri(m_fileName);


			bool parsed = base.ParseMe();
			if (parsed)
			{
				m_addressLinkCollection = new AddressLinkCollection();
				GetLinks(this.RootStructure, m_addressLinkCollection);
				m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
				m_totalLinksRetrieved += m_numberOfLinksRetrieved;
			}
			return parsed;
		}

		public override string ToString()
		{
			return "Google";
		}
	}
}
