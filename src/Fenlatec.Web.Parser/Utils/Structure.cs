/*
 * Maps each XML "structure" element's name, startTag and endTag attributes onto a Structure
 * object. ReadXml deserializes a whole "structures" document into an array through the Structures
 * wrapper. It closes the reader it was given whether or not deserialization succeeds, and turns
 * each failure (null reader, unreadable XML, or a null array) into a plain Exception with a
 * message.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Fenlatec.Web.Parser.Utils
{
   /// <summary>
   /// Describes an important HTML structure by its name, start tag and end tag.
   /// </summary>
   [XmlRoot("structure", Namespace="", IsNullable=false)]
   public class Structure
   {
      private String m_name;
      private String m_startTag;
      private String m_endTag;

      /// <summary>
      /// XmlSerializer needs this public parameterless constructor to create instances while
      /// deserializing.
      /// </summary>
      public Structure()
      {
      }

      public Structure(String name, String startTag, String endTag)
      {
         m_name = name;
         m_startTag = startTag;
         m_endTag = endTag;
      }
      // Further serialization information.
      [XmlAttributeAttribute("name")]
      public String StructureName
      {
         get
         {
            return m_name;
         }
         set
         {
            m_name = value;
         }
      }

      [XmlAttributeAttribute("startTag")]
      public String StructureStartTag
      {
         get
         {
            return m_startTag;
         }
         set
         {
            m_startTag = value;
         }
      }

      [XmlAttributeAttribute("endTag")]
      public String StructureEndTag
      {
         get
         {
            return m_endTag;
         }
         set
         {
            m_endTag = value;
         }
      }

      // Read xml with stream reader.
      public static Structure[] ReadXml(StreamReader reader)
      {
         Structures structures = null;
         if(null != reader)
         {
            try
            {
               // Receive a deserialized object.
               XmlSerializer xs = new XmlSerializer(typeof(Structures));
               // The root "structures" element becomes Structures, and each child's attributes
               // fill the properties tagged with XmlAttributeAttribute.
               structures = (Structures)xs.Deserialize(reader);
            }
            catch(Exception e)
            {
               // The original exception is not kept as an inner exception; only its message
               // survives in the new text.
               throw new Exception("can't deserialize, reason: " + e.Message);
            }
            finally
            {
               // After ReadXml returns, on success or failure alike, the caller's reader is
               // already closed.
               if(null != reader)
                  reader.Close();
            }
         } //if(null != reader)
         else
         {
            throw new Exception("ReadXml() : null parameter passed");
         }
      
         // Also rejects a deserialized document whose structures array is null.
         if(null == structures || null == structures.structures)
            throw new Exception("ReadXml : structures is null");


         return structures.structures;
      } //ReadXml()
   } //Structure

   // Returns array of structures
   [XmlRoot("structures", Namespace="", IsNullable=false)]
   public class Structures
   {
      /// <summary>
      /// Each repeated "structure" child element becomes one array entry, in document order.
      /// </summary>
      [XmlElement("structure", IsNullable=false)]
      public Structure[] structures;
   } //Structures
} //namespace Fenlatec.Web.Parser.Utils
