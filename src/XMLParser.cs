using System.Text;

/// <summary>
/// Small XML reader that builds the XMLNode tree XMLNode.GetObject walks: each child element is
/// stored under its tag name in an XMLNodeList, attributes are strings under "@name" and the
/// trimmed element text is under "_text". The returned root holds the top element list, so
/// "data>0>t>3>@id" reaches the fourth &lt;t&gt; of &lt;data&gt;. Entities are left as written
/// (ItemsAndCollections replaces &amp;apos; and &amp;amp; itself), and a bare '&amp;' is kept.
/// </summary>
public class XMLParser
{
	private string _xml;
	private int _pos;

	public XMLNode Parse(string a_xml)
	{
		_xml = a_xml ?? string.Empty;
		_pos = 0;
		XMLNode root = new XMLNode();
		parseChildren(root, null);
		return root;
	}

	// Reads text and child elements into a_node until the closing tag of a_tag (or the end).
	private void parseChildren(XMLNode a_node, string a_tag)
	{
		StringBuilder text = new StringBuilder();
		while (_pos < _xml.Length)
		{
			int lt = _xml.IndexOf('<', _pos);
			if (lt < 0) { text.Append(_xml, _pos, _xml.Length - _pos); _pos = _xml.Length; break; }
			text.Append(_xml, _pos, lt - _pos);
			_pos = lt;
			if (startsWith("<!--")) { skipPast("-->"); continue; }
			if (startsWith("<![CDATA["))
			{
				int end = _xml.IndexOf("]]>", _pos, System.StringComparison.Ordinal);
				if (end < 0) end = _xml.Length;
				text.Append(_xml, _pos + 9, end - _pos - 9);
				_pos = System.Math.Min(end + 3, _xml.Length);
				continue;
			}
			if (startsWith("<?") || startsWith("<!")) { skipPast(">"); continue; }
			if (startsWith("</")) { skipPast(">"); break; }
			parseElement(a_node);
		}
		string t = text.ToString().Trim();
		if (a_tag != null && t.Length > 0)
			a_node["_text"] = t;
	}

	private void parseElement(XMLNode a_parent)
	{
		_pos++; // '<'
		string tag = readName();
		XMLNode node = new XMLNode();
		XMLNodeList list = a_parent[tag] as XMLNodeList;
		if (list == null)
		{
			list = new XMLNodeList();
			a_parent[tag] = list;
		}
		list.Push(node);

		while (_pos < _xml.Length)
		{
			skipSpace();
			if (_pos >= _xml.Length) return;
			char c = _xml[_pos];
			if (c == '/') { skipPast(">"); return; }          // <tag ... />
			if (c == '>') { _pos++; parseChildren(node, tag); return; }
			string attr = readName();
			if (attr.Length == 0) { _pos++; continue; }
			skipSpace();
			string value = string.Empty;
			if (_pos < _xml.Length && _xml[_pos] == '=')
			{
				_pos++;
				skipSpace();
				char q = _pos < _xml.Length ? _xml[_pos] : ' ';
				if (q == '"' || q == '\'')
				{
					int end = _xml.IndexOf(q, _pos + 1);
					if (end < 0) end = _xml.Length;
					value = _xml.Substring(_pos + 1, end - _pos - 1);
					_pos = System.Math.Min(end + 1, _xml.Length);
				}
				else
					value = readName();
			}
			node["@" + attr] = value;
		}
	}

	private string readName()
	{
		int start = _pos;
		while (_pos < _xml.Length)
		{
			char c = _xml[_pos];
			if (char.IsWhiteSpace(c) || c == '>' || c == '/' || c == '=' || c == '<') break;
			_pos++;
		}
		return _xml.Substring(start, _pos - start);
	}

	private void skipSpace()
	{
		while (_pos < _xml.Length && char.IsWhiteSpace(_xml[_pos])) _pos++;
	}

	private bool startsWith(string a_s)
	{
		return string.CompareOrdinal(_xml, _pos, a_s, 0, a_s.Length) == 0;
	}

	private void skipPast(string a_s)
	{
		int end = _xml.IndexOf(a_s, _pos, System.StringComparison.Ordinal);
		_pos = end < 0 ? _xml.Length : end + a_s.Length;
	}
}
