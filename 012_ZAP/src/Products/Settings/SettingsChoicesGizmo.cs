/*
 * List gizmo whose model is a SettingsChoices. Choosing a row selects that index and then runs the
 * referring node's action. If the node asks for it and a page stack is set, the page is then
 * popped with an eased animation timed from ZAnimation.Now + 300.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Products.Settings
{
	public class SettingsChoicesGizmo : DataListGizmo, ISettingsReferringNodeProvider
	{
		public SettingsChoicesGizmo()
		{
		}

		public ISettingsActionProvider ReferringNode
		{
			get
			{
				return referringNode;
			}

			set
			{
				referringNode = value; 
			}
		}

		public PageStackGizmo PageStack
		{
			set
			{
				pageStack = value;
			}

			get
			{
				return pageStack;
			}
		}

		public SettingsChoices Choices
		{
			get
			{
				return (SettingsChoices)Model;
			}

			set
			{
				Model = value;
			}
		}

		public override void HandleSelect()
		{
			// Selecting first lets the action see the new selection.
			Choices.Select(Index);

			if (ReferringNode != null) 
			{
				ReferringNode.Action();
				if (ReferringNode.PopAfterAction && (pageStack != null))
					pageStack.Pop( new ZAnimation( ZAnimation.Now + 300,
												   500,
												   ZMotion.EASE_OUT|ZMotion.EASE_IN ));

			}
		}
		private ISettingsActionProvider referringNode;	
		private PageStackGizmo pageStack;
	}
}
