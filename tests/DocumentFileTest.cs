/*
 * Converts one source document through Form1's Convert and reads the saved .WPB back as XML. It
 * checks the page name, the paper taken from the sheet, and the parts in order with groups nested
 * inside groups. Types reads each part's xsi:type and Bounds reads the Bounds children in document
 * order.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NEO_Converter;
using Xunit;

public class DocumentFileTest
{
	static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

	static string[] Types(XElement parts)
	{
		return parts.Element("PartsList").Elements().Select(part => (string)part.Attribute(Xsi + "type")).ToArray();
	}

	static double[] Bounds(XElement parts)
	{
		return parts.Element("Bounds").Elements().Select(value => (double)value).ToArray();
	}

	[Fact]
	public void TheSavedDocumentHoldsThePagePaperAndPartsWithGroupsNested()
	{
		string source = Tool.NewFolder(), dest = Tool.NewFolder();
		// The 2000 by 1000 sheet is expected as 200 by 100 paper. Figure positions are scaled by
		// the same tenth before the offset is added.
		File.WriteAllBytes(Path.Combine(source, "a.Wpp"), Tool.Source(
			new Win32.SheetData { SheetType = 9, SheetName = "B5", SheetBase = { cx = 2000, cy = 1000 } },
			Tool.Figure(Win32.RectShape.rectangle),
			Tool.Group(
				Tool.Group(Tool.Figure(Win32.RectShape.ellipse, position: Tool.Rect(100, 100, 200, 300))),
				Tool.Figure(Win32.RectShape.line, position: Tool.Rect(300, 0, 400, 50)))));
		using (Form1 form = Tool.NewForm(source, dest))
		{
			// Convert's result holds the indexes of the files it converted, here only a.Wpp at
			// index 0.
			Assert.Equal(new[] { 0 }, Tool.Run(form));
		}

		XElement page = XDocument.Load(Path.Combine(dest, "a.WPB")).Root.Element("Pages").Element("Page");
		Assert.Equal("a.Wpp", (string)page.Element("Name"));
		XElement paper = page.Element("FormData").Element("Paper");
		Assert.Equal(new[] { "B5", "200", "100" }, new[] { "ProductName", "Width", "Height" }.Select(name => (string)paper.Element(name)).ToArray());
		Assert.Equal("false", (string)page.Element("FormData").Element("Landscape"));
		Assert.Equal(new[] { "Rectangle", "GroupBase" }, Types(page));
		XElement outer = page.Element("PartsList").Elements().Last();
		Assert.Equal(new[] { "GroupBase", "Line" }, Types(outer));
		XElement inner = outer.Element("PartsList").Elements().First();
		Assert.Equal(new[] { "Ellipse" }, Types(inner));
		// The sheet's centre offset is (100, 50).
		Assert.Equal(new[] { 110.0, 60, 10, 20 }, Bounds(inner));
		// The ellipse spans 110 to 120 across and 60 to 80 down. The line, 300 to 400 by 0 to 50,
		// becomes 130 to 140 by 50 to 55. Their union starts at (110, 50) and is 30 by 30.
		Assert.Equal(new[] { 110.0, 50, 30, 30 }, Bounds(outer));
	}
}
