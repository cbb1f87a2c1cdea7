using System;
using ZAP.Core;

namespace ZAP.Gizmos
{

	/// <summary>
	/// <para>An event generated when pages are added or removed from our collection.</para>
	/// <para>
	/// <b><see name="ZAP.Gizmos.ZPageCollectionAddEvent" /></b> is created to add a page to the
	/// page collection.  <b><see name="ZAP.Gizmos.ZPageCollectionRemoveEvent" /></b> 
	/// is created to remove a page.</para>
	/// </summary>
	public class ZPageCollectionEvent : ZEvent
	{
		/// <summary>
		/// This base class carries no data; the subclasses tell an add from a remove.
		/// </summary>
		public ZPageCollectionEvent()
		{
		}
	}

	public class ZPageCollectionAddEvent : ZPageCollectionEvent
	{
		private PageGizmo page;
		/// <summary>
		/// Only one of the name and the page is set by each constructor; the other keeps its
		/// default.
		/// </summary>
		private String pageName = "";

		/// <param name="name">name of the page added</param>
		public ZPageCollectionAddEvent(String name)
		{
			this.pageName = name;
		}

		/// <summary>
		/// pageName stays "" when the event is built from a page.
		/// </summary>
		public ZPageCollectionAddEvent(PageGizmo page)
		{
			this.page = page;
		}

		public String PageName
		{
			get {return pageName;}
			set {pageName = value;}
		}

		public PageGizmo Page
		{
			get {return page;}
			set {page = value;}
		}

	}

	public class ZPageCollectionRemoveEvent : ZPageCollectionEvent
	{
		public ZPageCollectionRemoveEvent()
		{
		}
	}

}
