public class xml_parser {
	/// <summary>
	/// Writes the node as an indented element, one tab per level. A node without children stays on
	/// a single line, as in &lt;Width&gt;640&lt;/Width&gt;. Values and attributes are written as
	/// they are, without escaping.
	/// </summary>
	public static void write_xmltree_into_file(System.IO.StreamWriter sw, xml_node node, string tabs){
		if (sw != null && node != null){
			sw.Write(tabs + "<"+ node.name);
			if (node.attributes!="") sw.Write(" "+ node.attributes);
			sw.Write(">"+ node.value);
			if (node.children.Count!=0) sw.WriteLine("");
			int i=0;
			if (0 < node.children.Count){
				do {
					write_xmltree_into_file(sw, node.children[i], tabs + "\t");
					i = i + 1;
				} while (i < node.children.Count);
			}
			if (node.children.Count!=0) sw.Write(tabs);
			sw.WriteLine("</"+ node.name +">");
		}
	}
	/// <summary>
	/// Reads the elements that follow and adds them, nested as in the file, as children of node.
	/// Each tag is read up to '&gt;' and the text after it up to the next '&lt;' becomes its value.
	/// A declaration or a self-closing tag adds nothing, and reading stops where node itself is
	/// closed.
	/// </summary>
	public static void read_xmltree_from_file(System.IO.StreamReader sr, xml_node node){
		if (sr == null || node == null) return;
		xml_node current = node;
		string value = "";
		read_value(sr, ref value);
		if (sr.Peek() < 0) return;
		do {
			string xml_tag = "";
			do {
				xml_tag += (char)sr.Read();
			} while (xml_tag[xml_tag.Length-1] != '>' && sr.Peek() >= 0);
			string name = "";
			string attributes = "";
			int tagType = interpret_tag(ref xml_tag, ref name, ref attributes);
			read_value(sr, ref value);
			if (tagType == 1){
				var child = new xml_node(current, name, attributes, value);
				current.children.Add(child);
				current = child;
			}
			if (tagType == 2){
				if (current == node) return;
				current = current.parent;
			}
		} while (sr.Peek() >= 0);
	}
	/// <summary>
	/// Strips the angle brackets and the '?' or '/' markers. The return value is 0 for a
	/// self-closing or declaration tag, 2 for a closing tag, and 1 for an opening tag. Throws on an
	/// empty tag.
	/// </summary>
	private static int interpret_tag(ref string xml_tag, ref string name, ref string attributes){
		int tagType=1;
		if (xml_tag[0]=='<') xml_tag=xml_tag.Substring(1);
		if (xml_tag[0]=='?') xml_tag=xml_tag.Substring(1);
		if (xml_tag[0]=='/') { xml_tag=xml_tag.Substring(1);  tagType=2; }
		if (xml_tag[xml_tag.Length-1]=='>') xml_tag=xml_tag.Substring(0, xml_tag.Length - 1);
		if (xml_tag[xml_tag.Length-1]=='?' || xml_tag[xml_tag.Length-1]=='/') { xml_tag=xml_tag.Substring(0, xml_tag.Length - 1);  tagType=0; }
		name=xml_tag;
		string temp="";
		int i=0;
		// The name is the text up to the first space that follows a non-space character, and the
		// rest of the tag becomes attributes. Spaces are dropped from temp, so name never keeps
		// leading blanks.
		if (0 < name.Length){
			do {
				if (name[i]!=' ') temp += name[i];
				if (name[i]==' ' && temp.Length!=0){
					attributes=name.Substring(i+1);
					name=temp; break;
				}
				i = i + 1;
			} while (i < name.Length);
		}
		return tagType;
	}
	/// <summary>
	/// Reads characters until '&lt;', which is consumed, or the end of the stream. Tabs, CR and LF
	/// are dropped, so a value cannot span lines.
	/// </summary>
	private static void read_value(System.IO.StreamReader xml, ref string value){ 
		value="";
		if (xml.Peek()<0) return;
		do {
			char c =(char)xml.Read();
			switch (c){
				case '<': return;
				case '\t': continue;
				case '\n': continue;
				case '\r': continue;
				default: 
					value += c;
				continue;
			}
		} while (xml.Peek()>=0);
	}
}
