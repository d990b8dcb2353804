using System;
using System.Globalization;
using System.IO;
using System.Threading;
using TdmUtil;
using Xunit;

namespace TdmUtil.Tests
{
	// The Json that JScriptTunnel hands its page, and the tree PjsonFileService keeps.
	public class PjsonTests
	{
		const string text = "{\"name\":\"say \\\"hi\\\"\\\\\\n\\u0001\",\"n\":-12.5,\"list\":[1,true,null,{\"x\":[]}],\"empty\":{}}";

		[Fact]
		public void ParsesWhatItPrints()
		{
			PjsonObj obj = new PjsonObj();
			obj.parse(" { \"name\" : \"say \\\"hi\\\"\\\\\\n\\u0001\", n: -12.5 ,\"list\":[1, true,null,{\"x\":[]},],\"empty\":{}}");
			Assert.Equal("say \"hi\"\\\n\u0001", obj.getString("name", null));
			Assert.Equal(-12.5, obj.getDouble("n", 0));
			Assert.Equal(4, obj.getJArr("list").getCount());
			Assert.True(obj.getJArr("list").getJObj(3).getJArr("x") != null);
			Assert.Equal(text, obj.ToString());

			PjsonObj again = new PjsonObj();
			again.parse(obj.ToString());
			Assert.Equal(text, again.ToString());

			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				PjsonObj german = new PjsonObj();
				german.parse(text);
				Assert.Equal(-12.5, german.getDouble("n", 0));
				Assert.Equal(text, german.ToString());
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void PutKeepsArraysAndNumbers()
		{
			PjsonObj obj = new PjsonObj();
			obj.parse(text);
			PjsonObj copy = new PjsonObj();
			copy.Put("list", obj.getJArr("list"));
			copy.Put("big", 5000000000L);
			copy.Put("price", 2.5m);
			copy.getJArr("list").Add(7L).Add(obj.getJArr("list").getJObj(3).getJArr("x"));
			Assert.Equal("{\"list\":[1,true,null,{\"x\":[]},7,[]],\"big\":5000000000,\"price\":2.5}", copy.ToString());
		}

		[Fact]
		public void FileServiceKeepsTheTree()
		{
			string file = Path.Combine(Path.GetTempPath(), "pjson-" + Guid.NewGuid().ToString("N"));
			PjsonFileService service = new PjsonFileService(file);
			service.getHead().parse(text);
			Assert.True(service.getHead().syncOut());

			PjsonFileService other = new PjsonFileService(file);
			Assert.True(other.getHead().syncIn());
			Assert.Equal(text, other.getHead().ToString());
			Assert.False(new PjsonFileService(file + ".missing").syncIn());
			Assert.False(new PjsonFileService(Path.Combine(file + ".missing", "tree")).syncOut());
		}

		[Fact]
		public void BrokenTextIsRefused()
		{
			Assert.Throws<PjsonException>(() => new PjsonObj().parse("{\"a\":\"open}"));
			Assert.Throws<PjsonException>(() => new PjsonObj().parse("{\"a\":\"\\u12\"}"));
			Assert.Throws<PjsonException>(() => new PjsonObj().parse("[1]"));
			Assert.ThrowsAny<Exception>(() => new PjsonObj().parse("{\"a\":1"));
		}
	}
}
