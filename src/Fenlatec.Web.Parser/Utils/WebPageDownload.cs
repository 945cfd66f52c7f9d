using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;

namespace Fenlatec.Web.Parser.Utils
{
   /// <summary>
   /// This class downloads a web page from http.
   /// </summary>
   public class WebPageDownload
   {
      #region Protected members

      /// <summary>
      /// The greedy group takes everything after "charset=" to the end of the header. For
      /// "text/html; charset=ISO-8859-1" it gives "ISO-8859-1". Any parameter after the charset
      /// would be captured too, and GetEncoding would then reject the name.
      /// </summary>
      protected static readonly string m_contentTypePattern = 
         @"charset\s*=\s*(?<charset>.+)";
      /// <summary>
      /// The name must be followed by a quote. For content="text/html; charset=utf-8" the group
      /// gives "utf-8".
      /// </summary>
      protected static readonly string m_contentTypePatternSecondChance =
         @"charset\s*=\s*[""']?(?<charset>[^""']+)[""']";
      /// <summary>
      /// In milliseconds, so the default is 10 seconds. It is shared by every call that does not
      /// pass its own timeout.
      /// </summary>
      protected static int m_timeOut = 10000;
      
      #endregion

      /// <summary>
      /// Gets web page data. There are several posibilities of determining
      /// the character encoding:
      /// 1. in the server-side http response content type
      /// 2. in the Response object with explicit charset setting
      /// 3. in the local META tag http-equiv="Content-Type" with explicit charset setting
      /// </summary>
      /// <param name="filepage">URI of a web page.</param>
      /// <param name="encoding">Encoding</param>
      /// <returns></returns>
      public static string GetWebPage(string filepage, ref Encoding encoding)
      {
         return GetWebPage(filepage, ref encoding, m_timeOut);
      } //GetWebPage()

      /// <summary>
      /// Gets web page data. There are several posibilities of determining
      /// the character encoding:
      /// 1. in the server-side http response content type
      /// 2. in the Response object with explicit charset setting
      /// 3. in the local META tag http-equiv="Content-Type" with explicit charset setting
      /// If the charset found in the page differs from the used encoding,
      /// the page is requested again and decoded with that charset.
      /// </summary>
      /// <param name="filepage">URI of a web page.</param>
      /// <param name="encoding">encoding</param>
      /// <param name="timeout">Timeout setting for downloading web page</param>
      /// <returns></returns>
      public static string GetWebPage(string filepage,
                                             ref Encoding encoding,
                                             int          timeout)
      {
   #region local variables

         HttpWebResponse response = null;
         Stream stream = null;
         StreamReader reader = null;
         string buffer = string.Empty;
   #endregion

         try
         {
            // Make a GET request
            HttpWebRequest request = 
               (HttpWebRequest)WebRequest.Create(new Uri(filepage));
            request.Timeout = timeout;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 4.01; Windows 98)";
            response = (HttpWebResponse)request.GetResponse();

            // Request timed out
            if(null == response)
            {
               throw new WebException("Request timed out for " + filepage);
            } //if

            // Get the stream
            stream = response.GetResponseStream();
            
            // Sure about text?
            if(!response.ContentType.ToLower().StartsWith("text/"))
               return null;

            string charset;
            // A charset in the response header takes precedence. When the header has one, the
            // page's own META charset is never looked at.
            Match content_type_match = Regex.Match(response.ContentType,
               m_contentTypePattern, RegexOptions.IgnoreCase);
            if(content_type_match.Success)
            {
               // Content-Type => text/HTML; charset=ISO-8859-1
               charset = content_type_match.Groups["charset"].Value;   
               Encoding responseEncoding;
               // An unknown charset name is ignored, and the caller's encoding stays in use
               // instead of the download failing.
               try
               {
                  responseEncoding = Encoding.GetEncoding(charset);
               }
               catch(Exception)
               {
                  responseEncoding = null;
               }
               if(null != responseEncoding)
                  encoding = responseEncoding;
            }
            
            if(!content_type_match.Success)
            {
               // true lets a byte order mark override the encoding passed in.
               reader = new StreamReader(stream, encoding, true);
               if(null == reader)
                  throw new Exception("Stream Reader is null for " + filepage);
               buffer = reader.ReadToEnd();

               // Second chance: look for the charset inside the page itself
               charset = EstimateEncodingSecondChance(buffer);
               // An empty result means the page declares no charset.
               if(charset.Length > 0)
               {
                  Encoding pageEncoding = null;
                  bool isKnownEncoding = true;
                  try
                  {
                     pageEncoding = Encoding.GetEncoding(charset);
                  }
                  catch(Exception)
                  {
                     isKnownEncoding = false;
                  }

                  // The body has already been consumed and decoded with the other encoding, so it
                  // can only be decoded correctly by requesting the page a second time.
                  if(isKnownEncoding && encoding != pageEncoding)
                  {
                     // Read the page again with the encoding found in the page
                     response.Close();
                     reader.Close();
                     stream.Close();

                     request = (HttpWebRequest)WebRequest.Create(new Uri(filepage));
                     request.Timeout = timeout;
                     response = (HttpWebResponse)request.GetResponse();
                     if(null == response)
                        throw new WebException("Request timed out for " + filepage);

                     stream = response.GetResponseStream();
                     // The second response can differ from the first, so its content type is
                     // checked again.
                     if(!response.ContentType.ToLower().StartsWith("text/"))
                        return null;

                     reader = new StreamReader(stream, pageEncoding, true);
                     if(null == reader)
                        throw new Exception("Stream Reader is null for " + filepage);
                     buffer = reader.ReadToEnd();
                     // The ref encoding changes here only when the page was read a second time.
                     // Otherwise it is the header charset or the caller's value.
                     encoding = pageEncoding;
                  } //if(isKnownEncoding && encoding != pageEncoding)
               } //if(charset.Length > 0)
            } //if(!content_type_match.Success)
            else
            {
               reader = new StreamReader(stream, encoding, true);
               if(null == reader)
                  throw new Exception("Stream Reader is null for " + filepage);
               buffer = reader.ReadToEnd();
            } //else

            // Non-text content returns null rather than a string. Callers have to handle both null
            // and an empty page.
            return buffer;
            
         } //try
         catch(Exception)
         {
            throw;
         } 
         finally
         {
            // Runs on every exit, including the early null returns, and closes whatever was
            // opened.
            if(null != reader)
               reader.Close();
            if(null != stream)
               stream.Close();
            if(null != response)
               response.Close();
         } //finally
      } //GetWebPage()

      /// <summary>
      /// Estimates content type second chance.
      /// </summary>
      /// <param name="buffer">buffer to search</param>
      /// <returns>encoding if found</returns>
      internal static string EstimateEncodingSecondChance(string buffer)
      {
         // An empty string means no charset was found. The caller relies on it never being null.
         string charset = String.Empty;
         Match contentTypeMatchLocal = 
            Regex.Match(buffer, m_contentTypePatternSecondChance,
            (RegexOptions.IgnoreCase | RegexOptions.Multiline));
         if(contentTypeMatchLocal.Success)
            charset = 
               contentTypeMatchLocal.Groups["charset"].Value;
         return charset;
      } //EstimateEncodingSecondChance()

      /// <summary>
      /// Gets/Sets timeout value for http requests
      /// </summary>
      public static int TimeOut
      {
         get
         {
            return m_timeOut;
         }

         set
         {
            m_timeOut = value;
         }
      } //TimeOut

   } //WebPageDownload
} //namespace Fenlatec.Web.Parser.Utils
