/*
 * Builds AltaVista result-page URLs for a query, parses each fetched page and gathers outbound
 * result links found in table cells. The constructor fixes the URL pieces and starts at offset 0.
 * Search() takes its offset from the running count of links already retrieved, while Search(int)
 * uses the caller's offset. Each successful parse replaces the link collection. The overall hit
 * count is read from DIV anchor text such as "AltaVista found 150,294 results".
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Fenlatec.Web.Parser
{
	public class AltaVistaParser:SearchEngineParser
	{
		public AltaVistaParser(String query):base(query)
		{

			m_startQuerySearchPattern					="http://www.altavista.com/web/results?itag=ody&kgs=1&kls=0&q=";
			m_startSearchPattern						="&stq=";
			// The stq value is the result offset, so the query "a b" gives "...&q=a%20b&stq=0".
			m_queryPathString							=m_startQuerySearchPattern+Uri.EscapeDataString(m_query)+m_startSearchPattern+(0).ToString();

			m_fileName									=m_queryPathString;
			m_encoding									=System.Text.Encoding.UTF8;
			m_source									= ParserBasics.ReadSource.Web;
			m_baseUri									= new Uri(m_fileName);
			m_addressLinkLocation						= new Uri("http://www.altavista.com");

			LoadConfiguration("altavista.config");
		}

		protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
		{
			if(structure==null)
				return;
			
			Uri		linkUri;
			AddressLink altLink;

			if(structure.TagName=="TD" &&
				structure.Anchors != null &&
				structure.Anchors.Count != 0)
			{
				IList anchors=structure.Anchors;
				foreach(HtmlAnchor thisAnchor in anchors)
				{
					linkUri=FilterLink(thisAnchor.Href);
					// Substring tests on the whole filtered URL, so any URL containing either text
					// anywhere is dropped.
					if(linkUri.ToString().IndexOf("altavista.com")>=0)
						continue;

					if(linkUri.ToString().IndexOf("overture.com")>=0)
						continue;

					altLink=new AddressLink(linkUri.ToString(),thisAnchor.Text);
					linkCollection.Add(altLink);
				}
			}//</TD>

			// Children are walked whether or not this node was a TD, so cells nested at any depth
			// add links.
			IList subStructures=structure.Structure;
			foreach(HtmlStructure childStructure in subStructures)
				GetLinks(childStructure,linkCollection);
		}

		protected override int GetTotalSearchResults(HtmlStructure structure)
		{
			//AltaVista found 150,294 results

			int total=-1;
			if(structure==null)
				return total;

			if(structure.TagName=="DIV" &&
				structure.Anchors != null &&
				structure.Anchors.Count != 0)
			{
				IList anchors=structure.Anchors;
				foreach(HtmlAnchor thisAnchor in anchors)
				{
					// This IndexOf is case-sensitive, unlike the regex, which ignores case.
					if(			thisAnchor.Text.IndexOf(SearchResultTermPattern)>=0 &&
								FindTotalSearchResults(thisAnchor.Text,out total))
					{
							m_totalSearchResults=total;
							m_isTotaSearchResultsFound=true;
							return total;
					}

				}
			}//</DIV>
			IList subStructures=structure.Structure;
			foreach(HtmlStructure childStructure in subStructures)
			{
				// A subtree with no count returns -1, and the first subtree with a count of zero
				// or more ends the loop.
				total=GetTotalSearchResults(childStructure);
				if(total>=0)
				{
					break;
				}
			}
			return total;
		}

		private static readonly string TotalSearchResultPattern="altavista found\\s+(?<total>.*?)\\s+results";
		private static readonly string SearchResultTermPattern ="altavista found";
		protected override bool FindTotalSearchResults(String text, out int total)
		{
			total=-1;
			// With no match the group value is empty, so int.Parse throws and the method returns
			// false, as it does on overflow; "150,294" becomes 150294.
			Match    m	=Regex.Match(text,TotalSearchResultPattern,RegexOptions.Singleline | RegexOptions.IgnoreCase);
			try
			{
				String matchText=m.Groups["total"].Value;
				matchText=matchText.Replace(",","");
				total=int.Parse(matchText);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public override bool Search()
		{
                        // If the previous page yielded 10 links, the next request uses stq=10.
                        m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) +
				m_startSearchPattern + m_totalLinksRetrieved.ToString();			
			
			m_baseUri									= new Uri(m_fileName);
			bool isOK=ParseMe();

			if(isOK)
			{
				m_addressLinkCollection=new AddressLinkCollection();
				GetLinks(RootStructure,m_addressLinkCollection);

				m_numberOfLinksRetrieved=m_addressLinkCollection.Count;
				m_totalLinksRetrieved+=m_numberOfLinksRetrieved;
			}
			return isOK;
		}

		public override bool Search(int nextIndex)
		{
			m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) +
				m_startSearchPattern + nextIndex.ToString();			;

			m_baseUri									= new Uri(m_fileName);
			bool isOK=ParseMe();

			if(isOK)
			{
				m_addressLinkCollection=new AddressLinkCollection();
				GetLinks(RootStructure,m_addressLinkCollection);

				m_numberOfLinksRetrieved=m_addressLinkCollection.Count;
				// This call also adds to the running total, which moves the offset that a later
				// Search() uses.
				m_totalLinksRetrieved+=m_numberOfLinksRetrieved;
			}
			return isOK;
		}

		protected override Uri FilterLink(Uri link)
		{

			String linkStr=link.ToString();
			int astrIndex=linkStr.LastIndexOf("*");
			if(astrIndex < 0)
				return link;
			if((astrIndex+1) == linkStr.Length)
				return link;

			String targetString=linkStr.Substring(astrIndex+1);
			Uri     targetUri=null;
			try
			{
				targetUri=new Uri(targetString);
			}
			catch(Exception)
			{
				targetUri=link;
			}
			return targetUri;
		}

		private String m_queryPathString;
		private String m_startQuerySearchPattern;
		private String  m_startSearchPattern;

		public override string ToString()
		{
			return "AltaVista";
		}
	}
}
