/*
 * Wraps one native XML node. Callers walk the tree through Child and Next, read and set text and
 * attributes, search by name, and add or remove nodes. The name is read at construction. Value,
 * first child and next sibling are fetched lazily and kept in the wrapper, and the wrapper doesn't
 * refresh them after later edits made elsewhere.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ZAP;

namespace ZAP.Core  {  
  public class ZXMLNode : ZObject {
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_FindChild (IntPtr node, IntPtr name);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_GetValue (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXMLNode_SetValue (IntPtr node, IntPtr text);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_GetName (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZXMLNode_GetAttrCount (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_GetAttrValue (IntPtr node, IntPtr name);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZResultCode NZXMLNode_SetAttrValue (IntPtr node, IntPtr name, IntPtr value);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_Next (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_Child (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_AddChild (IntPtr node, IntPtr name);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern void NZXMLNode_Remove (IntPtr node);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZXMLNode_ToXMLString (IntPtr xml, int pretty);

    private ZString val;
    private ZString name;
    private ZXMLNode next;
    private ZXMLNode child;


    public ZXMLNode (IntPtr obj) : base (obj) {
      // Only the name is read eagerly; val and next start null and are filled on demand.
      this.name = new ZString (NZXMLNode_GetName (_obj));
      this.val = null;
      this.next = null;
    }

    public int AttributeCount {
      get {
        return NZXMLNode_GetAttrCount (_obj);
      }
    }

    //
    // Return the text in a node.
    //
    public ZString Value {
      get {
        if (val == null) {
          IntPtr valptr = NZXMLNode_GetValue (_obj);
          // A missing native value becomes an empty string, so the getter never returns null.
          val = (valptr != IntPtr.Zero) ? new ZString (valptr) : new ZString ("");
        }
        return val;
      }
      set {
        ZString text = value;
        // The cache is updated only after the native set succeeds; on failure the exception leaves
        // the old cached text in place.
        ZResultCode ret = NZXMLNode_SetValue (_obj, text._obj);
        if (ret != ZResultCode.OK) {
          throw new ZXMLException (ret, "ZXML.Value = {0} Failed to set text", new object[] {value});
        }
        val = text;
      }
    }

    public ZString Name {
      get {
        return name;
      }
    }

    public ZXMLNode Next {
      get {
        // Only a found sibling is cached; when there is none, the native call repeats on every
        // read.
        if (next == null) {
          IntPtr nextptr = NZXMLNode_Next (_obj);
          if (nextptr != IntPtr.Zero) {
            next = new ZXMLNode (nextptr);
          }
        }
        return next;
      }
    }

    public ZXMLNode Child {
      get {
        // As with Next, a missing child isn't cached, so the native lookup repeats until one
        // exists.
        if (child == null) {
          IntPtr childptr = NZXMLNode_Child (_obj);
          if (childptr != IntPtr.Zero) {
            child = new ZXMLNode (childptr);
          }
        }
        return child;
      }
    }
    //
    // Find the first instance of an exact element name.
    //
    public ZXMLNode FindChild (ZString name) {
      // Nothing is cached: each call makes a new wrapper, or returns null when there is no match.
      IntPtr childptr = NZXMLNode_FindChild (_obj, name._obj);
      return (childptr != IntPtr.Zero) ? new ZXMLNode (childptr) : null; 
    }

    //
    // Finds the first instance of a node with the specified name.
    //
    public ZXMLNode FindNode (ZString name) {
      return FindNode (this, name);
    }

    /// <summary>
    /// Depth-first preorder search that starts with node itself, comparing names with
    /// CaselessCompareTo. Example: for &lt;a&gt;&lt;b&gt;&lt;c/&gt;&lt;/b&gt;&lt;d/&gt;&lt;/a&gt;,
    /// searching for d checks a, then b, then c, then d. It returns the first match and null when
    /// none is found.
    /// </summary>
    ZXMLNode FindNode (ZXMLNode node, ZString name) {
      if (node.Name.CaselessCompareTo (name) == 0) {
        return node;
      }
      for (ZXMLNode child = node.Child; child != null; child = child.Next) {
        ZXMLNode found = FindNode (child, name);
        if (found != null) {
          return found;
        }
      }
      return null;
    }

    //
    // Get the value of an attribute on a node.
    // Valid only on an element.
    //
    public ZString GetAttributeValue (ZString name) {
      IntPtr attrptr = NZXMLNode_GetAttrValue (_obj, name._obj);
      // An absent attribute gives null rather than an empty string.
      return (attrptr != IntPtr.Zero) ? new ZString (attrptr) : null;
    }

    public void SetAttributeValue (ZString name, ZString value) {
      ZResultCode ret = NZXMLNode_SetAttrValue (_obj, name._obj, value._obj);
      if (ret != ZResultCode.OK) {
        throw new ZXMLException (ret, "ZXML.SetAttributeValue({0}, {1})", new object[] {name, value});
      }
    }
    //
    // add a child node
    //
    public ZXMLNode AddChild (ZString name) {
      // Wraps whatever pointer the native call returns; this node's cached Child is not updated.
      return new ZXMLNode (NZXMLNode_AddChild (_obj, name._obj));
    }
    //
    // Remove a node from the document.
    //
    public void Remove () {
      // This wrapper keeps its pointer, and the cached Child or Next on other wrappers is not
      // updated.
      NZXMLNode_Remove (_obj);
    }
    //
    // Convert this node tree to an xml string.
    //
    public ZString ToXMLString () {
      return ToXMLString (false);
    }

    public ZString ToXMLString (bool pretty) {
      // pretty goes to native as 1 or 0, and the result is wrapped without any check.
      return new ZString (NZXMLNode_ToXMLString (_obj, (pretty ? 1 : 0)));
    }
  }
}
