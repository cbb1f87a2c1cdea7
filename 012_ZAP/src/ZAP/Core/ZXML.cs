/*
 * Wraps a native XML document. It can create a root node, parse from a URI, stream or string, and
 * write back out to a URI, stream or string. Native result codes other than OK become
 * ZXMLException, except that ENOENT from Parse(uri) raises FileNotFoundException. Create and every
 * Parse return a new ZXMLNode over the native root pointer.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using ZAP;

namespace ZAP.Core  {  
  public class ZXML : ZObject {
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXML_New ();

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXML_GetRoot (IntPtr xml);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_Create (IntPtr xml, IntPtr rootName, out IntPtr root);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_ParseUri (IntPtr xml, IntPtr uri, out IntPtr root);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_ParseStream (IntPtr xml, IntPtr stream, out IntPtr root);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_ParseString (IntPtr xml, IntPtr xmlstr, out IntPtr root);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_ToXMLStream (IntPtr xml, IntPtr stream, int pretty);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXML_ToXMLUri (IntPtr xml, IntPtr uri, int pretty);
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXML_ToXMLString (IntPtr xml, int pretty);

    private ZXMLNode root;


    /// <summary>
    /// Creates a fresh native document and passes its pointer to the wrapping constructor.
    /// </summary>
    public ZXML () : this (NZXML_New ()) {
    }


    public ZXML (IntPtr obj) : base (obj) {
    }


    public ZXMLNode Root {
      get {
        // Wrapped on first access and cached; Create and the Parse methods return their own new
        // wrappers and don't replace this cached node.
        if (root == null) {
          root = new ZXMLNode (NZXML_GetRoot (_obj));
        }
        return root;
      }
    }

    //
    // Create an XML file with a root node.
    //
    public ZXMLNode Create (ZString rootName) {
      IntPtr root = IntPtr.Zero;
      ZResultCode ret = NZXML_Create (_obj, rootName._obj, out root);
      if (ret != ZResultCode.OK) {
        throw new ZXMLException (ret, "ZXML.Create(0)", new object[] {rootName});
      }
      return new ZXMLNode (root);
    }
    //
    // Load an xml file.
    //
 
    public ZXMLNode Parse (ZString uri) {
      IntPtr root = IntPtr.Zero;
      ZResultCode ret = NZXML_ParseUri (_obj, uri._obj, out root);
      // ENOENT is mapped first, OK returns the root, and any other code falls through to
      // ZXMLException.
      switch (ret) {
        case ZResultCode.ENOENT:
          throw new FileNotFoundException (uri.ToString ());
        case ZResultCode.OK:
          return new ZXMLNode (root);
      }
      throw new ZXMLException (ret, "ZXML.Parse({0})", new object[] { uri });
    }

    //
    // Load an xml file.
    //
 
    public ZXMLNode Parse (ZStream input) {
      IntPtr root = IntPtr.Zero;
      ZResultCode ret = NZXML_ParseStream (_obj, input._obj, out root);
      switch (ret) {
        case ZResultCode.OK:
          return new ZXMLNode (root);
      }
      throw new ZXMLException (ret, "ZXML.Parse({0}) parsing stream", new object[] { input });
    }

    public ZXMLNode ParseString (ZString xmlContent) {
      IntPtr root = IntPtr.Zero;
      ZResultCode ret = NZXML_ParseString (_obj, xmlContent._obj, out root);
      switch (ret) {
        case ZResultCode.OK:
          return new ZXMLNode (root);
      }
      throw new ZXMLException (ret, "ZXML.ParseString({0})", new object[] { xmlContent });
    }
    //
    // Save an xml file.
    //
 
    public void ToXML (ZString uri) {
      ToXML (uri, false);
    }

    /// <summary>
    /// The overloads without pretty pass false; the flag goes to native as 1 for true and 0 for
    /// false.
    /// </summary>
    public void ToXML (ZString uri, bool pretty) {
      ZResultCode ret = NZXML_ToXMLUri (_obj, uri._obj, (pretty ? 1 : 0));
      if (ret != ZResultCode.OK) {
        throw new ZXMLException (ret, "ZXML.ToXML({0}, {1}", new object[] { uri, pretty });
      }
    }

    public void ToXML (ZStream output) {
      ToXML (output, false);
    }

    public void ToXML (ZStream output, bool pretty) {
      ZResultCode ret = NZXML_ToXMLStream (_obj, output._obj, (pretty ? 1 : 0));
      if (ret != ZResultCode.OK) {
        throw new ZXMLException (ret, "ZXML.ToXML({0}, {1}", new object[] { output, pretty });
      }
    }

    public ZString ToXMLString () {
      return ToXMLString (false);
    }

    public ZString ToXMLString (bool pretty) {
      // Unlike the other writers, this checks no result code and wraps the returned native pointer
      // directly as a ZString.
      return new ZString (NZXML_ToXMLString (_obj, (pretty ? 1 : 0)));
    }
  }
}
