using System;

namespace ZAP.Core
{
/// <summary>
/// Class used as an attribute for components that are to be
/// registered automatically.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
public class ZComponentAttribute : Attribute
{
	/// <summary>
	/// Each attribute names one component type on the assembly; several may be applied.
	/// </summary>
	private Type type;

	public ZComponentAttribute(Type component)
	{
		type = component;
	}

	public Type Type {
		get { return type; }
	}
}

/// <summary>
/// Base class for automatic registration of components upon system initialization.
/// It should return an array of strings that are assemblies that should be registered
/// as components.
/// </summary>
public abstract class IZComponentList
{
	protected IZComponentList()
	{
	}

	/// <summary>
	/// Each entry names an assembly whose components should be registered at system initialization.
	/// </summary>
	public abstract string[] Components {
		get;
	}

}

} // namespace ZAP.Core
