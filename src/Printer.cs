using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using DravoTec.NetIEClient.Adornments;
using DravoTec.NetIEClient.Internal;
using Axis = DravoTec.NetIEClient.Axis;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// The <see cref="Printer"/> class defines or sets the properties that control how the <see cref="Chart"/> is printed.
	/// </summary>
	/// 
	/// <remarks>
	/// The <see cref="Printer"/> object uses a <see cref="PrintDocument"/> object instance to hold the page and printer settings.
	/// </remarks>
	/// 
	/// <seealso cref="Chart"/>
	public class Printer : IPersistable, IRequiresAmbient, IDisposable
	{
		/// <summary>
		/// Set either by the internal constructor or through IRequiresAmbient.SetAmbient; both keep
		/// it the same object as m_ambient.
		/// </summary>
		private Chart m_chart;
		private IAmbient m_ambient;

		/// <summary>
		/// These four flags and the orientation and margins are the persisted print options; the
		/// fields below them exist only while a print job runs.
		/// </summary>
		private bool m_forceColors, m_UsePrinterResolution, m_compress, m_bDrawBackground;
		private PageOrientation m_orientation;
		private PersistentMargins m_margins;
		private LayoutFlag m_flags;
		private LayoutFlag m_flagsPrint;
		private DravoTec.NetIEClient.ChartStyles m_styles;

		// runtime members
		private int[] m_scrollPositions;
		private int m_from;
		private int m_to;
		private PrintDocument m_doc;
		private int m_currentPage;
		private bool m_firstPage;
		private bool m_printSelection;

		/// <summary>
		/// Constructor for the <see cref="Printer"/> class.
		/// </summary>
		public Printer() : base()
		{
			// Page margins in hundredths of an inch, as PrintDocument expects, so 50 is half an
			// inch on each side.
			m_margins = new PersistentMargins (50, 50, 50, 50);
		}

		internal Printer (Chart chart) : this()
		{
			m_chart = chart;
			m_ambient = chart;
		}

		void IDisposable.Dispose ()
		{
			if (m_doc != null)
				m_doc.Dispose ();
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient)
		{
			m_ambient = ambient;
			m_chart = (Chart)ambient;
		}

		void IPersistable.Serialize (bool bSave, IPersistBase persist)
		{
			persist.Serialize ("ForceColors", ref m_forceColors, false);
			persist.Serialize ("UsePrinterResolution", ref m_UsePrinterResolution, false);
			persist.Serialize ("Compress", ref m_compress, false);
			// Default leaves the printer's own orientation untouched; only Portrait or Landscape
			// override it in _Init and PageSetup.
			m_orientation = (PageOrientation)persist.Serialize ("Orientation", (Enum)m_orientation, (Enum)PageOrientation.Default);
			m_margins = (PersistentMargins)persist.Serialize ("Margins", m_margins, "PersistentMargins", ObjFlags.IgnoreDefaultValue);
			persist.Serialize("DrawBackground", ref m_bDrawBackground, false);
		}

		/// <summary>
		/// Builds the PrintDocument lazily and only once; every print, dialog or preview path
		/// disposes it and sets it to null afterwards, so the next call rebuilds it from the
		/// current options.
		/// </summary>
		private void _Init ()
		{
			if (m_doc != null)
				return;
			m_doc = new PrintDocument ();
			if (m_orientation != PageOrientation.Default)
				m_doc.DefaultPageSettings.Landscape = m_orientation == PageOrientation.Landscape;

			// Uses the first title as the job name only when titles are serialized and the first
			// one exists; otherwise a localized "Chart" string is used.
			if (!m_chart.ShouldSerializeTitles() || m_chart.Titles[0] == null) {
				m_doc.DocumentName = m_ambient.GetStringFromTable ("Chart");
			} else {
				m_doc.DocumentName = m_chart.Titles[0].Text;
			}
	
			if (m_margins != null)
				m_doc.DefaultPageSettings.Margins = (System.Drawing.Printing.Margins)m_margins;
			// The handlers are attached only to documents built here; a document assigned through
			// Document has none unless the caller adds them.
			m_doc.BeginPrint += new PrintEventHandler (_BeginPrint);
			m_doc.EndPrint += new PrintEventHandler (_EndPrint);
			m_doc.PrintPage += new PrintPageEventHandler (_PrintPage);
			// Selection printing is a one-shot flag, reset on every new document and set again by
			// Print(-1, -1) or the dialog.
			m_printSelection = false;
		}

		/// <summary>
		/// Gets or sets the <see cref="PrintDocument"/> of this printer
		/// </summary>
		public PrintDocument Document
		{
			get
			{
				if (m_doc == null)
					_Init ();
				return m_doc;
			}
			set
			{
				// The previous document is disposed on replace, so a document handed in becomes
				// owned and later disposed by this printer.
				if (m_doc != null)
					m_doc.Dispose ();
				m_doc = value;
			}
		}

		/// <summary>
		/// Prints the chart on the printer, using the settings stored in the <see cref="Document"/>.
		/// </summary>
		public void Print ()
		{
			Print (0, 0);
		}

		/// <summary>
		/// Prints the chart with the given page interval.
		/// </summary>
		/// <param name="fromPage">The starting page number.</param>
		/// <param name="toPage">The ending page number.</param>
		/// <remarks>
		/// Passing -1 for both parameters prints only the currently visible chart.
		/// </remarks>
		public void Print (int fromPage, int toPage)
		{
			_Init ();
			// Negative values leave the document's existing page range untouched; 0 is written
			// through and later read as "not set" by _BeginPrint and _PrintPage.
			if (fromPage >= 0)
				m_doc.PrinterSettings.FromPage = fromPage;
			if (toPage >= 0)
				m_doc.PrinterSettings.ToPage = toPage;
			// Only the exact pair -1, -1 selects single-page printing of the current view.
			if (fromPage == -1 && toPage == -1)
				m_printSelection = true;
			m_doc.Print ();
			m_doc.Dispose ();
			m_doc = null;
		}

		/// <summary>
		/// Pops-up the print dialog so the user can select the settings which are going to be used for
		/// printing. 
		/// </summary>
		/// <returns>This method returns the <c>DialogResult</c> enumeration value of the dialog.</returns>
		public DialogResult PrintDialog ()
		{
			return PrintDialog(false);
		}

		/// <summary>
		/// Pops-up the print dialog so the user can select the settings which are going to be used for
		/// printing. 
		/// </summary>
		/// <param name="fromTo">Indicates whether or not to display the page range options.</param>
		/// <returns>This method returns the <c>DialogResult</c> enumeration value of the dialog.</returns>
		/// 
		/// <seealso cref="PrinterSettings.FromPage"/>
		public DialogResult PrintDialog (bool fromTo)
		{
			_Init ();

			System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog ();
			printDialog.Document = m_doc;
			printDialog.AllowSomePages = fromTo;
			printDialog.AllowSelection = true;
			DialogResult dr = printDialog.ShowDialog ();
			if (dr == DialogResult.OK) {

				// The dialog's document is taken back so printer and range changes made by the
				// user are the ones printed.
				m_doc = printDialog.Document;
				m_printSelection = printDialog.PrinterSettings.PrintRange == PrintRange.Selection;
				
				m_doc.Print ();
			}
			
			printDialog.Dispose ();
			// Disposed even when the dialog was cancelled, so dialog choices do not carry into the
			// next print.
			m_doc.Dispose ();
			m_doc = null;

			return dr;
		}

		/// <summary>
		/// Pops-up the print preview dialog showing how the chart is going to be printed. 
		/// </summary>
		/// <returns>This method returns the <c>DialogResult</c> enumeration value of the dialog.</returns>
		public DialogResult PrintPreview ()
		{
			_Init ();
			DialogResult dr;
			PrintPreviewDialog prevDoc = new PrintPreviewDialog ();
			prevDoc.Document = m_doc;
			dr = prevDoc.ShowDialog ();
			prevDoc.Dispose ();
			m_doc.Dispose ();
			m_doc = null;
			return dr;
		}
		
		/// <summary>
		/// Pops up a dialog box for the page setup.
		/// </summary>
		/// <returns>This method returns the <c>DialogResult</c> enumeration value of the dialog.</returns>
		/// 
		/// <seealso cref="PageSetupDialog"/>
		public DialogResult PageSetup ()
		{
			DialogResult dr = DialogResult.None;
			PageSetupDialog pageDialog = new PageSetupDialog ();
			// A fresh PageSettings is edited, so changes reach this printer only through the two
			// fields copied back on OK.
			PageSettings page = new PageSettings ();
			if (m_margins != null)
				page.Margins = (System.Drawing.Printing.Margins)m_margins;
			if (m_orientation != PageOrientation.Default)
				page.Landscape = m_orientation == PageOrientation.Landscape;
			pageDialog.PageSettings = page;
			pageDialog.AllowPaper = false;
			pageDialog.AllowPrinter = false;
			dr = pageDialog.ShowDialog ();
			if (dr == DialogResult.OK) {
				// Orientation becomes explicit after OK, so Default is never kept once the dialog
				// was accepted.
				m_margins = new PersistentMargins (page.Margins);
				m_orientation = page.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
			}
			return dr;
		}

		void _BeginPrint (object sender, PrintEventArgs e)
		{
			// Chart updates are suspended for the whole job and released with CancelUpdate in
			// _EndPrint; the IgnoreLayout decrement here is undone by the increment there, so the
			// two handlers must always run as a pair.
			m_chart.BeginUpdate ();
			m_chart.Frame.IgnoreLayout--;

			if (m_printSelection) {
				// Selection prints exactly one page at whatever scroll position the chart already
				// has.
				m_from = m_to = 1;
			} else {
				m_from = m_doc.PrinterSettings.FromPage;
				m_to = m_doc.PrinterSettings.ToPage;
				// A FromPage of 0 or less means start at the first page; pages are counted from 1.
				if (m_from <= 0)
					m_from = 1;
			}
			
			// The styles and axis scroll positions are saved before Compress and Monochrome change
			// them, and _EndPrint restores both.
			m_styles = m_chart.ExtraStyle;
			
			Axis[] axes = m_chart.GetAxes (true);
			// Null axes are skipped without advancing the index, so _EndPrint must walk
			// GetAxes(true) in the same order to restore the right positions.
			m_scrollPositions = new int [axes.Length];
			int i = 0;
			foreach (Axis axis in axes) {
				if (axis != null)
					m_scrollPositions [i++] = axis.ScrollPosition;
			}

			if (m_compress)
				m_chart.ExtraStyle &= ~ChartStyles.AllowScroll;

			// Monochrome is forced only when the printer lacks colour and ForceColors is off.
			if (!m_doc.PrinterSettings.SupportsColor && !m_forceColors)
				m_chart.ExtraStyle |= ChartStyles.Monochrome;
			
			ScaleInfoBase psi = m_ambient.ScaleInfo;
			if (m_UsePrinterResolution) {
				// The resolution is narrowed to short; zero means no printer scaling, which
				// LogicalToPhysical treats as a pass-through.
				psi.m_nLogX = (short)m_doc.DefaultPageSettings.PrinterResolution.X;
				psi.m_nLogY = (short)m_doc.DefaultPageSettings.PrinterResolution.Y;
			} else {
				// Clears any resolution left over so layout uses screen units.
				psi.m_nLogY = psi.m_nLogX = 0;
			}

			// Makes the first PrintPage call lay the chart out and work out the page range.
			m_firstPage = true;
		}

		void _EndPrint (object sender, PrintEventArgs e)
		{
			ScaleInfoBase psi = m_ambient.ScaleInfo;
			// Resets the resolution first so later screen painting is not scaled for the printer.
			psi.m_nLogY = psi.m_nLogX = 0;
			m_chart.ExtraStyle = m_styles;

			int i = 0;
			foreach (Axis axis in m_chart.GetAxes (true)) {
				if (axis != null)
					axis.ScrollPosition = m_scrollPositions [i++];
			}

			m_chart.Frame.EndPaint (null, m_flagsPrint);
			m_chart.Frame.IgnoreLayout++;
			m_chart.CancelUpdate ();
		}

		void _PrintPage (object sender, PrintPageEventArgs e)
		{
			Rectangle pageBounds = e.MarginBounds;
			ScaleInfoBase psi = m_ambient.ScaleInfo;

			if (m_UsePrinterResolution) {
				e.Graphics.PageUnit = GraphicsUnit.Pixel;
				Rectangle marginBounds = pageBounds;
				// MarginBounds is in hundredths of an inch, so bounds are multiplied by the
				// printer's dots per inch and divided by 100, e.g. X = 50 at 600 dpi gives 300
				// pixels.
				pageBounds.X = AdornmentPainter.MulDiv (marginBounds.X, (int)psi.m_nLogX, 100);
				pageBounds.Width = AdornmentPainter.MulDiv (marginBounds.Width, (int)psi.m_nLogX, 100);
				pageBounds.Y = AdornmentPainter.MulDiv (marginBounds.Y, (int)psi.m_nLogY, 100);
				pageBounds.Height = AdornmentPainter.MulDiv (marginBounds.Height, (int)psi.m_nLogY, 100);
			}

			IGraphicsEx printGraphics = new GraphicsEx (e.Graphics);
			PaintBar paintArgs = PaintBar.Print | PaintBar.NowPrinting;
			if (m_bDrawBackground)
				paintArgs |= PaintBar.Background | PaintBar.Border;

			// Layout and page counting happen only once per job, after the graphics of the first
			// page are known.
			if (m_firstPage) {
				m_firstPage = false;
				m_chart.RequestRepaint (RepaintFlags.ScaleChanged | RepaintFlags.PrintingAct);
				m_chart.Frame.BeginPaint (printGraphics, ref pageBounds, paintArgs, out m_flags, out m_flagsPrint);

				// With m_nNumMark points per page and a scroll size of 25 at 10 marks, (25 + 9) /
				// 10 + 1 gives 4 pages; no marks gives 0 pages.
				int pageCount;
				if (psi.m_nNumMark == 0)
					pageCount = 0;
				else
					pageCount = (m_chart.AxisX.ScrollSize + psi.m_nNumMark - 1) / psi.m_nNumMark + 1;

				// If the ending page is not set or is too big, print up to the last page
				if (m_to <= 0 || m_to > pageCount)
					m_to = pageCount;

				// Keeps the range non-empty, so at least one page is always painted.
				if (m_from > m_to)
					m_from = m_to;

				m_currentPage = m_from;
			}

			// Scrolls the X axis to the first point of the current page: (page - 1) * marks per
			// page, divided by the absolute minor step.
			if (!m_printSelection)
				m_chart.AxisX.ScrollPosition = (int)((m_currentPage - 1) * psi.m_nNumMark / System.Math.Abs (m_chart.AxisX.MinorStep));

			m_chart.Frame.DoPaint (printGraphics, ref pageBounds, paintArgs, m_flags);
			m_currentPage++;
			// Each call paints one page and asks for another until the page after m_to is reached.
			e.HasMorePages = (m_currentPage <= m_to);
		}

		/// <summary>
		/// Gets or sets whether the chart is printed in colors even when the printer does not support them.
		/// </summary>
		public bool ForceColors
		{
			get { return m_forceColors; }
			set { m_forceColors = value; }
		}

		/// <summary>
		/// Gets or sets whether scrolling is turned off while printing so the whole chart is printed at once.
		/// </summary>
		public bool Compress
		{
			get { return m_compress; }
			set { m_compress = value; }
		}

		/// <summary>
		/// Gets or sets whether the chart is printed using the printer resolution.
		/// </summary>
		public bool UsePrinterResolution
		{
			get { return m_UsePrinterResolution; }
			set { m_UsePrinterResolution = value; }
		}

		/// <summary>
		/// Gets or sets the page orientation.
		/// </summary>
		public PageOrientation Orientation
		{
			get { return m_orientation; }
			set { m_orientation = value; }
		}

		/// <summary>
		/// Gets or sets the page margins.
		/// </summary>
		public System.Drawing.Printing.Margins Margins
		{
			get { return m_margins; }
			// The value is copied into a PersistentMargins, so later edits to the passed Margins
			// do not affect this printer.
			set { m_margins = new PersistentMargins (value); }
		}

		/// <summary>
		/// Gets or sets whether the chart background and border are printed.
		/// </summary>
		public bool DrawBackground
		{
			get { return m_bDrawBackground; }
			set { m_bDrawBackground = value; }
		}

		/// <summary>
		/// Gets the page being printed.
		/// </summary>
		public int CurrentPage
		{
			// Meaningful only while a job runs; after the last page it holds one past the last
			// page printed.
			get { return m_currentPage; }
		}
	}
}
