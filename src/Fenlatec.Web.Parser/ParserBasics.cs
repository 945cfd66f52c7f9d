using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Fenlatec.Web.Parser.Utils;

namespace Fenlatec.Web.Parser
{
   /// <summary>
   /// Fenlatec.Web.Parser provides the essential parsing capabilities.
   /// </summary>
   public class ParserBasics
   {
      #region Protected members

      /// <summary>
      /// Represents a search direction during parsing.
      /// </summary>
      protected enum FindDirection    { Right, Left };

      /// <summary>
      /// Represents the location of the document that we are going to read.
      /// This class supports reading from the Internet or local disc.
      /// </summary>
      protected enum ReadSource       { Web, Local };

      protected Structure[] m_structsToConsider = null;
      protected string m_structureXmlFile       = null;
      protected string m_fileName;
      protected Encoding m_encoding;
      protected int m_index;

      /// <summary>
      /// Entire document that we are going to deal with.
      /// </summary>
      protected int m_bufferLength;
      protected string m_buffer;

      protected ParserBasics.ReadSource m_source;

      protected Uri m_baseUri; // identifies the full path to the file

      /// <summary>
      /// This parameter is used if the parsed HTML pages are HTTP publishing mapping path
      /// such as http://localhost/presentation?partenr=934, while the actural baseUri
      /// is cp_webparser.aspx?url=http://localhost/presentation%3fpartenr%3d934
      /// </summary>
      protected Uri m_addressLinkLocation = null;

      /// <summary>
      /// Unicode pattern for special entity charcters.
      /// </summary>
      protected static string PatternUnicode;

      #endregion
      
      #region Public members

      /// <summary>
      /// Constructor
      /// </summary>
      protected ParserBasics() { }

      /// <summary>
      /// Static constructor
      /// </summary>
      static ParserBasics()
      {
         // Matches a decimal character reference of one to four digits, so "&#233;" captures
         // "233"; five or more digits do not match and give (char)0.
         PatternUnicode = @"&#(\d{1,4});";
      } //static constructor

      /// <summary>
      /// Constructor for an instance of the ParserBasics.
      /// </summary>
      /// <param name="filename">Full path to the document that we are going to deal with.
      /// Whether we are dealing with the internet or local file system, it depends
      /// on the form of the filename. If the filename is in the URI form, that is,
      /// it starts with http, than we are dealing with the Internet, otherwise
      /// we are dealing with a local file system.</param>
      /// <param name="encoding">Represents character encoding, which is going
      /// to be used when reading from the document.</param>
      protected ParserBasics(string filename, Encoding encoding)
      {
         // The "http" prefix test is case-sensitive and also covers "https"; anything else is
         // treated as a local path.
         m_fileName = filename;
         m_encoding = encoding;

         // Where is the resource. If not on the web, we are assuming 
         // that the resource is located on a local disc.
         if(filename.StartsWith("http"))
         {
            // World Wide Web resource
            m_source = ParserBasics.ReadSource.Web;
            m_baseUri = new Uri(filename);
         }
         else
         {
            // Local resource
            m_source = ParserBasics.ReadSource.Local;
            if(this.m_fileName.StartsWith("file:///"))
               this.m_fileName = this.m_fileName.Substring(8);
            m_fileName = Regex.Replace(m_fileName, "%20", " ");
            // The path must be absolute here, otherwise the Uri constructor throws.
            m_baseUri = new Uri(m_fileName);
         }
         
         m_addressLinkLocation = new Uri("http://localhost");

      } //ParserBasics ctor

      /// <summary>
      /// Constructor for an instance of ParserBasics.
      /// </summary>
      /// <param name="internetPath">Full path to the document that we are going to deal with.
      /// Whether we are dealing with the internet or local file system, it depends
      /// on the form of the filename. If the filename is in the URI form, that is,
      /// it starts with http, than we are dealing with the Internet, otherwise
      /// we are dealing with a local file system.</param>
      /// <param name="addressLinkLocation">Alternate address location in the URI form,
      /// that is when reading from a local resource we need to simulate publication of
      /// this resource to the world. The "published" HTML file has to point to
      /// its address on the Internet.</param>
      /// <param name="encoding">Represents character encoding, which is going
      /// to be used when reading from the document.</param>
      protected ParserBasics(string internetPath, string addressLinkLocation, 
                             Encoding encoding)
      {
         m_fileName = internetPath;
         try
         {
            // An unparsable or null location falls back to localhost instead of failing
            // construction.
            m_addressLinkLocation = new Uri(addressLinkLocation);
         }
         catch(Exception)
         {
            m_addressLinkLocation = new Uri("http://localhost");
         }
         m_encoding = encoding;

         // Where is the resource. If not on the web, we are assuming 
         // that the resource is located on a local disc.
         if(internetPath.StartsWith("http"))
         {
            m_source = ParserBasics.ReadSource.Web;
         }
         else
         {
            m_source = ParserBasics.ReadSource.Local;
            if(this.m_fileName.StartsWith("file:///"))
               this.m_fileName = this.m_fileName.Substring(8);
            this.m_fileName = Regex.Replace(m_fileName, "%20", " ");
         }
         
         m_baseUri = new Uri(internetPath);
      } //ParserBasics ctor

      /// <summary>
      /// Instructs the ParserBasics class to use an xml file that specifies the tags
      /// and the tag attributes, if any, that are important to consider. In this case 
      /// we identifying HTML pages and not other type of pages, such as XML.
      /// If the tag does not have a corresponding close tag, than the ParserBasics 
      /// class is smart enough to identify this tag and still treat it as if it had
      /// an open and close tag, which it doesn't.
      /// An xml file that specifies the important structures in an HTML page has the 
      /// following form:
      /// 
      /// <structures>
      ///    <structure name="Open Paragraph Structure" startTag="P" endTag="/P"/>
      ///    <structure name="Line Break Structure" startTag="BR" endTag="/BR"/>
      ///    <structure name="Anchor Structure" startTag="A href=" endTag="/A"/>
      /// </structures>
      ///
      /// The startTag atribute does not include open brace, nor the close tag atrribute
      /// includes this brace.
      ///
      /// </summary>
      public string ImportantStructureXmlFile
      {
         get
         {
            return m_structureXmlFile;
         }
         set
         {
            m_structureXmlFile = value;
         }
      } //ImportantStructureXmlFile

      /// <summary>
      /// Reads structure information from xml file and populates the m_structsToConsider
      /// </summary>
      public void UseImportantStructuresFromXmlFile(bool isUse)
      {
         // false clears the list; a missing file, null path or bad XML also leaves it null, so a
         // failed load looks the same as not using one.
         if(!isUse)
         {
            m_structsToConsider = null;
            return;
         }

         try
         {
            m_structsToConsider = Structure.ReadXml(new StreamReader(m_structureXmlFile));
         }
         catch(Exception)
         {
            m_structsToConsider = null;
         }
      } //UseImportantStructuresFromXmlFile()

      /// <summary>
      /// Returns raw html
      /// </summary>
      public string RawHtml
      {
         get
         {
            return m_buffer;
         } //Get
      } //RawHtml

      /// <summary>
      /// Reveals whether the index is at the end of the document. That is 
      /// whether all document has been processed.
      /// </summary>
      /// <returns>true if the index is at the end of the document</returns>
      protected bool Eof()
      {
         return Eof(1);
      } //Eof() main

      /// <summary>
      /// Reveals whether the index is at the end of the document.
      /// </summary>
      /// <param name="position">relative position to the current index on the right side</param>
      /// <returns>true if the relative position is ahead of the end of document</returns>
      protected  bool Eof(int position)
      {
         if(position > 0)
         {
            // With position 1 this is true once m_index reaches m_bufferLength: for length 10,
            // index 9 is not at the end, index 10 is.
            return (m_bufferLength < m_index+position);
         } //if()
         
         // Zero and negative offsets only check for running off the start of the buffer.
         return (0 > m_index + position);
      } //Eof() variant

      /// <summary>
      /// Advances index by one character.
      /// </summary>
      protected void AdvanceIndex()
      {
         AdvanceIndex(1);
      } //AdvanceIndex() main

      /// <summary>
      /// Advances index by the specified number of characters.
      /// </summary>
      /// <param name="position">relative position number to the right side of the index</param>
      protected void AdvanceIndex(int position)
      {
         m_index += position;
      } //AdvanceIndex() variant

      /// <summary>
      /// Gets the current character.
      /// </summary>
      /// <returns></returns>
      protected char CurrentChar()
      {
         return CurrentChar(0);
      } //CurrentChar() main

      /// <summary>
      /// Gets the current character at the specified position.
      /// </summary>
      /// <param name="position">relative position number to the right side of the index </param>
      /// <returns></returns>
      protected char CurrentChar(int position)
      {
         // Every read is lower-cased, so all comparison text must be lower case; there is no
         // bounds check, so callers must test Eof first.
         return char.ToLower(m_buffer[m_index + position]);
      } //CurrentChar () variant


      /// <summary>
      /// Compares index char with a character.
      /// </summary>
      /// <param name="text">text</param>
      /// <returns>true if the text exists at the given index</returns>
      protected bool Compare(char text)
      {
         return (CurrentChar(0) == text);
      } //Compare() main

      /// <summary>
      /// Compares index char with a character
      /// </summary>
      /// <param name="text">char</param>
      /// <returns>true if the text exists at the given index</returns>
      protected bool Compare(string text)
      {
         return Compare(text, 0, ParserBasics.FindDirection.Right);
      } //Compare() main

      /// <summary>
      /// Compares a string with a text in the document. This text is searched
      /// either in the left or the right direction, depending on the flag of the call. 
      /// Assumption: All characters of the text are in lower case.
      /// </summary>
      /// <param name="text">text</param>
      /// <param name="relativePosition">given text is going to be searched starting from
      /// the relative position by the given direction.</param>
      /// <param name="direction">search direction</param>
      /// <returns>true if text exists in the document at the current index according to
      /// direction flag.</returns>
      protected bool Compare(string text, int relativePosition, 
                             FindDirection direction)
      {
         switch(direction)
         {
            // Requires m_index + text.Length to stay within the buffer. The loop starts at
            // text[relativePosition], so with offset 1 the first pattern character is assumed to
            // be the one under the index: for "</a" at '<', '/' is checked at index+1 and 'a' at
            // index+2.
            case ParserBasics.FindDirection.Right:
               // Check whether we play with memory
               if( Eof(text.Length) )
               {
                   return false;
               }
               
               // Inspect from the left to the right, going on in the positive direction
               for(int i = relativePosition; i < text.Length; i++)
               {
                  if( Eof(relativePosition+1) )
                     break;

                  // Forget about upper cases
                  if(!CurrentChar(relativePosition).Equals(text[i]))
                  {
                     return false;
                  }
                  relativePosition++;
               }
               return true;

            // With offset 0 this requires m_index >= text.Length - 1, e.g. index 3 or more for
            // "</a>"; the pattern is matched backwards so its last character sits under the index.
            case ParserBasics.FindDirection.Left:
               // Check whether we play with memory
               if(Eof(relativePosition-text.Length+1))
               {
                  return false;
               }                  
                 
               // Inspect from the right to the left, going on in the negative direction
               for(int i = text.Length-1; i >= 0; i--)
               {
                  // Forget about uppercases
                  if(!CurrentChar(relativePosition).Equals(text[i]))
                  {
                     return false;
                  }
                  relativePosition--;
               }
               return true;
            default:
               return false;
         } //switch
      } //Compare() variant

      /// <summary>
      /// Gets the current index.
      /// </summary>
      protected int CurrentIndex
      {
         get { return m_index; }
      } //CurrentIndex

      /// <summary>
      /// Skips white space.
      /// </summary>
      protected void SkipWhiteSpace()
      {
         // Only spaces and tabs are skipped; line breaks stop the scan.
         while(!Eof())
         {
            if(!Compare(' ') && !Compare('\t'))
               break;
            AdvanceIndex();
         }
      } //SkipWhiteSpace()

      /// <summary>
      /// Skips until the given character is found.
      /// </summary>
      /// <param name="endChar">character to search for.</param>
      protected void SkipUntilEndOf(char endChar)
      {
         // Stops on the character or at the end with m_index equal to the buffer length; endChar
         // must be lower case since CurrentChar lowers the buffer.
         while(!Eof())
         {
            if(CurrentChar() == endChar)
               break;
            AdvanceIndex();
         } //while
      } //SkipUntilEndOf()

      /// <summary>
      /// We're reading a tag, that is, we skip everything until we reach white space
      /// or a tag close character.
      /// </summary>
      /// <returns></returns>
      protected string ReadTag()
      {
         // The first character is taken without an Eof check, so the index must be on a character.
         StringBuilder tagBuilder = new StringBuilder();

         // Add the first character, since we know it is a letter or digit
         char ch = CurrentChar();
         tagBuilder.Append(ch);
         AdvanceIndex();
         
         while(!Eof())
         {
            ch = CurrentChar();
            // The name ends at the first non-letter-or-digit and comes back lower-cased: "H1 "
            // gives "h1", "my-tag" gives "my"; the index is left on the stopping character.
            if(!char.IsLetterOrDigit(ch))
               break;
            tagBuilder.Append(ch);
            AdvanceIndex();
         }

         return tagBuilder.ToString();
      } //ReadTag()

      /// <summary>
      /// Skips until the a given pattern has been found. We start in the
      /// middle of the pattern and go in both directions, right and left.
      /// If succeeds we are leaving the index on the last character of the pattern.
      /// </summary>
      /// <param name="pattern">tag to search for, with delimeter</param>
      /// <param name="representativeChar">character to check whether it's in the document</param>
      /// <param name="direction">search direction</param>
      protected void SkipUntilPatternFound(string pattern, char representativeChar,
                                           FindDirection direction)
      {
         //
         // 'pattern':'representativeChar' is a pattern that we are searching for.
         // This method is going to find a char in the text that represents the pattern. 
         // Further, starting from the found character it will check whether 'pattern'
         // exists. If not, the method will continue searching the text
         // for another 'representativeChar'.
         // 
         // 'direction'
         //
         // It is intended to be flexible with respect to the
         // pattern so that we can search with this method 
         // backward or forwards.
         //

         while(!Eof())
         {
            // We are searching for a tag like
            // "</body>" which means "-(body>"
            // The principle is that we assume that close tags always have close struct
            // (without spaces). Now we go into more details, we find the
            // last character from Left, thatis ">", which is our 
            // representative character and we check weather this character
            // is like the one we are searching for
            if(CurrentChar() == representativeChar)
            {
               // check if the left side is the same 
               if(direction == ParserBasics.FindDirection.Right)
               {
                  // For a right search representativeChar must be pattern[0] and a match moves the
                  // index to the pattern's last character, 2 steps for "</a"; for a left search it
                  // must be the pattern's last character.
                  if(Compare(pattern, 1, FindDirection.Right))
                  {
                     // basically we are one off the pattern, so just advance to the pattern
                     AdvanceIndex(pattern.Length - 1);
                     break;
                  }
               } //if(direction == FindDirection.Right)
               else
               {
                  // check if the left side is the same 
                  if(Compare(pattern, 0, FindDirection.Left))
                  {
                     break;
                  }
               } //else if(direction == FindDirection.Right)
            } //if(ch == representativeChar)
   
            // This is for the right search, we are looking
            // for the close tag with space, sample:
            // </body >
            if(Eof(2))
            {
               //we ran out of room, get out, I know that the last statement
               //is optimistic, what if a tag consists of more than two characters
               break;
            }

            // Eof(2) is true once m_index reaches m_bufferLength - 1, so an unsuccessful search
            // leaves the index on the last character instead of past it.
            AdvanceIndex();
         } //while
      } //SkipUntilPatternFound()

      /// <summary>
      /// Reads until a given pattern has been found.
      /// If succeeds we are leaving the index on the last character of the pattern.
      /// </summary>
      /// <param name="pattern">pattern that we are searching for.</param>
      /// <param name="representativeChar">character to check whether it's in the document</param>
      /// <param name="direction">search direction</param>
      /// <returns></returns>
      protected string ReadUntilPatternFound(string pattern, char representativeChar, 
                                             FindDirection direction)
      {
         int startIndex = CurrentIndex;
         SkipUntilPatternFound(pattern, representativeChar, direction);

         // In the long run we will found close tag, object at the CurrentIndex-1
         int length = CurrentIndex - startIndex + 1; 
         // The +1 includes the character under the index, the pattern's last character: from 5 to
         // 12 gives 8 characters. On failure the text runs to the last character of the buffer.
         return this.RawHtml.Substring(startIndex, length);
      } //ReadUntilPatternFound()

      /// <summary>
      /// Converts unicode to ansi character
      /// </summary>
      /// <param name="unicode"></param>
      /// <returns></returns>
      internal protected static char GetUnicodeChar(string unicode)
      {
         // Only the first reference in the string is examined.
         Match foundUnicode = Regex.Match(unicode, PatternUnicode);
         if(foundUnicode.Success)
         {
            GroupCollection gc = foundUnicode.Groups;
            Group unicode_char = gc[1];
            char search_char = (char)(int.Parse(unicode_char.Value));
            switch(search_char)
            {
               case '\"'   :
               case '\''   :
               case '&'   :
               case '<'   :
               case '>'   :
               case (char)149 :
                  // Markup characters and code 149 are rejected; callers turn (char)0 into a
                  // space.
                  return (char)0;
               default    :
                  // Codes up to 255 and the listed codes above it are returned; any other code
                  // above 255 gives (char)0, as does "&#0;".
                  if(!((search_char >255)&&//check for ISO-8859-1
                     (search_char != 338)&& //check for &OElig,
                     (search_char != 339)&& //check for &oelig,
                     (search_char != 352)&& //check for &Scaron,
                     (search_char != 353)&& //check for &scaron,
                     (search_char != 376)&& //check for &Yuml,
                     (search_char != 710)&& //check for &circ,
                     (search_char != 732)&& //check for &tilde,
                     (search_char != 8194)&& //check for &ensp
                     (search_char != 8195)&& //check for &emsp;
                     (search_char != 8201)&& //check for &thinsp;
                     (search_char != 8204)&& //check for &zwnj;
                     (search_char != 8205)&& //check for &zwj;
                     (search_char != 8206)&& //check for &lrm;
                     (search_char != 8207)&& //check for &rlm;
                     (search_char != 8211)&& //check for &ndash;
                     (search_char != 8212)&& //check for &mdash;
                     (search_char != 8216)&& //check for &lsquo;
                     (search_char != 8217)&& //check for &rsquo;
                     (search_char != 8218)&& //check for &sbquo;
                     (search_char != 8220)&& //check for &ldquo;
                     (search_char != 8221)&& //check for &rdquo;
                     (search_char != 8222)&& //check for &bdquo;
                     (search_char != 8224)&& //check for &dagger;
                     (search_char != 8225)&& //check for &Dagger;
                     (search_char != 8226)&& //check for &bull;
                     (search_char != 8230)&& //check for &hellip;
                     (search_char != 8240)&& //check for &permil;
                     (search_char != 8249)&& //check for &lsaquo;
                     (search_char != 8250)&& //check for &rsaquo;
                     (search_char != 8364)&& //check for &euro;
                     (search_char != 8482))) // check for &trade;
                     return search_char;
                  return (char)0;
            } //switch(search_char)
         } //if(foundUnicode.Success)
   
         return (char)0;
      } //GetUnicodeChar()

      /// <summary>
      /// Identifies a special character
      /// </summary>
      /// <param name="ch"></param>
      /// <returns></returns>
      internal protected static bool IsPunctuationCharacter(char ch)
      {
         // Only '|' counts.
         return (ch == '|');
      } //static bool IsSpecialCharacter()

      /// <summary>
      /// Scans for some special entity character
      /// </summary>
      /// <param name="text"></param>
      /// <returns></returns>
      internal protected static string ScanTextForSpecialEntityCharacters(string text)
      {
   #region local variables

         string result = string.Empty;
         string code = string.Empty;

   #endregion

         for(int i = 0; i < text.Length; i++)
         {
            if(text[i] != '&')
            {
               result += text[i];
            } //if
            else
            {
               int j = 0;
               // A code runs from '&' through the next ';' or to the end of the text, and the
               // whole run becomes one character.
               for(j = i;j < text.Length; j++)
               {
                  code += text[j];
                  if(text[j] == ';')
                     break;
               } //for

               char unicode = GetUnicodeChar(code);
               if(unicode != (char)0)
               {
                  result += unicode;
               } //if
               else
               {
                  // Named entities such as "&amp;" do not match the numeric pattern and become a
                  // space; "x & y" has no ';' after the '&', so it yields "x" and two spaces.
                  result += (char)(32);
               } //else

               code = string.Empty;
               // Setting i to the ';' lets the loop increment step past it.
               i = j;
            } //else
         } //for(int i = 0;i < text.Length; i++)
         
         return result;
      } //ScanTextForSpecialEntityCharacters

      /// <summary>
      /// Gets web page
      /// </summary>
      protected bool GetWebPage()
      {
         // Reset the index to point to the first character
         m_index = 0;

         // The index is reset before the download, so it is 0 even when reading fails.
         try
         {
            switch(m_source)
            {
               case ParserBasics.ReadSource.Local:
                  m_buffer = LocalPageDownload.GetWebPage(m_fileName, m_encoding);
                  if(null == m_buffer)
                     return false;
                  break;

               case ParserBasics.ReadSource.Web:
                  // The encoding is passed by ref, so the download may replace m_encoding.
                  m_buffer = WebPageDownload.GetWebPage(m_fileName, ref m_encoding);
                  if(null == m_buffer)
                     return false;
                  break;
            } //switch(source)
         }
         catch(Exception e)
         {
            // Errors are written to the console and reported only as false.
            Console.WriteLine(e.Message);
            return false;
         }

         // Only a successful read updates the length that Eof relies on.
         m_bufferLength = m_buffer.Length;
         return true;
      } //protected bool GetWebPage()
      #endregion
   } //ParserBasics
} //namespace Fenlatec.Web.Parser
