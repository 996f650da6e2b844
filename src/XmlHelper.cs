/*
 * Loads XML from Resources or disk and reads and writes child nodes whose data sits in a "value"
 * attribute. AppendChild writes nodes in that form, and GetStringParam, which the typed getters
 * build on, reads them back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public static class XmlHelper
{
	private const string sm_value = "value";

	public static XmlDocument GetXmlDocument(string xmlAssetPath)
	{
		TextAsset textAsset = (TextAsset)Resources.Load(xmlAssetPath);
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver set, external resources are not fetched while parsing.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(textAsset.text);
		// The text has already been parsed into the document, so the asset can be unloaded before
		// returning.
		Resources.UnloadAsset(textAsset);
		return xmlDocument;
	}

	public static XmlTextReader GetXmlTextReader(string xmlAssetPath, bool fromResources)
	{
		if (fromResources)
		{
			TextAsset textAsset = (TextAsset)Resources.Load(xmlAssetPath);
			XmlTextReader result = new XmlTextReader(new StringReader(textAsset.text));
			result.XmlResolver = null;
			Resources.UnloadAsset(textAsset);
			return result;
		}
		// When not loading from Resources, the path is read as a file on disk.
		string text = File.ReadAllText(xmlAssetPath);
		XmlTextReader reader = new XmlTextReader(new StringReader(text));
		reader.XmlResolver = null;
		return reader;
	}

	/// <summary>
	/// Returns the value attribute of the first direct child with this name that has one, skipping
	/// same-named children without it, or an empty string when none matches.
	/// </summary>
	public static string GetStringParam(XmlNode parentNode, string paramName)
	{
		foreach (XmlNode xmlNode in parentNode.ChildNodes)
		{
			if (xmlNode.Name == paramName)
			{
				XmlNode valueAttribute = xmlNode.Attributes[sm_value];
				if (valueAttribute != null)
				{
					return valueAttribute.Value;
				}
			}
		}
		return string.Empty;
	}

	public static float GetFloatParam(XmlNode parentNode, string paramName)
	{
		string stringParam = XmlHelper.GetStringParam(parentNode, paramName);
		float result;
		// TryParse leaves 0 on failure, so a missing or unparsable value yields 0; invariant
		// culture makes "1.5" parse the same on every locale.
		float.TryParse(stringParam, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
		return result;
	}

	public static int GetIntParam(XmlNode parentNode, string paramName)
	{
		string stringParam = XmlHelper.GetStringParam(parentNode, paramName);
		int result;
		// Parsed with the current culture; a missing or invalid value yields 0.
		int.TryParse(stringParam, out result);
		return result;
	}

	public static object GetEnumParam(XmlNode parentNode, string paramName, Type enumType)
	{
		string stringParam = XmlHelper.GetStringParam(parentNode, paramName);
		// A missing or unknown name makes Enum.Parse throw ArgumentException.
		return Enum.Parse(enumType, stringParam);
	}

	public static XmlNode CreateNode(XmlDocument doc, string nodeName, string attributeName, string attributeValue)
	{
		// The "element" type string creates an element node with no namespace.
		XmlNode xmlNode = doc.CreateNode("element", nodeName, string.Empty);
		XmlAttribute xmlAttribute = doc.CreateAttribute(attributeName);
		xmlAttribute.Value = attributeValue;
		xmlNode.Attributes.Append(xmlAttribute);
		return xmlNode;
	}

	public static XmlNode AppendChild(this XmlNode node, string nodeName, string value)
	{
		return node.AppendChild(XmlHelper.CreateNode(node.OwnerDocument, nodeName, sm_value, value));
	}

	public static XmlNode AppendChild(this XmlNode node, string nodeName, string attributeName, string attributeValue)
	{
		return node.AppendChild(XmlHelper.CreateNode(node.OwnerDocument, nodeName, attributeName, attributeValue));
	}

	/// <summary>
	/// Searches only direct children and returns the first match, or null.
	/// </summary>
	public static XmlNode FindNode(this XmlNode node, string nodeName)
	{
		foreach (XmlNode xmlNode in node.ChildNodes)
		{
			if (xmlNode.Name == nodeName)
			{
				return xmlNode;
			}
		}
		return null;
	}

	public static XmlNode FindNodeWithAttribute(this XmlNode node, string nodeName, string attributeName, string attributeValue)
	{
		foreach (XmlNode xmlNode in node.ChildNodes)
		{
			if (xmlNode.Name == nodeName)
			{
				foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
				{
					if (xmlAttribute.Name == attributeName && xmlAttribute.Value == attributeValue)
					{
						return xmlNode;
					}
				}
			}
		}
		return null;
	}
}
