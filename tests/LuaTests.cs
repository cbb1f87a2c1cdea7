using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZAP.Core;
using ZAP.Lua;

// The Lua natives of the firmware stand-in (stubs/native/lua.c) through the managed ZLuaState, in
// this process: a call with each kind of argument and result, the error path, and the shipped
// network provider script, found by the name ZNetworkProvider loads in the device root out/device.
public class LuaTests
{
	const string Script = @"
function Echo(i, s, b, t, o)
	return i + 1, s .. '!', not b, { n = t.n * 2, s = t.s, nested = { x = 1 }, o = o, yes = true, no = false }
end
function Same(o) return o end
function Second(a, b) return b end
function Fails() error('boom') end
Counter = { base = 10 }
function Counter:Add(a, b) return self.base + a + b end
";

	// key -> value (text, or the object an object field holds)
	static Dictionary<string, object> Entries(ZHashtable table)
	{
		Dictionary<string, object> entries = new Dictionary<string, object>();
		IEnumerator keys = table.GetEnumerator(), values = table.GetValuesEnumerator();
		while (keys.MoveNext() && values.MoveNext()) entries[keys.Current.ToString()] = values.Current;
		return entries;
	}

	// loads a script from a temporary file (read at once, so it goes again)
	static ZResultCode LoadText(ZLuaState lua, string text)
	{
		string dir = Directory.CreateTempSubdirectory("lua").FullName;
		string path = Path.Combine(dir, "test.lua");
		File.WriteAllText(path, text);
		try { return lua.LoadScript(path); }
		finally { Directory.Delete(dir, true); }
	}

	[Fact]
	public void CallsTakeAndReturnEachKindOfValue()
	{
		using ZLuaState lua = new ZLuaState();
		Assert.Equal(ZResultCode.OK, LoadText(lua, Script));
		using ZHashtable table = new ZHashtable();
		table.SetIntField("n", 21);
		table["s"] = "text";
		using ZLuaState obj = new ZLuaState();     // a native object the script only passes on

		Assert.Equal(ZResultCode.OK, lua.Function("Echo", 41, "héllo", true, table, obj).Call(4));
		using ZHashtable back = lua.PopTable();
		Assert.False(lua.PopBool());
		Assert.Equal(new ZString("héllo!"), lua.PopString());    // the same atom
		Assert.Equal(42, lua.PopInt());
		Dictionary<string, object> entries = Entries(back);
		Assert.Equal(new[] { "n", "nested", "no", "o", "s", "yes" }, entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
		Assert.Equal(new ZString("42"), back["n"]);
		Assert.Equal(new ZString("text"), back["s"]);
		Assert.Equal(new ZString("1"), ((ZHashtable)entries["nested"])["x"]);
		Assert.Equal(obj._obj, ((ZObject)entries["o"])._obj);
		Assert.Equal(ZStrings.True, back["yes"]);   // booleans as the registry spells them
		Assert.Null(entries["no"]);

		// an object comes back out as the same handle; a method gets its object as self
		Assert.Equal(ZResultCode.OK, lua.Function("Same", obj).Call(1));
		using ZHashtable same = lua.PopTable();
		Assert.Equal(obj._obj, same._obj);
		Assert.Equal(ZResultCode.OK, lua.Method("Counter", "Add", 2, 3).Call(1));
		Assert.Equal(15, lua.PopInt());
		// a double (no Lua kind of its own) takes its place as nil: the arguments after it keep theirs
		Assert.Equal(ZResultCode.OK, lua.Function("Second", 2.5, 7).Call(1));
		Assert.Equal(7, lua.PopInt());
	}

	[Fact]
	public void ErrorsComeBackAsResultCodes()
	{
		using ZLuaState lua = new ZLuaState();
		Assert.Equal(ZResultCode.ENOENT, lua.LoadScript("asset:/ZAP.Lua/LuaScripts/NoSuchScript.lua"));
		Assert.Equal(ZResultCode.FAIL, LoadText(lua, "function ("));
		Assert.Equal(ZResultCode.OK, LoadText(lua, Script));

		// a failed call leaves nils for its results, so the pops that follow read nothing
		Assert.Equal(ZResultCode.FAIL, lua.Function("Missing", 1).Call(2));
		Assert.Null(lua.PopString());
		Assert.Equal(0, lua.PopInt());
		Assert.Equal(ZResultCode.FAIL, lua.Function("Fails").Call(1));
		Assert.Null(lua.PopTable());
		Assert.Equal(ZResultCode.FAIL, lua.Method("Counter", "Missing").Call());
		Assert.Equal(ZResultCode.FAIL, lua.Method("NoObject", "Add", 1, 2).Call());
		// the state still works
		Assert.Equal(ZResultCode.OK, lua.Method("Counter", "Add", 1, 2).Call(1));
		Assert.Equal(13, lua.PopInt());
	}

	[DllImport("libc", CharSet = CharSet.Ansi)]
	static extern int setenv(string name, string value, int overwrite);

	[Fact]
	public void TheShippedNetworkScriptAllowsEveryNetworkOpenly()
	{
		// the stand-in reads MEDIAROOT from the process environment (Environment's is managed only)
		string root = Path.Combine(DeviceTests.DeviceRun.RepoRoot(), "out", "device");
		Assert.True(Directory.Exists(root), "no device root: run ./build.sh");
		setenv("MEDIAROOT", root, 1);
		const int Free = (int)ZAP.Network.ZNetworkAccessPolicy.Free;

		using ZLuaState lua = new ZLuaState();
		Assert.Equal(ZResultCode.OK, lua.LoadScript("LNetworks"));
		Assert.Equal(ZResultCode.OK, lua.Function("NetworkMatch", "HomeNet").Call(4));
		Assert.Equal(new ZString("LNetworks"), lua.PopString());
		Assert.Equal(Free, lua.PopInt());
		Assert.Null(lua.PopString());               // no provider icon
		ZString provider = lua.PopString();
		Assert.Equal(new ZString("Open"), provider);
		Assert.Equal(ZResultCode.OK, lua.Function("NetworkPolicyLookup", provider).Call(1));
		Assert.Equal(Free, lua.PopInt());
		Assert.Equal(ZResultCode.OK, lua.Function("NetworkIconPath", provider).Call(1));
		Assert.Null(lua.PopString());
		Assert.Equal(ZResultCode.OK, lua.Method("theNetworkProvider", "GetPolicy").Call(1));
		Assert.Equal(Free, lua.PopInt());
	}
}
