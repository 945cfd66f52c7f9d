using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Fenlatec.Web.Parser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenlatec.Web.Parser.Tests
{
    public class HtmlParserTests : IDisposable
    {
        private const string Page =
            "<!DOCTYPE html>\n<html><head><title>Small &amp; Page</title>\n" +
            "<meta name=\"description\" content=\"A small page\">\n<meta name=\"keywords\" content=\"parser, test\">\n" +
            "<style>body { color: red; }</style>\n<script>var hidden = \"scripted\";</script>\n</head>\n<body>\n" +
            "<!-- commented -->\n<p>Tea &amp; cake &#65;BC</p>\n<a href=\"sub/other.html\">Other page</a>\n" +
            "<div>Inside div <a href=\"http://example.org/x\">Example</a></div>\n</body></html>\n";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "htmlparsertests-" + Guid.NewGuid().ToString("N"));

        public HtmlParserTests()
        {
            Directory.CreateDirectory(folder);
            HtmlParser.IsSaveLinkAsText = false;
        }

        public void Dispose()
        {
            HtmlParser.IsSaveLinkAsText = false;
            Directory.Delete(folder, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private HtmlParser ParseFile(string text)
        {
            HtmlParser parser = new HtmlParser(Write("page.html", text), Encoding.UTF8);
            Assert.True(parser.ParseMe());
            return parser;
        }

        [Fact]
        public void LocalFileGivesTextAnchorsAndHeader()
        {
            HtmlParser parser = ParseFile(Page);

            Assert.Equal("small   page", parser.Header.Title);
            Assert.Equal(new[] { "A small page", "parser, test" }, new[] { parser.Header.Metaname[0], parser.Header.Metaname[1] });
            string text = parser.RootStructure.TextArray;
            Assert.Contains("tea cake Abc", text);
            Assert.Contains("inside div", text);
            Assert.DoesNotContain("scripted", text);
            Assert.DoesNotContain("color", text);
            Assert.DoesNotContain("commented", text);

            Assert.Equal(2, parser.RootStructure.Anchors.Count);
            HtmlAnchor other = (HtmlAnchor)parser.RootStructure.Anchors[0];
            Assert.Equal(new Uri(new Uri(Path.Combine(folder, "page.html")), "sub/other.html"), other.Href);
            Assert.Equal("other page", other.Text.Trim());
            Assert.Equal("http://example.org/x", ((HtmlAnchor)parser.RootStructure.Anchors[1]).Href.ToString());

            Assert.Equal(1, parser.TotalStructuresFound);
            Assert.Same(parser.RootStructure, parser.GetStructureByIndex(1));
            Assert.Null(parser.GetStructureByIndex(2));
            Assert.True(parser.IsLocalParsing());

            // Latin-1 and typographic numeric entities decode; a comment left open at the very end stops the parse cleanly
            Assert.Contains("caf\u00e9 5\u20ac", ParseFile("<p>Caf&#233; 5&#8364;</p><!-- open --").RootStructure.TextArray);
        }

        [Fact]
        public void PageOverHttpTakesCharsetFromHeaderOrMetaTag()
        {
            byte[] latin = Encoding.GetEncoding("iso-8859-1").GetBytes("<html><head><title>Caf\u00e9</title></head><body>cr\u00e8me</body></html>");
            byte[] meta = Encoding.GetEncoding("iso-8859-1").GetBytes(
                "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"><title>Na\u00efve</title></head><body>x</body></html>");

            using (TinyServer server = new TinyServer())
            {
                server.Serve("/header.html", "text/html; charset=iso-8859-1", latin);
                server.Serve("/meta.html", "text/html", meta);

                HtmlParser byHeader = new HtmlParser(server.Address + "header.html", Encoding.UTF8);
                Assert.True(byHeader.ParseMe());
                Assert.Equal("caf\u00e9", byHeader.Header.Title);
                Assert.Contains("cr\u00e8me", byHeader.RootStructure.TextArray);
                Assert.Equal(Encoding.GetEncoding("iso-8859-1"), byHeader.GetEncoding());
                Assert.False(byHeader.IsLocalParsing());

                HtmlParser byMeta = new HtmlParser(server.Address + "meta.html", Encoding.UTF8);
                Assert.True(byMeta.ParseMe());
                Assert.Equal("na\u00efve", byMeta.Header.Title);
                Assert.Equal(Encoding.GetEncoding("iso-8859-1"), byMeta.GetEncoding());

                // a quoted meta charset, with more quoted markup after it on the same line
                server.Serve("/quoted.html", "text/html", Encoding.GetEncoding("iso-8859-1").GetBytes(
                    "<html><head><meta charset=\"iso-8859-1\"><title>Cr\u00e8me</title></head><body class=\"b\">x</body></html>"));
                HtmlParser byQuoted = new HtmlParser(server.Address + "quoted.html", Encoding.UTF8);
                Assert.True(byQuoted.ParseMe());
                Assert.Equal("cr\u00e8me", byQuoted.Header.Title);

                // a charset the runtime does not know falls back to the given encoding
                server.Serve("/unknown.html", "text/html; charset=x-unknown", Encoding.UTF8.GetBytes("<html><head><title>Caf\u00e9</title></head></html>"));
                HtmlParser byUnknown = new HtmlParser(server.Address + "unknown.html", Encoding.UTF8);
                Assert.True(byUnknown.ParseMe());
                Assert.Equal("caf\u00e9", byUnknown.Header.Title);
            }
        }

        [Fact]
        public void LocalCopyIsPublishedUnderItsInternetAddress()
        {
            string path = Write("copy.html", "<html><body><a href=\"next.html\">Next</a></body></html>");
            HtmlParser parser = new HtmlParser(path, "http://www.example.com/site/", Encoding.UTF8);

            Assert.True(parser.ParseMe());
            Assert.True(parser.IsLocalParsing());
            Assert.Equal(new Uri("http://www.example.com/site/"), parser.GetAddressLinkLocation());
            Assert.Equal(new Uri("http://localhost"), new HtmlParser(path, Encoding.UTF8).GetAddressLinkLocation());
            Assert.Equal("next", ((HtmlAnchor)parser.RootStructure.Anchors[0]).Text.Trim());
        }

        [Fact]
        public void ImportantStructuresFromXmlNestTheirOwnTextAndAnchors()
        {
            string xml = Write("structures.xml",
                "<structures>\n  <structure name=\"PARAGRAPH\" startTag=\"p\" endTag=\"/p\"/>\n" +
                "  <structure name=\"DIV\" startTag=\"div\" endTag=\"/div\"/>\n</structures>\n");
            HtmlParser parser = new HtmlParser(Write("page.html", Page), Encoding.UTF8);
            parser.ImportantStructureXmlFile = xml;
            parser.UseImportantStructuresFromXmlFile(true);

            Assert.True(parser.ParseMe());
            Assert.Equal(3, parser.TotalStructuresFound);
            HtmlStructure paragraph = parser.GetStructureByIndex(2);
            HtmlStructure div = parser.GetStructureByIndex(3);
            Assert.Equal("PARAGRAPH", paragraph.TagName);
            Assert.Contains("tea cake", paragraph.TextArray);
            Assert.Equal("DIV", div.TagName);
            Assert.Contains("inside div", div.TextArray);
            Assert.Equal("http://example.org/x", ((HtmlAnchor)div.Anchors[0]).Href.ToString());
            Assert.Equal(1, parser.RootStructure.Anchors.Count);
            Assert.DoesNotContain("inside div", parser.RootStructure.TextArray);
        }

        [Fact]
        public void MissingOrMalformedStructuresXmlLeavesNoStructuresToConsider()
        {
            foreach (string xml in new[] { Path.Combine(folder, "none.xml"), Write("bad.xml", "<structures><structure") })
            {
                HtmlParser parser = new HtmlParser(Write("page.html", Page), Encoding.UTF8);
                parser.ImportantStructureXmlFile = xml;
                parser.UseImportantStructuresFromXmlFile(true);

                Assert.True(parser.ParseMe());
                Assert.Equal(1, parser.TotalStructuresFound);
                Assert.Contains("inside div", parser.RootStructure.TextArray);
            }
        }

        [Fact]
        public void WritersReportWhatWasParsed()
        {
            HtmlParser.IsSaveLinkAsText = true;
            HtmlParser parser = ParseFile(Page);
            StringWriter structures = new StringWriter();
            StringWriter anchors = new StringWriter();
            StringWriter metaNames = new StringWriter();

            parser.WriteStructures(structures, parser.RootStructure);
            parser.WriteAnchors(anchors, parser.RootStructure);
            parser.WriteMetaNames(metaNames, parser.Header);

            Assert.StartsWith("BODY - 0 - 1" + Environment.NewLine, structures.ToString());
            Assert.Contains(anchors.ToString(), structures.ToString());
            Assert.Contains("http://example.org/x\texample", anchors.ToString());
            Assert.Equal("A small page" + Environment.NewLine + "parser, test" + Environment.NewLine, metaNames.ToString());
            Assert.Equal(Environment.NewLine + "small   page" + Environment.NewLine + "A small page" + Environment.NewLine + "parser, test",
                parser.GetMetaNamesString());
            Assert.Contains(Environment.NewLine + "other page", parser.GetAnchorTextString(parser.RootStructure));
            Assert.Contains("other page", parser.RootStructure.TextArray);
        }

        [Fact]
        public void UnreadablePageFailsAndLogsTheFileName()
        {
            string missing = Path.Combine(folder, "missing.html");
            HtmlParser parser = new HtmlParser(missing, Encoding.UTF8);
            string message = null;
            parser.ParserLogEvent += delegate(object sender, ParserEventArgs e) { message = e.GetMessage(); };

            Assert.False(parser.ParseMe());
            Assert.Contains(missing, message);
            Assert.Null(parser.RootStructure);
        }

        /// <summary>
        /// Serves fixed bodies on 127.0.0.1 at a free port, one request at a time.
        /// </summary>
        private sealed class TinyServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly System.Collections.Generic.Dictionary<string, Tuple<string, byte[]>> pages =
                new System.Collections.Generic.Dictionary<string, Tuple<string, byte[]>>();

            public TinyServer()
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Address = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Address);
                listener.Start();
                new Thread(Loop) { IsBackground = true }.Start();
            }

            public string Address { get; private set; }

            public void Serve(string path, string contentType, byte[] body)
            {
                lock (pages) pages[path] = Tuple.Create(contentType, body);
            }

            private void Loop()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Tuple<string, byte[]> page;
                    lock (pages) pages.TryGetValue(context.Request.Url.AbsolutePath, out page);
                    if (page == null)
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        context.Response.Headers["Content-Type"] = page.Item1;
                        context.Response.OutputStream.Write(page.Item2, 0, page.Item2.Length);
                    }
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
