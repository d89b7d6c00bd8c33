using System;
using System.Collections;

public class XMLNode : Hashtable
{
	public XMLNodeList GetNodeList(string path)
	{
		return GetObject(path) as XMLNodeList;
	}
	
	public XMLNode GetNode(string path)
	{
		return GetObject(path) as XMLNode;
	}
	
	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}
	
	private object GetObject(string path)
	{
		string[] breadcrumbs = path.Split('>');
		XMLNode n = this;
		XMLNodeList nl = null;
		bool wasNodeList = false;
		object o;

		for (int i = 0; i < breadcrumbs.Length; i++)
		{
			if (wasNodeList)
			{
				// This node happens to be a node array for some odd reason.
				n = (XMLNode)nl[Int32.Parse(breadcrumbs[i])];
				o = n;
				wasNodeList = false;
			}
			else
			{
				o = n[breadcrumbs[i]];
				if (o is ArrayList)
				{
					// This node is a node array.
					nl = (XMLNodeList)o;
					wasNodeList = true;
				}
				else
				{
					return o;
				}
			}
		}
		
		if (wasNodeList)
		{
			// This node terminates on a node array.
			return nl;
		}


		return n;	// Node/attribute was found.		
	}
}

public class XMLNodeList : ArrayList
{
	/// <summary>
	/// Throws on an empty list. Remove drops the first equal entry, so a node pushed twice loses
	/// its earlier copy.
	/// </summary>
	public XMLNode Pop()
	{
		XMLNode item = (XMLNode)this[Count - 1];
		Remove(item);
		return item;
	}
	
	/// <summary>
	/// Returns the new count, not the index.
	/// </summary>
	public int Push(XMLNode item)
	{
		Add(item);
		return Count;
	}
}
