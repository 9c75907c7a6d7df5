// Stand-in for NCMB.NCMBException and the callback types of the NCMB backend SDK.
using System.Collections.Generic;

namespace NCMB
{
	public class NCMBException : System.Exception
	{
		public NCMBException(string message) : base(message) { }
	}

	public delegate void NCMBCallback(NCMBException e);
	public delegate void NCMBQueryCallback<T>(List<T> objList, NCMBException e);
	public delegate void NCMBCountCallback(int count, NCMBException e);
}
