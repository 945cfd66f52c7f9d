/*
 * Turns an HTML page into a tree of HtmlStructure nodes holding text runs and anchors, plus an
 * HtmlHeader with the title and meta data. ParseMe loads the page through the inherited reader,
 * skips a leading doctype and creates a root "BODY" node. ParseStructure then walks the
 * characters. Text is collected into m_currentWord, and each tag goes through a chain of checks:
 * header, body, skipped tags, anchors and frames, and finally the configured structures. A match
 * in the configured structures starts a child node that ParseStructure fills recursively until
 * that node's close tag. The Write and Get methods read the finished tree, so they only give
 * results after ParseMe.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using Fenlatec.Web.Parser.Utils;

namespace Fenlatec.Web.Parser
{
	/// <summary>
	/// Keeps information regarding html stream being parsed.
	/// </summary>
	public class HtmlParser : ParserBasics
	{
		/// <summary>
		/// Static, so the setting is shared by every parser instance and read by ImportantTags when
		/// an anchor is stored.
		/// </summary>
		static protected bool m_isSaveLinkAsText = false;

        #region Protected Members

        /// <summary>
        /// Text collected since the last flush. One field serves every recursion level, so
        /// ParseStructure flushes it into the current node before handling any tag; otherwise a
        /// child node would receive its parent's text.
        /// </summary>
        protected string m_currentWord = string.Empty;
        /// <summary>
        /// Set when "/head" is seen; after that CheckHeader no longer looks for title, meta, style
        /// or link.
        /// </summary>
        protected bool m_headerFound = false;
        /// <summary>
        /// Created lazily by CheckHeader on the first title or meta tag, so it stays null for pages
        /// that have neither.
        /// </summary>
        protected HtmlHeader  m_header = null;          // header of an html page
        /// <summary>
        /// Root node created by ParseMe; it stays null if the page could not be loaded.
        /// </summary>
        protected HtmlStructure m_structure = null;
        protected int m_structureTotalCounter = 0;
        /// <summary>
        /// Last classified character. IsSpecialEntityUnicode writes it by reference only when it
        /// decodes a numeric entity.
        /// </summary>
        protected char m_currentChar = ' ';

        /// <summary>
        /// Class of the current input as decided by ParseStructure; it picks the branch that
        /// updates m_currentWord.
        /// </summary>
        protected CharProcessing m_charProcessing;

        protected enum CharProcessing
        {
            Tag = 0,
            Symbol = 1,
            Control = 2,
            Space = 3
        }
        #endregion


        #region Protected Methods

        protected HtmlParser()
		{ 
		}

        public HtmlParser(string localFileName, Encoding encoding) : base(localFileName, encoding)
        {
        }

        public HtmlParser(string internetPath, string addressLinkLocation, Encoding encoding) : base(internetPath, addressLinkLocation, encoding)
        {
        }

        /// <summary>
        /// Handles header tags only until "/head" has been seen, and returns true when it has
        /// consumed the tag itself. For "/head" it sets the flag but returns false, so the rest of
        /// the tag chain still gets that tag.
        /// </summary>
        protected bool CheckHeader(string tag)
        {
            if (!m_headerFound)
            {
                if (tag == "/head")
                {
                    m_headerFound = true;
                }
                if (tag == "title")
                {
                    // Either title or meta may come first, so each branch creates the header if
                    // needed.
                    if (m_header == null)
                        m_header = new HtmlHeader();

                    // The text read up to the closing "/title>" pattern is passed whole to
                    // ExtractTitle, which pulls the title from it.
                    string header = this.ReadUntilPatternFound("/title>", '/', FindDirection.Right);

                    m_header.ExtractTitle(header);

                    return true;
                }
                else if (tag == "meta")
                {
                    if (m_header == null)
                        m_header = new HtmlHeader();

                    string header = this.ReadUntilPatternFound(">", '>', FindDirection.Right);
                    
                    m_header.ExtractMetaName(header);

                    return true;
                }
                else if (tag == "style")
                {
                    this.SkipUntilPatternFound("/style>", '/', FindDirection.Right);

                    return true;
                }
                else if (tag == "link")
                {
                    this.SkipUntilPatternFound(">", '>', FindDirection.Right);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Consumes the attributes of the body tag so they are not collected as text; the body
        /// itself stays in the current node.
        /// </summary>
        protected bool CheckBody(string tag)
        {
            if (tag == "body")
            {
                this.SkipUntilPatternFound(">", '>', FindDirection.Right);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads past whole elements whose content is not page text (script, map, applet, iframe)
        /// or past single tags such as img, and returns true so the chain stops.
        /// </summary>
        protected bool SkipTags(string tag)
        {
            if (tag == "script")
            {
                this.SkipUntilPatternFound("/script>", '/', FindDirection.Right);

                return true;
            }
            else if (tag == "img")
            {
                this.SkipUntilPatternFound(">", '>', FindDirection.Right);
                return true;
            }
            else if (tag == "map")
            {
                this.SkipUntilPatternFound("/map>", '/', FindDirection.Right);
                return true;
            }
            else if (tag == "applet")
            {
                this.SkipUntilPatternFound("/applet>", '/', FindDirection.Right);
                return true;
            }
            else if (tag == "iframe")
            {
                this.SkipUntilPatternFound("/iframe>", '/', FindDirection.Right);
                return true;
            }
            else if (tag == "style")
            {
                this.SkipUntilPatternFound("/style>", '/', FindDirection.Right);
            }
            return false;
		}

		/// <summary>
		/// Virtual hook for tags that carry links. It returns true for every "a" or "frame" tag,
		/// even when no anchor is stored, so StructsToConsider never sees those tags.
		/// </summary>
		protected virtual bool ImportantTags(string tag, HtmlStructure htmlStructure)
		{
			if(tag == "a")
			{
				string anchorTag = this.ReadUntilPatternFound(">", '>', FindDirection.Right);

				// Anchors without an href are read only up to their ">" and are not stored. Their
				// inner text is then parsed as ordinary text.
				if(HtmlAnchor.IsHref(anchorTag))
				{
					// Moves past the ">" of the opening tag so the anchor text begins with the
					// first character of the link content.
					this.AdvanceIndex();

					string anchorText  = this.ReadUntilPatternFound("/a>", '/', FindDirection.Right);

					HtmlAnchor htmlAnchor = HtmlAnchor.ExtractAnchor(anchorTag, anchorText, BaseUri);

					if(htmlAnchor != null)
					{
						htmlStructure.Anchors.Add(htmlAnchor);

                        // With the static switch on, the link text also appears in the node's
                        // text, not only in its Anchors list.
                        if (IsSaveLinkAsText)
                        {
                            htmlStructure.AddText(htmlAnchor.Text);
                        }
					}
				}
				return true;
			}
			else if(tag == "frame")
			{
				string frameTag = this.ReadUntilPatternFound(">", '>', FindDirection.Right);
				HtmlAnchor htmlAnchor = HtmlAnchor.ExtractFrame(frameTag, BaseUri);

				if(htmlAnchor != null)
				{
					htmlStructure.Anchors.Add(htmlAnchor);
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Checks the tag against the configured start tags, in order, and handles only the first
        /// match. The child's depth is one more than the parent's depth. For example, a match
        /// directly under the root (depth 0) creates a child at depth 1.
        /// </summary>
        protected void StructsToConsider(string tag, HtmlStructure htmlStructure)
        {
            if (m_structsToConsider == null)
				return;

            for (int i=0; i<m_structsToConsider.Length; i++)
            {
                Structure oneStructToConsider = m_structsToConsider[i];

                if (tag == oneStructToConsider.StructureStartTag)
                {
                    HtmlStructure newStructure = new HtmlStructure(oneStructToConsider.StructureName, oneStructToConsider.StructureEndTag, (htmlStructure.DepthCounter + 1));
                    // The start tag's attributes are read past and not kept. The index is then
                    // advanced past ">" before the child begins parsing.
                    this.ReadUntilPatternFound(">", '>', FindDirection.Right);
                    htmlStructure.Structure.Add(newStructure);
                    this.AdvanceIndex();
                    
                    // Recursion: the call returns when the child meets its own close tag or
                    // "/html". Control then goes back to the parent's loop, which reads past the
                    // next ">".
                    this.ParseStructure(newStructure);
                    return;
                }
            }
        }

		#endregion

        
        #region Public Methods and Events

        public event ParserEventHandler ParserLogEvent;

        /// <summary>
        /// Returns whether the page could be loaded. A load failure is reported through
        /// ParserLogEvent instead of an exception. Exceptions raised during parsing are first
        /// reported with their message and stack trace, and then rethrown.
        /// </summary>
        public bool ParseMe()
        {
            // The structure counter is static, so it is reset here. Otherwise TotalStructuresFound
            // and GetStructureByIndex would count structures from earlier parses.
            HtmlStructure.ResetCounter();
            bool isWebPageValid = false;
            try
            {
				isWebPageValid = this.GetWebPage();

				if (isWebPageValid == true)
				{
                    this.SkipWhiteSpace();

                    // Only a doctype at the very start, after leading whitespace, is skipped.
                    // Anything else is left for ParseStructure.
                    if (this.Compare("<!doctype"))
                    {
                        this.SkipUntilPatternFound(">", '>', FindDirection.Right);
                        this.AdvanceIndex();
                    }
					// The root node's close tag is "/body", so the root's ParseStructure call
					// stops at the end of the body.
					m_structure = new HtmlStructure("BODY", "/body", 0);
					this.ParseStructure(m_structure);
				}
				else
				{
					string parserEvent = "Problem occurred while downloading the " + m_fileName;

					if(ParserLogEvent != null)
					{
						ParserLogEvent(this, new ParserEventArgs(parserEvent, null));
					}
				}
            }
            catch(Exception e)
            {
                if (ParserLogEvent != null)
                {
                    ParserLogEvent(this,  new ParserEventArgs("Parser : " + m_fileName + " : " + e.Message + Environment.NewLine + e.StackTrace, null));
                }

                throw;
            }
            

            return isWebPageValid;


        }

        /// <summary>
        /// Main loop: one character per pass, with a single AdvanceIndex at the bottom. Branches
        /// that read ahead leave the index at the point where that final step moves on to the next
        /// input.
        /// </summary>
        protected virtual void ParseStructure(HtmlStructure htmlStructure)
		{
			try
			{
				while(this.Eof() == false)
				{
					if(this.Compare('<'))
					{
						// Pending text is flushed before the tag so that it belongs to the node
						// that contained it.
						if (m_currentWord != string.Empty)
						{
							htmlStructure.AddText(m_currentWord);
                            m_currentWord = string.Empty;
						}
						m_charProcessing = CharProcessing.Tag;

                        this.AdvanceIndex();

                        // The index is now past "<", so the "!" is current and CurrentChar(1) is
                        // the character after it. A "-" there means a comment, which is read past
                        // its "-->". Other "<!" forms are read past the next ">".
                        if (this.Compare('!'))
						{
                            if (this.CurrentChar(1) == '-')
                            {
                                this.SkipUntilPatternFound("-->", '-', FindDirection.Right);
                            }
                            else
                            {
                                this.SkipUntilPatternFound(">", '>', FindDirection.Right);
                            }                            
                        }						
                        else
						{
                            string tag = this.ReadTag();

                            // The checks run in order and stop at the first one that returns true.
                            // For example, while the header is still open, "style" is consumed by
                            // CheckHeader and never reaches SkipTags.
                            if (!CheckHeader(tag) && !CheckBody(tag) && !SkipTags(tag) && !ImportantTags(tag, htmlStructure))
                            {
                                StructsToConsider(tag, htmlStructure);
                            }

                            // The close check runs even after a tag was handled by the chain.
                            // Reaching "/html" ends the current level as well.
                            if ((tag == htmlStructure.CloseTagRepresentation) || (tag == "/html"))
                            {
                                // we found a character pattern that is 
                                // equal to htmlstructure close tag representation,
                                // so that we return to it's parent
                                return;
                            }

                            // we have skipped open tag character, so find the closed tag character
                            this.SkipUntilPatternFound(">", '>', FindDirection.Right);
						}
					}
					else // it is not open tag character '<'
					{
						// Named entities such as "&amp;" or "&nbsp;" each count as a single space.
						// Numeric entities are decoded and then classified like a plain character.
						if (IsSpecialEntityCharacters())
						{
							m_charProcessing = CharProcessing.Space;
                            m_currentChar = ' ';
						}
						else if (IsSpecialEntityUnicode(ref m_currentChar))
						{
							if (char.IsWhiteSpace(m_currentChar))
							{
								m_charProcessing = CharProcessing.Space;
							}
							else if (char.IsControl(m_currentChar))
							{
								m_charProcessing = CharProcessing.Control;
							}
							else
							{
								m_charProcessing = CharProcessing.Symbol;
							}
						}
						else
                        {
                            // Reached for every character that is not an entity, including one
                            // starting with "&" whose ";" is not at offsets 3 to 7.
                            m_currentChar = CurrentChar();
                            
                            if (Char.IsWhiteSpace(m_currentChar))
                            {
                                m_charProcessing = CharProcessing.Space;
                            }
                            else if (Char.IsControl(m_currentChar))
                            {
                                m_charProcessing = CharProcessing.Control;
                            }
                            else
                            {
                                m_charProcessing = CharProcessing.Symbol;
                            }
						}

						// Runs of whitespace collapse into one space, and leading whitespace is
						// dropped while the word is empty. For example, "a \n  b" becomes "a b"
						// when newline counts as whitespace rather than as a control character.
						if (m_charProcessing == CharProcessing.Space)
						{
							if (m_currentWord.Length > 0)
							{
                                if (!char.IsWhiteSpace(m_currentWord[m_currentWord.Length - 1]))
                                {
                                    m_currentWord += ' ';
                                }
							}
						}
						else if (m_charProcessing == CharProcessing.Control)
						{
							if (m_currentWord.Length > 0)
							{
								htmlStructure.AddText(m_currentWord);
							}

							// A control character flushes the word, so text on each side of it
							// becomes a separate entry.
							m_currentWord = string.Empty;
                        }
						else if (IsPunctuationCharacter(m_currentChar))
                        {
                            // Punctuation ends the word and is itself dropped. For example, "Hi,
                            // you" adds "Hi" at the comma. The space after it is ignored because
                            // the word is empty, and "you" is added at the next flush.
                            if (m_currentWord.Length > 0)
                            {
                                htmlStructure.AddText(m_currentWord);
                                m_currentWord = string.Empty;
                            }
                        }
                        else
						{
							// Any other symbol is appended, so text builds up across spaces until
							// a tag, control character or punctuation flushes it.
							m_currentWord = m_currentWord + m_currentChar;
						}
					}
                    
                    this.AdvanceIndex();
				}

				// Text left over when the input ends has no tag to flush it, so it is added here.
				if (m_currentWord.Length > 0)
				{
					htmlStructure.AddText(m_currentWord);
					m_currentWord = string.Empty;
				}
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Checks whether current character and next 7 are '&' and ';' extracts special entity 
		/// html characters and unicode characters and sets character to after ';'.
		/// </summary>
		protected bool IsSpecialEntityCharacters()
		{
			// The ";" must fall 3 to 7 characters after "&". For example, "&amp;" has it at offset
			// 4 and "&nbsp;" at offset 5. A "#" at offset 1 is left to IsSpecialEntityUnicode.
			if (this.CurrentChar() == '&')
			{
                // we have to add this '#' here because some pages does not have any space in them
                // so the index will go ahead
                if (CurrentChar(3) == ';' ||
                    CurrentChar(4) == ';' ||
                    CurrentChar(5) == ';' ||
                    CurrentChar(6) == ';' ||
                    CurrentChar(7) == ';')
                {
                    if (this.CurrentChar(1) != '#')
                    {
                        this.SkipUntilPatternFound(";", ';', FindDirection.Right);
                        return true;
                    }
                }				
			}
			return false;
		}

        /// <summary>
        /// Checks whether current character and next 7 are '&' and ';' extracts special entity 
        /// html characters and unicode characters and sets character to after ';'.
        /// </summary>
        protected bool IsSpecialEntityUnicode(ref char character)
        {
            if (CurrentChar() == '&')
            {
                if (CurrentChar(3) == ';' ||
                    CurrentChar(4) == ';' ||
                    CurrentChar(5) == ';' ||
                    CurrentChar(6) == ';' ||
                    CurrentChar(7) == ';')
                {
                    // On success the decoded character is returned through the ref parameter, and
                    // the index is left where the read of the entity stopped.
                    if (this.CurrentChar(1) == '#')
                    {
                        string uniCode = this.ReadUntilPatternFound(";", ';', FindDirection.Right);

                        char uniCodeChar = GetUnicodeChar(uniCode);

                        if (uniCodeChar == 0)
                        {
                            // A decoded value of 0 moves the index back by uniCode.Length - 1 and
                            // returns false. For example, a 6-character read moves the index by
                            // -5, and the caller then classifies the current character as plain
                            // text.
                            this.AdvanceIndex(1 - uniCode.Length);
                            return false;
                        }

                        character = uniCodeChar;

                        return true;
                    }
                }
            }
            return false;
        }

		public Uri BaseUri
		{
			get
			{
				return m_baseUri;
			}
		}

		/// <summary>
		/// True only when m_source is ReadSource.Local.
		/// </summary>
		public bool IsLocalParsing()
		{
			if (m_source == ReadSource.Local)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public Encoding GetEncoding()
		{
			return m_encoding;
		}

        public Uri GetAddressLinkLocation()
        {
            return m_addressLinkLocation;
        }

		#region Find Methods

		/// <summary>
        /// Gets the total number of structures found.
        /// </summary>
        /// <returns> Total number of structures found. </returns>
        public int TotalStructuresFound
        {
            get
            {
                return HtmlStructure.TotalCounter;
            }
        }

        /// <summary>
        /// Gets the Header
        /// </summary>
        public HtmlHeader Header
        {
            get
            {
                return m_header;
            }
        }

        /// <summary>
        /// Gets the root HtmlStructure.
        /// </summary>
        public HtmlStructure RootStructure
        {
            get
            {
                return m_structure;
            }
        }

        /// <summary>
        /// Gets the structure starting from root structure. Searching the Nth structure in the html page.
        /// </summary>
        /// <param name="index">
        /// Index of the structure. Index always starts from one.
        /// </param>
        /// <returns> Return null when index is incorrect else returns Nth HtmlStructure.
        /// </returns>
        public HtmlStructure GetStructureByIndex(int index)
        {
            // Index is 1-based. Values of 0 or below, or above the static total, return null
            // without searching the tree.
            if (index > this.TotalStructuresFound)
            {
                return null;
            }

            if (index <= 0)
            {
                return null;
            }

            return m_structure.GetStructureByIndex(index);
        }

        #endregion
        #endregion

        #region Find Methods

        /// <summary>
        /// Depth-first, parent before children. Each node writes one line "TagName - depth -
        /// counter", then its text, then its anchors. The root therefore starts with "BODY - 0 - ".
        /// </summary>
        public void WriteStructures(TextWriter writer, HtmlStructure structure)
        {
            if (writer == null)
            {
                return;
            }

            if (structure == null)
            {
                return;
            }
            
            IList structures = structure.Structure;

            writer.WriteLine(structure.TagName + " - " + structure.DepthCounter + " - " + structure.ThisCounter);

            structure.TextArrayString(writer);


            this.WriteAnchors(writer, structure);

            for (int i=0; i<structures.Count; i++)
            {
                this.WriteStructures(writer, (HtmlStructure) structures[i]);
            }
        }

        /// <summary>
        /// Writes one meta entry per line. A null writer, header or meta list writes nothing.
        /// </summary>
        public void WriteMetaNames(TextWriter writer, HtmlHeader header)
        {
            if (writer == null)
            {
                return;
            }

            if (header == null)
            {
                return;
            }

            IList metaNames = header.Metaname;

            if (metaNames == null)
            {
                return;
            }

            for (int i=0; i<metaNames.Count; i++)
            {
                writer.WriteLine(metaNames[i].ToString());
            }
        }


        /// <summary>
        /// Get the Meta Name list objects as string.
        /// </summary>
        /// <returns>Returns the string which contains the Metanames of the page.</returns>
        public string GetMetaNamesString()
        {
            if (Header == null)
            {
                return string.Empty;
            }

            StringBuilder metanames = new StringBuilder();

            // The result starts with a newline and then the title, followed by one
            // newline-prefixed line per meta entry. Each list element is cast to string by the
            // foreach.
            metanames.Append(System.Environment.NewLine);

            metanames.Append(Header.Title);

            if ((Header.Metaname == null) || (Header.Metaname.Count == 0))
            {
                return metanames.ToString();
            }

            foreach (string metaname in Header.Metaname)
            {
                metanames.Append(System.Environment.NewLine);
                metanames.Append(metaname);
            }

            return metanames.ToString();
        }

        /// <summary>
        /// Gets the Anchors text as string.
        /// Each anchor text is the string that is inbetween the anchor tags.
        /// </summary>
        /// <returns>Returns the string that contains the anchors text, each on a new line.</returns>
        public string GetAnchorTextString(HtmlStructure structure)
        {
            if (structure.Anchors == null)
            {
                return string.Empty;
            }

            IList anchors = structure.Anchors;

            StringBuilder anchorStrings = new StringBuilder();

            // Each anchor's text is preceded by a newline, so a non-empty result starts with a
            // newline and an empty list gives "".
            for (int i=0; i<anchors.Count; i++)
            {
                anchorStrings.Append(System.Environment.NewLine);
                anchorStrings.Append(((HtmlAnchor)anchors[i]).Text);
            }

            return anchorStrings.ToString();
        }

        public void WriteAnchors(TextWriter writer, HtmlStructure structure)
        {
            if (writer == null)
            {
                return;
            }
                
            IList anchors = structure.Anchors;

            if (anchors == null)
            {
                return;
            }

            for (int i=0; i<anchors.Count; i++)
            {
                // One line per anchor: the href, a tab, then the anchor text.
                writer.WriteLine( ((HtmlAnchor)anchors[i]).Href.ToString() + "\t" + ((HtmlAnchor)anchors[i]).Text );
            }
        }

		#endregion

        #region Public Properties
        /// <summary>
        /// Static, so setting it changes anchor handling for every parser, including parsers
        /// already created.
        /// </summary>
        public static bool IsSaveLinkAsText
        {
            get
            {
                return m_isSaveLinkAsText;
            }
            set
            {
                m_isSaveLinkAsText = value;
            }
        }
        #endregion
	}
}
