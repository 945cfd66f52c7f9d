using System;
using System.Collections;
using System.Text;

namespace Fenlatec.Web.Parser
{
   /// <summary>
   /// This class keeps information about HTML structure in the tree hierarchy.
   /// </summary>
   public class HtmlStructure
   {
      #region Protected members

      /// <summary>
      /// Structures form a tree. Each one takes a number from a static counter when constructed, so
      /// numbers follow creation order across all structures.
      /// </summary>
      protected string           m_tagName;
      protected string           m_closeTagRepresentation;
      protected int              m_depthCounter;
      protected int              m_thisCounter;
             
      protected System.Collections.ArrayList       m_htmlStructure = null;
      protected System.Collections.ArrayList       m_anchors       = null;
      protected System.Text.StringBuilder          m_textArray     = null;

      protected string           m_color       = string.Empty;
      /// <summary>
      /// Shared by every structure in the process; HtmlParser.ParseMe resets it before each parse.
      /// </summary>
      protected static int       m_totalCounter = 0;

      #endregion

      #region Public members

      /// <summary>
      /// Indentifies the structure doesn't have a close tag representation
      /// </summary>
      public static readonly string CloseTagRepresentationNothing = "";

      /// <summary>
      /// Constructor
      /// </summary>
      public HtmlStructure(string tagName, string closeTagRepresentation, int depthCounter)
      {
         m_tagName                = tagName;
         m_closeTagRepresentation = closeTagRepresentation;
         m_depthCounter           = depthCounter;
         // Pre-increment, so the first structure after a reset is number 1, never 0.
         m_thisCounter            = ++m_totalCounter;

         // One Structure normally consist of more text chunks seperated by newlines
         m_textArray             = new System.Text.StringBuilder();
      }

      /// <summary>
      /// Returns/Sets the structure of html page
      /// </summary>
      public System.Collections.IList Structure
      {
         get
         {
            // Created on first access, so Structure and Anchors never return null.
            if (null == m_htmlStructure)
               m_htmlStructure = new System.Collections.ArrayList();

            return m_htmlStructure;
         }
      } //Structure

      /// <summary>
      /// Gets / sets color
      /// </summary>
      public string Color
      {
         get
         {
            return m_color;
         }

         set
         {
            m_color = value;
         }
      }

      /// <summary>
      /// Anchors found in the html page
      /// </summary>
      public System.Collections.IList Anchors
      {
         get
         {
            if(null == m_anchors)
               m_anchors = new System.Collections.ArrayList();

            return m_anchors;
         } //Anchors
      } 

      /// <summary>
      /// Returns close tag representation
      /// </summary>
      public string CloseTagRepresentation
      {
         get
         {
            return m_closeTagRepresentation;
         } //CloseTagRepresentation
      } //CloseTagRepresentation

      /// <summary>
      /// Returns tag name
      /// </summary>
      public string TagName
      {
         get
         {
            return m_tagName;
         } //TagName
      } //TagName

      /// <summary>
      /// Returns the deph of a structure.
      /// </summary>
      public int DepthCounter
      {
         get
         {
            return m_depthCounter;
         } //DepthCounter
      } //DepthCounter

      /// <summary>
      /// Returns total counter
      /// </summary>
      public static int TotalCounter
      {
         get
         {
            return m_totalCounter;
         }
      } //TotalCounter

      /// <summary>
      /// Resets counter
      /// </summary>
      public static void ResetCounter()
      {
         m_totalCounter = 0;
      } //ResetCounter()

      /// <summary>
      /// Returns this counter
      /// </summary>
      public int ThisCounter
      {
         get
         {
            return m_thisCounter;
         }
      } //ThisCounter

      /// <summary>
      /// Gets the text arrary.
      /// </summary>
      public string TextArray
      {
         get
         {
            return m_textArray.ToString();
         } //Get
      } //TextArray
     
      /// <summary>
      /// Appends text
      /// </summary>
      /// <param name="text">Text to append to the array.</param>
      public void AddText(string text)
      {
         // Each chunk ends with a newline, e.g. AddText("a") then AddText("b") gives "a" + NewLine
         // + "b" + NewLine.
         m_textArray.Append(text);
         m_textArray.Append(Environment.NewLine);
      }

      /// <summary>
      /// Finds a structure with given index in structure hierarchy
      /// </summary>
      /// <param name="structure"></param>
      /// <param name="index"></param>
      /// <returns></returns>
      protected HtmlStructure FindStructure(HtmlStructure structure, 
                                            int index)
      {
         // Structure array is sequentially inspected, this is not the most
         // time efficient function

         if(structure.ThisCounter == index)
            return this;
         // The search relies on pre-order numbering: a parent comes before its children, and an
         // earlier sibling's whole subtree before the next sibling. A number above the index means
         // the target cannot lie further on.
         if(structure.ThisCounter > index)
            return null;

         // Loop through the structure collection
         System.Collections.IList list = structure.Structure;
         for(int i=0;i<list.Count;++i)
         {  
            // A child numbered below the index may hold the target in its subtree, so that subtree
            // is searched. If the target is not there, the next sibling is tried. Example: with
            // children 2, 5, 9 and index 6, the subtree of 2 misses and the subtree of 5 finds it.
            if(((HtmlStructure)list[i]).ThisCounter < index)
            {
               HtmlStructure found = FindStructure((HtmlStructure)list[i], index);
               if(null != found)
               {
                  return found;
               }
            } //if(list[i].ThisCounter < index)
            else 
            if(((HtmlStructure)list[i]).ThisCounter == index)
            {
               return (HtmlStructure)list[i];
            } //else if(list[i].ThisCounter == index)
            else if(((HtmlStructure)list[i]).ThisCounter > index)
            {
               return null;
            } //else if(list[i].ThisCounter > index)
         } //for(int i=0;i<list.Count;++i)

         return null;
         
      } //FindStructure() index

      /// <summary>
      /// Find structure by given index. This method will find a structure
      /// which index has previously been assigned to it.
      /// </summary>
      /// <param name="index">index to find</param>
      /// <returns>structure if found, null otherwise</returns>
      public HtmlStructure GetStructureByIndex(int index)
      {
         return FindStructure(this, index);
      } //GetStructureByIndex()

      /// <summary>
      /// Gets number of substructures of the structure object
      /// </summary>
      /// <returns>number of substructures</returns>
      public int GetNumberOfSubStructures()
      {
         // Reads the field rather than the property, so counting does not create an empty list.
         if(null == m_htmlStructure)
            return 0;
         return m_htmlStructure.Count;
      } //GetNumOfSubStructures()

      /// <summary>
      /// Gets total number of links discovered the structure
      /// </summary>
      /// <returns></returns>
      public int GetNumberOfLinks()
      {
         if(null == m_anchors)
            return 0;
         return m_anchors.Count;
      }

      /// <summary>
      /// Reveals whether the text exists in the structure element
      /// </summary>
      /// <returns>true if text exists in the structure, false otherwise</returns>
      public bool IsTextExists()
      {
         // Any AddText call, even with an empty string, makes this true because a newline is
         // always appended.
         if(m_textArray.Length == 0)
            return false;
         return true;
      } //IsTextExists()

      /// <summary>
      /// Prints text array to the specified writer object. The 
      /// text array is the difference between the open tag and the corresponding
      /// close tag presentation.
      /// </summary>
      /// <param name="writer">System.IO.TextWriter object.</param>
      public void TextArrayString(System.IO.TextWriter writer)
      {
         if(null == writer)
            return;

         if(null == m_textArray)
            return;

         // WriteLine adds one more newline after the chunk's own trailing newline.
         writer.WriteLine(TextArray);

      } //TextArrayString()
      #endregion
   } //HtmlStructure
}// namespace Fenlatec.Web.Parser
