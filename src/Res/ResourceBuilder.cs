// Build task (run by the library build through RoslynCodeTaskFactory, not compiled into the
// library): turns the text sources in this folder into the .resources files and manifest
// resources the chart loads. Images are drawn from the small drawing scripts in Images.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Resources;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

/// <summary>
/// Generates the chart's resource files at build time from the text sources in SourceDir and writes
/// them into OutputDir under the Prefix name. Execute drives the run: ReadImages fills the images
/// map first, because the shared set, the command tables and the plain manifest files then look
/// images up by name. Palettes, Commands and AddLayoutValue turn their text formats into the byte
/// layouts the chart reads. Values a ResourceWriter cannot store as primitives go in as
/// binary-serialization records written by hand in Header, Serialized and AddBitmap. Images are
/// rasterized into Canvas pixel arrays and encoded by Png, Gif and Cursor. Checked problems are
/// logged through Log rather than thrown, and Execute reports failure if any were logged.
/// </summary>
public class BuildChartResources : Task
{
	const string Prefix = "DravoTec.NetIEClient.";
	const string DrawingAsm = "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
	const string FormsAsm = "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

	[Required] public string SourceDir { get; set; }
	[Required] public string OutputDir { get; set; }

	/// <summary>
	/// Maps an image name to its frames. Still images use only element 0; each "frame" line in
	/// Images.txt can add a Canvas, which gives an animation.
	/// </summary>
	Dictionary<string, Canvas[]> images = new Dictionary<string, Canvas[]>();
	/// <summary>
	/// Highest toolbar image index any command row uses, set by Commands. The value -1 means no row
	/// uses an image, and it always passes the strip-size check in Execute.
	/// </summary>
	int maxImage = -1;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public override bool Execute()
	{
		Directory.CreateDirectory(OutputDir);
		// Must run first, because every later step looks images up by name and a missing name
		// throws KeyNotFoundException.
		ReadImages(Path.Combine(SourceDir, "Images.txt"));

		// CfxStrings: key=text lines
		using (ResourceWriter w = Writer("CfxStrings.resources"))
			foreach (string[] kv in KeyValues("CfxStrings.txt", "="))
				w.AddResource(kv[0], kv[1]);

		// Shared set: palettes as byte[] and the images named *.png / *.gif
		using (ResourceWriter w = Writer("Res.DravoTec.NetIEClient.resources"))
		{
			foreach (KeyValuePair<string, byte[]> pal in Palettes(Path.Combine(SourceDir, "Palettes.txt")))
				w.AddResource(pal.Key, pal.Value);
			// Names ending in .gif go through the animated encoder with all their frames; the rest
			// become PNGs of their first frame.
			foreach (string name in new[] { "Downloading.gif", "Watermark.png", "Rotate.png", "RotateBalls.png", "Logo.png", "LogoSmall.png", "DevStudio.png", "DevStudioSmall.png" })
				AddBitmap(w, name, name.EndsWith(".gif") ? Gif(images[name]) : Png(images[name][0]));
		}

		// Command tables: the same table serves Tools.Commands and Tools.CommandsIE
		List<string> texts;
		byte[] table = Commands(Path.Combine(SourceDir, "Commands.txt"), out texts);
		// The toolbar strip holds 16-pixel-wide images side by side. A 320-pixel strip therefore
		// has 20 slots, indices 0 to 19, and any command index of 20 or more is reported.
		if (maxImage >= images["Image"][0].W / 16)
			Log.LogError("Commands.txt uses image {0}, but the toolbar strip has {1} images", maxImage, images["Image"][0].W / 16);
		foreach (string set in new[] { "Tools.Commands", "Tools.CommandsIE" })
			using (ResourceWriter w = Writer(set + ".resources"))
			{
				w.AddResource("Commands", table);
				AddBitmap(w, "Image", Png(images["Image"][0]));
				// Texts are keyed by row number in invariant digits, so the text of row 3 is
				// stored under "3".
				for (int i = 0; i < texts.Count; i++)
					w.AddResource(i.ToString(Inv), texts[i]);
			}

		// Dialog layouts: control.Property = text, or control.Property := Type value
		foreach (string file in Directory.GetFiles(SourceDir, "UI.*.txt"))
			using (ResourceWriter w = Writer(Path.GetFileNameWithoutExtension(file) + ".resources"))
				foreach (string line in Lines(file))
					AddLayoutValue(w, line);

		// Plain manifest resources
		File.WriteAllBytes(Path.Combine(OutputDir, Prefix + "Res.Check.png"), Png(images["Check.png"][0]));
		File.WriteAllBytes(Path.Combine(OutputDir, Prefix + "Res.ZoomCursor.ico"), Cursor(images["ZoomCursor.ico"][0]));
		// Logged errors do not stop the run; the task reports failure only here, after the outputs
		// have been written.
		return !Log.HasLoggedErrors;
	}

	/// <summary>
	/// ResourceWriter writes its file when it is disposed, so every caller wraps it in a using
	/// block.
	/// </summary>
	ResourceWriter Writer(string name)
	{
		return new ResourceWriter(Path.Combine(OutputDir, Prefix + name));
	}

	/// <summary>
	/// Yields trimmed lines and drops blank lines and lines that start with '#'. A '#' later in a
	/// line, as in a colour, is kept.
	/// </summary>
	IEnumerable<string> Lines(string path)
	{
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			if (line.Length != 0 && line[0] != '#')
				yield return line;
		}
	}

	/// <summary>
	/// Splits each line at the first sep only, so the value may itself contain sep. Every line
	/// needs sep, because without it IndexOf returns -1 and Substring throws. A literal backslash
	/// followed by n becomes a newline, so "Title = A\nB" gives a two-line text.
	/// </summary>
	IEnumerable<string[]> KeyValues(string file, string sep)
	{
		foreach (string line in Lines(Path.Combine(SourceDir, file)))
		{
			int i = line.IndexOf(sep, StringComparison.Ordinal);
			yield return new[] { line.Substring(0, i).Trim(), line.Substring(i + sep.Length).Trim().Replace("\\n", "\n") };
		}
	}

	/// <summary>
	/// Splits on commas and spaces, so "12, 40" and "12 40" both give [12, 40]. A non-integer token
	/// throws FormatException.
	/// </summary>
	static int[] Ints(string s)
	{
		string[] parts = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int[] r = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			r[i] = int.Parse(parts[i], Inv);
		return r;
	}

	#region Palettes
	// Layout read by Internal/Palette.cs: 49 RGB colours, then per entry one separator byte, the
	// entry name, '.', 16 series colour indices and 28 element colour indices.
	static readonly Dictionary<string, byte> SystemCodes = new Dictionary<string, byte>
	{
		{ "GradientButtonStart", 242 }, { "HighlightText", 243 }, { "Highlight", 244 }, { "ActiveCaptionText", 245 },
		{ "ActiveCaption", 246 }, { "ControlDarkDark", 247 }, { "ControlLightLight", 248 }, { "ControlLight", 249 },
		{ "ControlText", 250 }, { "WindowText", 251 }, { "Border", 252 }, { "Button", 253 }, { "Window", 254 }, { "Transparent", 255 }
	};

	/// <summary>
	/// Builds one "NAME.pal" byte array per "palette" block. Colours are deduplicated into a table
	/// of up to 49 RGB triples, zero-filled after the last one used. Each entry refers to a colour
	/// by its table index, or by a SystemCodes value from 242 up, which lies above any table index.
	/// </summary>
	List<KeyValuePair<string, byte[]>> Palettes(string path)
	{
		var result = new List<KeyValuePair<string, byte[]>>();
		List<int> colors = null;
		MemoryStream entries = null;
		string name = null;
		// Finishes the block being read. It runs on each new "palette" line and once at the end,
		// and does nothing before the first block.
		Action flush = delegate
		{
			if (name == null) return;
			if (colors.Count > 49) Log.LogError("Palette {0} has more than 49 colours", name);
			// 49 colours at 3 bytes each.
			byte[] pal = new byte[147];
			for (int i = 0; i < colors.Count; i++)
			{
				// An rgb of 0x336699 becomes the bytes 0x33, 0x66 and 0x99.
				pal[i * 3] = (byte)(colors[i] >> 16); pal[i * 3 + 1] = (byte)(colors[i] >> 8); pal[i * 3 + 2] = (byte)colors[i];
			}
			MemoryStream all = new MemoryStream();
			all.Write(pal, 0, pal.Length);
			entries.WriteTo(all);
			result.Add(new KeyValuePair<string, byte[]>(name + ".pal", all.ToArray()));
		};
		foreach (string line in Lines(path))
		{
			string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Every other keyword must follow a "palette" line, because that line creates colors
			// and entries.
			if (t[0] == "palette")
			{
				flush();
				name = t[1]; colors = new List<int>(); entries = new MemoryStream();
			}
			else if (t[0] == "entry")
			{
				// An entry record is a zero separator byte, then the ASCII name with a trailing
				// '.', then the colour codes that the following series and elements lines append.
				entries.WriteByte(0);
				byte[] n = Encoding.ASCII.GetBytes(t[1] + ".");
				entries.Write(n, 0, n.Length);
			}
			else // "series" (16 colours) or "elements" (28 colours or system names)
			{
				int count = t[0] == "series" ? 16 : 28;
				// A wrong count is only logged; all the given values are still written.
				if (t.Length - 1 != count) Log.LogError("Palette {0}: '{1}' needs {2} values", name, t[0], count);
				for (int i = 1; i < t.Length; i++)
				{
					byte code;
					// System colour names map to fixed codes. Any other token is parsed as hex,
					// with or without a leading '#'.
					if (!SystemCodes.TryGetValue(t[i], out code))
					{
						int rgb = int.Parse(t[i].TrimStart('#'), NumberStyles.HexNumber, Inv);
						// A colour already in the table reuses its index, so the same hex value
						// used twice in one palette takes a single slot.
						int at = colors.IndexOf(rgb);
						if (at < 0) { at = colors.Count; colors.Add(rgb); }
						code = (byte)at;
					}
					entries.WriteByte(code);
				}
			}
		}
		flush();
		return result;
	}
	#endregion

	#region Commands
	// Layout read by Command/CommandCollection: Int32 count, count records of four Int32 (image,
	// style, child offset, child count), then the child id lists (ids relative to the first id).
	static readonly string[] StyleNames = { "TwoState", "Group", "Head", "Selector", "PreferImage", "OwnerDraw", "ChildImage", "VirtualList", "SmartList", "ShowTextOnly", "SelectorChild", "Transposed" };

	/// <summary>
	/// Each line reads "id | image | styles | children | text". All rows are indexed by id before
	/// any record is written, so children may name rows defined later, and a repeated id makes
	/// index point to its last row. Returns the table bytes and fills texts in row order.
	/// </summary>
	byte[] Commands(string path, out List<string> texts)
	{
		var rows = new List<string[]>();
		var index = new Dictionary<string, int>();
		foreach (string line in Lines(path))
		{
			string[] c = line.Split('|');
			for (int i = 0; i < c.Length; i++) c[i] = c[i].Trim();
			index[c[0]] = rows.Count;
			rows.Add(c);
		}
		texts = new List<string>();
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(rows.Count);
		var children = new MemoryStream();
		var cw = new BinaryWriter(children);
		// Child lists follow the header, which is 4 bytes for the count plus 16 bytes per record.
		// With 3 rows the first list starts at byte 52, and offset stores that absolute position.
		int childBase = 4 + rows.Count * 16;
		foreach (string[] c in rows)
		{
			int style = 0;
			foreach (string s in c[2].Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				if (s != "None")
				{
					// A style's bit is its position in StyleNames, so "Group Selector" gives 1<<1
					// | 1<<3 = 10.
					int bit = Array.IndexOf(StyleNames, s);
					if (bit < 0) Log.LogError("Unknown command style {0}", s);
					style |= 1 << bit;
				}
			// The children field takes one of four forms. "*n" stores -n as count with no list,
			// "@id" stores the parent row's index as count, "-" leaves both at zero, and a
			// space-separated id list is written out with its offset and length.
			int offset = 0, count = 0;
			string kids = c[3];
			if (kids.StartsWith("*"))          // virtual list of n items
				count = -int.Parse(kids.Substring(1), Inv);
			else if (kids.StartsWith("@"))     // selector child: index of the parent
				count = index[kids.Substring(1)];
			else if (kids != "-")
			{
				offset = childBase + (int)children.Length;
				foreach (string k in kids.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// Bit 8 is Selector, index 3 of StyleNames. A "/" is written as -1, a
					// separator.
					if (k == "/" && (style & 8) != 0) Log.LogError("Selector {0} cannot hold a separator", c[0]);
					cw.Write(k == "/" ? -1 : index[k]);
					count++;
				}
			}
			// "-" means the command has no image, stored as -1.
			int image = c[1] == "-" ? -1 : int.Parse(c[1], Inv);
			maxImage = Math.Max(maxImage, image);
			w.Write(image);
			w.Write(style);
			w.Write(offset);
			w.Write(count);
			texts.Add(c[4]);
		}
		// Records and child lists are built in separate streams so each record can be written in
		// one pass. The child bytes are appended after the last record, where the offsets computed
		// from childBase point.
		children.WriteTo(ms);
		return ms.ToArray();
	}
	#endregion

	#region Dialog layouts
	/// <summary>
	/// Short enum type names allowed after ":=", mapped to assembly-qualified names.
	/// </summary>
	static readonly Dictionary<string, string> EnumTypes = new Dictionary<string, string>
	{
		{ "AnchorStyles", "System.Windows.Forms.AnchorStyles, " + FormsAsm },
		{ "DockStyle", "System.Windows.Forms.DockStyle, " + FormsAsm },
		{ "FlatStyle", "System.Windows.Forms.FlatStyle, " + FormsAsm },
		{ "FormStartPosition", "System.Windows.Forms.FormStartPosition, " + FormsAsm },
		{ "HorizontalAlignment", "System.Windows.Forms.HorizontalAlignment, " + FormsAsm },
		{ "PictureBoxSizeMode", "System.Windows.Forms.PictureBoxSizeMode, " + FormsAsm },
		{ "ContentAlignment", "System.Drawing.ContentAlignment, " + DrawingAsm },
	};

	/// <summary>
	/// A line such as "button1.Location := Point 12, 40" stores a serialized Point under
	/// "button1.Location". A line without ":=" stores a plain string, with "\n" turned into
	/// newlines. The ":=" test comes first because a typed line also contains '='.
	/// </summary>
	void AddLayoutValue(ResourceWriter w, string line)
	{
		int typed = line.IndexOf(":=", StringComparison.Ordinal);
		if (typed < 0)
		{
			int eq = line.IndexOf('=');
			w.AddResource(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim().Replace("\\n", "\n"));
			return;
		}
		string key = line.Substring(0, typed).Trim();
		string value = line.Substring(typed + 2).Trim();
		int sp = value.IndexOf(' ');
		string type = value.Substring(0, sp);
		// Everything after the type name is parsed as integers. Int32, Boolean and enums use v[0];
		// Point and Size use v[0] and v[1].
		int[] v = Ints(value.Substring(sp + 1));
		switch (type)
		{
			case "Int32": w.AddResource(key, (object)v[0]); break;
			// Any non-zero integer gives true.
			case "Boolean": w.AddResource(key, (object)(v[0] != 0)); break;
			case "Point": w.AddResourceData(key, "System.Drawing.Point, " + DrawingAsm, Serialized("System.Drawing.Point", DrawingAsm, new[] { "x", "y" }, v)); break;
			case "Size": w.AddResourceData(key, "System.Drawing.Size, " + DrawingAsm, Serialized("System.Drawing.Size", DrawingAsm, new[] { "width", "height" }, v)); break;
			default:
				string full;
				if (!EnumTypes.TryGetValue(type, out full)) { Log.LogError("Unknown layout type {0}", type); return; }
				// The full name has the form "Type, Assembly", so skipping comma + 2 drops the ",
				// " and leaves the assembly name.
				int comma = full.IndexOf(',');
				// An enum is serialized as a class with one Int32 field named value__, which holds
				// its numeric value.
				w.AddResourceData(key, full, Serialized(full.Substring(0, comma), full.Substring(comma + 2), new[] { "value__" }, v));
				break;
		}
	}
	#endregion

	#region Serialized objects
	// The .resources of the .NET Framework hold non-primitive values in the binary serialization
	// format; these write the two record shapes needed: a class of Int32 fields (Point, Size,
	// enums) and a Bitmap holding its PNG/GIF bytes in the "Data" member.
	static BinaryWriter Header(MemoryStream ms, string assembly)
	{
		BinaryWriter w = new BinaryWriter(ms);
		// The stream header record (type 0) names root object id 1 and header id -1, with format
		// version 1.0. The library record (type 12) registers the assembly as id 2, which the
		// class records refer to.
		w.Write((byte)0); w.Write(1); w.Write(-1); w.Write(1); w.Write(0);  // header, root object 1
		w.Write((byte)12); w.Write(2); w.Write(assembly);                   // library 2
		return w;
	}

	/// <summary>
	/// Writes object 1 as a class record with member types (type 5). It holds the type name and
	/// field names, marks each field as primitive (0) of type Int32 (8), and gives library id 2.
	/// Then come the values and the end record (11). Every value is written, so values must have
	/// exactly one item per field.
	/// </summary>
	static byte[] Serialized(string type, string assembly, string[] fields, int[] values)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = Header(ms, assembly);
		w.Write((byte)5); w.Write(1); w.Write(type); w.Write(fields.Length);
		foreach (string f in fields) w.Write(f);
		foreach (string f in fields) w.Write((byte)0);                     // primitive members
		foreach (string f in fields) w.Write((byte)8);                     // of type Int32
		w.Write(2);
		foreach (int v in values) w.Write(v);
		w.Write((byte)11);
		return ms.ToArray();
	}

	/// <summary>
	/// Writes the same record shape with a single "Data" member whose type is a primitive array (7)
	/// of Byte (2). The member holds a reference (9) to object 3, which follows as a
	/// single-primitive-array record (15) of data.Length bytes.
	/// </summary>
	static void AddBitmap(ResourceWriter rw, string key, byte[] data)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = Header(ms, DrawingAsm);
		w.Write((byte)5); w.Write(1); w.Write("System.Drawing.Bitmap"); w.Write(1); w.Write("Data");
		w.Write((byte)7); w.Write((byte)2); w.Write(2);                    // byte[] member
		w.Write((byte)9); w.Write(3);                                      // reference to object 3
		w.Write((byte)15); w.Write(3); w.Write(data.Length); w.Write((byte)2); w.Write(data);
		w.Write((byte)11);
		rw.AddResourceData(key, "System.Drawing.Bitmap, " + DrawingAsm, ms.ToArray());
	}
	#endregion

	#region Images
	/// <summary>
	/// Pixels are 0xAARRGGBB values in row-major order at index y * W + x. Delay is the frame's GIF
	/// delay, 0 for a still image.
	/// </summary>
	sealed class Canvas
	{
		public int W, H, Delay;
		public uint[] Px;
		public Canvas(int w, int h) { W = w; H = h; Px = new uint[w * h]; }
		/// <summary>
		/// Points outside the canvas are dropped, so shapes may run past the edges.
		/// </summary>
		public void Set(int x, int y, uint c) { if (x >= 0 && y >= 0 && x < W && y < H) Px[y * W + x] = c; }
	}

	/// <summary>
	/// Six hex digits get full alpha, so "#336699" gives 0xFF336699. Eight digits keep their own
	/// alpha.
	/// </summary>
	static uint Color(string s)
	{
		s = s.TrimStart('#');
		uint v = uint.Parse(s, NumberStyles.HexNumber, Inv);
		return s.Length == 6 ? v | 0xFF000000 : v;   // #RRGGBB or #AARRGGBB
	}

	// Images.txt: "image NAME W H" starts an image, "frame DELAY" starts another animation frame,
	// then drawing lines: fill C | rect X Y W H C | frame-rect X Y W H C | ellipse X Y W H C |
	// ring X Y W H C | line X1 Y1 X2 Y2 C | swatches N CELLW CELLH (distinct boxes, one per cell).
	void ReadImages(string path)
	{
		var frames = new List<Canvas>();
		string name = null;
		Canvas cur = null;
		foreach (string line in Lines(path))
		{
			string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			switch (t[0])
			{
				case "image":
					// Starting a new image stores the finished one under its name.
					if (name != null) images[name] = frames.ToArray();
					name = t[1];
					frames = new List<Canvas>();
					frames.Add(cur = new Canvas(int.Parse(t[2], Inv), int.Parse(t[3], Inv)));
					break;
				case "frame":
					// The first "frame" line after "image" only sets the delay of the image's own
					// canvas; later ones start a blank canvas of the same size. So "image A 16
					// 16", "frame 10", drawing, "frame 10", drawing yields two frames.
					if (frames.Count > 1 || cur.Delay != 0)
						frames.Add(cur = new Canvas(cur.W, cur.H));
					cur.Delay = int.Parse(t[1], Inv);
					break;
				case "fill":
					// Overwrites every pixel, including any drawn earlier.
					for (int i = 0; i < cur.Px.Length; i++) cur.Px[i] = Color(t[1]);
					break;
				case "swatches":
					Swatches(cur, int.Parse(t[1], Inv), int.Parse(t[2], Inv), int.Parse(t[3], Inv));
					break;
				default:
					// The tokens between the keyword and the last token are coordinates, and the
					// last token is the colour: "rect 2 2 12 12 #336699" gives a = [2, 2, 12, 12].
					int[] a = Ints(string.Join(" ", t, 1, t.Length - 2));
					Shape(cur, t[0], a, Color(t[t.Length - 1]));
					break;
			}
		}
		// The last image has no following "image" line to store it.
		if (name != null) images[name] = frames.ToArray();
	}

	static void Shape(Canvas c, string kind, int[] a, uint color)
	{
		if (kind == "line")
		{
			// A line takes one step per pixel along its longer axis, with integer division. From
			// (0,0) to (4,2) there are 4 steps with y = 2*i/4, giving (0,0), (1,0), (2,1), (3,1)
			// and (4,2).
			int steps = Math.Max(Math.Abs(a[2] - a[0]), Math.Abs(a[3] - a[1]));
			for (int i = 0; i <= steps; i++)
				c.Set(a[0] + (steps == 0 ? 0 : (a[2] - a[0]) * i / steps), a[1] + (steps == 0 ? 0 : (a[3] - a[1]) * i / steps), color);
			return;
		}
		// Other kinds scan the W×H box and test each pixel. rect fills the box, frame-rect keeps
		// its outermost pixels, and ellipse keeps pixels whose centre lies within the inscribed
		// ellipse.
		int x0 = a[0], y0 = a[1], w = a[2], h = a[3];
		double cx = x0 + w / 2.0, cy = y0 + h / 2.0, rx = w / 2.0, ry = h / 2.0;
		for (int y = y0; y < y0 + h; y++)
			for (int x = x0; x < x0 + w; x++)
			{
				bool edge = x == x0 || y == y0 || x == x0 + w - 1 || y == y0 + h - 1;
				double dx = (x + 0.5 - cx) / rx, dy = (y + 0.5 - cy) / ry, d = dx * dx + dy * dy;
				// A ring keeps ellipse pixels that lie outside a second ellipse with radii 1.5
				// smaller, which leaves a band one to two pixels wide.
				bool inside = kind == "rect" || (kind == "frame-rect" && edge) || (kind == "ellipse" && d <= 1.0)
					|| (kind == "ring" && d <= 1.0 && Math.Pow((x + 0.5 - cx) / (rx - 1.5), 2) + Math.Pow((y + 0.5 - cy) / (ry - 1.5), 2) > 1.0);
				if (inside) c.Set(x, y, color);
			}
	}

	/// <summary>
	/// Draws n cells of cw×ch side by side along the top. Each cell has a coloured box inset 2
	/// pixels, a fixed-colour outline inset 1, and the cell number in binary as white dots.
	/// </summary>
	static void Swatches(Canvas c, int n, int cw, int ch)
	{
		for (int i = 0; i < n; i++)
		{
			// Hue steps of 137.5 degrees keep neighbouring cells apart in colour.
			double hue = (i * 137.508) % 360 / 60, f = hue - Math.Floor(hue);
			double[] rgb;
			// hue is measured in sixths of the colour wheel. For i = 1, 137.508/60 ≈ 2.29, so case
			// 2 gives rgb (0, 1, 0.29).
			switch ((int)hue)
			{
				case 0: rgb = new[] { 1, f, 0 }; break;
				case 1: rgb = new[] { 1 - f, 1, 0 }; break;
				case 2: rgb = new[] { 0, 1, f }; break;
				case 3: rgb = new[] { 0, 1 - f, 1 }; break;
				case 4: rgb = new[] { f, 0, 1 }; break;
				default: rgb = new[] { 1, 0, 1 - f }; break;
			}
			// Each channel is scaled into 40–240, so (0, 1, 0.29) becomes (40, 240, 98).
			uint fill = 0xFF000000 | (uint)(40 + rgb[0] * 200) << 16 | (uint)(40 + rgb[1] * 200) << 8 | (uint)(40 + rgb[2] * 200);
			Shape(c, "rect", new[] { i * cw + 2, 2, cw - 4, ch - 4 }, fill);
			Shape(c, "frame-rect", new[] { i * cw + 1, 1, cw - 2, ch - 2 }, 0xFF404040);
			// i in binary as dots along the bottom row, so each cell also differs in shape
			for (int b = 0; b < 6; b++)
				if ((i >> b & 1) != 0) c.Set(i * cw + 3 + 2 * b, ch - 4, 0xFFFFFFFF);
		}
	}

	/// <summary>
	/// Encodes the canvas as an 8-bit RGBA PNG. Each row starts with filter byte 0 (none), and each
	/// pixel is reordered from ARGB to R, G, B, A.
	/// </summary>
	static byte[] Png(Canvas c)
	{
		MemoryStream raw = new MemoryStream();
		for (int y = 0; y < c.H; y++)
		{
			raw.WriteByte(0);
			for (int x = 0; x < c.W; x++)
			{
				uint p = c.Px[y * c.W + x];
				raw.WriteByte((byte)(p >> 16)); raw.WriteByte((byte)(p >> 8)); raw.WriteByte((byte)p); raw.WriteByte((byte)(p >> 24));
			}
		}
		byte[] data = raw.ToArray();
		MemoryStream z = new MemoryStream();
		// The IDAT payload is a zlib stream: the two-byte header, the raw deflate data, then the
		// big-endian Adler-32 of the uncompressed bytes. leaveOpen keeps z usable, and disposing
		// the DeflateStream first flushes its last block before the checksum is appended.
		z.WriteByte(0x78); z.WriteByte(0x01);
		using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true))
			d.Write(data, 0, data.Length);
		uint a = 1, b = 0;
		// Adler-32: a sums the bytes starting from 1, and b sums the running a, both mod 65521.
		foreach (byte v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
		WriteBE(z, b << 16 | a);

		MemoryStream png = new MemoryStream();
		// PNG file signature.
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		MemoryStream ihdr = new MemoryStream();
		WriteBE(ihdr, (uint)c.W); WriteBE(ihdr, (uint)c.H);
		// Bit depth 8 and colour type 6 (RGBA), then compression, filter and interlace methods 0.
		ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);                    // 8-bit RGBA
		Chunk(png, "IHDR", ihdr.ToArray());
		Chunk(png, "IDAT", z.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void WriteBE(Stream s, uint v)
	{
		s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
	}

	/// <summary>
	/// Writes a PNG chunk: length, four-letter type, data, then the CRC-32 (reflected polynomial
	/// 0xEDB88320) of type and data, which leaves out the length.
	/// </summary>
	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] t = Encoding.ASCII.GetBytes(type);
		WriteBE(s, (uint)data.Length);
		s.Write(t, 0, 4);
		s.Write(data, 0, data.Length);
		uint crc = 0xFFFFFFFF;
		foreach (byte[] part in new[] { t, data })
			foreach (byte v in part)
			{
				crc ^= v;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		WriteBE(s, ~crc);
	}

	// Animated GIF: one global palette; LZW with a clear code every 254 codes keeps the codes 9
	// bits wide. Colour 0 is transparent.
	static byte[] Gif(Canvas[] frames)
	{
		// Index 0 is reserved for transparent pixels. Every other colour is added once with its
		// alpha forced to opaque, so partial alpha counts as opaque.
		var palette = new List<uint> { 0 };
		foreach (Canvas f in frames)
			foreach (uint p in f.Px)
				if ((p >> 24) != 0 && !palette.Contains(p | 0xFF000000)) palette.Add(p | 0xFF000000);
		MemoryStream s = new MemoryStream();
		BinaryWriter w = new BinaryWriter(s);
		w.Write(Encoding.ASCII.GetBytes("GIF89a"));
		w.Write((short)frames[0].W); w.Write((short)frames[0].H);
		// Screen flags 0xF7 mark a global table and set colour resolution and table size to 7,
		// which means 2^8 = 256 entries.
		w.Write((byte)0xF7); w.Write((byte)0); w.Write((byte)0);          // global table of 256
		for (int i = 0; i < 256; i++)
		{
			uint p = i < palette.Count ? palette[i] : 0;
			w.Write((byte)(p >> 16)); w.Write((byte)(p >> 8)); w.Write((byte)p);
		}
		// Application extension with loop count 0, which repeats the animation without end.
		w.Write(new byte[] { 0x21, 0xFF, 11 }); w.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
		w.Write(new byte[] { 3, 1, 0, 0, 0 });                             // loop forever
		foreach (Canvas f in frames)
		{
			// The graphic control packed byte 0x09 sets disposal 2 (restore to background) and the
			// transparency flag. The delay is in hundredths of a second and the transparent index
			// is 0.
			w.Write(new byte[] { 0x21, 0xF9, 4, 0x09 }); w.Write((short)f.Delay); w.Write((byte)0); w.Write((byte)0);
			// Image descriptor at (0,0) covering the whole frame with no local table. LZW minimum
			// code size 8 makes clear 256 and end 257.
			w.Write((byte)0x2C); w.Write((short)0); w.Write((short)0); w.Write((short)f.W); w.Write((short)f.H); w.Write((byte)0);
			w.Write((byte)8);
			var codes = new List<int>();
			int n = 0;
			foreach (uint p in f.Px)
			{
				// Every pixel is sent as a literal. After a clear the decoder adds one table entry
				// per code after the first, so 254 literals add 253 entries and reach at most 258
				// + 253 = 511, which never needs a tenth bit.
				if (n % 254 == 0) codes.Add(256);
				codes.Add((p >> 24) == 0 ? 0 : palette.IndexOf(p | 0xFF000000));
				n++;
			}
			codes.Add(257);
			var bytes = new List<byte>();
			int acc = 0, bits = 0;
			foreach (int code in codes)
			{
				// Packs the codes at 9 bits each, least significant bit first. The leftover bits
				// of the last code go into a final partial byte.
				acc |= code << bits; bits += 9;
				while (bits >= 8) { bytes.Add((byte)acc); acc >>= 8; bits -= 8; }
			}
			if (bits > 0) bytes.Add((byte)acc);
			// Data goes out in sub-blocks of at most 255 bytes, each led by its length, and a
			// zero-length block ends the frame.
			for (int i = 0; i < bytes.Count; i += 255)
			{
				int len = Math.Min(255, bytes.Count - i);
				w.Write((byte)len);
				w.Write(bytes.GetRange(i, len).ToArray());
			}
			w.Write((byte)0);
		}
		w.Write((byte)0x3B);
		return s.ToArray();
	}

	// Cursor file (type 2) with one 32x32 monochrome image: black where the drawing is dark,
	// white where it is light, transparent elsewhere. The hot spot is the first pixel of colour
	// #FF0000 (drawn as black).
	static byte[] Cursor(Canvas c)
	{
		// Without a #FF0000 pixel the hot spot stays at (0, 0). The canvas must be at least 32
		// pixels wide and high, because all 32×32 pixels are read.
		int hx = 0, hy = 0;
		for (int i = 0; i < c.Px.Length; i++)
			if (c.Px[i] == 0xFFFF0000) { hx = i % c.W; hy = i / c.W; break; }
		int stride = 4;                                                    // 32 pixels at 1 bpp
		byte[] xor = new byte[stride * 32], and = new byte[stride * 32];
		for (int y = 0; y < 32; y++)
			for (int x = 0; x < 32; x++)
			{
				uint p = c.Px[y * c.W + x];
				// Bitmap rows are stored bottom-up at 1 bit per pixel, with the leftmost pixel in
				// the high bit.
				int row = (31 - y) * stride, bit = 0x80 >> (x & 7);
				// A set AND bit marks the pixel transparent. A visible pixel sets its XOR bit,
				// which selects white, when R+G+B exceeds 384; the hot-spot pixel stays black.
				if ((p >> 24) == 0) and[row + x / 8] |= (byte)bit;
				else if (((p >> 16 & 0xFF) + (p >> 8 & 0xFF) + (p & 0xFF)) > 384 && p != 0xFFFF0000) xor[row + x / 8] |= (byte)bit;
			}
		MemoryStream s = new MemoryStream();
		BinaryWriter w = new BinaryWriter(s);
		// Header: reserved 0, type 2, one image. The directory entry holds 32×32, 2 colours, the
		// hot spot, the data size, and offset 22, which is the 6-byte header plus the 16-byte
		// entry.
		w.Write((short)0); w.Write((short)2); w.Write((short)1);
		// 40-byte info header, 8 bytes for two palette entries, and 128 bytes each for the XOR and
		// AND masks give 304.
		int size = 40 + 8 + xor.Length + and.Length;
		w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0);
		w.Write((short)hx); w.Write((short)hy); w.Write(size); w.Write(22);
		// The info header's height is 64 because the XOR and AND masks are stacked; then 1 plane,
		// 1 bit per pixel, no compression and 2 colours used.
		w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1);
		w.Write(0); w.Write(xor.Length + and.Length); w.Write(0); w.Write(0); w.Write(2); w.Write(0);
		w.Write(0); w.Write(0x00FFFFFF);                                   // palette: black, white
		w.Write(xor); w.Write(and);
		return s.ToArray();
	}
	#endregion
}
