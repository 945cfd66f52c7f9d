// Stand-in for the web sites of the seven search engines that the Fenlatec.Web.Parser engine parsers query:
// www.google.com, search.yahoo.com, www.altavista.com, web.ask.com, www.alltheweb.com, search.lycos.com and
// search.netscape.com. It listens on 127.0.0.1 as the HTTP proxy the parsers reach through http_proxy, so a
// request line holds the engine's absolute query address. It searches documents.txt (a document matches when
// every query word is a whole word of its title or text, in any case), pages through the matches ten at a time
// and answers a results page in the shape each parser reads. Like the parsers, it counts the start of a page
// from 0 (start, b, stq, o, first) and the page number from 1 (Ask's and Netscape's page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SearchEngines
{
    public class SearchServer
    {
        private const int PageSize = 10;

        private TcpListener m_listener;
        private List<string[]> m_documents = new List<string[]>();

        public static void Main(string[] args)
        {
            SearchServer server = new SearchServer(int.Parse(args[0]));
            Console.WriteLine("Search engines stand-in: http_proxy=http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public SearchServer(int port)
        {
            StreamReader reader = new StreamReader(typeof(SearchServer).Assembly.GetManifestResourceStream("SearchEngines.documents.txt"), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    this.m_documents.Add(line.Split('\t'));
                }
            }
            reader.Close();

            this.m_listener = new TcpListener(IPAddress.Loopback, port);
            this.m_listener.Start();
            Thread thread = new Thread(this.Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)this.m_listener.LocalEndpoint).Port; }
        }

        public void Stop()
        {
            this.m_listener.Stop();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = this.m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // Stop() was called
                }

                try
                {
                    this.Answer(client.GetStream());
                }
                catch (Exception)
                {
                    // a request that is no engine's query gets no answer
                }
                client.Close();
            }
        }

        // Reads "GET http://host/path?query HTTP/1.1" and its headers, and writes the engine's results page.
        private void Answer(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            Uri address = new Uri(reader.ReadLine().Split(' ')[1]);
            while (reader.ReadLine().Length > 0)
            {
                // the headers say nothing the answer needs
            }

            string page = this.ResultsPage(address);
            byte[] body = Encoding.UTF8.GetBytes(page ?? "<html><body>Not found</body></html>");
            byte[] head = Encoding.ASCII.GetBytes((page != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        private string ResultsPage(Uri address)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string pair in address.Query.TrimStart('?').Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    parameters[pair.Substring(0, equals)] = Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                }
            }

            switch (address.Host + address.AbsolutePath)
            {
                case "www.google.com/search":
                    return this.Google(parameters["q"], int.Parse(parameters["start"]));
                case "search.yahoo.com/search":
                    return this.Yahoo(parameters["p"], int.Parse(parameters["b"]));
                case "www.altavista.com/web/results":
                    return this.AltaVista(parameters["q"], int.Parse(parameters["stq"]));
                case "web.ask.com/web":
                    return this.Ask(parameters["q"], int.Parse(parameters["page"]));
                case "www.alltheweb.com/search":
                    return this.AllTheWeb(parameters["q"], int.Parse(parameters["o"]));
                case "search.lycos.com/default.asp":
                    return this.Lycos(parameters["query"], int.Parse(parameters["first"]));
                case "search.netscape.com/ns/search":
                    return this.Netscape(parameters["query"], int.Parse(parameters["page"]));
            }
            return null;
        }

        // The documents whose title or text holds every word of the query.
        private List<string[]> Find(string query)
        {
            string[] words = query.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<string[]> matches = new List<string[]>();
            foreach (string[] document in this.m_documents)
            {
                bool isMatch = words.Length > 0;
                foreach (string word in words)
                {
                    isMatch = isMatch && Regex.IsMatch(document[1] + " " + document[2], @"\b" + Regex.Escape(word) + @"\b", RegexOptions.IgnoreCase);
                }
                if (isMatch)
                {
                    matches.Add(document);
                }
            }
            return matches;
        }

        // The matches from start on, at most a page of them.
        private static List<string[]> Page(List<string[]> matches, int start)
        {
            start = Math.Max(0, Math.Min(start, matches.Count));
            return matches.GetRange(start, Math.Min(PageSize, matches.Count - start));
        }

        private static string Html(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        private static string Count(int number)
        {
            return number.ToString("N0", CultureInfo.InvariantCulture);
        }

        private static string Frame(string title, StringBuilder body)
        {
            return "<html><head><title>" + Html(title) + "</title></head>\n<body>\n" + body + "</body></html>\n";
        }

        // Results in <p>, the total in a <table>: "of about N for".
        private string Google(string query, int start)
        {
            List<string[]> matches = this.Find(query);
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<table width=100% border=0 cellpadding=0 cellspacing=0 bgcolor=#e5ecf9><tr><td nowrap><font size=+1>&nbsp;<b>Web</b></font></td>");
            // The count given here is the exact number of matches, while Google's own results page
            // shows an estimated total after "of about".
            body.Append("<td align=right nowrap><font size=-1>Results <b>" + (start + 1) + "</b> - <b>" + (start + page.Count) + "</b> of about <b>" + Count(matches.Count) + "</b> for <b>" + Html(query) + "</b>.</font></td></tr></table>\n");
            foreach (string[] document in page)
            {
                body.Append("<p class=g><a href=\"" + document[0] + "\">" + Html(document[1]) + "</a><br><font size=-1>" + Html(document[2]) + "<br><span class=a>" + document[0].Substring(7) + " - 5k - </span>");
                body.Append("<nobr><a class=fl href=\"http://64.233.161.104/search?q=cache:" + document[0].Substring(7) + "+" + q + "&amp;hl=en\">Cached</a> - ");
                body.Append("<a class=fl href=\"/search?hl=en&amp;lr=&amp;q=related:" + document[0].Substring(7) + "\">Similar&nbsp;pages</a></nobr></font></p>\n");
            }
            body.Append("<div><a href=\"/search?hl=en&amp;q=" + q + "&amp;start=" + (start + PageSize) + "\">Next</a></div>\n");
            return Frame(query + " - Google Search", body);
        }

        // Results in <div>, their links wrapped as rds.yahoo.com/...**http%3a//address; the total in a <p>.
        private string Yahoo(string query, int start)
        {
            List<string[]> matches = this.Find(query);
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<div id=yschtb><a href=\"http://search.yahoo.com/web?p=" + q + "\">Web</a> <a href=\"http://images.search.yahoo.com/search/images?p=" + q + "\">Images</a> ");
            body.Append("<a href=\"http://video.search.yahoo.com/search/video?p=" + q + "\">Video</a> <a href=\"http://news.search.yahoo.com/search/news?p=" + q + "\">News</a> ");
            body.Append("<a href=\"http://search.yahoo.com/more?p=" + q + "\">More</a></div>\n");
            body.Append("<p id=yschinfo>Results <b>" + (start + 1) + " - " + (start + page.Count) + "</b> of about <b>" + Count(matches.Count) + "</b> for <b>" + Html(query) + "</b></p>\n<div id=yschweb><ol>\n");
            for (int i = 0; i < page.Count; i++)
            {
                string url = page[i][0].Substring(7);
                body.Append("<li><div class=res><a class=yschttl href=\"http://rds.yahoo.com/_ylt=A0geu/SIG=1" + (start + i) + "/EXP=1/**http%3a//" + url + "\">" + Html(page[i][1]) + "</a>");
                body.Append("<div class=abstr>" + Html(page[i][2]) + "</div><span class=url>" + url + "</span> - ");
                body.Append("<a href=\"http://216.109.125.130/search/cache?p=" + q + "&amp;u=" + url + "\">Cached</a> - ");
                body.Append("<a href=\"http://search.yahoo.com/search?p=" + q + "+site%3a" + url + "\">More from this site</a></div></li>\n");
            }
            body.Append("</ol></div>\n");
            return Frame(query + " - Yahoo! Search Results", body);
        }

        // Results in <td>, their links wrapped as rd.yahoo.com/...**http%3a//address; the total as the text of a link in a <div>.
        private string AltaVista(string query, int start)
        {
            List<string[]> matches = this.Find(query);
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<div id=info><a href=\"http://www.altavista.com/web/results?itag=ody&amp;q=" + q + "\">AltaVista found " + Count(matches.Count) + " results</a></div>\n<table>\n");
            body.Append("<tr><td><a href=\"http://www.overture.com/d/sr/?xargs=" + q + "\">Sponsored matches</a></td></tr>\n");
            foreach (string[] document in page)
            {
                string url = document[0].Substring(7);
                body.Append("<tr><td><a class=res href=\"http://rd.yahoo.com/dSRP=av/**http%3a//" + url + "\">" + Html(document[1]) + "</a><br><span class=s>" + Html(document[2]) + "</span><br>");
                body.Append("<span class=ngrn>" + url + "</span> <a href=\"http://www.altavista.com/web/results?itag=ody&amp;q=" + q + "%20host:" + url + "\">More pages from this site</a></td></tr>\n");
            }
            body.Append("<tr><td><a href=\"http://www.altavista.com/web/results?itag=ody&amp;q=" + q + "&amp;stq=" + (start + PageSize) + "\">Next &gt;&gt;</a></td></tr>\n</table>\n");
            return Frame("AltaVista - Web Results: " + query, body);
        }

        // Results in <div> with plain links; the total in a <td>: "Results a-b of N".
        private string Ask(string query, int pageNumber)
        {
            List<string[]> matches = this.Find(query);
            int start = (pageNumber - 1) * PageSize;
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<div id=hdr><a href=\"http://www.ask.com/\">Ask Jeeves</a> <a href=\"http://sp.ask.com/docs/about/products.html\">All Products</a></div>\n");
            body.Append("<table><tr><td>Results " + (start + 1) + "-" + (start + page.Count) + " of " + Count(matches.Count) + " for <b>" + Html(query) + "</b></td></tr></table>\n<div id=results>\n");
            foreach (string[] document in page)
            {
                body.Append("<div class=res><a class=L4 href=\"" + document[0] + "\">" + Html(document[1]) + "</a><div class=abs>" + Html(document[2]) + "</div>");
                body.Append("<span class=url>" + document[0].Substring(7) + "</span> - <a href=\"http://web.ask.com/web?q=" + q + "&amp;save=" + document[0].Substring(7) + "\">Save</a></div>\n");
            }
            body.Append("</div>\n<div id=pager><a href=\"http://web.ask.com/web?q=" + q + "&amp;page=" + (pageNumber + 1) + "\">Next</a></div>\n");
            return Frame("Ask Jeeves - " + query, body);
        }

        // Results in <p>, their links wrapped as rd.yahoo.com/...**http%3a//address; the total in a <td>: "of N".
        private string AllTheWeb(string query, int start)
        {
            List<string[]> matches = this.Find(query);
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<table><tr><td><a href=\"http://www.alltheweb.com/\">AllTheWeb.com</a></td><td>Results " + (start + 1) + " - " + (start + page.Count) + " of " + Count(matches.Count) + " for <b>" + Html(query) + "</b></td></tr></table>\n");
            body.Append("<p class=sponsor><a href=\"http://www.overture.com/d/sr/?xargs=" + q + "\">Sponsored matches</a></p>\n");
            foreach (string[] document in page)
            {
                string url = document[0].Substring(7);
                body.Append("<p class=res><a class=res href=\"http://rd.yahoo.com/dSRP=atw/**http%3a//" + url + "\">" + Html(document[1]) + "</a><br><span class=resTeaser>" + Html(document[2]) + "</span><br>");
                body.Append("<span class=resURL>" + url + "</span> <a href=\"http://www.alltheweb.com/search?cat=web&amp;q=" + q + "&amp;site=" + url + "\">More hits from this site</a></p>\n");
            }
            body.Append("<p><a href=\"http://www.alltheweb.com/search?cat=web&amp;q=" + q + "&amp;o=" + (start + PageSize) + "\">Next</a></p>\n");
            return Frame("AllTheWeb.com Search: " + query, body);
        }

        // Results in <td>, their links as click.lycos.com/...&ru=address; the total in a <td>: "of N".
        private string Lycos(string query, int start)
        {
            List<string[]> matches = this.Find(query);
            List<string[]> page = Page(matches, start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<table>\n<tr><td><a href=\"http://www.lycos.com/about/\">About Lycos</a> | <a href=\"http://help.lycos.com/\">Help</a></td></tr>\n");
            body.Append("<tr><td>Showing Results " + (start + 1) + " - " + (start + page.Count) + " of " + Count(matches.Count) + "</td></tr>\n");
            for (int i = 0; i < page.Count; i++)
            {
                body.Append("<tr><td><a href=\"http://click.lycos.com/director.asp?id=" + (start + i + 1) + "&amp;query=" + q + "&amp;ru=" + page[i][0] + "\">" + Html(page[i][1]) + "</a><br>");
                body.Append(Html(page[i][2]) + "<br><span class=url>" + page[i][0].Substring(7) + "</span></td></tr>\n");
            }
            body.Append("<tr><td><a href=\"http://search.lycos.com/default.asp?pmore=more&amp;query=" + q + "&amp;first=" + (start + PageSize) + "\">Next</a> ");
            body.Append("<a href=\"http://search.lycos.com/refinebox.asp?query=" + q + "\">Narrow your query</a></td></tr>\n");
            body.Append("<tr><td><a href=\"http://www.lycos.com/copyright.html\">Copyright</a> <a href=\"http://www.lycos.com/privacy/\">Privacy Policy</a></td></tr>\n</table>\n");
            return Frame("Lycos Search Results: " + query, body);
        }

        // Results in <div>, their links as search.netscape.com/ns/redir.jsp?...&url=address; no total.
        private string Netscape(string query, int pageNumber)
        {
            int start = (pageNumber - 1) * PageSize;
            List<string[]> page = Page(this.Find(query), start);
            string q = Uri.EscapeDataString(query);
            StringBuilder body = new StringBuilder();
            body.Append("<div id=hdr><a href=\"http://www.netscape.com/\"><img src=\"http://search.netscape.com/img/logo.gif\" alt=\"Netscape\"></a> <a href=\"http://search.netscape.com/help/\">Search Help</a></div>\n<div id=results>\n");
            for (int i = 0; i < page.Count; i++)
            {
                string redirect = "http://search.netscape.com/ns/redir.jsp?query=" + q + "&amp;pos=" + (start + i + 1) + "&amp;url=" + page[i][0];
                body.Append("<div class=res><a href=\"" + redirect + "\">" + Html(page[i][1]) + "</a><div class=snip>" + Html(page[i][2]) + "</div>");
                body.Append("<a href=\"" + redirect + "\" target=_blank>Open in new window</a></div>\n");
            }
            body.Append("</div>\n<div id=pager><a href=\"http://search.netscape.com/ns/search?query=" + q + "&amp;page=" + (pageNumber + 1) + "&amp;nav=next\">Next</a></div>\n");
            body.Append("<div id=ftr><a href=\"http://www.netscape.com/terms/\">Terms of Service</a> <a href=\"http://www.netscape.com/privacy/\">Updated Privacy Policy</a></div>\n");
            return Frame("Netscape Search: " + query, body);
        }
    }
}
