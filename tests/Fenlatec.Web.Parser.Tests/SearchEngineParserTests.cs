/*
 * Runs each search-engine parser against a local search server reached through the process-wide
 * default proxy. It checks the links, link texts and totals a search returns, how a repeated or
 * indexed search moves on through the results, and what a failed download reports. xUnit builds a
 * fresh class instance for each test, so every test gets its own server, and the constructor and
 * Dispose swap WebRequest.DefaultWebProxy in and back out around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Fenlatec.Web.Parser;
using SearchEngines;
using Xunit;

namespace Fenlatec.Web.Parser.Tests
{
    // The engine parsers against the SearchEngines stand-in server, started here on a free port and used as
    // the HTTP proxy: setting WebRequest.DefaultWebProxy is what http_proxy does for a program started with it.
    public class SearchEngineParserTests : IDisposable
    {
        /// <summary>
        /// The five addresses every parser is expected to return for the query "java", in this
        /// order; Assert.Equal on the lists checks order and count as well as content.
        /// </summary>
        private static readonly string[] JavaAddresses =
        {
            "http://java.sun.com/docs/books/tutorial/", "http://www.javaworld.com/", "http://www.eclipse.org/",
            "http://ant.apache.org/", "http://www.jython.org/"
        };

        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the proxy that was in
        /// force before it is replaced, for Dispose to put back.
        /// </summary>
        private readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        private readonly SearchServer server = new SearchServer(0);

        public SearchEngineParserTests()
        {
            // The parsers' requests for their engines' addresses go through this proxy and so
            // reach the local server.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        }

        public void Dispose()
        {
            // The server is stopped before the proxy is restored; DefaultWebProxy is static, so
            // leaving the test proxy in place would route later requests to a stopped port.
            server.Stop();
            WebRequest.DefaultWebProxy = proxy;
        }

        private static List<AddressLink> Links(SearchEngineParser parser)
        {
            // GetLinks yields untyped items; Cast converts each one to AddressLink and throws if
            // one is not.
            return new List<AddressLink>(parser.GetLinks().Cast<AddressLink>());
        }

        private static List<string> Addresses(SearchEngineParser parser)
        {
            return Links(parser).ConvertAll(link => link.GetAddress());
        }

        // Job 1 and 2: the matching documents' addresses and texts, without the site's own links, and the total.
        private static void AssertFindsJava(SearchEngineParser parser, int total)
        {
            Assert.True(parser.Search());
            Assert.Equal(JavaAddresses, Addresses(parser));
            Assert.Equal("the java tutorial", Links(parser)[0].GetText().Trim());
            Assert.Equal(total, parser.GetTotalSearchResults());
        }

        [Fact]
        public void GoogleFindsTheMatchingDocuments()
        {
            AssertFindsJava(new GoogleParser("java"), 5);
        }

        [Fact]
        public void YahooFindsTheMatchingDocuments()
        {
            AssertFindsJava(new YahooParser("java"), 5);
        }

        [Fact]
        public void AltaVistaFindsTheMatchingDocuments()
        {
            AssertFindsJava(new AltaVistaParser("java"), 5);
        }

        [Fact]
        public void AskFindsTheMatchingDocuments()
        {
            AssertFindsJava(new AskParser("java"), 5);
        }

        [Fact]
        public void AllTheWebFindsTheMatchingDocuments()
        {
            AssertFindsJava(new AllTheWebParser("java"), 5);
        }

        [Fact]
        public void LycosFindsTheMatchingDocuments()
        {
            AssertFindsJava(new LycosParser("java"), 5);
        }

        [Fact]
        public void NetscapeFindsTheMatchingDocumentsAndAnswersNoTotal()
        {
            // NetscapeParser is expected to report a total of 0 even though it finds the same five
            // links as the others.
            AssertFindsJava(new NetscapeParser("java"), 0);
        }

        [Fact]
        public void SearchAgainStartsAfterTheLinksRetrievedAndSearchIndexStartsThere()
        {
            GoogleParser parser = new GoogleParser("programming");
            Assert.True(parser.Search());
            // Worked numbers for this run: 13 results, so the first search fills a page of 10, the
            // second takes the remaining 3, and the running total of links retrieved is 13.
            Assert.Equal(10, parser.GetNumberOfLinksRetrieved());
            Assert.True(parser.Search());
            Assert.Equal(3, parser.GetNumberOfLinksRetrieved());
            Assert.Equal(13, parser.GetTotalLinksRetrieved());
            Assert.Equal(13, parser.GetTotalSearchResults());
            Assert.Equal("http://www.php.net/", Links(parser)[2].GetAddress());

            // Search(12) starts at result index 12, the thirteenth and last, so it returns only
            // that one link, and the running total goes on from 13 to 14 rather than restarting.
            Assert.True(parser.Search(12));
            Assert.Equal(new[] { "http://www.php.net/" }, Addresses(parser));
            Assert.Equal(14, parser.GetTotalLinksRetrieved());
        }

        [Fact]
        public void LycosSearchAgainContinuesAfterTheLinksRetrieved()
        {
            LycosParser parser = new LycosParser("programming");
            Assert.True(parser.Search());
            // LycosParser is expected to show the same split of 10 then 3 over the 13 results.
            Assert.True(parser.Search());
            Assert.Equal(3, parser.GetNumberOfLinksRetrieved());
            Assert.Equal(13, parser.GetTotalLinksRetrieved());
        }

        [Fact]
        public void SearchAgainAsksForTheNextPageAndSearchIndexForThatPage()
        {
            AskParser parser = new AskParser("programming");
            Assert.True(parser.Search());
            Assert.True(parser.Search());
            Assert.Equal(3, parser.GetNumberOfLinksRetrieved());
            Assert.Equal("http://www.php.net/", Links(parser)[2].GetAddress());

            // For AskParser the argument selects a page: Search(1) brings back the first page of
            // 10 again, starting with the tutorial, and the running total becomes 10 + 3 + 10 =
            // 23.
            Assert.True(parser.Search(1));
            Assert.Equal(10, parser.GetNumberOfLinksRetrieved());
            Assert.Equal("http://java.sun.com/docs/books/tutorial/", Links(parser)[0].GetAddress());
            Assert.Equal(23, parser.GetTotalLinksRetrieved());
        }

        [Fact]
        public void WithoutServerSearchFailsAndTheLogEventSaysSo()
        {
            // With the server stopped the proxy still points at its port, so the parser's download
            // fails.
            server.Stop();
            List<string> messages = new List<string>();
            LycosParser parser = new LycosParser("java");
            parser.ParserLogEvent += delegate(object sender, ParserEventArgs e) { messages.Add(e.GetMessage()); };

            Assert.False(parser.Search());
            // Exactly one log message is expected, naming the query address the parser requested,
            // and no links list is kept after the failure.
            Assert.Equal(new[] { "Problem occurred while downloading the http://search.lycos.com/default.asp?pmore=more&query=java&first=0" }, messages);
            Assert.Null(parser.GetLinks());
        }
    }
}
