/*
 * Exception thrown by view lookup when no view in the searched subtree has the requested name.
 */
using System;

namespace ZAP.Graphics
{
	public class ViewNotFoundException : ApplicationException
	{
		public ViewNotFoundException(): base()
		{
		}
		public ViewNotFoundException(string message): base(message)
		{
		}
	}
}
