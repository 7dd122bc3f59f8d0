/*
 * Checks the converter's mapping rules one at a time: paper and orientation, rotation and flip,
 * pens, fills, text style, type-align shapes, image depth, image effects and the WMF header. Parts
 * converts blocks on a sheet with no offset and casts every part to one type. Col builds Win32
 * COLORREF values, whose low byte is red, so 0x0000FF is expected as Red and 0x00FF00 as Green.
 */
using System;
using System.Linq;
using GrapeSystems.Core.Common;
using GrapeSystems.Core.Parts;
using GrapeSystems.Core.Parts.Figures;
using GrapeSystems.Core.Parts.Text;
using GrapeSystems.Documents;
using GrapeSystems.Pstyle.Common;
using GrapeSystems.Pstyle.Parts.Images;
using GrapeSystems.Pstyle.Parts.Text;
using NEO_Converter;
using Xunit;

public class RuleTest
{
	/// <summary>
	/// Tool.Convert fails the test unless the result is 0, and the cast throws if any part is not a
	/// T.
	/// </summary>
	static T[] Parts<T>(params byte[][] blocks)
	{
		return Tool.Convert(blocks).PartsList.Cast<T>().ToArray();
	}

	static Win32.ColorRef Col(uint col)
	{
		return new Win32.ColorRef { col = col };
	}

	/// <summary>
	/// Every text gets a 100-high font and a box width wide. A width of 0 is used to test the
	/// dropped case.
	/// </summary>
	static byte[] Text(Win32.TextObjData text, int width = 100)
	{
		text.RegularPosition = Tool.Rect(0, 0, width, 100);
		text.TextEdit.StyleTbl.Font.Height = 100;
		return Tool.Block(Win32.DataKnd.Data_Text, text);
	}

	static readonly Color Red = Color.FromArgb(255, 0, 0), Green = Color.FromArgb(0, 255, 0);

	[Theory]
	[InlineData(0, 0, true)]
	[InlineData(5, 1, false)]
	[InlineData(14, 0, true)]
	public void PaperTypeSizeAndOrientation(int sheetType, int orientation, bool userDefined)
	{
		int mode;
		// The same 2000 by 1000 sheet is used for every case. Sheet types 0 and 14 are expected as
		// user-defined paper, with the fixed group and company names; type 5 gets neither.
		Page page = Tool.Convert(Tool.Source(new Win32.SheetData { SheetType = sheetType, SheetName = "紙", SheetBase = { cx = 2000, cy = 1000 }, Orientation = orientation },
			Tool.Figure(Win32.RectShape.rectangle, position: Tool.Rect(0, 0, 10, 10))), out mode);
		Assert.Equal(userDefined ? "ユーザー" : null, page.FormData.Paper.GroupName);
		Assert.Equal(userDefined ? "(任意)" : null, page.FormData.Paper.CompanyName);
		Assert.Equal(new[] { 200.0, 100 }, new[] { page.FormData.Paper.Width, page.FormData.Paper.Height });
		Assert.Equal(orientation == 1, page.FormData.Landscape);
		PointD offset = page.PartsList[0].Bounds.Location;
		// The offset is half the paper, (100, 50) for 200 by 100. On a landscape sheet the sides
		// swap and it becomes (50, 100).
		Assert.Equal(orientation == 1 ? new[] { 50.0, 100 } : new[] { 100.0, 50 }, new[] { offset.X, offset.Y });
	}

	[Fact]
	public void RotationFlipAndLock()
	{
		// Each row is Radian, TurnFlag and Locked for one ellipse, and the three asserts below
		// give the expected results row by row. TurnFlag 7 is expected as Both, like 3, so bits
		// above the low two leave the flip unchanged. Locked 1 is the only row expected not to be
		// editable.
		int[,] cases = { { 0, 0, 0 }, { 300, 1, 1 }, { 180, 2, 0 }, { 100, 3, 0 }, { 10, 7, 0 } };
		PartsBase[] parts = Parts<PartsBase>(Enumerable.Range(0, 5).Select(i => Tool.Figure(Win32.RectShape.ellipse,
			objBase: new Win32.ObjBase { Radian = cases[i, 0], TurnFlag = cases[i, 1], Locked = cases[i, 2] })).ToArray());
		Assert.Equal(new[] { 0.0, 90, 180, 270, 0 }, parts.Select(p => p.RotationAngle).ToArray());
		Assert.Equal(new[] { FlipType.None, FlipType.Vertical, FlipType.Horizontal, FlipType.Both, FlipType.Both }, parts.Select(p => p.FlipType).ToArray());
		Assert.Equal(new[] { true, false, true, true, true }, parts.Select(p => p.Editable).ToArray());
	}

	[Fact]
	public void PenPatternWidthColourAndCaps()
	{
		// Six lines use pen patterns 0 to 5, each with width five times its pattern, plus a
		// rectangle with pattern 1 and width 0. Widths are expected at a tenth, so 5 becomes 0.5.
		// A width of 0 is expected as 0.1, as in the first line and the rectangle.
		Figure[] figures = Parts<Figure>(Enumerable.Range(0, 6).Select(pattern => Tool.Figure(Win32.RectShape.line,
			new Win32.FigDeco { Pen = { Pattern = pattern, Width = pattern * 5, Color = Col(0x00FF8000) } }))
			.Concat(new[] { Tool.Figure(Win32.RectShape.rectangle, new Win32.FigDeco { Pen = { Pattern = 1 } }) }).ToArray());
		Pen[] pens = figures.Select(figure => figure.Stroke).ToArray();
		Assert.Equal(new[] { DashStyle.Solid, DashStyle.Solid, DashStyle.AnotherDot, DashStyle.DashDot, DashStyle.DashDotDot, DashStyle.Dash, DashStyle.Solid },
			pens.Select(pen => pen.DashStyle).ToArray());
		Assert.Equal(new[] { 0.1, 0.5, 1.0, 1.5, 2.0, 2.5, 0.1 }, pens.Select(pen => pen.Width).ToArray());
		// Pattern 0 still gives a Solid dash style, but with a transparent brush, so no line
		// shows.
		Assert.Equal(Colors.Transparent, ((SolidBrush)pens[0].Brush).Color);
		Assert.Equal(Color.FromArgb(0x00, 0x80, 0xFF), ((SolidBrush)pens[1].Brush).Color);
		// Lines are expected with round caps at both ends and the rectangle without them. Among
		// the lines, the solid pattern's dash cap is flat and pattern 2's is round.
		Assert.Equal(new[] { true, true, true, true, true, true, false }, pens.Select(pen => pen.StartCap == LineCap.Round && pen.EndCap == LineCap.Round).ToArray());
		Assert.Equal(LineCap.Flat, pens[1].DashCap);
		Assert.Equal(LineCap.Round, pens[2].DashCap);
	}

	[Fact]
	public void FillModesHatchColoursAndGradientAngle()
	{
		Win32.FillStyle hatch = new Win32.FillStyle { Mode = 2, Hatch = 1, FaceColor = Col(0x0000FF), BackColor = Col(0x00FF00) };
		Win32.GradStyle grad = new Win32.GradStyle { Angle = 30, ColorNum = 2, Offset = { x = 10, y = 20 },
			ColorPos = { data0 = 0, data1 = 100 }, ColorTbl = { col0 = Col(0x0000FF), col1 = Col(0x00FF00) } };
		Win32.TextObjData text = new Win32.TextObjData();
		text.TextEdit.StyleTbl.Deco = new Win32.TextDecoStyle { Mode = 2, Hatch = 1, FaceColor = Col(0x0000FF), BackColor = Col(0x00FF00) };
		Win32.FillStyle block = new Win32.FillStyle { Mode = 3, Grad = grad };
		// Shape 3 on block is expected to give a Block gradient. The gradient fill without it is
		// expected as Linear.
		block.Grad.Shape = 3;
		// The brushes come out in this order: no fill, solid, hatch, linear gradient, block
		// gradient, then the text's hatch from its decoration style.
		Brush[] fills = Tool.Convert(new[] { new Win32.FillStyle(), new Win32.FillStyle { Mode = 1, FaceColor = Col(0x0000FF) }, hatch, new Win32.FillStyle { Mode = 3, Grad = grad }, block }
			.Select(fill => Tool.Figure(Win32.RectShape.rectangle, new Win32.FigDeco { Fill = fill })).Concat(new[] { Text(text) }).ToArray())
			.PartsList.Select(parts => parts is Figure ? ((Figure)parts).Fill : ((TextBase)parts).Font.Fill).ToArray();
		Assert.Equal(Colors.Transparent, ((SolidBrush)fills[0]).Color);
		Assert.Equal(Red, ((SolidBrush)fills[1]).Color);
		HatchBrush figureHatch = (HatchBrush)fills[2], textHatch = (HatchBrush)fills[5];
		Assert.Equal(new[] { HatchBrushStyle.DiagonalCross, HatchBrushStyle.DiagonalCross }, new[] { figureHatch.Style, textHatch.Style });
		// Figure and text hatches use the same face and back colours but swap them. The figure
		// draws its lines in BackColor over FaceColor, while the text draws in FaceColor over
		// BackColor.
		Assert.Equal(new[] { Green, Red, Red, Green }, new[] { figureHatch.ForeColor, figureHatch.BackColor, textHatch.ForeColor, textHatch.BackColor });
		GradientBrush linear = (GradientBrush)fills[3];
		// The linear gradient's angle 30 is expected as 330, measured the other way, while the
		// block gradient keeps 30. The offset is copied without the tenth scaling used for
		// positions.
		Assert.Equal(new[] { 330.0, 10, 20 }, new[] { linear.Angle, linear.OffsetX, linear.OffsetY });
		Assert.Equal(new[] { Red, Green }, linear.Colors.Select(color => color.Color).ToArray());
		Assert.Equal(new[] { 0.0, 100 }, linear.Colors.Select(color => color.Position).ToArray());
		Assert.Equal(new[] { GradientBrushStyle.Block, GradientBrushStyle.Linear }, new[] { ((GradientBrush)fills[4]).Style, linear.Style });
		Assert.Equal(30, ((GradientBrush)fills[4]).Angle);
	}

	[Fact]
	public void TextStyleOutlineShadowAndZeroSize()
	{
		Win32.TextObjData[] texts = new Win32.TextObjData[4];
		// Flags 7 is expected as bold, italic and underline together. Width 50 becomes a
		// horizontal stretch of 50 with the vertical stretch left at 100.
		texts[0].TextEdit.StyleTbl.Font = new Win32.TextFontStyle { Flags = 7, Width = 50 };
		texts[0].TextEdit.StyleTbl.Deco = new Win32.TextDecoStyle { fOutLine = 1, OtlColor = Col(0x0000FF), OtlWidth = 0 };
		texts[0].TextEdit.StyleTbl.Shadow = new Win32.TextShadowStyle { Shadow = 1, HorOffset = 20000, VerOffset = -20000, Mode = 1, FaceColor = Col(0x00FF00) };
		texts[1].TextEdit.StyleTbl.Deco = new Win32.TextDecoStyle { fOutLine = 1, OtlWidth = 3 };
		texts[1].TextEdit.StyleTbl.Shadow = new Win32.TextShadowStyle { Shadow = 1, HorOffset = 50, VerOffset = -50 };
		// An outline width code of 8 is expected to take OtlWidthValue instead, at a tenth, so 25
		// becomes 2.5. Codes 0 and 3 give 0.1 and 3.0.
		texts[2].TextEdit.StyleTbl.Deco = new Win32.TextDecoStyle { fOutLine = 1, OtlWidth = 8, OtlWidthValue = 25 };
		// The fourth text has a zero-width box, which is expected to produce no part, leaving
		// three.
		TextBase[] parts = Parts<TextBase>(texts.Select((text, i) => Text(text, i == 3 ? 0 : 100)).ToArray());
		Assert.Equal(3, parts.Length);
		TextFont font = parts[0].Font;
		Assert.Equal(FontStyle.Bold | FontStyle.Italic | FontStyle.Underline, font.Style);
		Assert.Equal(FontStyle.Regular, parts[1].Font.Style);
		Assert.Equal(new[] { 50.0, 100 }, new[] { font.StretchX, font.StretchY });
		Assert.Equal(Red, ((SolidBrush)font.Stroke.Brush).Color);
		Assert.Equal(new[] { 0.1, 3.0, 2.5 }, parts.Select(p => p.Font.Stroke.Width).ToArray());
		// Shadow offsets are expected at a tenth, so 50 becomes 5. An offset of 20000, which would
		// give 2000, is expected as 1000, and -20000 as -1000.
		Assert.Equal(new[] { 1000.0, -1000, 5, -5 }, new[] { parts[0].Shadow.OffsetX, parts[0].Shadow.OffsetY, parts[1].Shadow.OffsetX, parts[1].Shadow.OffsetY });
		Assert.Equal(Green, ((SolidBrush)parts[0].Shadow.Fill).Color);
		Assert.Equal(TextShadowType.None, parts[2].Shadow.Type);
	}

	[Fact]
	public void TypeAlignBaseShapes()
	{
		// Each row is BaseShape and AlignStyle for one type-align block. All six share a 200 by
		// 100 position, which scales to (0, 0) with size 20 by 10, and the same arc ends and
		// points.
		int[,] cases = { { 0, 0 }, { 0, 1 }, { 1, 3 }, { 1, 0 }, { 2, 0 }, { 3, 0 } };
		TypeAlign[] parts = Parts<TypeAlign>(Enumerable.Range(0, 6).Select(i =>
		{
			Win32.TypalObjData typal = new Win32.TypalObjData { RegularPosition = Tool.Rect(0, 0, 100, 100) };
			typal.ObjTypal = new Win32.ObjTypal { BaseShape = cases[i, 0], AlignStyle = cases[i, 1], Position = Tool.Rect(0, 0, 200, 100),
				Arcstart = { cx = 0, cy = 50 }, Arcend = { cx = 100, cy = 0 }, Points = { pnt0 = { x = 10 }, pnt3 = { y = 40 } } };
			return Tool.Block(Win32.DataKnd.Data_Typal, typal);
		}).ToArray());
		// Flattens the AlignData points into x, y pairs so a whole row can be compared at once.
		Func<TypeAlign, double[]> align = p => p.AlignData.SelectMany(point => new[] { point.X, point.Y }).ToArray();
		// The arc's centre is (10, 5): the start (0, 5) lies at 180 degrees, the end (10, 0) at 90.
		Assert.Equal(new[] { 0.0, 0, 20, 10, 90, 180, 1, 0 }, align(parts[0]));
		// Align style 1 is expected to swap the two angles of style 0 and to clear the first value
		// of the last point.
		Assert.Equal(new[] { 0.0, 0, 20, 10, 180, 90, 0, 0 }, align(parts[1]));
		Assert.Equal(new[] { 0.0, 0, 20, 10, 270, 270, 0, 0 }, align(parts[2]));
		Assert.Equal(new[] { 0.0, 0, 20, 10, 90, 90, 1, 0 }, align(parts[3]));
		Assert.Equal(new[] { 0.0, 0, 20, 10, 0, 0, 0, 0 }, align(parts[4]));
		// Base shape 3 is expected to take its four points from Points, scaled by ten. pnt0's x of
		// 10 gives 1 and pnt3's y of 40 gives 4.
		Assert.Equal(new[] { 1.0, 0, 0, 0, 0, 0, 0, 4 }, align(parts[5]));
		Assert.Equal(new[] { AlignStyle.Upper1, AlignStyle.Upper2, AlignStyle.Left2 }, parts.Take(3).Select(p => p.Effect.AlignStyle).ToArray());
	}

	static byte[] Image(int width, int height, int bitCount, Win32.DibStyle style = new Win32.DibStyle())
	{
		// Each bitmap row is rounded up to a multiple of four bytes. For 24 bits and width 3, (72
		// + 31) / 32 * 4 gives 12. The buffer keeps at least one row even when the size is 0 or
		// negative.
		int stride = (bitCount * Math.Max(width, 0) + 31) / 32 * 4;
		return Tool.Block(Win32.DataKnd.Data_Image, new Win32.ImageObjData { RegularPosition = Tool.Rect(0, 0, 100, 100), DibStyle = style },
			new Win32.BitmapInfoheader { biSize = 40, biWidth = width, biHeight = height, biPlanes = 1, biBitCount = (ushort)bitCount },
			new byte[stride * Math.Max(height, 1)]);
	}

	[Theory]
	[InlineData(1, 3, 0)]
	[InlineData(4, 3, 0)]
	[InlineData(8, 3, 0)]
	[InlineData(24, 3, 0)]
	[InlineData(16, 3, 4)]
	[InlineData(24, 0, 4)]
	[InlineData(24, -3, 4)]
	public void ImageDepthsAndSizes(int bitCount, int size, int expected)
	{
		int mode;
		Page page = Tool.Convert(Tool.Source(new Win32.SheetData(), Image(size, size, bitCount)), out mode);
		Assert.Equal(expected, mode);
		// Depths 1, 4, 8 and 24 are expected to convert into one part. A 16-bit image, or a size
		// of 0 or -3, gives result 4 and leaves the page empty.
		Assert.Equal(expected == 0 ? 1 : 0, page.PartsList.Count);
	}

	[Fact]
	public void ImageTransparencyAndMonotone()
	{
		ImageEffect[] effects = Parts<ImageBase>(
			Image(1, 1, 24, new Win32.DibStyle { Transparent = 1, TransColor = Col(0x0000FF), MonoTone = 1 }),
			Image(1, 1, 24, new Win32.DibStyle { TransColor = Col(0x0000FF), MonoTone = 2 }),
			Image(1, 1, 24, new Win32.DibStyle { MonoTone = 3, MonoColor = Col(0x00FF00) })).Select(image => image.Effect).ToArray();
		Assert.Equal(new[] { true, false, false }, effects.Select(effect => effect.Transparent).ToArray());
		// TransparentColor is expected only where Transparent is set. TransColor on its own leaves
		// the default Color.
		Assert.Equal(new[] { Red, default(Color) }, effects.Take(2).Select(effect => effect.TransparentColor).ToArray());
		Assert.Equal(new[] { MonotoneType.Monotone, MonotoneType.InverseMonotone, MonotoneType.OneColorMonotone }, effects.Select(effect => effect.MonotoneType).ToArray());
		Assert.Equal(Green, effects[2].MonotoneColor);
	}

	[Fact]
	public void WmfComesOutWithAPlaceableHeader()
	{
		byte[] data = Parts<ImageBase>(Tool.Block(Win32.DataKnd.Data_Wmf,
			new Win32.WmfObjData { ObjWmf = { RectWMF = Tool.Rect(1, 2, 300, 400), UnitWMF = 1440, BytesWMF = 4 } }, new byte[] { 9, 8, 7, 6 }))[0].Source.Data;
		ushort[] words = Enumerable.Range(0, 11).Select(i => BitConverter.ToUInt16(data, i * 2)).ToArray();
		Assert.Equal(0x9AC6CDD7, BitConverter.ToUInt32(data, 0));
		Assert.Equal(new ushort[] { 0, 1, 2, 300, 400, 1440, 0, 0 }, words.Skip(2).Take(8).ToArray());
		Assert.Equal(words.Take(10).Aggregate((a, b) => (ushort)(a ^ b)), words[10]);
		Assert.Equal(new byte[] { 9, 8, 7, 6 }, data.Skip(22).ToArray());
	}
}
