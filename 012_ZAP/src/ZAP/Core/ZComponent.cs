/*
 * Keeps a static registry of application components and runs their lifecycle in dependency order.
 * FindAllComponents loads the assemblies in a directory and builds and registers each type named
 * by an assembly-level ZComponentAttribute; SortAll gives each component a depth from its
 * dependency chain and sorts; InitAll, SleepAll and ShutdownAll then walk that order.
 * LoadAllComponents instead takes a ready-made order from a ZAPLoader assembly and skips
 * registration and sorting. Native counterparts run the matching steps on the native side.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;

namespace ZAP.Core
{
	/// <summary>
	///	Represents an item that is initialized at the start of the
	///	application and shutdown at the end.
	/// </summary>
	public abstract class ZComponent : IComparable
	{
		/// <summary>
		///	Components in initialization order.
		///	</summary>
		private static ArrayList orderedComponents = null;
		public static ArrayList OrderedComponents
		{
			get { return orderedComponents; }
		}



		protected ZComponent()
		{
		}



		/// <summary>
		///	List of known components.
		/// </summary>
		private static Hashtable components = new Hashtable();

		/// <summary>
		/// Return the dependencies for this component.
		/// </summary>
		public abstract Type[] Dependencies
		{
			get;
		}
		/// <summary>
		///	Init the component
		///	</summary>
		public abstract void Init();
		/// <summary>
		///	Shutdown the component.
		///	</summary>
		public abstract void Shutdown();

		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern ZResultCode NZComponent_InitAllNative();

		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern ZResultCode NZComponent_ShutdownAllNative();

		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void NZComponent_WaitForRunning(int sleepInterval);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void NZComponent_NotifyRunning();

		private static ZSleepMode sleepMode = ZSleepMode.Wake;
		public static ZSleepMode Sleeping
		{
			get { return sleepMode; }
		}

		/// <summary>
		/// Among components at the same depth, a higher Priority sorts earlier.
		/// </summary>
		public virtual int Priority
		{
			get { return 0; }
		}
		public virtual bool Sleep(ZSleepMode mode)
		{
			return false;
		}

		public static void WaitForRunning(int sleepInterval)
		{
			NZComponent_WaitForRunning(sleepInterval);
		}

		public static void NotifyRunning()
		{
			NZComponent_NotifyRunning();
		}

		/// <summary>
		/// Raises a dependency's depth to one more than its dependent's, then recurses into its own
		/// dependencies; during the recursion depth is -1, so meeting -1 again means a cycle.
		/// Example: A needs B and B needs C; from A, B becomes 1 and C becomes 2, and the later
		/// call from B leaves C at 2 because 1 is not greater.
		/// </summary>
		private static void AddDependency(Type dependentType, ZComponent component, int depth)
		{
			ZComponent dependentComponent = (ZComponent)ZComponent.components[dependentType];
			// Thrown when FindAllComponents never registered the dependency type; the message
			// names the root component passed down, not the intermediate one.
			if (dependentComponent == null)
				throw new ZException("Component {0} can't be initialized, missing dependency {1}", component.GetType(), dependentType);
			if (dependentComponent.depth == -1)
				throw new ZException("Circular dependency under {0} on type {1}", component.GetType(), dependentType);
			if (depth > dependentComponent.depth)
			{
				dependentComponent.depth = -1;
				foreach (Type type in dependentComponent.Dependencies)
					AddDependency(type, component, depth + 1);
				dependentComponent.depth = depth;
			}
		}

		/// <summary>
		/// Loads every assembly except the skipped system ones, keeping the first ZAPLoader.dll.
		/// Its ZAPLoader type must implement IZComponentList; each listed name is resolved with
		/// Type.GetType and built through its public parameterless constructor, in list order. Any
		/// failure in that stage is caught and leaves loaded false, as does an empty list, and the
		/// file list is returned either way.
		/// </summary>
		public static string[] LoadAllComponents(string directory, string searchPattern, out bool loaded)
		{
			BindingFlags bindingFlags = BindingFlags.DeclaredOnly | BindingFlags.Public |
										BindingFlags.Instance;

			string[] files = System.IO.Directory.GetFiles(directory, searchPattern);
			loaded = false;

			Assembly zapLoaderAssembly = null;

			foreach (string file in files)
			{
				if (file.EndsWith("System.Xml.dll") ||
					file.EndsWith("System.dll") ||
					file.EndsWith("mscorlib.dll") ||
					file.EndsWith("DotGNU.Misc.dll"))
					continue; // Forget those.

				try
				{
					if (zapLoaderAssembly == null && file.EndsWith("ZAPLoader.dll"))
						zapLoaderAssembly = Assembly.LoadFrom(file);
					else
						Assembly.LoadFrom(file);
				}
				catch (BadImageFormatException)
				{
					// Ignore non-.net dlls.
				}
			}

			if (zapLoaderAssembly != null)
			{
				try
				{
					IZComponentList componentList = (IZComponentList)zapLoaderAssembly.CreateInstance("ZAPLoader");
					if (componentList != null)
					{
						string[] componentNames = componentList.Components;
						if (componentNames.Length > 0)
						{
							ZComponent.orderedComponents = new ArrayList(componentNames.Length);
							foreach (string name in componentNames)
							{
								Type type = Type.GetType(name);
								ConstructorInfo ctorInfo = type.GetConstructor(bindingFlags, null, System.Type.EmptyTypes, null);
								if (ctorInfo == null)
									throw new ZException("Can't find constructor for component {0}", type);

								ZComponent component = (ZComponent)ctorInfo.Invoke(null);
								ZComponent.orderedComponents.Add(component);
							}
							loaded = true;
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return files;
		}

		/// <summary>
		/// Registers one instance per type named in an assembly's ZComponentAttribute entries, and
		/// a repeated type replaces the earlier instance. A type with no public parameterless
		/// constructor throws ZException, which is not caught here.
		/// </summary>
		public static void FindAllComponents(string directory, string searchPattern)
		{
			BindingFlags bindingFlags = BindingFlags.DeclaredOnly | BindingFlags.Public |
										BindingFlags.Instance;

			string[] files = System.IO.Directory.GetFiles(directory, searchPattern);

			foreach (string file in files)
			{
				if (file.EndsWith("System.Xml.dll") ||
					file.EndsWith("System.dll") ||
					file.EndsWith("mscorlib.dll") ||
					file.EndsWith("DotGNU.Misc.dll") ||
					file.EndsWith("ZAPLoader.dll"))
					continue; // Forget those.

				try
				{
					Assembly assembly = Assembly.LoadFrom(file);

					object[] attributes = assembly.GetCustomAttributes(typeof(ZComponentAttribute), false);
					if (attributes.Length > 0)
					{
						foreach (ZComponentAttribute attribute in attributes)
						{
							Type type = attribute.Type;
							ConstructorInfo ctorInfo = type.GetConstructor(bindingFlags, null, System.Type.EmptyTypes, null);
							if (ctorInfo == null)
								throw new ZException("Can't find constructor for component {0}", type);

							ZComponent component = (ZComponent)ctorInfo.Invoke(null);
							ZComponent.components[type] = component;
							// typeName is set only on this path and is the last tie-breaker in
							// CompareTo.
							component.typeName = type.FullName;
						}
					}
				}
				catch (BadImageFormatException)
				{
					// Ignore non-.net dlls.
				}
			}
		}

		/// <summary>
		/// Must run after FindAllComponents and before InitAll; it puts deeper components, the ones
		/// others depend on, first.
		/// </summary>
		public static void SortAll()
		{
			// Build dependency list
			orderedComponents = new ArrayList(components.Values);
			foreach (ZComponent component in orderedComponents)
			{
				foreach (Type dependentType in component.Dependencies)
					AddDependency(dependentType, component, 1);
			}
			orderedComponents.Sort();
		}

		public static void InitAll()
		{
			foreach (ZComponent component in orderedComponents)
			{
				try
				{
					component.Init();
				}
				catch (Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Every component is asked, even after one returns true, and the result is true if any
		/// did. For a non-Wake mode, the cloned list is reversed so dependents go before their
		/// dependencies without changing orderedComponents.
		/// </summary>
		public static bool SleepAll(ZSleepMode mode)
		{
			bool wakefulnessPending = false;
			sleepMode = mode;

			ArrayList sleepableComponents = (ArrayList)orderedComponents.Clone();
			if (mode != ZSleepMode.Wake)
			{
				sleepableComponents.Reverse();
			}
			foreach (ZComponent component in sleepableComponents)
			{
				try
				{
					if (component.Sleep(mode))
					{
						wakefulnessPending = true;
					}
				}
				catch (Exception e)
				{
					throw e;
				}
			}
			return wakefulnessPending;
		}

		public static void ShutdownAll()
		{
			// Reverses orderedComponents in place, so dependents shut down first and
			// OrderedComponents stays in that reversed order afterwards.
			orderedComponents.Reverse();
			foreach (ZComponent component in orderedComponents)
			{
				try
				{
					component.Shutdown();
				}
				catch (Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Orders by depth descending, then Priority descending, then full type name in reverse
		/// string.Compare order. Example: this at depth 2 against one at depth 0 gives 0 - 2 = -2,
		/// so this sorts first.
		/// </summary>
		public int CompareTo(object obj)
		{
			ZComponent component = (ZComponent)obj;
			if (component.depth == this.depth)
			{
				if (component.Priority == this.Priority)
				{
					return string.Compare(component.typeName, this.typeName);
				}
				else
				{
					return component.Priority - this.Priority;
				}
			}
			else
			{
				return component.depth - this.depth;
			}
		}

		public static void InitAllNative()
		{
			ZResultCode result = ZComponent.NZComponent_InitAllNative();
			if (result != ZResultCode.OK)
				throw new ZException(result, "ZComponent.InitAllNative()");
		}

		public static void ShutdownAllNative()
		{
			ZResultCode result = ZComponent.NZComponent_ShutdownAllNative();
			if (result != ZResultCode.OK)
				throw new ZException(result, "ZComponent.ShutdownAllNative()");
		}

		private int depth = 0;
		private string typeName;

	}
}
