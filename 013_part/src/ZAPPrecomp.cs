/*
 * Generates C# source for a loader class that lists component type names in sorted order. The
 * static ZComponent calls find the components under the root directory, sort them, and expose the
 * ordered list. That list is written into a string array returned by the generated Components
 * property. The exit code is 1 for missing arguments, 2 for any exception, and 0 on success.
 */
using System;
using System.Collections;
using ZAP.Core;

public class ZAPPrecomp
{
  public ZAPPrecomp(){}
  public static int Main(string[] args)
  {
    // Without a root directory, prints usage and stops before any scanning.
    if (args.Length < 1) {
      Console.WriteLine ("Usage ZAPPrecomp <root_dir> [output_file]");
      return 1;
    }
    try {
      string root_dir = args[0];
      ZComponent.FindAllComponents(root_dir, "*.dll");
      // Sorting must follow discovery, since OrderedComponents is read from the sorted result.
      ZComponent.SortAll();

      ArrayList ordered_components = ZComponent.OrderedComponents;

      // A second argument selects an output file; otherwise the source goes to the console.
      System.IO.TextWriter f = args.Length > 1 ? new System.IO.StreamWriter (args[1]) : Console.Out;

      f.WriteLine ("// Copyright (c) 2007 Contoso Corp. Strictly Confidential. All Rights Reserved." );
      f.WriteLine ("// Author: Alex Sample" );
      f.WriteLine ("" );
      f.WriteLine ("using System;" );
      f.WriteLine ("using System.Collections;" );
      f.WriteLine ("using System.Reflection;" );
      f.WriteLine ("using ZAP.Core;" );
      f.WriteLine ("using ZAP.Utils;" );
      f.WriteLine ("" );
      f.WriteLine ("public class ZAPLoader : IZComponentList" );
      f.WriteLine ("{" );
      f.WriteLine ("    public ZAPLoader(){}" );
      f.WriteLine ("" );
      f.WriteLine ("    static readonly string[] componentList ={ ");
      foreach (ZComponent comp in ordered_components) {
        // Each entry is the component's runtime type name, quoted, with a trailing comma.
        f.WriteLine ("        \"" + comp.GetType () + "\",");
      }
      f.WriteLine ("    };" );
      f.WriteLine ("" );
      f.WriteLine ("    public override string[] Components { get { return componentList; } }" );
      f.WriteLine ("}" );
      // Only a file writer is closed, so the console stream stays usable.
      if (f != Console.Out) f.Close ();

    } catch (Exception) {
       // Any failure, including opening the output file, yields exit code 2 with no message.
       return 2;
    }
    return 0;
  }
}
