/*
 * These tests check the XmlHelper readers, which take a named child's value attribute as an int,
 * float, string or enum. They also check the node extensions that append children and find nodes
 * by name or by attribute.
 */
using System;
using System.Globalization;
using System.Xml;
using Xunit;

public class XmlHelperTests
{
	[Fact]
	public void ParametersAreReadFromTheValueAttributeOfTheFirstMatchingChild()
	{
		XmlDocument doc = new XmlDocument();
		// The first target has no value attribute and is passed over, so 120 comes from the next
		// target and 7 is never read.
		doc.LoadXml("<level><target/><target value=\"120\"/><target value=\"7\"/><speed value=\"1.5\"/><kind value=\"Friday\"/><bad value=\"x\"/></level>");
		XmlNode level = doc.DocumentElement;

		Assert.Equal(120, XmlHelper.GetIntParam(level, "target"));
		Assert.Equal(1.5f, XmlHelper.GetFloatParam(level, "speed"));
		// Both a value that is not a number and a missing child read as 0, while a missing string
		// reads as empty.
		Assert.Equal(0, XmlHelper.GetIntParam(level, "bad"));
		Assert.Equal(0, XmlHelper.GetIntParam(level, "missing"));
		Assert.Equal(string.Empty, XmlHelper.GetStringParam(level, "missing"));
		Assert.Equal(DayOfWeek.Friday, XmlHelper.GetEnumParam(level, "kind", typeof(DayOfWeek)));
		// Unlike the other readers, the enum reader throws when the child is missing.
		Assert.ThrowsAny<ArgumentException>(() => XmlHelper.GetEnumParam(level, "missing", typeof(DayOfWeek)));
	}

	[Fact]
	public void AppendedParametersAreFoundAgain()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<root/>");
		XmlNode root = doc.DocumentElement;
		root.AppendChild("name", "Ann");
		root.AppendChild("pack", "code", "P1");

		Assert.Equal("Ann", XmlHelper.GetStringParam(root, "name"));
		Assert.NotNull(root.FindNodeWithAttribute("pack", "code", "P1"));
		Assert.Null(root.FindNodeWithAttribute("pack", "code", "P2"));
		Assert.Null(root.FindNode("other"));
	}

	[Fact]
	public void AFloatIsReadTheSameUnderACommaDecimalCulture()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<level><speed value=\"1.5\"/></level>");
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The de-DE culture uses a comma as its decimal separator, so reading 1.5 here shows the
		// parse does not depend on the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(1.5f, XmlHelper.GetFloatParam(doc.DocumentElement, "speed"));
		}
		finally
		{
			// Restoring the culture keeps this change from reaching other tests.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
