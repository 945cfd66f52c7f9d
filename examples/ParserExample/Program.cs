/*
 * Command-line front end to the Fenlatec web parser. With one argument, it parses that file path
 * or HTTP address and prints the page's title, meta names and structure tree. With "search", an
 * engine name and a query, it runs the matching engine parser and prints the reported total and
 * every link found. Both paths attach a console logger to the parser before starting it. The exit
 * code is 0 on success, 1 when parsing or searching returns false, and 2 for bad arguments or an
 * unknown engine.
 */
using System;
using System.Text;
using Fenlatec.Web.Parser;

namespace ParserExample
{
    /// <summary>
    /// ParserExample PATH-OR-HTTP-ADDRESS : prints the title, meta names, structures and anchors of a page.
    /// ParserExample search ENGINE QUERY  : prints the total and each link that the engine's parser finds.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // The search form is checked first. "search google" (two arguments) fails both tests
            // and gets the usage text. A lone "search" is taken as a path.
            if (args.Length == 3 && args[0] == "search")
            {
                return Search(args[1], args[2]);
            }
            if (args.Length != 1)
            {
                Console.WriteLine("usage: ParserExample PATH-OR-HTTP-ADDRESS | search ENGINE QUERY");
                return 2;
            }

            HtmlParser parser = new HtmlParser(args[0], Encoding.UTF8);
            // The handler is attached before ParseMe so that messages raised while parsing reach
            // the console.
            parser.ParserLogEvent += delegate(object sender, ParserEventArgs e) { Console.WriteLine("log: " + e.GetMessage()); };
            if (!parser.ParseMe())
            {
                return 1;
            }

            // A null Header prints an empty title instead of throwing.
            Console.WriteLine("title: " + (parser.Header == null ? string.Empty : parser.Header.Title));
            parser.WriteMetaNames(Console.Out, parser.Header);
            Console.WriteLine("structures: " + parser.TotalStructuresFound);
            parser.WriteStructures(Console.Out, parser.RootStructure);
            return 0;
        }

        private static int Search(string engine, string query)
        {
            SearchEngineParser parser;
            // Lower-casing makes the engine name case-insensitive, so "Google" and "GOOGLE" both
            // select the Google parser.
            switch (engine.ToLower())
            {
                case "google": parser = new GoogleParser(query); break;
                case "yahoo": parser = new YahooParser(query); break;
                case "altavista": parser = new AltaVistaParser(query); break;
                case "ask": parser = new AskParser(query); break;
                case "alltheweb": parser = new AllTheWebParser(query); break;
                case "lycos": parser = new LycosParser(query); break;
                case "netscape": parser = new NetscapeParser(query); break;
                default:
                    Console.WriteLine("engines: google yahoo altavista ask alltheweb lycos netscape");
                    return 2;
            }

            parser.ParserLogEvent += delegate(object sender, ParserEventArgs e) { Console.WriteLine("log: " + e.GetMessage()); };
            if (!parser.Search())
            {
                return 1;
            }

            // The total the parser reports is printed first, then one tab-separated address and
            // text line per link.
            Console.WriteLine("total: " + parser.GetTotalSearchResults());
            foreach (AddressLink link in parser.GetLinks())
            {
                Console.WriteLine(link.GetAddress() + "\t" + link.GetText());
            }
            return 0;
        }
    }
}
