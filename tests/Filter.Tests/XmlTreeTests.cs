using Xunit;

public class XmlTreeTests {
	static string Write(xml_node node){
		var stream = new System.IO.MemoryStream();
		using (var sw = new System.IO.StreamWriter(stream)){
			xml_parser.write_xmltree_into_file(sw, node, "");
		}
		// Drops a byte order mark, if any, so the text starts at the first tag.
		return System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
	}

	static xml_node Read(string text){
		// Whatever is read goes under this node, so the written top node comes back as its first
		// child.
		var root = new xml_node(null, "Root", "", "");
		using (var sr = new System.IO.StreamReader(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))){
			xml_parser.read_xmltree_from_file(sr, root);
		}
		return root;
	}

	static void AssertSameTree(xml_node expected, xml_node actual){
		Assert.Equal(expected.name, actual.name);
		Assert.Equal(expected.attributes, actual.attributes);
		Assert.Equal(expected.value, actual.value);
		Assert.Equal(expected.children.Count, actual.children.Count);
		for (int i = 0; i < expected.children.Count; i++){
			Assert.Same(actual, actual.children[i].parent);
			AssertSameTree(expected.children[i], actual.children[i]);
		}
	}

	static unsafe xml_node Settings(){
		var settings = new xml_node(null, "Settings", "version=\"2\"", "");
		settings.XmlAddTag("Image");
		xml_node image = null;
		// Name lookup ignores case.
		Assert.True(settings.XmlGetChildByName(ref image, "IMAGE"));
		FilterSpace.ImageFilterBase.CreateImageSetting(image, "Output", 640, 480, 1920, 1, 1, 3, 3, (byte*)0x123456789);
		// Leaves the nine children counted in the test.
		image.XmlRemoveChildByName("ChannelsBitAllocation");
		settings.XmlSetChildValueByName("Hue", "300", false);
		// As read back below, this leaves Hue at 300, while the call without the flag replaces
		// Saturation's 250 with 750.
		settings.XmlSetChildValueByName("Hue", "120", true);
		settings.XmlSetChildValueByName("Saturation", 250, false);
		settings.XmlSetChildValueByName("Saturation", 750);
		return settings;
	}

	[Fact]
	public void WrittenTreeReadsBackWhole(){
		var settings = Settings();
		var read = Read(Write(settings));
		Assert.Single(read.children);
		AssertSameTree(settings, read.children[0]);
		Assert.Equal("300", read.children[0].children[1].value);
		Assert.Equal("750", read.children[0].children[2].value);
		Assert.Equal(9, read.children[0].children[0].children.Count);
		// The pointer is stored as its decimal value.
		Assert.Equal("4886718345", read.children[0].children[0].children[8].value);
		Assert.Equal("<Width>640</Width>" + System.Environment.NewLine, Write(settings.children[0].children[1]));
		var image = new xml_node(null, "Image", "", "");
		image.XmlSetChildValueByName("PinName", "Output", false);
		var nl = System.Environment.NewLine;
		Assert.Equal("<Image>" + nl + "\t<PinName>Output</PinName>" + nl + "</Image>" + nl, Write(image));
	}

	[Fact]
	public void DeclarationAndSelfClosingTagsAddNothingAndAnEmptyTagThrows(){
		var settings = Settings();
		var read = Read("<?xml version=\"1.0\"?>\n<Skipped/>\n" + Write(settings));
		Assert.Single(read.children);
		AssertSameTree(settings, read.children[0]);
		Assert.ThrowsAny<System.Exception>(() => Read("<Image><></Image>"));
	}

	[Fact]
	public unsafe void TreeRules(){
		var node = new xml_node(null, "Width", "", "640");
		Assert.Equal(32, node.DangerousGetSize());
		int number = 7;
		Assert.True(node.XmlGetIntValue(&number));
		Assert.Equal(640, number);
		node.value = "wide";
		// A value that is not a number returns false and leaves the target untouched.
		Assert.False(node.XmlGetIntValue(&number));
		Assert.Equal(640, number);
	}
}
