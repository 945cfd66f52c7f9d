using System;

namespace Fenlatec.Web.Parser
{
	/// <summary>
	/// Summary description for ParserEventArgs.
	/// </summary>
	public class ParserEventArgs : System.EventArgs
	{
		#region Protected Members

		protected string m_message;
        /// <summary>
        /// Null when the event carries only a log message rather than a failure.
        /// </summary>
        protected Exception m_exception;
        /// <summary>
        /// Defaults to empty so the two-argument constructor leaves GetFileName returning an empty
        /// string, not null.
        /// </summary>
        protected string m_fileName = string.Empty;

		#endregion

        
		#region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Parsing logs message</param> 
        /// <param name="ex">
        /// Exception occured while parsing. If there were not exception pass null.
        /// </param>
        public ParserEventArgs(string message, Exception ex)
		{
            m_message = message;
			m_exception = ex;
		}

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="message">Parsing logs message</param>
        /// <param name="fileName">File name being parsed</param> 
        /// <param name="ex">
        /// Exception occured while parsing. If there were not exception pass null.
        /// </param>
        public ParserEventArgs(string message, string fileName, Exception ex)
        {
            m_message = message;
            // A null fileName passed here replaces that default, so GetFileName can still return
            // null.
            m_fileName = fileName;
            m_exception = ex;
        }

        /// <summary>
        /// Get the parsing message.
        /// </summary>
        public string GetMessage()
        {
            return m_message;
        }

        /// <summary>
        /// Empty when the message-and-exception constructor was used.
        /// </summary>
        public string GetFileName()
        {
            return m_fileName;
        }

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public Exception GetException()
		{
			return m_exception;
		}
		#endregion
	}

	/// <summary>
	/// Summary description for ParserEventHandler.
	/// </summary>
	public delegate void ParserEventHandler(object sender, ParserEventArgs parserEventArgs);
}
