/// <summary>
/// Holds a tree of named nodes, each with a raw attribute string, a text value and an owned list of
/// children, searched and edited by name with a case-insensitive ToUpper comparison. The lookup,
/// remove and set-by-name methods act only on the first child whose name matches, and the set
/// methods append a new child when none does. The integer helpers convert value to and from text,
/// and DangerousGetSize sums an estimate over the subtree. Dispose releases the subtree depth first
/// by disposing every child before clearing the list.
/// </summary>
public class xml_node : System.IDisposable {
	public xml_node parent;
	public string name;
	public string attributes;
	public string value;
	public readonly System.Collections.Generic.List<xml_node> children = new System.Collections.Generic.List<xml_node>();
	public xml_node(xml_node _parent, string _name, string _attrs, string _value){
		parent = _parent;
		name = _name;
		attributes = _attrs;
		value = _value;
	}
	/// <summary>
	/// Each child's Dispose releases its own children in turn, so a whole subtree is emptied. Null
	/// entries are skipped.
	/// </summary>
	private void ReleaseChildren(){
		int i=0;
		if (0 < children.Count){
			do {
				var child = children[i];
				if (child!=null) child.Dispose();
				i = i + 1;
			} while (i < children.Count);
		}
		children.Clear();
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool XmlIsChildExist(string tag){
		int i = 0;
		if (0 >= children.Count) return false;
		do {
			// Both sides are upper-cased, so a tag "width" finds a child "Width". A null tag or a
			// null child name throws.
			if (children[i].name.ToUpper()==tag.ToUpper()){
				return true;
			}
			i = i + 1;
		} while (i < children.Count);
		return false;
	}
	
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool XmlGetIntValue(int* ivalue){
		try {
			// Convert.ToInt32 turns a null value into 0 and throws on text like "4.2" or numbers
			// beyond the int range. Those failures return false and leave *ivalue unchanged.
			var parsed = System.Convert.ToInt32(value);
			*ivalue = parsed;
		} catch (System.Exception) {
			return false;
		}
		return true;
	}
	public unsafe void XmlSetIntValue(int* ivalue){
		value = (*ivalue).ToString();
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool XmlGetIntPtrValue(System.IntPtr* ip){
		try {
			// The text is parsed as a 32-bit int before wrapping, so a number above Int32.MaxValue
			// returns false and leaves *ip unchanged.
			var parsed = new System.IntPtr(System.Convert.ToInt32(value));
			*ip = parsed;
		} catch (System.Exception) {
			return false;
		}
		return true;
	}
	public unsafe void XmlSetIntPtrValue(System.IntPtr ip){
		value = ip.ToInt32().ToString();
	}
	public void XmlAddTag(string tag){
		string empty = "";
		// Appends even when a child with the same name already exists.
		children.Add(new xml_node(this, tag, empty, empty));
	}
	
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool XmlGetChildByName(ref xml_node node, string tag){
		int i = 0;
		if (0 >= children.Count) return false;
		do {
			if (children[i].name.ToUpper()==tag.ToUpper()){
				// node is assigned only on a match and otherwise stays as passed.
				node = children[i];
				return true;
			}
			i = i + 1;
		} while (i < children.Count);
		return false;
	}
	public void XmlRemoveChildByName(string tag){
		int i = 0;
		if (0 >= children.Count) return;
		do {
			if (children[i].name.ToUpper()==tag.ToUpper()){
				var child = children[i];
				// Only the first match is disposed and removed, and later children with the same
				// name stay.
				if (child!=null) child.Dispose();
				children.RemoveAt(i);
				return;
			}
			i = i + 1;
		} while (i < children.Count);
	}
	
	public void XmlSetChildValueByName(string tag, string value,  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool keepprevious){
		int i = 0;
		if (0 >= children.Count){
			children.Add(new xml_node(this, tag, "", value));
			return;
		}
		do {
			if (children[i].name.ToUpper()==tag.ToUpper()){
				// With keepprevious true, an existing child is left as it is: for a child "A" with
				// value "x", setting "a" to "y" keeps "x". With false, the value is overwritten.
				if (keepprevious) return;
				children[i].value = value;
				return;
			}
			i = i + 1;
		} while (i < children.Count);
		children.Add(new xml_node(this, tag, "", value));
	}
	public void XmlSetChildValueByName(string tag, int value,  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool keepprevious){
		int i = 0;
		if (0 >= children.Count){
			children.Add(new xml_node(this, tag, "", value.ToString()));
			return;
		}
		do {
			if (children[i].name.ToUpper()==tag.ToUpper()){
				if (keepprevious) return;
				children[i].value = value.ToString();
				return;
			}
			i = i + 1;
		} while (i < children.Count);
		children.Add(new xml_node(this, tag, "", value.ToString()));
	}
	/// <summary>
	/// Always overwrites the first match.
	/// </summary>
	public void XmlSetChildValueByName(string tag, int value){
		int i = 0;
		if (0 >= children.Count){
			children.Add(new xml_node(this, tag, "", value.ToString()));
			return;
		}
		do {
			if (children[i].name.ToUpper()==tag.ToUpper()){
				children[i].value = value.ToString();
				return;
			}
			i = i + 1;
		} while (i < children.Count);
		children.Add(new xml_node(this, tag, "", value.ToString()));
	}
	public int DangerousGetSize(){
		int length = attributes.Length + value.Length;
		// Counts two bytes per character plus 16 per node. A node named "Width" with no attributes
		// and value "150" counts (5 + 0 + 3) * 2 + 16 = 32, before its children are added.
		int size = (name.Length + length) * 2 + 16;
		// children
		int i = 0;
		if (0 < children.Count){
			do {
				size = children[i].DangerousGetSize() + size;
				i = i + 1;
			} while (i < children.Count);
		}
		return size;
	}
	
	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing){
	    if (disposing){
			ReleaseChildren();
	    }
	}
	public void Dispose(){ Dispose(true); System.GC.SuppressFinalize(this); }
}
