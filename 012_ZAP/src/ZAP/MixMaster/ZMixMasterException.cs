using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// Custom exception class for the MixMaster assembly
	/// </summary>
	public class ZMixMasterException : ZException
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="errorMessage">exception message</param>
		public ZMixMasterException(string errorMessage) : base(errorMessage)
		{
		}

		/// <summary>
		/// Constructor specifying an error code and error message
		/// </summary>
		/// <param name="err">error code associated with the exception</param>
		/// <param name="errorMessage">exception message</param>
		public ZMixMasterException(ZResultCode err, string errorMessage)
			: base(err, errorMessage)
		{
		}
	}
}
