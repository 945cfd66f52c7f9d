/*
 * Builds Lycos result-page URLs for a query, then calls ParseMe and walks RootStructure to collect
 * result links and the reported total hit count. Search pages forward by putting
 * m_totalLinksRetrieved in the "first" offset, so each successful call moves on by the number of
 * links it just collected, while Search(int) takes an explicit offset. GetLinks drops toolbar,
 * paging and footer anchors by substring tests and passes the rest through FilterLink, which pulls
 * the destination URL out of redirect links. GetTotalSearchResults searches depth-first for the
 * first TD cell whose text yields a number.
 */
#region

using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace Fenlatec.Web.Parser
{
    public class LycosParser : SearchEngineParser
    {
        public LycosParser(string query) : base(query)
        {
            m_startQuerySearchPattern = "http://search.lycos.com/default.asp?pmore=more&query=";
            m_startSearchPattern = "&first=";

            // The first page starts at offset 0; both Search overloads rebuild this string with
            // their own offset before parsing.
            m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern + 0;

            m_fileName = m_queryPathString; //start the query to get web page specified with a URL
            m_encoding = Encoding.UTF8; //this is set to indicate that the web page stream contains UTF8 encoded text
            m_source = ReadSource.Web;
            m_baseUri = new Uri(m_fileName);
            m_addressLinkLocation = new Uri("http://www.lycos.com");

            LoadConfiguration("lycos.config");
        }

        protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
        {
            if (null == structure)
                return;
            // Only TD cells with at least one anchor add links, but the recursion below still
            // visits the children of every node, matching TDs included, so anchors in nested cells
            // are collected too.
            if ((structure.TagName == "TD") && (null != structure.Anchors) && (0 != structure.Anchors.Count))
            {
                IList anchors = structure.Anchors;
                foreach (HtmlAnchor anchor in anchors)
                {
                    //if this is the lycos toolbar link, skip to the next link:
                    if (anchor.Text.IndexOf("info") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("about lycos") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("help") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("previous") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("feedback") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("jobs") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("advertise") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("copyright") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("privacy policy") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("conditions") >= 0)
                        continue;
                    if (anchor.Text.IndexOf("find what you are looking") >= 0)
                        continue;
                    // Hrefs carrying "pmore" use the same marker as the query URL built in this
                    // class, so links back to result pages are left out.
                    if (anchor.Href.ToString().IndexOf("pmore") >= 0)
                        continue;
                    if (anchor.Href.ToString().IndexOf("refinebox") >= 0)
                        continue;

                    //fix up this link, matching it against encoded links
                    Uri linkUri = FilterLink(anchor.Href);
                    AddressLink addressLink = new AddressLink(linkUri.ToString(), anchor.Text);
                    linkCollection.Add(addressLink);
                }
            }

            IList structures = structure.Structure;
            foreach (HtmlStructure childStructure in structures)
                GetLinks(childStructure, linkCollection);
        }

        protected override int GetTotalSearchResults(HtmlStructure structure)
        {
            // A value of -1 means not found, both here and from each recursive call; the loop
            // stops at the first child that returns 0 or more.
            int total = -1;
            if (null == structure)
                return -1;
            if ((structure.TagName == "TD") && FindTotalSearchResults(structure.TextArray, out total))
            {
                m_totalSearchResults = total;
                m_isTotaSearchResultsFound = true;
                return total;
            }
            else
            {
                IList structures = structure.Structure;
                foreach (HtmlStructure childStructure in structures)
                {
                    total = GetTotalSearchResults(childStructure);
                    if (total >= 0)
                    {
                        break;
                    }
                }
            }

            return total;
        }

        protected override bool FindTotalSearchResults(string text, out int total)
        {
            total = -1;

            // Quick reject before running the regex: text without "of" cannot hold the count.
            if (text.IndexOf(SearchResultTermPattern) < 0)
                return false;

            // Example: "1 - 10 of 2,345 results" gives the lazy group "2,345", which becomes 2345
            // once the commas are removed. With no match the group is empty, so int.Parse throws
            // and the catch returns false; values too large for an int fail the same way.
            Match m = Regex.Match(text, TotalSearchResultPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            try
            {
                string totalString = m.Groups["total"].Value;
                totalString = totalString.Replace(",", "");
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
            // Example: if the first page gave 10 links, m_totalLinksRetrieved is 10 and the next
            // call requests "&first=10".
            m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern +
                                             m_totalLinksRetrieved;
            m_baseUri = new Uri(m_fileName);

            bool parsed = ParseMe();
            if (parsed)
            {
                // Each call makes a fresh collection, so m_addressLinkCollection only holds the
                // links of the latest page.
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);
                m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
                m_totalLinksRetrieved += m_numberOfLinksRetrieved;
            }

            return parsed;
        }

        public override bool Search(int nextIndex)
        {
            // The explicit offset still adds to m_totalLinksRetrieved, so a later Search()
            // continues from that running sum and not from nextIndex.
            m_fileName = m_queryPathString = m_startQuerySearchPattern + Uri.EscapeDataString(m_query) + m_startSearchPattern + nextIndex;
            m_baseUri = new Uri(m_fileName);

            bool parsed = ParseMe();
            if (parsed)
            {
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);
                m_numberOfLinksRetrieved = m_addressLinkCollection.Count;
                m_totalLinksRetrieved += m_numberOfLinksRetrieved;
            }

            return parsed;
        }

        protected override Uri FilterLink(Uri link)
        {
            string linkString = link.ToString();
            string targetString = string.Empty;

            int idxu = linkString.LastIndexOf("u=http");
            if (idxu >= 0)
            {
                if (idxu + 2 == linkString.Length)
                    return link; //guard
                targetString = linkString.Substring(idxu + 2);
            }
            else
            {
                int idxq = linkString.LastIndexOf("q=http");
                if (idxq < 0)
                    return link;

                int idxai = linkString.LastIndexOf("&ai");
                if (idxq + 2 == linkString.Length)
                    return link;
                if (idxq+2>=idxai)
                    return link;
                targetString = linkString.Substring(idxq + 2, idxai - idxq - 2);
            }
            Uri targetUri = null;
            // A target that does not parse as a Uri falls back to the original link, so callers
            // always get a usable Uri.
            try
            {
                targetUri = new Uri(targetString);
            }
            catch (Exception)
            {

                targetUri = link;
            }
            return targetUri;
        }

        public override string ToString()
        {
            return "Lycos";
        }

        /// <summary>
        /// Captures the shortest run of text after "of" and whitespace, up to the next whitespace.
        /// </summary>
        static readonly string TotalSearchResultPattern = @"of\s+(?<total>.*?)\s+.*";
        static readonly string SearchResultTermPattern = "of";

        /// <summary>
        /// The full URL of the page most recently requested, also copied into m_fileName.
        /// </summary>
        private string m_queryPathString;
        private string m_startQuerySearchPattern;
        private string m_startSearchPattern;
    }
}
