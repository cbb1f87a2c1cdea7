/*
 * Tests ZXML parsing from an asset URI, an open stream, an in-memory string and a UTF-16 file. All
 * four sources are checked by the same CommonParseTest. The asset files are therefore expected to
 * describe the same tree as XMLstring.
 */
using System;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Core
{
	[TestFixture]
	public class ZXMLTests
	{
		private readonly ZString value1 = new ZString("value1");
		private readonly ZString value2 = new ZString("value2");
		private readonly ZString attr1 = new ZString("a1");
		private readonly ZString attr2 = new ZString("a2");
		private string XMLstring = "<ZXMLTest><node1>value1</node1><node2><nested1>value2</nested1></node2><attrs attr1=\"a1\" attr2=\"a2\"/></ZXMLTest>";
		/// <summary>
		/// The closing tags do not match their opening tags, and the root's end tag has a different
		/// name.
		/// </summary>
		private string bogusXMLstring = "<ZXMLTest><node1></node1><node><nested1>value2</node2><attrs attr1=\"a1\" attr2=\"a2\"/></ZXMLTestZZZ>";

		[Test]
		public void ParseUriTest()
		{
			ZXML xml = new ZXML();
			ZXMLNode root = xml.Parse((ZString)"asset:/PlatformTestsCommon/ZXmlParseUriTest.xml");
			Assert.IsTrue(root != null);
			CommonParseTest(root);
		}

		[Test]
		public void ParseStreamTest()
		{
			ZStream stream = ZUri.Open((ZString)"asset:/PlatformTestsCommon/ZXmlParseUriTest.xml");
			ZXML xml = new ZXML();
			ZXMLNode root = xml.Parse(stream);
			Assert.IsTrue(root != null);
			CommonParseTest(root);
		}

		[Test]
		public void ParseStringTest()
		{
			ZXML xml = new ZXML();
			ZXMLNode root = xml.ParseString((ZString)XMLstring);
			Assert.IsTrue(root != null);
			CommonParseTest(root);
		}

		[Test]
		public void ParseBogusXMLTest()
		{
			ZXML xml = new ZXML();
			try
			{
				xml.ParseString((ZString)bogusXMLstring);
			}
			catch (Exception e)
			{
				// Only the message is checked, and only when an exception is actually thrown.
				Assert.IsTrue(e.Message == "Error parsing xml string", "Wrong exception");
			}
		}

		[Test]
		public void ParseUTF16()
		{
			ZXML xml = new ZXML();
			ZXMLNode root = xml.Parse((ZString)"asset:/PlatformTestsCommon/ZXmlParseUriTest_16.xml");
			Assert.IsNotNull(root, "root");
			CommonParseTest(root);
		}

		/// <summary>
		/// Checks child lookup by name, element values, attribute counts, attribute lookup and
		/// sibling order against the tree in XMLstring.
		/// </summary>
		private void CommonParseTest(ZXMLNode root)
		{
			ZXMLNode node1 = root.FindChild("node1");
			Assert.IsTrue(node1 != null);
			Assert.IsTrue(node1.Value == value1);
			Assert.IsTrue(node1.AttributeCount == 0);

			ZXMLNode node2 = root.FindChild("node2");
			Assert.IsTrue(node2 != null);
			Assert.IsTrue(node2.AttributeCount == 0);

			ZXMLNode nested1 = node2.FindChild("nested1");
			Assert.IsTrue(nested1 != null);
			Assert.IsTrue(nested1.Value == value2);
			Assert.IsTrue(nested1.AttributeCount == 0);

			ZXMLNode attrs = root.FindChild("attrs");
			Assert.IsTrue(attrs != null);
			Assert.IsTrue(attrs.AttributeCount == 2);
			Assert.IsTrue(attrs.GetAttributeValue("attr1") == attr1);
			Assert.IsTrue(attrs.GetAttributeValue("attr2") == attr2);

			// node2's next sibling must be attrs, so Next follows the document order of siblings.
			ZXMLNode next = node2.Next;
			Assert.IsTrue(next.Name == attrs.Name);
		}
	}
}
