using System;

namespace ZAP.Gizmos
{
	/// <summary>
	/// An abstract Class that defines a supplier of pages that are used by a page loop.
	/// </summary>
	/// <remarks>
	/// Define a class derived from this abstract class and fill in the GetPage() method
	/// to return the pages when the loop asks for them, then hand an instance of it to
	/// the page loop.
	/// </remarks>
	/// <seealso cref="FocusPageGizmo" />
	public abstract class PageLoopProvider : IPageLoopProvider
	{
		#region PageLoopProviderUpdateEvent Handling

		/// <summary>
		/// Delegate callback if listeners wish to hear about events from this class.
		/// </summary>
		private PageLoopProviderUpdateDelegate providerChangeDelegate = null;

		/// <summary>
		/// The explicit accessors wrap the private delegate so only OnProviderChange can raise it.
		/// </summary>
		public event PageLoopProviderUpdateDelegate providerChangeHandler
		{
			add
			{
				this.providerChangeDelegate += value;
			}
			remove
			{
				this.providerChangeDelegate -= value;
			}
		}

		/// <summary>
		/// Resets the provider; does nothing by default.
		/// </summary>
		public virtual void Reset()
		{
			return;
		}

		/// <summary>
		/// The default supplier is empty: a count of 0 and no pages. Subclasses override these
		/// together.
		/// </summary>
		public virtual int Count()
		{
			return 0;
		}

		public virtual PageGizmo GetPage(int index)
		{
			return null;
		}

		public void OnProviderChange()
		{
			// With no listeners attached this does nothing, rather than calling a null delegate.
			if ( this.providerChangeDelegate != null )
			{
				this.providerChangeDelegate(this);
			}
		}
		
		#endregion // PageLoopProviderUpdateEvent Handling
	}	
}
