using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace Fenlatec.Web.Parser
{
   /// <summary>
   /// This class keeps information about HTML header.
   /// Header consists of:
   /// Title
   /// Meta information
   /// </summary>
   public class HtmlHeader
   {
      #region Private members

      /// <summary>
      /// Created on first read of Metaname, so a header that never sees a meta tag holds no
      /// collection.
      /// </summary>
      private StringCollection m_metaname    = null;
      private string           m_title       = string.Empty;

      #endregion

      #region Public members

      /// <summary>
      /// Constructor
      /// </summary>
      public HtmlHeader() { }

      /// <summary>
      /// Returns the meta name section from a header.
      /// </summary>
      public System.Collections.IList Metaname
      {
         get
         {
            if(null == m_metaname)
               m_metaname = new StringCollection();

            return m_metaname;
         } //Get
      } //Metaname

      /// <summary>
      /// Gets the title of a web page
      /// </summary>
      public string Title
      {
         get
         {
            return m_title;
         } //Get

         set
         {
            m_title = value;
         } //Set
      } //Title

      /// <summary>
      /// Extracts title from text.
      /// </summary>
      internal void ExtractTitle(string text)
      {
         StringBuilder titleBuilder = new StringBuilder();
         // Starts at index 1, so the first character is always skipped. Each character is
         // lowercased, and copying stops at the first '<' after it. Text of zero or one character
         // gives an empty title.
         for(int i = 1;i < text.Length; i++)
         {
            // We exit when we localize first "<"
            if(text[i] == '<')
               break;

            // We are adding all other characters to the title
            titleBuilder.Append(char.ToLower(text[i]));
         }
         Title = ParserBasics.ScanTextForSpecialEntityCharacters(titleBuilder.ToString());
      } //ExtractTitle()

      /// <summary>
      /// Extracts meta name information from header
      /// </summary>
      /// <param name="text">Text to extract name information from.</param>
      /// <returns></returns>
      internal bool ExtractMetaName(string text)
      {
         // Captures the content value that follows "name", up to the next quote. A value without a
         // closing quote does not match. Only the first match in the text is used per call.
         string patternName = @"name+.*?content+\s*=\s*[""']?([^'""]+?)['""]\.*?";
         Match foundName = Regex.Match(text, patternName, RegexOptions.IgnoreCase);
         if(foundName.Success)
         {
            GroupCollection gc = foundName.Groups;
            Group name = gc[1];
            if(name.Value != string.Empty)
               Metaname.Add(ParserBasics.ScanTextForSpecialEntityCharacters(name.Value));
         }

         // Returns whether the pattern matched, not whether a value was added.
         return foundName.Success; 
      } //ExtractMetaName()
      #endregion
   } //HtmlHeader
} //namespace Fenlatec.Web.Parser
