/*
 * Tests the chart's extension collection with small extensions. Marker and AttachedLines keep the
 * container passed to Attach. Background records the rectangle its background is painted in.
 * CountingLine and AttachedLines are gallery types that forward to Galleries.Line, except for
 * their own bitmap, names and number of types. The tests check that extensions are found, that
 * gallery types become subcommands of the Gallery command and leave on removal, that a second
 * instance of a type replaces the first, and that painting passes the control rectangle.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class ExtensionTests
	{
		sealed class Marker : IExtensionX
		{
			/// <summary>
			/// Set by Attach; the tests expect the chart to leave it null once the marker is
			/// removed.
			/// </summary>
			public IContainerX Host;
			public bool Attach(IContainerX container) { Host = container; return true; }
			public ExtensionInfo ExtensionInfo { get { return new ExtensionInfo(); } }
			public bool InitializeCommands(CommandCollection commands) { return true; }
			public IUIObject GetUIObjectFromString(string[] argList) { return null; }
		}

		// A painting extension that keeps the rectangle its background is painted in.
		sealed class Background : IExtensionX, IPaintX
		{
			public Rectangle Painted;
			public bool Attach(IContainerX container) { return true; }
			public ExtensionInfo ExtensionInfo { get { return new ExtensionInfo(); } }
			public bool InitializeCommands(CommandCollection commands) { return true; }
			public IUIObject GetUIObjectFromString(string[] argList) { return null; }
			/// <summary>
			/// Records r and returns false, as every paint hook here does.
			/// </summary>
			public bool PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) { Painted = r; return false; }
			public bool PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) { return false; }
			public bool PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) { return false; }
			public bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing) { return false; }
		}

		// An extension gallery with one type and its own picture: draws like Lines and counts its
		// Paint calls.
		sealed class CountingLine : IGalleryType
		{
			/// <summary>
			/// All calls except the three attributes handled in GetAttr are forwarded to this Line
			/// gallery.
			/// </summary>
			readonly IGalleryType line = new Galleries.Line();
			public int Painted;
			public int GetNumSeries(int n) { return line.GetNumSeries(n); }
			public GalleryProp GetProperties(int n) { return line.GetProperties(n); }
			public object GetAttr(int n, GalleryAttribute a, object p, PaintMarkBase pms)
			{
				switch (a)
				{
					case GalleryAttribute.GalleryBitmap: return new Bitmap(16, 16);
					case GalleryAttribute.GalleryStrings: return new[] { "Counting" };
					case GalleryAttribute.NumTypes: return 1;
				}
				return line.GetAttr(n, a, p, pms);
			}
			/// <summary>
			/// Counted before forwarding, so any call the chart makes while painting is seen.
			/// </summary>
			public void Paint(int n, PaintMarkBase pms, out int s, out int p) { Painted++; line.Paint(n, pms, out s, out p); }
			public void Reset() { line.Reset(); }
		}

		// An extension gallery with one type per name that is also an extension: keeps the
		// container it is attached to.
		sealed class AttachedLines : IGalleryType, IExtensionX
		{
			readonly IGalleryType line = new Galleries.Line();
			readonly string[] names;
			public IContainerX Host;
			public AttachedLines(params string[] names) { this.names = names; }
			public bool Attach(IContainerX container) { Host = container; return true; }
			public ExtensionInfo ExtensionInfo { get { return new ExtensionInfo(); } }
			public bool InitializeCommands(CommandCollection commands) { return true; }
			public IUIObject GetUIObjectFromString(string[] argList) { return null; }
			public int GetNumSeries(int n) { return line.GetNumSeries(n); }
			public GalleryProp GetProperties(int n) { return line.GetProperties(n); }
			public object GetAttr(int n, GalleryAttribute a, object p, PaintMarkBase pms)
			{
				switch (a)
				{
					// One 16-pixel cell per type, so two names give a 32×16 bitmap.
					case GalleryAttribute.GalleryBitmap: return new Bitmap(16 * names.Length, 16);
					case GalleryAttribute.GalleryStrings: return names;
					case GalleryAttribute.NumTypes: return names.Length;
				}
				return line.GetAttr(n, a, p, pms);
			}
			public void Paint(int n, PaintMarkBase pms, out int s, out int p) { line.Paint(n, pms, out s, out p); }
			public void Reset() { line.Reset(); }
		}

		[Fact]
		public void ExtensionsAreAddedFoundAndRemoved()
		{
			using (Chart chart = new Chart())
			{
				Marker marker = new Marker();
				chart.Extensions.Add(marker);
				Assert.Same(chart, marker.Host);
				Assert.Same(marker, chart.Extensions.Find(typeof(Marker)));
				Assert.Same(marker, chart.Extensions.FindByName("Marker"));
				Assert.Equal(0, chart.Extensions.IndexOf(marker));
				chart.Extensions.Remove(marker);
				Assert.Null(marker.Host);
				Assert.Equal(-1, chart.Extensions.IndexOf(marker));
			}
		}

		[Fact]
		public void GalleryExtensionIsRegisteredAndPainted()
		{
			using (Chart chart = new Chart())
			{
				CountingLine gallery = new CountingLine();
				// Setting GalleryAttributes also adds the gallery to Extensions, as the next
				// assertions check.
				chart.GalleryAttributes = gallery;
				Assert.Same(gallery, chart.GalleryAttributes);
				Assert.Same(gallery, chart.Extensions.Find(typeof(CountingLine)));
				// The chart's Gallery value, cast to int, indexes the command for the registered
				// gallery type.
				Command command = chart.Commands[(int)chart.Gallery];
				Assert.Equal("Counting", command.Text);
				Assert.True(chart.Commands[CommandId.Gallery].SubCommands.Contains(command.ID));
				// Painting the chart has to call the extension gallery's Paint at least once.
				using (Bitmap bitmap = PlotPainter.Paint(chart))
					Assert.True(gallery.Painted > 0);
				chart.Extensions.Remove(gallery);
				Assert.False(chart.Commands[CommandId.Gallery].SubCommands.Contains(command.ID));
				Assert.Null(chart.Extensions.Find(typeof(CountingLine)));
			}
		}

		[Fact]
		public void GalleryExtensionsAreRemovedWholeAndReplacedByANewInstance()
		{
			// A collection of its own, with no chart.
			ExtensionCollection own = new ExtensionCollection();
			CountingLine counting = new CountingLine();
			own.Add(counting);
			own.Remove(counting);
			Assert.Equal(0, own.Count);

			using (Chart chart = new Chart())
			{
				SubCommandCollection galleries = chart.Commands[CommandId.Gallery].SubCommands;
				int before = galleries.Count;
				AttachedLines two = new AttachedLines("First", "Second");
				chart.Extensions.Add(two);
				// Each name of the extension adds its own Gallery subcommand, so two names add
				// two, and removal takes both away.
				Assert.Equal(before + 2, galleries.Count);
				chart.Extensions.Remove(two);
				Assert.Equal(before, galleries.Count);

				// A second instance of the same type takes the place of the first.
				AttachedLines first = new AttachedLines("Mine"), second = new AttachedLines("Mine");
				chart.Extensions.Add(first);
				// Adding a second AttachedLines replaces the first: Find returns the second, and
				// the first's Host is null again.
				chart.Extensions.Add(second);
				Assert.Same(second, chart.Extensions.Find(typeof(AttachedLines)));
				Assert.Null(first.Host);
				Assert.Same(chart, second.Host);
			}
		}

		[Fact]
		public void PaintExtensionGetsTheControlRectangle()
		{
			using (Chart chart = new Chart())
			using (Bitmap bitmap = new Bitmap(400, 300))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Background extension = new Background();
				chart.Extensions.Add(extension);
				// The size is set after the extension is added; painting only the background must
				// hand it the ScaleInfo control rectangle.
				chart.Size = new Size(400, 300);
				chart.Paint(g, new Rectangle(0, 0, 400, 300), PaintStyles.Background);
				Assert.Equal((Rectangle)((IAmbient)chart).ScaleInfo.m_rcControl, extension.Painted);
			}
		}
	}
}
