/*
 * Defines a labelled alert choice that can carry an action, the data passed to that action, and an
 * alert result. Perform calls the action with the stored data and does nothing when there is no
 * action. Constructors that take no result leave AlertResult at the enum's default value.
 */
using System;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Utils;

namespace Products.Gizmos
{
public class AlertOption : ZDataItem
{
	public delegate void ActionDelegate (object data);

	ActionDelegate action;
	object data;
	ZAlertResult alertResult;

	public AlertOption( ZString optionLabel )
		: base( optionLabel )
	{
	}

	public AlertOption( ZString optionsLabel, ZAlertResult alertResult )
		: base( optionsLabel )
	{
		this.alertResult = alertResult;
	}

	public AlertOption( ZString optionLabel, ActionDelegate action, object data )
		: base( optionLabel )
	{
		this.action = action;
		this.data = data;
	}

	public AlertOption( ZString optionLabel, ActionDelegate action, object data, ZAlertResult alertResult )
		: base( optionLabel )
	{
		this.action = action;
		this.data = data;
		this.alertResult = alertResult;
	}

	public ActionDelegate Action
	{
		get
		{
			return action;
		}
		set
		{
			action = value;
		}
	}

	public object Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
		}
	}

	public ZAlertResult AlertResult
	{
		get
		{
			return alertResult;
		}
		set
		{
			alertResult = value;
		}
	}

	public ZString OptionLabel
	{
		get
		{
			return Label;
		}
		set
		{
			Label = value;
		}
	}

	public virtual void Perform()
	{
		if (action != null)
		{
			action.Invoke(data);
		}
	}
}
}
