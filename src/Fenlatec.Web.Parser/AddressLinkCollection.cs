using System;
using System.Collections;

namespace Fenlatec.Web.Parser
{
	/// <summary>
	/// The links that a search engine parser retrieved, in the order found.
	/// </summary>
	public class AddressLinkCollection : CollectionBase
	{
		/// <summary>
		/// Returns the index the link was stored at; links keep the order they were added in.
		/// </summary>
		public int Add(AddressLink link)
		{
			return List.Add(link);
		}
	}//class AddressLinkCollection

}//namespace
