using System;
using System.IO;
using System.Text;

namespace Fenlatec.Web.Parser.Utils
{
   /// <summary>
   /// This class downloads web page from local file
   /// </summary>
   public class LocalPageDownload
   {
      #region Private members
      /// <summary>
      /// Static, so setting it changes the behaviour for every caller in the process.
      /// </summary>
      private static bool m_forceEncodingDetection = false;
      #endregion

      /// <summary>
      /// Gets web page content from a local file.
      /// </summary>
      /// <param name="filepage">Name of the file.</param>
      /// <param name="encoding">Encoding of the file.</param>
      /// <returns></returns>
      public static string GetWebPage(string filepage, Encoding encoding)
      {
         string buffer;
         StreamReader reader = null;

         try
         {
            // This constructor also honours a byte order mark, which overrides the encoding passed
            // in.
            reader = new StreamReader(filepage, encoding);
            buffer = reader.ReadToEnd();

            // Second chance of detecting encoding
            if(IsEncodingDetectionForced)
            {
               string charset = 
                  WebPageDownload.EstimateEncodingSecondChance(buffer);
               // An empty charset means nothing was detected, so the first read stands.
               if(String.Empty != charset)
               {
                  // An unknown charset name or a failed second read leaves buffer holding the
                  // first read.
                  try
                  {
                     encoding = Encoding.GetEncoding(charset);
                     // The first reader is closed before the file is reopened. The finally block
                     // closes whichever reader is current.
                     reader.Close();
                     reader = new StreamReader(filepage, encoding);
                     buffer = reader.ReadToEnd();
                  }
                  catch(Exception)
                  {
                     // Don't care, pass through
                  } //catch
               } //if(String.Empty != charset)
            } //if(IsEncodingDetectionForced)
         }
         catch(Exception e)
         {
            throw e;
         }
         finally
         {
            if(null != reader)
               reader.Close();
         } //finally
   
         return buffer;
      } //GetWebPage()

      /// <summary>
      /// Forces charset detection if set to true.
      /// Detection of a correct charset in the local HTML file promises to be
      /// a hard task at least if using the C# regular expressions.  
      /// With a forced detection, the HTML file is read in again, this time with
      /// the correct encoding if such a charset tag exist.
      /// The detection depends on that the web designer will optimistically
      /// make use of the HTML tags.
      /// For detecting encoding correctly the positive look-ahead mode is used for 
      /// charset string.  
      /// </summary>
      public static bool IsEncodingDetectionForced
      {
         set
         {
            m_forceEncodingDetection = value;
         }
         get
         {
            return m_forceEncodingDetection;
         }
      } //IsEncodingDetectionForced

   } //LocalPageDownload
} //namespace Fenlatec.Web.Parser.Utils
