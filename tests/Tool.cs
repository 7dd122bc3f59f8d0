using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeSystems.Documents;
using NEO_Converter;

// Builds source documents from the Win32 records and reaches Form1's private members.
static class Tool
{
	public static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "neo-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public static Form1 NewForm(string source, string dest)
	{
		RegistryTool.WriteProfileObject("Config", "SourceFolder", source);
		RegistryTool.WriteProfileObject("Config", "DestFolder", dest);
		return new Form1();
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
			.First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
	}

	// Each part is a byte array or a Win32 record, laid out as Marshal lays it out.
	public static byte[] Concat(params object[] parts)
	{
		MemoryStream stream = new MemoryStream();
		foreach (object part in parts)
		{
			byte[] bytes = part as byte[];
			if (bytes == null)
			{
				bytes = new byte[Marshal.SizeOf(part)];
				IntPtr pointer = Marshal.AllocHGlobal(bytes.Length);
				Marshal.StructureToPtr(part, pointer, false);
				Marshal.Copy(pointer, bytes, 0, bytes.Length);
				Marshal.FreeHGlobal(pointer);
			}
			stream.Write(bytes, 0, bytes.Length);
		}
		return stream.ToArray();
	}

	public static byte[] Block(Win32.DataKnd kind, params object[] data)
	{
		byte[] body = Concat(data);
		return Concat(new Win32.DataBlock { DataKind = (int)kind, DataSize = Marshal.SizeOf(typeof(Win32.DataBlock)) + body.Length }, body);
	}

	public static byte[] List(params byte[][] blocks)
	{
		return Concat(new object[] { BitConverter.GetBytes(blocks.Length) }.Concat(blocks).ToArray());
	}

	public static byte[] Source(Win32.SheetData sheet, params byte[][] blocks)
	{
		return Concat(sheet, List(blocks));
	}

	public static Win32.Rect Rect(int left, int top, int right, int bottom)
	{
		return new Win32.Rect { left = left, top = top, right = right, bottom = bottom };
	}

	public static byte[] Figure(Win32.RectShape shape, Win32.FigDeco deco = new Win32.FigDeco(), Win32.ObjBase objBase = new Win32.ObjBase(), Win32.Rect? position = null)
	{
		return Block(Win32.DataKnd.Data_FigRect, new Win32.RectObjData { ObjBase = objBase, FigDeco = deco,
			ObjRect = { RectShape = (int)shape, RegularPosition = position ?? Rect(0, 0, 100, 100) } });
	}

	public static byte[] Group(params byte[][] blocks)
	{
		return Block(Win32.DataKnd.Data_Group, new Win32.GroupObjData(), List(blocks));
	}

	// Runs Form1's Convert over its checked files, as 変換実行 does once the destination exists;
	// onIdle runs while Convert's dialogs wait.
	public static int[] Run(Form1 form, EventHandler onIdle = null)
	{
		form.Show();
		Application.Idle += onIdle;
		try
		{
			object[] args = { null };
			Call(form, "Convert", args);
			return (int[])args[0];
		}
		finally
		{
			Application.Idle -= onIdle;
		}
	}

	public static string SavedFile;

	// Writes the data as "a.Wpp" and converts fileName through Form1's ConvertFile as its Convert
	// calls it; mode is ConvertFile's result. The blocks' overload uses a sheet with no offset.
	public static Page Convert(byte[] data, out int mode, string fileName = "a.Wpp")
	{
		string source = NewFolder(), dest = NewFolder();
		File.WriteAllBytes(Path.Combine(source, "a.Wpp"), data);
		SavedFile = Path.Combine(dest, Path.ChangeExtension(fileName, ".WPB"));
		using (Form1 form = NewForm(source, dest))
		{
			Files.DocumentFiles = new[] { new SupportedFile(".WPB", 0) };
			Document document = new Document();
			mode = (int)Call(form, "ConvertFile", fileName, document);
			return document.Pages[0];
		}
	}

	public static Page Convert(params byte[][] blocks)
	{
		int mode;
		Page page = Convert(Source(new Win32.SheetData(), blocks), out mode);
		Xunit.Assert.Equal(0, mode);
		return page;
	}
}
