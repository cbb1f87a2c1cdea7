/*
 * Asks native code to fill length object handles from a source ZString and a version, then wraps
 * each handle as a managed ZString; the protected constructor allows no direct instances, so
 * subclasses reach this through the protected static Load.
 */
namespace ZAP.Core {
    using System;
    using System.Runtime.InteropServices;

    public abstract class ZStringTable {
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern ZResultCode NZStringTable_Load(IntPtr source, int version, int length, IntPtr[] strings);

	protected ZStringTable() {}		// don't allow instantiation

	protected static ZString[] Load(ZString source, int version, int length) {
	    IntPtr[] stringObjects = new IntPtr[length];
	    ZResultCode result = NZStringTable_Load(source._obj, version, length, stringObjects);
	    if (result != ZResultCode.OK) {
		// Any result other than OK throws, and no strings are wrapped.
		throw new ZException(result, "ZStringTable.Load({0}, {1}, {2}, ...)", source, version, length);
	    }

	    ZString[] strings = new ZString[length];
	    for (int i = 0; i < length; ++i) {
		strings[i] = (ZString) ZObject.Inflate(stringObjects[i]);
	    }
	    return strings;
	}
    }
}
