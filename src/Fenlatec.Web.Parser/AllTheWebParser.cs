/*
 * Builds a paged query URL for one web search engine, has the base parser fetch and parse the
 * result page, then walks the parsed HTML tree to collect the result links and the reported total
 * hit count. Search puts together the escaped query and a result offset, runs ParseMe, and on
 * success rebuilds the link collection through GetLinks. GetLinks skips anchors on the engine's
 * own host and the ad host and passes every other href through FilterLink, which unwraps redirect
 * links. The parameterless Search takes its offset from the running count of links retrieved, so
 * calling it again moves to the next page.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Fenlatec.Web.Parser
{
    /// <summary>
    /// Search engine parser for http://www.alltheweb.com
    /// </summary>
    public class AllTheWebParser : SearchEngineParser
    {
        /// <summary>
        /// The lazy group takes the text between "of" and the next whitespace. For example, "1 - 10
        /// of 1,234 results" captures "1,234".
        /// </summary>
        const string       TotalSearchResultPattern = @"of\s+(?<total>.*?)\s+.*";
        /// <summary>
        /// A plain, case-sensitive pre-check that runs before the case-insensitive regex.
        /// </summary>
        const string       SearchResultTermPattern = @"of";

        private string    m_queryPathString;

        private string    m_startQuerySearchPattern;
        private string    m_startSearchPattern;

        public AllTheWebParser(string query)
            : base(query)
        {
            m_startQuerySearchPattern = "http://www.alltheweb.com/search?cat=web&cs=utf8&rys=0&itag=crv&_sb_lang=any&&q=";
            m_startSearchPattern = "&o=";

            // The first URL uses offset 0, and Search builds the URL again before every fetch.
            m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern + 0.ToString();

            m_fileName = m_queryPathString;
            m_encoding = Encoding.UTF8;
            m_source = ReadSource.Web;
            m_baseUri = new Uri(m_fileName);
            m_addressLinkLocation = new Uri("http://www.alltheweb.com");

            // Load search engine's configuarion
            LoadConfiguration("alltheweb.config");
        }

        protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
        {
            if (structure == null)
                return;

            // Only anchors on PARAGRAPH elements count as results. The recursion below still
            // descends into every child, so paragraphs nested at any depth are visited.
            if (structure.TagName == "PARAGRAPH" &&
                structure.Anchors != null &&
                structure.Anchors.Count != 0)
            {
                // Anchors whose href mentions the engine's own host or the ad host are not results
                // and are skipped.
                foreach (HtmlAnchor htmlAnchor in structure.Anchors)
                {
                    // process hrefs
                    if (htmlAnchor.Href.ToString().IndexOf("alltheweb") >= 0)
                        continue;

                    if (htmlAnchor.Href.ToString().IndexOf("overture.com") >= 0)
                        continue;

                    // FilterLink may replace the href with the target that follows its last
                    // asterisk.
                    Uri uri = FilterLink(htmlAnchor.Href);
                    AddressLink addressLink = new AddressLink(uri.ToString(),
                                                      htmlAnchor.Text);

                    linkCollection.Add(addressLink);
                }
            }

            foreach (HtmlStructure childStructure in structure.Structure)
                GetLinks(childStructure, linkCollection);
        }

        protected override int GetTotalSearchResults(HtmlStructure structure)
        {
            int retrieveTotalSearchResults = -1;

            // A result of -1 means no TD anywhere in this subtree produced a count.
            if (structure == null)
                return -1;

            if ((structure.TagName == "TD") &&
                (FindTotalSearchResults(structure.TextArray, out retrieveTotalSearchResults)))
            {
                m_totalSearchResults = retrieveTotalSearchResults;
                m_isTotaSearchResultsFound = true;
                return retrieveTotalSearchResults;
            }

            // This is a depth-first search, and the first non-negative result ends it, so the
            // earliest matching TD in document order wins.
            foreach (HtmlStructure subStructure in structure.Structure)
            {
                retrieveTotalSearchResults = GetTotalSearchResults(subStructure);
                if (retrieveTotalSearchResults >= 0)
                {
                    break;
                }
            }

            return retrieveTotalSearchResults;
        }

        protected override bool FindTotalSearchResults(string text, out int total)
        {
            total = -1;
            if (text.IndexOf(SearchResultTermPattern) < 0)
                return false;

            Match m = Regex.Match(text, 
                    TotalSearchResultPattern,
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // When the regex does not match, the group value is empty and int.Parse throws. A
            // value too large for int, such as "3,000,000,000", also throws. Either way the method
            // returns false with total left at -1.
            try
            {
                string totalString = m.Groups["total"].Value;
                totalString = totalString.Replace(",","");
                total = int.Parse(totalString);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public override bool Search()
        {
            // The offset is m_totalLinksRetrieved. After a first page of 10 links, the next call
            // requests offset 10.
            m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern +
                                                                                  m_totalLinksRetrieved.ToString();
            m_baseUri = new Uri(m_fileName);
            bool success = ParseMe();
            if (success)
            {
                // A fresh collection is created on every successful call, so each call returns
                // only the links from its own page.
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);
                m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
                // This counter builds up across every call, including calls to Search(int), and so
                // it also moves the offset the parameterless overload will use next.
                m_totalLinksRetrieved += m_numberOfLinksRetrieved;
            }

            return success;
        }

        public override bool Search(int nextIndex)
        {
            m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern +
                                                                                  nextIndex.ToString();
            m_baseUri = new Uri(m_fileName);
            bool success = ParseMe();
            if (success)
            {
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);
                m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
                m_totalLinksRetrieved += m_numberOfLinksRetrieved;
            }

            return success;
        }

        protected override Uri FilterLink(Uri link)
        {
            string strLinkPrelimenary = link.ToString();
            // For a redirect href of the form "prefix*target", the absolute URI after the last
            // asterisk is returned. A trailing asterisk leaves nothing to unwrap, so that link is
            // kept.
            int iAsterisk = strLinkPrelimenary.LastIndexOf("*");
            if (iAsterisk < 0)
            {
                return link;
            }
            else if (iAsterisk + 1 == strLinkPrelimenary.Length)
            {
                return link;
            }
            else
            {
                string strLastPartLink = strLinkPrelimenary.Substring(iAsterisk + 1);
                Uri urlWorkLink = null;
                try
                {
                    // If the text after the asterisk is not an absolute URI, this constructor
                    // throws and the original link is returned instead.
                    urlWorkLink = new Uri(strLastPartLink);
                }
                catch(Exception)
                {
                    urlWorkLink = link;
                }
                return urlWorkLink;
            }
        }

        public override string ToString()
        {
            return "AllTheWeb";
        }
    }
}
