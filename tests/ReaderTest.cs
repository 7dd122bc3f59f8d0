/*
 * Checks the reader in two ways. First it gives it one source document holding every kind of block
 * and checks the part each one becomes. Then it checks that a cut or missing source file gives
 * result 4 and leaves no saved file. Tool.Convert calls Form1's ConvertFile directly and returns
 * the page together with the result, where 0 means converted.
 */
using System.IO;
using System.Linq;
using GrapeSystems.Core.Common;
using GrapeSystems.Core.Parts.Figures;
using GrapeSystems.Core.Parts.Group;
using GrapeSystems.Documents;
using GrapeSystems.Pstyle.Parts.Images;
using GrapeSystems.Pstyle.Parts.Text;
using NEO_Converter;
using Xunit;

public class ReaderTest
{
	static Win32.ObjBase Base(int left, int top, int right, int bottom)
	{
		return new Win32.ObjBase { Position = Tool.Rect(left, top, right, bottom) };
	}

	/// <summary>
	/// Builds an image block: the object record, a bitmap info header, then pixelBytes zero bytes.
	/// A 2 by 2 24-bit image has 6-byte rows padded to 8, so 16 bytes fill it and 15 leave it one
	/// byte short.
	/// </summary>
	static byte[] Image(int width, int height, int bitCount, int pixelBytes)
	{
		return Tool.Block(Win32.DataKnd.Data_Image, new Win32.ImageObjData { RegularPosition = Tool.Rect(0, 0, 100, 100) },
			new Win32.BitmapInfoheader { biSize = 40, biWidth = width, biHeight = height, biPlanes = 1, biBitCount = (ushort)bitCount },
			new byte[pixelBytes]);
	}

	static byte[] EveryKind()
	{
		Win32.TextObjData text = new Win32.TextObjData { RegularPosition = Tool.Rect(100, 200, 300, 400) };
		text.TextEdit.Text = "text";
		text.TextEdit.StyleTbl.Font.Height = 100;
		Win32.TypalObjData typal = new Win32.TypalObjData { RegularPosition = Tool.Rect(100, 200, 300, 400) };
		typal.ObjTypal.TextData.TextBuff = "typal";
		// The blocks are listed in the order of the expected part types below. Both the free shape
		// and the poly block become PolyLine, and both the DIB and the WMF become ImageBase.
		return Tool.Source(new Win32.SheetData { SheetType = 9, SheetName = "B5", SheetBase = { cx = 2000, cy = 1000 }, Orientation = 1 },
			Tool.Figure(Win32.RectShape.rectangle, position: Tool.Rect(100, 200, 300, 400)),
			Tool.Block(Win32.DataKnd.Data_FigFree, new Win32.FreeObjData { ObjBase = Base(0, 0, 10, 20), ObjPoints = { Points = 2 } },
				new Win32.Point { x = 10, y = 20 }, new Win32.Point { x = 30, y = 40 }),
			Tool.Block(Win32.DataKnd.Data_FigPoly, new Win32.PolyObjData { ObjBase = Base(0, 0, 10, 20), ObjPoints = { Points = 1 }, FigDeco = { Shape = { fClose = 1 } } },
				new Win32.Point { x = 50, y = 60 }),
			Tool.Block(Win32.DataKnd.Data_Text, text),
			Tool.Block(Win32.DataKnd.Data_Typal, typal),
			Image(2, 2, 24, 16),
			Tool.Block(Win32.DataKnd.Data_Wmf, new Win32.WmfObjData { ObjBase = Base(100, 200, 300, 400), ObjWmf = { BytesWMF = 3 } }, new byte[] { 1, 2, 3 }),
			Tool.Group(Tool.Figure(Win32.RectShape.ellipse, position: Tool.Rect(0, 0, 10, 10))));
	}

	[Fact]
	public void EachKindOfBlockConvertsIntoAPartAtTheSheetsCentreOffset()
	{
		int mode;
		Page page = Tool.Convert(EveryKind(), out mode);
		Assert.Equal(0, mode);
		Assert.True(File.Exists(Tool.SavedFile));
		Assert.Equal(new[] { typeof(Rectangle), typeof(PolyLine), typeof(PolyLine), typeof(TextBase), typeof(TypeAlign), typeof(ImageBase), typeof(ImageBase), typeof(GroupBase) },
			page.PartsList.Select(parts => parts.GetType()).ToArray());
		Assert.Equal("B5", page.FormData.Paper.ProductName);
		Assert.True(page.FormData.Landscape);
		// 2000 x 1000 twentieths on a landscape sheet: the offset is (50, 100).
		RectD bounds = page.PartsList[0].Bounds;
		// The rectangle from (100, 200) to (300, 400) scales to (10, 20), 20 by 20, and the offset
		// moves it to (60, 120).
		Assert.Equal(new[] { 60.0, 120, 20, 20 }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });
		// The free shape's second point (30, 40) scales to (3, 4) and moves to (53, 104). Its own
		// ObjBase rectangle does not shift it.
		PointD point = ((PolyLine)page.PartsList[1]).Points[1];
		Assert.Equal(new[] { 53.0, 104 }, new[] { point.X, point.Y });
		// fClose set on the poly block is expected to give a closed PolyLine.
		Assert.True(((PolyLine)page.PartsList[2]).Closed);
		Assert.Equal("text", ((TextBase)page.PartsList[3]).TextText.Text);
		Assert.Equal(60, page.PartsList[3].Bounds.X);
		Assert.Equal("typal", ((TypeAlign)page.PartsList[4]).Text);
		Assert.Equal(120, page.PartsList[4].Bounds.Y);
		// The DIB is expected to come out as a bitmap file, which starts with the ASCII letters
		// BM.
		Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(((ImageBase)page.PartsList[5]).Source.Data, 0, 2));
		// The WMF's three bytes follow a 22-byte header, the placeable header checked in RuleTest.
		Assert.Equal(new byte[] { 1, 2, 3 }, ((ImageBase)page.PartsList[6]).Source.Data.Skip(22).ToArray());
		// The group holds an ellipse at the origin, so its bounds start exactly at the landscape
		// offset.
		Assert.Equal(new[] { 50.0, 100 }, new[] { page.PartsList[7].Bounds.X, page.PartsList[7].Bounds.Y });
	}

	[Theory]
	[InlineData(true, "a.Wpp")]
	[InlineData(false, "a.Wpp")]
	[InlineData(false, "missing.Wpp")]
	public void ACutOrMissingFileReturns4AndWritesNothing(bool cutInHeader, string fileName)
	{
		// The first case's list announces one block but only four bytes follow, fewer than the
		// block header's DataKind and DataSize need. The second case's image is one pixel byte
		// short. In the missing case the data is still written as a.Wpp, but missing.Wpp is the
		// file converted.
		byte[] data = cutInHeader ? Tool.Concat(new Win32.SheetData(), System.BitConverter.GetBytes(1), new byte[4])
			: Tool.Source(new Win32.SheetData(), Image(2, 2, 24, 15));
		int mode;
		Tool.Convert(data, out mode, fileName);
		Assert.Equal(4, mode);
		// SavedFile is the .WPB path for fileName in the destination, so no partial output may be
		// left there.
		Assert.False(File.Exists(Tool.SavedFile));
	}
}
