/*
 * Defines an address-and-text link pair and an abstract base for parsers of search result pages,
 * built on the HTML parser. Subclasses run the search, fill the link collection and set the
 * counts, which the base exposes through getters. The total result count comes from the cached
 * field once its flag is set; otherwise it is recomputed from the root structure on each call.
 */
using System;
using Fenlatec.Web.Parser.Utils;
using System.Reflection;
using System.IO;

namespace Fenlatec.Web.Parser
{
	public class AddressLink
	{
		private string m_address;
		private string m_text;
		
		public AddressLink(string address,string text)
		{
			m_address=address;
			m_text=text;
		}
		public string GetAddress()
		{
			return m_address;
		}
		public string GetText()
		{
			return m_text;
		}

	}


	public abstract class SearchEngineParser:HtmlParser
	{		
		protected string m_query;
		protected int m_numberOfLinksRetrieved;
		protected int m_totalLinksRetrieved;		
		protected AddressLinkCollection m_addressLinkCollection;

		protected bool m_isTotaSearchResultsFound=false;
		/// <summary>
		/// -1 means the total is not yet known; it is returned only after
		/// m_isTotaSearchResultsFound becomes true.
		/// </summary>
		protected int m_totalSearchResults=-1;
		
		protected abstract void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection);
        protected abstract int GetTotalSearchResults(HtmlStructure structure);
        protected abstract bool FindTotalSearchResults(string text,out int total);

		public abstract bool Search();
		public abstract bool Search(int nextIndex);
		public SearchEngineParser(string query)
		{
			m_query=query;
		}
		public string GetQuery()
		{
			return m_query;
		}
		
		public AddressLinkCollection GetLinks()
		{
			return m_addressLinkCollection;
		}
		public int GetTotalSearchResults()
		{
			if(m_isTotaSearchResultsFound)
				return m_totalSearchResults;
			else
				return GetTotalSearchResults(RootStructure);
		}

		/// <summary>
		/// The default returns each link unchanged, and subclasses may override it to rewrite the
		/// link.
		/// </summary>
		protected virtual Uri FilterLink( Uri link )
		{
			return link;
		}

		public int GetNumberOfLinksRetrieved()
		{
			return this.m_numberOfLinksRetrieved;
		}
		public int GetTotalLinksRetrieved()
		{
			return this.m_totalLinksRetrieved;
		}

		protected void LoadConfiguration(string configName)
		{
			Assembly assembly=GetType().Assembly;
			Stream stream=null;
			
			string[] resources=assembly.GetManifestResourceNames();

			for(int i=0;i<resources.Length;i++)
			{
				string resourceName=resources[i];
				// This matches by substring, so the first resource name containing configName
				// wins; for example, "a.xml" also matches "data.xml".
				if(resourceName.IndexOf(configName)>=0)
				{
					stream=assembly.GetManifestResourceStream(resourceName);
					break;
				}
			}

			// A missing resource raises an IOException naming both the configuration and the
			// assembly.
			if(stream==null)
				throw new System.IO.IOException(string.Format("Configuration {0} was not found in the resource {1}",configName,assembly.FullName ));

			m_structsToConsider=Structure.ReadXml(new StreamReader(stream));
			m_structureXmlFile=configName;		

		}


	}//class SearchEngineParser


}//namespace
