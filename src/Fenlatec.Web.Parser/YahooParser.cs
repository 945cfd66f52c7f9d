/*
 * Builds Yahoo web search URLs for a query, loads each result page through the base parser, and
 * walks the parsed HTML tree to collect result links and the total hit count. The constructor
 * builds the first page URL with offset 0 and loads "yahoo.config". Each Search call rebuilds the
 * URL with a new "&b=" offset, calls ParseMe, then fills a fresh link collection by recursing from
 * RootStructure. GetLinks drops navigation anchors using text and href filters and passes each
 * kept href through FilterLink. GetTotalSearchResults recurses until a PARAGRAPH yields a count,
 * which FindTotalSearchResults stores in base fields.
 */
namespace Fenlatec.Web.Parser
{
    public class YahooParser  : SearchEngineParser
    {
        private string      m_queryPathString;
        private string      m_startQuerySearchPattern;
        private string      m_startSearchPattern;
        /// <summary>
        /// Lazy groups capture the text between the first "about" and the following "for", so "1 -
        /// 10 of about 1,234,000 for cats" yields "1,234,000".
        /// </summary>
        private static readonly string  TotalSearchResultPattern = @".*?about\s+(?<total>.*?)\s+for.*";
        /// <summary>
        /// Case-sensitive pre-check: text without this phrase is rejected before any regex is
        /// built.
        /// </summary>
        private static readonly string  SearchResultTermPattern  = @"of about";
       #region Constructors

        public YahooParser(string query) : base(query)
        {
            m_startQuerySearchPattern    = "http://search.yahoo.com/search?prssweb=Search&&cop=&ei=UTF-8&fl=0&fr=FP-tab-web-t&p=";
            m_startSearchPattern        = "&b="; 

            // The query is escaped so spaces and symbols survive inside the p parameter, and the
            // page offset starts at 0.
            m_queryPathString           = m_startQuerySearchPattern + System.Uri.EscapeDataString(m_query) + m_startSearchPattern + (0).ToString();
            
            m_fileName                  = m_queryPathString;
            m_encoding                  = System.Text.Encoding.UTF8;
            m_source                    = ReadSource.Web;
            m_baseUri                   = new System.Uri(m_fileName);
            m_addressLinkLocation       = new System.Uri("http://www.yahoo.com");
            
            LoadConfiguration("yahoo.config");
        }
              #endregion

       #region Methods

        protected override void GetLinks(HtmlStructure structure, AddressLinkCollection linkCollection)
        {
            // Ends recursion on a null node.
            if (structure == null)  return;
           
            if( structure.TagName == "DIV" && structure.Anchors != null && structure.Anchors.Count != 0)
            {
                System.Collections.IList  anchors = structure.Anchors;
                
                foreach ( HtmlAnchor anchor in anchors)
                {
                    // Each test is a case-sensitive substring match on the anchor text, so a
                    // result titled "world news" is skipped just like the "news" tab.
                    if( anchor.Text.IndexOf("yahoo")     >= 0)       continue;
                    if( anchor.Text.IndexOf("web")       >= 0)       continue;
                    if( anchor.Text.IndexOf("images")    >= 0)       continue;
                    if( anchor.Text.IndexOf("video")     >= 0)       continue;
                    if( anchor.Text.IndexOf("directory") >= 0)       continue;
                    if( anchor.Text.IndexOf("local")     >= 0)       continue;
                    if( anchor.Text.IndexOf("news")      >= 0)       continue;
                    if( anchor.Text.IndexOf("shopping")  >= 0)       continue;
                    if( anchor.Text.IndexOf("help")      >= 0)       continue;
                    if( anchor.Text.IndexOf("open")      >= 0)       continue;
                    if( anchor.Text.IndexOf("search")    >= 0)       continue;
                    if( anchor.Text.IndexOf("save")      >= 0)       continue;
                    if( anchor.Text.IndexOf("block")     >= 0)       continue;
                    if( anchor.Text.IndexOf("cached")    >= 0)       continue;
                    if( anchor.Text.IndexOf("more")      >= 0)       continue;
                    if( anchor.Text.IndexOf("about")     >= 0)       continue;
                    if( anchor.Text.IndexOf("translate this page")     >= 0)       continue;
                    // Hrefs containing "+" or pointing into the Yahoo directory are skipped as
                    // well.
                    if( anchor.Href.ToString().IndexOf("+") >= 0)    continue;
                    if( anchor.Href.ToString().IndexOf("dir.yahoo") >= 0)    continue;

                    // Kept hrefs are unwrapped by FilterLink before being stored with their anchor
                    // text.
                    System.Uri          linkUrl     = FilterLink(anchor.Href);
                    AddressLink         addressLink = new AddressLink(linkUrl.ToString(), anchor.Text);
                    
                    linkCollection.Add(addressLink);
                }
            }
            
            // Children are always visited, whether or not this node was a matching DIV, so nested
            // DIVs are scanned too and links arrive in depth-first document order.
            System.Collections.IList     subStructure      = structure.Structure;
            
            foreach( HtmlStructure subStruct in subStructure)   GetLinks(subStruct, linkCollection);
        }
        
        protected override int GetTotalSearchResults(HtmlStructure structure)
        {
            // -1 means no count has been found, and any non-negative value ends the search.
            int     totalSearchResults  = -1;
            if (structure == null) return -1;

            // Only PARAGRAPH elements are checked for the count.
            if( structure.TagName == "PARAGRAPH" && FindTotalSearchResults(structure.TextArray, out totalSearchResults) )  return totalSearchResults;
                
            System.Collections.IList     subStructure      = structure.Structure;
            
            foreach( HtmlStructure subStruct in subStructure)
            {
                totalSearchResults      = GetTotalSearchResults(subStruct);
                // Stops at the first child subtree that yields a count. If none does, the result
                // is -1, either from the initial value or from the last child searched.
                if( totalSearchResults  >=0 ) break;
            }
            return totalSearchResults;
        }
        
        protected override bool FindTotalSearchResults(string text, out int total)
        {
            total                       = -1;

            // On this early return, total stays -1.
            if( text.IndexOf(SearchResultTermPattern)   < 0 )   return false;
       
            System.Text.RegularExpressions.Regex    totalSearchResultPattern    = new System.Text.RegularExpressions.Regex(TotalSearchResultPattern , System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
            System.Text.RegularExpressions.Match    match                       = totalSearchResultPattern.Match(text);
            
            // If the regex did not match, the group value is empty and int.Parse throws. An
            // oversized count throws an overflow exception. Both cases are caught and return
            // false.
            try
            {
                string  result  = match.Groups["total"].Value;
                // Strips thousands separators, so "1,234,000" parses as 1234000.
                result          = result.Replace(",", "");      

                total           = int.Parse(result);
            }
            catch(System.Exception)
            {
                return false;
            }
            
            // Recording the result in the base fields lets callers read the count without walking
            // the tree again.
            m_totalSearchResults            = total;
            m_isTotaSearchResultsFound      = true; 
                
            return true;
        }

        public override bool Search()
        {
            // The offset is the running count of links kept so far. After two pages that each keep
            // 10 links, the next request uses b=20.
            m_fileName                  = m_queryPathString         = m_startQuerySearchPattern + System.Uri.EscapeDataString(m_query) + m_startSearchPattern + m_totalLinksRetrieved.ToString();
            m_baseUri                    = new System.Uri(m_fileName);
            
            bool    parsed  = ParseMe();
            if( parsed )
            {
                // Each page gets a new collection, so the previous page's links are replaced
                // rather than appended.
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);
            
                m_numberOfLinksRetrieved        = m_addressLinkCollection.Count;
                m_totalLinksRetrieved          += m_numberOfLinksRetrieved;
            }
            return parsed;
        }

        public override bool Search(int nextIndex)
        {
            // Uses the caller's offset instead of the running count, but still adds this page's
            // links to m_totalLinksRetrieved.
            m_fileName      = m_queryPathString   = m_startQuerySearchPattern + System.Uri.EscapeDataString(m_query) + m_startSearchPattern + nextIndex.ToString();
            m_baseUri                = new System.Uri(m_fileName);
            
            bool    parsed  = ParseMe();
            if( parsed )
            {
                m_addressLinkCollection = new AddressLinkCollection();
                GetLinks(RootStructure, m_addressLinkCollection);

                m_numberOfLinksRetrieved        = m_addressLinkCollection.Count;
                m_totalLinksRetrieved          += m_numberOfLinksRetrieved;
            }
            return parsed;
        }

        protected override System.Uri FilterLink(System.Uri link)
        {
            string      linkString  = link.ToString();
            int         index       = linkString.LastIndexOf("*");
            
            // With no '*', or with '*' as the last character, the link is returned unchanged.
            if( index < 0   || ( index + 1 ) == ( linkString.Length ) )     return link;

            string      newLink     = linkString.Substring(index+1);

            System.Uri  newUri      = null;

            // If the text after '*' is not a valid absolute URI, the original link is kept.
            try                 { newUri    = new System.Uri(newLink); }
            catch(System.Exception)  {  newUri  = link;       }

            return newUri;
        }
        
       #endregion Methods
        
		#region overriden methods
       
        public override string ToString()                               {     return "Yahoo";       }
        
       #endregion

	
    }
}
