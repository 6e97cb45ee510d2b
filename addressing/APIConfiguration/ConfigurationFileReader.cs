using System;
using System.Xml;
using System.IO;

namespace addressing.APIConfiguration
{
	///<summary>
	/// This static class contains methods to read specific locations of
	/// xml that is present in the configuration files used by the API system.
	///</summary>
	internal static class ConfigurationFileReader
	{
		///<summary>
		///This method, when passed the configuration file stream, loads the XML
		/// document.
		///</summary>
		///<param name="configurationFileStream">The Xml stream voodoo</param>
		///<returns>Returns an XmlDocument object containing the configuration file.</returns>
		public static XmlDocument LoadDocument(Stream configurationFileStream)
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// Comments are dropped while reading, so a comment node never appears among the child
			// nodes a caller walks.
			readerSettings.IgnoreComments = true;
			XmlReader reader = XmlReader.Create(configurationFileStream, readerSettings);
			XmlDocument document = new XmlDocument();
			// The reader is closed only after a successful load; if Load throws, the reader is
			// left open and the caller's stream is never closed here.
			document.Load(reader);
			reader.Close();
			reader = null;
			return document;
		}

		///<summary>
		///This method, when passed the configuration xml text, loads the XML
		/// document.
		///</summary>
		///<param name="xml">The configuration xml text</param>
		///<returns>Returns an XmlDocument object containing the configuration file.</returns>
		public static XmlDocument LoadDocument(string xml)
		{
			// The whole text is read in memory; a null xml string makes the StringReader
			// constructor throw before any parsing.
			StringReader stringReader = new System.IO.StringReader(xml);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.IgnoreComments = true;
			XmlReader reader = XmlReader.Create(stringReader, readerSettings);
			XmlDocument document = new XmlDocument();
			document.Load(reader);
			reader.Close();
			reader = null;
			return document;
		}

		///<summary>
		///This method, when passed the root node and node path, select all the child nodes
		/// of the node path and returns the result.
		///</summary>
		///<param name="rootNode">the root node relative to which we'll find child nodes</param>
		///<param name="parentNodeXPath">The node whose child nodes will be resolved relative to the rootNode</param>
		///<returns>The child nodes of the specified node path.</returns>
		public static XmlNodeList GetChildNodes(XmlNode rootNode, string parentNodeXPath)
		{
			if (rootNode == null)
				throw new Exception("Error getting child nodes for '" + parentNodeXPath + "' - the supplied root node was null.");
			// An empty or null path means the root node's own children are returned, not a lookup
			// of the root by name.
			XmlNode parentNode;
			// if no node path is specified, assume child nodes from root node
			if (parentNodeXPath == "" || parentNodeXPath == null)
			{
				parentNode = rootNode;
			}
			else
			{
				// Only the first match of the path is used; any later nodes matching the same path
				// are ignored.
				parentNode = rootNode.SelectSingleNode(parentNodeXPath);
			}
			// A missing path throws rather than returning an empty list, so callers can tell "no
			// such node" from "node with no children".
			if (parentNode == null)
				throw new Exception("Error getting child nodes for '" + parentNodeXPath + "' - The node path could not be found.");
			else
				return parentNode.ChildNodes;
		}

		///<summary>
		///This method, when passed the xmlNode node, and the XPath for a different node, 
		///gets the specified xml node.
		///</summary>
		///<param name="xmlNode">The root node from which to start the search</param>
		///<param name="nodeXPath">The node path relative to the root node used to look up
		///the node we want to get from the xml.</param>
		///<returns>The selected xml node.</returns>
		public static XmlNode SelectNode(XmlNode xmlNode, string nodeXPath)
		{
			if (xmlNode == null)
				throw new Exception("Error getting xml node '" + nodeXPath + "' - the supplied root node was null.");
			XmlNode node = xmlNode.SelectSingleNode(nodeXPath);
			if (node == null)
				throw new Exception("Could not locate the node " + nodeXPath);
			else
				return node;
		}

		/// <summary>
		/// Unlike SelectNode, a missing path returns null instead of throwing; only a null starting
		/// node is an error.
		/// </summary>
		public static XmlNode SelectOptionalNode(XmlNode xmlNode, string nodeXPath)
		{
			if (xmlNode == null)
				throw new Exception("Error getting xml node '" + nodeXPath + "' - the supplied root node was null.");

			return xmlNode.SelectSingleNode(nodeXPath);
		}

		///<summary>
		///Returns the XMLAttribute object with the specified name.
		///</summary>
		///<param name="node">The node whose attribute we want</param>
		///<param name="attributeName">The name of the attribute we want.</param>
		///<returns>Returns an XML attribute object with the specified name.</returns>
		public static XmlAttribute GetAttribute(XmlNode node, string attributeName)
		{
			// Attributes is null for nodes that are not elements, so passing such a node throws
			// here; the lookup is by exact, case-sensitive name.
			return node.Attributes[attributeName];
		}

		///<summary>
		/// This method, when passed a non-null XmlNode object, and a non-null attribute
		/// name, returns a string value for that attribute
		///</summary>
		///<param name="xmlNode">The XML node whose attribute we are interested in.</param>
		///<param name="attributeName">The name of the attribute.</param>
		///<returns>The attribute's string value as specified in XML.</returns>
		public static string GetStringAttributeValue(XmlNode xmlNode, string attributeName)
		{
			if (xmlNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName + "' - the supplied node was null.");
			XmlAttribute xmlAttribute = GetAttribute(xmlNode, attributeName);
			if (xmlAttribute == null)
				throw new Exception("Could not locate the attribute '" + attributeName + "' for the element '" + xmlNode.Name + "'");
			else
				return xmlAttribute.Value;
		}


		///<summary>
		/// This method, when passed a non-null XmlNode object, and a non-null attribute
		/// name, returns a string value for that attribute
		///</summary>
		///<param name="xmlNode">The XML node whose attribute we are interested in.</param>
		///<param name="attributeName">The name of the attribute.</param>
		///<param name="defaultValue">Default value when the attribute cannot be read</param>
		///<returns>The attribute's string value as specified in XML.</returns>
		public static string GetOptionalStringAttributeValue(XmlNode xmlNode, string attributeName, string defaultValue)
		{
			// Every failure falls back to the default, including a null node, not only a missing
			// attribute.
			try
			{
				return GetStringAttributeValue(xmlNode, attributeName);
			}
			catch
			{
				return defaultValue;
			}
		}

		///<summary>
		///This method, when passed the root node and the XPath to the attribute value we are
		/// interested in, goes to that path, from the root node, and parses the string value
		/// of the attribute.
		///</summary>
		///<param name="rootNode">The root node from which we are starting the search.</param>
		///<param name="nodeXPath">The node path at /relative/ to the root node whose attribute we want</param>
		///<param name="attributeName">The name of the attribute at the path specified whose value we are interested in.</param>
		///<returns>The attribute's string value as specified in XML.</returns>
		public static string GetStringAttributeValue(XmlNode rootNode, string nodeXPath, string attributeName)
		{
			if (rootNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName + "' - the supplied root node was null.");
			// The path is relative to rootNode; only the first matching node is checked, even if a
			// later match carries the attribute.
			XmlNode xmlNode = rootNode.SelectSingleNode(nodeXPath);
			if (xmlNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName +
					"' from the path '" + nodeXPath + "' relative to the node '" +
					rootNode.Name + "' - the node path doesn't exist.");
			XmlAttribute xmlAttribute = GetAttribute(xmlNode, attributeName);
			if (xmlAttribute == null)
				throw new Exception("Could not locate the attribute '" + attributeName + "' for the element '" + xmlNode.Name + "'");
			else
				return xmlAttribute.Value;
		}


		///<summary>
		///This method, when passed the root node and the XPath to the attribute value we are
		/// interested in, goes to that path, from the root node, and parses the string value
		/// of the attribute.
		///</summary>
		///<param name="rootNode">The root node from which we are starting the search.</param>
		///<param name="nodeXPath">The node path at /relative/ to the root node whose attribute we want</param>
		///<param name="attributeName">The name of the attribute at the path specified whose value we are interested in.</param>
		///<param name="defaultValue">default value when the root node is null,
		/// the path doesn't exist or the attribute is not present</param>
		///<returns>The attribute's string value as specified in XML.</returns>
		public static string GetOptionalStringAttributeValue(XmlNode rootNode, string nodeXPath, string attributeName, string defaultValue)
		{
			// Any exception, including a malformed XPath, yields the default, so a typo in the
			// path is silently treated as "attribute absent".
			try
			{
				return GetStringAttributeValue(rootNode, nodeXPath, attributeName);
			}
			catch
			{
				return defaultValue;
			}
		}


		///<summary>
		///This method, when passed an XmlNode, returns the string inner text of that node.
		///</summary>
		///<param name="xmlNode">The xml node whose inner text is desired.</param>
		///<returns>String inner text valll</returns>
		public static string GetStringInnerTextValue(XmlNode xmlNode)
		{
			if (xmlNode == null)
				throw new Exception("Error getting inner text value value - the supplied node was null.");
			// InnerText joins the text of all descendants, so nested elements are flattened into
			// one string.
			return xmlNode.InnerText;
		}

		///<summary>
		///This method, when passed the root node and a valid node path, returns the string inner text of the
		///target node.
		///</summary>
		///<param name="rootNode">The root node from which to start the search</param>
		///<param name="nodeXPath">The path to the node whose inner text value is desired.  Relative to the root node.</param>
		///<returns>The inner text of the node specified in the node path, relative to the root node.</returns>
		public static string GetStringInnerTextValue(XmlNode rootNode, string nodeXPath)
		{
			if (rootNode == null)
				throw new Exception("Error getting string inner text value for path '" + nodeXPath + "' - the supplied root node was null.");
			XmlNode xmlNode = rootNode.SelectSingleNode(nodeXPath);
			if (xmlNode == null)
				throw new Exception("Error getting string inner text value from the path '" + nodeXPath +
					"' relative to the node '" + rootNode.Name + "' - the node path doesn't exist.");
			return xmlNode.InnerText;
		}

		///<summary>
		/// This method, when passed a non-null XmlNode object, and a non-null attribute
		/// name, returns a Boolean value for that attribute
		///</summary>
		///<param name="xmlNode">The XML node whose attribute we are interested in.</param>
		///<param name="attributeName">The name of the attribute.</param>
		///<returns>The attribute's string value as specified in XML.</returns>
		public static bool GetBooleanAttributeValue(XmlNode xmlNode, string attributeName)
		{
			if (xmlNode == null)
				throw new Exception("Error getting xml attribute value - the supplied node was null.");
			XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
			if (xmlAttribute == null)
				throw new Exception("Could not locate the attribute '" + attributeName + "' for the element '" + xmlNode.Name + "'");
			else
				return Convert.ToBoolean(xmlAttribute.Value);
		}

		///<summary>
		///This method, when passed the root node and the XPath to the attribute value we are
		/// interested in, goes to that path, from the root node, and parses the boolean value
		/// of the attribute.
		///</summary>
		///<param name="rootNode">The root node from which we are starting the search.</param>
		///<param name="nodeXPath">The node path at /relative/ to the root node whose attribute we want</param>
		///<param name="attributeName">The name of the attribute at the path specified whose value we are interested in.</param>
		///<returns>The attribute's Boolean value as specified in XML.</returns>
		public static bool GetBooleanAttributeValue(XmlNode rootNode, string nodeXPath, string attributeName)
		{
			if (rootNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName + "' - the supplied root node was null.");
			XmlNode xmlNode = rootNode.SelectSingleNode(nodeXPath);
			if (xmlNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName +
					"' from the path '" + nodeXPath + "' relative to the node '" +
					rootNode.Name + "' - the node path doesn't exist.");
			XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
			if (xmlAttribute == null)
				throw new Exception("Could not locate the attribute '" + attributeName + "' for the element '" + xmlNode.Name + "'");
			else
				return Convert.ToBoolean(xmlAttribute.Value);
		}

		///<summary>
		/// This method, when passed a non-null XmlNode object, and a non-null attribute
		/// name, returns a Boolean value for that attribute
		///</summary>
		///<param name="xmlNode">The XML node whose attribute we are interested in.</param>
		///<param name="attributeName">The name of the attribute.</param>
		///<param name="defaultValue">value return when attribute is not present</param>
		///<returns>The attribute's string value as specified in XML or the default if the attribute is not present.</returns>
		public static bool GetOptionalBooleanAttributeValue(XmlNode xmlNode, string attributeName, bool defaultValue)
		{
			if (xmlNode == null)
				throw new Exception("Error getting xml attribute value - the supplied node was null.");
			// Only a missing attribute yields the default; a present but unparsable value such as
			// "1" still throws.
			XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
			if (xmlAttribute == null)
				return defaultValue;
			else
				return Convert.ToBoolean(xmlAttribute.Value);
		}

		///<summary>
		///This method, when passed the root node and the XPath to the attribute value we are
		/// interested in, goes to that path, from the root node, and parses the Boolean value
		/// of the attribute.
		///</summary>
		///<param name="rootNode">The root node from which we are starting the search.</param>
		///<param name="nodeXPath">The node path at /relative/ to the root node whose attribute we want</param>
		///<param name="attributeName">The name of the attribute at the path specified whose value we are interested in.</param>
		///<param name="defaultValue">The default value to return if the xml node or attribute are not present.</param>
		///<returns>The attribute's string value as specified in XML or the default.</returns>
		public static bool GetOptionalBooleanAttributeValue(XmlNode rootNode, string nodeXPath, string attributeName, bool defaultValue)
		{
			if (rootNode == null)
				throw new Exception("Error getting xml attribute '" + attributeName + "' - the supplied root node was null.");
			XmlNode xmlNode = rootNode.SelectSingleNode(nodeXPath);
			// A missing node and a missing attribute both give the default, but a null root still
			// throws.
			if (xmlNode == null)
				return defaultValue;
			XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
			if (xmlAttribute == null)
				return defaultValue;
			else
				return Convert.ToBoolean(xmlAttribute.Value);
		}


		///<summary>
		///This method, when passed an XmlNode, returns the Boolean inner text of that node.
		///</summary>
		///<param name="xmlNode">The xml node whose inner text is desired.</param>
		///<returns>Boolean inner text valll</returns>
		public static bool GetBooleanInnerTextValue(XmlNode xmlNode)
		{
			if (xmlNode == null)
				throw new Exception("Error getting boolean inner text value - the supplied node was null.");
			// An empty element gives an empty string, which Convert.ToBoolean rejects with
			// FormatException.
			return Convert.ToBoolean(xmlNode.InnerText);
		}

		///<summary>
		///This method, when passed the root node and a valid node path, returns the Boolean inner text of the
		///target node.
		///</summary>
		///<param name="rootNode">The root node from which to start the search</param>
		///<param name="nodeXPath">The path to the node whose inner text value is desired.  Relative to the root node.</param>
		///<returns>The inner text of the node specified in the node path, relative to the root node.</returns>
		public static bool GetBooleanInnerTextValue(XmlNode rootNode, string nodeXPath)
		{
			if (rootNode == null)
				throw new Exception("Error getting boolean inner text value for path '" + nodeXPath + "' - the supplied root node was null.");
			XmlNode xmlNode = rootNode.SelectSingleNode(nodeXPath);
			if (xmlNode == null)
				throw new Exception("Error getting  boolean inner text value from the path '" + nodeXPath +
					"' relative to the node '" + rootNode.Name + "' - the node path doesn't exist.");
			return Convert.ToBoolean(xmlNode.InnerText);
		}
	}
}
