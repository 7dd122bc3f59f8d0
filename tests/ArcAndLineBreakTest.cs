/*
 * Checks two mapping rules on pages built by Tool.Convert. Pie, chord and arc figures must come
 * out with the right shape, closure, fill and caps. Text line breaks must come out as CRLF whether
 * the source used a lone CR or CRLF.
 */
using System.Linq;
using GrapeSystems.Core.Common;
using GrapeSystems.Core.Parts.Figures;
using GrapeSystems.Pstyle.Parts.Text;
using NEO_Converter;
using Xunit;

public class ArcAndLineBreakTest
{
	[Fact]
	public void PieAndChordAreClosedAndFilledAndArcIsOpen()
	{
		// The one decoration is reused for all three blocks. Each pass sets ArcType to 0, 1 or 2
		// and uses the shape code pie plus that number, so the blocks arrive in the order the
		// first assert expects: pie, chord, arc.
		Win32.FigDeco deco = new Win32.FigDeco { Pen = { Pattern = 1, Width = 5 }, Fill = { Mode = 1 } };
		byte[][] blocks = Enumerable.Range(0, 3).Select(type =>
		{
			deco.Shape.ArcType = type;
			return Tool.Figure(Win32.RectShape.pie + type, deco);
		}).ToArray();
		Arc[] arcs = Tool.Convert(blocks).PartsList.Cast<Arc>().ToArray();
		Assert.Equal(new[] { ArcShape.Pie, ArcShape.Chord, ArcShape.Arc }, arcs.Select(arc => arc.Shape).ToArray());
		Assert.Equal(new[] { true, true, false }, arcs.Select(arc => arc.Closed).ToArray());
		Assert.Equal(new[] { true, true, false }, arcs.Select(arc => arc.Fill != null).ToArray());
		// Only the open arc is expected with round caps; the two closed shapes get flat ones even
		// though the pen is the same.
		Assert.Equal(new[] { LineCap.Flat, LineCap.Flat, LineCap.Round }, arcs.Select(arc => arc.Stroke.StartCap).ToArray());
	}

	[Fact]
	public void TextLineBreaksComeOutAsCrLf()
	{
		Win32.TextObjData text = new Win32.TextObjData { RegularPosition = Tool.Rect(0, 0, 100, 100) };
		// Mixes a lone CR with a CRLF. Both are expected as one CRLF each, so the CR before the LF
		// must not be doubled.
		text.TextEdit.Text = "a\rb\r\nc";
		text.TextEdit.StyleTbl.Font.Height = 100;
		TextBase parts = (TextBase)Tool.Convert(Tool.Block(Win32.DataKnd.Data_Text, text)).PartsList[0];
		Assert.Equal("a\r\nb\r\nc", parts.TextText.Text);
	}
}
