using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Fenlatec.Web.Parser
{
   /// <summary>
   /// This class extracts anchor information from text
   /// </summary>
   public class HtmlAnchor
   {
      /// <summary>
      /// Type of the link. Img means that is our link is located 
      /// inside anchor tags, NonImg means that is our link is located
      /// inside some other tags
      /// </summary>
      protected enum LinkType
      {
         Img = 0,
         NonImg = 1
      }; //LinkType

      #region Regex Strings

      /// <summary>
      /// Pattern that determines that this anchor record is an 
      /// "href" anchor.
      /// </summary>
      protected static string PatternIsHref = @".*?href\s*=.*?";

      /// <summary>
      /// This pattern extract links of the type:
      /// window.open('somewhere')
      /// </summary>
      protected static string PatternHrefJavascript =
         @".*?window.open.+[""'](.*?)['""].*?;";

      /// <summary>
      /// This pattern extracts well formated/normal href links/anchor tags
      /// </summary>
      protected static string PatternHref = 
         @".*?href+\s*=\s*[""']?([^'""\(\) >]+?)[ '""].*?>";

      /// <summary>
      /// This pattern extracts not well formatted, text of an anchor tag.
      /// </summary>
      protected static string PatternHrefAbnormal = 
         @".*?href+\s*=\s*(.[^\(\)]+?)\s*>";

      /// <summary>
      /// This pattern extracts the href links from a frame tags
      /// </summary>
      protected static string PatternFrameSrc = 
         @"\bsrc+\s*=\s*[""']?([^'"" >]+?)[ '""].*?>";

      /// <summary>
      /// This pattern identifies an img tag after an anchor tag
      /// </summary>
      protected static string PatternImg = @"^\s*<img";

      /// <summary>
      /// This pattern extracts the alt identity of an img tag.
      /// </summary>
      protected static string PatternAlt = @".*?alt+\s*=\s*[""']?([^'"" >]+?)[ '""].*?";

      /// <summary>
      /// This pattern extracts the text of an anchor tag, if an anchor
      /// text does not exist
      /// </summary>
      protected static string PatternTextExtended2 = @"^\s*(.*?)\s*<";

      /// <summary>
      /// This pattern extracts the text of an anchor tag, if an anchor
      /// text does not exist
      /// </summary>
      protected static string PatternTextExtended = @"<.+?>\s*(.*?)\s*</.+?>+?";

      /// <summary>
      /// This pattern extracts the text of an anchor tag
      /// </summary>
      protected static string PatternText = @"\s*?(.*?)\s*?<";

      /// <summary>
      /// This pattern identifies that we have a mailto
      /// </summary>
      protected static string PatternMailto = "mailto";

      /// <summary>
      /// This pattern identifies links that start with www.
      /// </summary>
      protected static string patternWWW = @"^\s*www.";
      #endregion

      #region Protected members

      /// <summary>
      /// Link found inside anchor tags
      /// </summary>
      protected string m_rawLink;

      /// <summary>
      /// Link referenced by the HTML
      /// </summary>
      protected Uri m_href;

      /// <summary>
      /// Anchor description
      /// </summary>
      protected string m_text;

      /// <summary>
      /// Type of the link. Img means that is our link is located 
      /// inside anchor tags, NonImg means that is our link is located
      /// inside some other tags
      /// </summary>
      protected LinkType m_linkType;
      #endregion

      #region Public members

      /// <summary>
      /// Constructor
      /// </summary>
      public HtmlAnchor() { }

      /// <summary>
      /// Returns the link referenced in href.
      /// </summary>
      public Uri Href
      {
         get
         {
            return m_href; 
         } //Get

         set
         {
            m_href = value; 
         } //Set
      } //Href

      /// <summary>
      /// Gets text of an anchor link
      /// </summary>
      public string Text
      {
         get
         {
            return m_text;
         }//Get

         set
         {
            m_text = value;
         } //Set
      } //Text

      /// <summary>
      /// Extracts anchors
      /// </summary>
      /// <param name="anchorLink">link extracted from anchor</param>
      /// <param name="restText">everything after the anchor</param>
      /// <param name="baseUri">Self descriptive.</param>
      /// <returns></returns>
      public static HtmlAnchor ExtractAnchor(string anchorLink,
                                           string restText, 
                                           Uri baseUri)
      {
         // Extract anchor link
         Uri href = ExtractLinkFromAnchor(anchorLink, baseUri);
         // Returns null when no usable link can be found in the tag.
         if(null == href) 
            return null;

         // We have some kind of anchor link, extract the text
         HtmlAnchor anchor = new HtmlAnchor();
         string text = ExtractTextOfLink(restText);
         // Text is null only for an image whose alt value is missing or empty. Such anchors are
         // dropped entirely.
         if(null == text)
            return null;

         // Resolve Text Chunks
         text = ParserBasics.ScanTextForSpecialEntityCharacters(text);
         
         // Text is done
         anchor.Href = href;

         // Map it all to lowercase
         anchor.Text = text.ToLower();
         // All anchor text is lowercased. The search engine parsers depend on this for their
         // case-sensitive text filters.
         return anchor;
      } //ExtractAnchor

      /// <summary>
      /// Extracts link information from frames
      /// </summary>
      /// <param name="frameText">frame text</param>
      /// <param name="baseUri">Base URI</param>
      /// <returns>anchor information</returns>
      public static HtmlAnchor ExtractFrame(string frameText, Uri baseUri)
      {
         // This match is case-sensitive, unlike the href patterns, so an upper-case "SRC=" is not
         // found. The value must be followed by a quote or space and then a '>'.
         Match foundFrameSrc = Regex.Match(frameText, PatternFrameSrc);
         HtmlAnchor frame = null;

         if(foundFrameSrc.Success)
         {
            GroupCollection gc = foundFrameSrc.Groups;
            Group anchor = gc[1];
            string frameLink = anchor.Value;
            frameLink = NormalizeLink(frameLink, baseUri);
            if(null != frameLink)
               frameLink = ScanLinkForAmpersandEntity(frameLink);
            try
            {
	             // A relative value is resolved against baseUri, and an absolute value replaces
	             // it. Any failure to build the URI returns null instead of throwing.
	             Uri link = new Uri(baseUri, frameLink);
                frame = new HtmlAnchor();
                frame.Href = link;
            }
            catch(UriFormatException )
            {
               return null;
            }
            catch(Exception)
            {
               return null;
            } //catch            
         } //if(foundFrameSrc.Success)

         return frame;
      } //ExtractFrame()

      /// <summary>
      /// Checks to see if it's an href tag
      /// </summary>
      /// <param name="text">Text to check.</param>
      /// <returns></returns>
      public static bool IsHref(string text)
      {
         // This only tests that "href" followed by '=' appears anywhere in the text, ignoring
         // case.
         Match foundHref = Regex.Match(text, PatternIsHref,
                                       RegexOptions.IgnoreCase);
         return foundHref.Success;
      } //IsHref()
      #endregion

      #region Protected Members

      /// <summary>
      /// Extracts a link from an anchor
      /// </summary>
      /// <param name="text"></param>
      /// <returns>null, if no href link can be extracted</returns>
      protected static Uri ExtractLinkFromAnchor(string text, Uri baseUri)
      {
         Uri link = null;
        
         // Weird tags are ignored
         Match testForMailto = Regex.Match(text, PatternMailto,
                                           RegexOptions.IgnoreCase);
         if(testForMailto.Success)
            return null;

         // This first pattern matches javascript links like window.open('somewhere')
         Match hrefJS = Regex.Match(text, PatternHrefJavascript,
                                    RegexOptions.IgnoreCase);
         if(hrefJS.Success)
         {
                  
            GroupCollection gc = hrefJS.Groups;
            Group anchorlink = gc[1];
            string href = anchorlink.Value;
            href = NormalizeLink(href, baseUri);
            if(null != href)
               href = ScanLinkForAmpersandEntity(href);
            try
            {
               link = new Uri(baseUri, href);
            }
            catch(UriFormatException )
            {
               return null;
            }
            catch(Exception)
            {
               return null;
            } //catch
         } //if(hrefJS.Success)
         else
         {
            //OK we're here, so we optimistically say that this is a real href link
            Match foundHref = Regex.Match(text, PatternHref, 
                                          RegexOptions.IgnoreCase);
            if(foundHref.Success)
            {
            
               GroupCollection gc = foundHref.Groups;
               Group anchor = gc[1];
               string href = anchor.Value;
               href = NormalizeLink(href, baseUri);
               if(null != href)
                  href = ScanLinkForAmpersandEntity(href);
               try
               {
                  link = new Uri(baseUri, href);
               }
               catch(UriFormatException )
               {
                  return null;
               }
               catch(Exception)
               {
                  return null;
               } //catch
            } //if(foundHref.Success)
            else
            {
               // Maybe it's not so well formatter anchor tags, this pattern
               // it can always identify the href link from an anchor tag
               Match foundAbnormalHref = Regex.Match(text, PatternHrefAbnormal, 
                                                     RegexOptions.IgnoreCase);
               if(foundAbnormalHref.Success)
               {
                  
                  GroupCollection gc = foundAbnormalHref.Groups;
                  Group anchor = gc[1];
                  string href = anchor.Value;
                  href = NormalizeLink(href, baseUri);
                  if(null != href)
                     href = ScanLinkForAmpersandEntity(href);
                  try
                  {
                     link = new Uri(baseUri, href);
                  }
                  catch(UriFormatException )
                  {
                     return null;
                  }
                  catch(Exception)
                  {
                     return null;
                  } //catch
               
               } //if(foundAbnormalHref.Success)
            } //else if(foundHref.Success)

         }//else if(hrefJS.Success)
         // This is null when none of the three patterns matched.
         return link;
      } //ExtractLinkFromAnchor()

      /// <summary>
      /// Normalizes the link
      /// </summary>
      /// <param name="link"></param>
      /// <returns></returns>
      protected static string NormalizeLink(string link, Uri baseUri)
      {
         // link might go somewhere on this page, so we need the path
         // of the current link to resolve this issue

         // handles html anchor links like href="#contact"
         int anchorIndex = link.IndexOf('#');
         // The fragment is dropped, e.g. "page.html#top" becomes "page.html". A bare "#contact"
         // becomes empty and resolves to the base URI below.
         if(anchorIndex > -1)
            link = link.Remove(anchorIndex, link.Length - anchorIndex);

         // external anchor link (without file specification)
         if(link.Length == 0)
         return baseUri.ToString();

         // handles links starting with www.
         Match foundWww = Regex.Match(link, patternWWW);
         if(foundWww.Success)
            link = "http://" + link;

         if(link == string.Empty)
            return null;

         return link;
      } //NormalizeLink(() 

      /// <summary>
      /// Scans for some special entity formatting
      /// </summary>
      protected static string ScanLinkForAmpersandEntity(string link)
      {
         // succeeds modifications made by forum link resolvers
         return Regex.Replace(Regex.Replace(link, "&amp;", "&", RegexOptions.IgnoreCase), "%3F|%253F", "?", RegexOptions.IgnoreCase);
      } //ResolveAmpersandEntity()

      /// <summary>
      /// Extracts the text of a link from URI
      /// </summary>
      /// <param name="text"></param>
      /// <returns>The text anchor or null</returns>
      protected static string ExtractTextOfLink(string text)
      {
         string linkText = string.Empty;

         // This only matches when the text after the anchor starts with an img tag, allowing for
         // leading whitespace.
         Match foundImg = Regex.Match(text, PatternImg, RegexOptions.IgnoreCase);
         if(foundImg.Success)
         {
            // This is an image and no real anchor
            Match foundAlt = Regex.Match(text, PatternAlt, RegexOptions.IgnoreCase);
            // The alt value ends at the first space or quote, so alt="Two words" yields "two" once
            // lowercased. An image with no alt falls through and returns null.
            if(foundAlt.Success)
            {

               GroupCollection gc = foundAlt.Groups;
               Group alt = gc[1];
               linkText = alt.Value;
               if(linkText == string.Empty)
                  return null;

               return linkText;
            }//if(foundAlt.Success)
         } //if(foundImg.Success)
         else
         {
            // Non-image anchors always get text, possibly empty, and never null.
            return FilterHtmlTags(text);

         }//else of if(foundImg.Success)

         return null;

      } //ExtractTextOfLink()

      /// <summary>
      /// Removes html tags from the text, replacing each closed tag
      /// by a space if some text precedes it.
      /// </summary>
      /// <param name="str">text to filter</param>
      /// <returns>text without tags</returns>
      public static string FilterHtmlTags(string str)
      {
         // Characters from '<' through '>' are dropped. A closing '>' adds a space only if some
         // text is already collected, e.g. "<b>Foo</b> bar" gives "Foo  bar". An unclosed '<'
         // drops the rest of the string.
         bool isOpenTag = false;
         StringBuilder sb = new StringBuilder();

         for(int i = 0; i < str.Length; i++)
         {
            if(str[i] == '<')
            {
               isOpenTag = true;
            }
            else if(!isOpenTag || (str[i] == '>'))
            {
               if(isOpenTag && str[i] == '>')
               {
                  isOpenTag = false;
                  if(sb.Length != 0)
                     sb.Append(" ");
               } else
                  sb.Append(str[i]);
            }
         }
         return sb.ToString();
      }
         #endregion
   } //HtmlAnchor
} //namespace Fenlatec.Web.Parser
