/*
 * Paints a replacement background over a chart frame: a logo, an upgrade message, a caption image
 * and a shrunken preview of the chart itself. The same object also exposes an upgrade link through
 * its UI object interface. Attach installs this object as the frame's background and moves the
 * frame's child controls, except the chart surface, into a private container; Detach reverses both
 * steps and restores the previous background. Draw sizes its layout to the available rectangle,
 * falling back to smaller images and dropping items as the height shrinks, and exports the chart
 * once to cache the preview. Text values come from the license string with defaults, and image
 * loading is serialized by a static mutex.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;
using System.Diagnostics;
using System.Globalization;
using System.Security;



namespace DravoTec.NetIEClient
{
	internal sealed class DevStudioLogoAdornment: IAdornment, IDisposable, IUIObject
	{
		#region [-13]

		#region [-5]

		private Chart chart;

		#endregion	// [-5]

		#region [-7]

		/// <summary>
		/// The same object as chart, seen through its ambient interface for the string table and
		/// scale info.
		/// </summary>
		private IAmbient ambient;

		#endregion	// [-7]

		#region [-9]

		private IAdornmentHost host;

		#endregion	// [-9]

		#region [-11]

		/// <summary>
		/// The background the frame had before Attach; Draw paints it underneath the content, and
		/// Detach hands it back to the chart.
		/// </summary>
		private IAdornment previousBackground;

		#endregion	// [-11]

		#region [-12]

		/// <summary>
		/// Cached chart export used as the preview; it is made on the first Draw that has room for
		/// it and reused on later paints.
		/// </summary>
		private Image previewImage;

		#endregion	// [-12]

		#region [-6]

		/// <summary>
		/// Created lazily by GetValue for UIValue.Link and kept for later calls.
		/// </summary>
		private Link upgradeLink;

		#endregion	// [-6]

		#region [-10]

		private DockableFrame frame;

		#endregion	// [-10]

		#region [-8]

		/// <summary>
		/// Holds the frame's controls other than the chart surface while this adornment is
		/// attached.
		/// </summary>
		private ContainerControl container;

		#endregion	// [-8]

		#endregion	// [-13]

		#region [-3]

        public DevStudioLogoAdornment(Chart chart)
        {
            this.chart = chart;
            ambient = chart;
			// The as-cast leaves frame null when the chart's frame is not a DockableFrame, so
			// Attach expects that frame type.
			frame = (this.chart.Frame as DockableFrame);
			host = chart;
        }

		#endregion	// [-3]

		#region [-4]

        internal void Attach ()
        {
            // The old background must be saved before replacing it, because Draw paints it and
            // Detach restores it.
            previousBackground = frame.Background;
            frame.Background = this;

			CreateContainer (frame);
        }

		#endregion	// [-4]

		#region [-18]

		/// <summary>
		/// Undoes Attach: frees the cached preview, moves the controls back and reinstalls the
		/// saved background.
		/// </summary>
		internal void Detach()
		{
			if (previewImage != null)
				previewImage.Dispose ();

			RestoreContainer ();
			chart.SetBackground (previousBackground);
		}

		#endregion	// [-18]

		#region [-17]

		/// <summary>
		/// Clears source, puts back the first ChartSurface found and appends every other child to
		/// target in its original order. The children are collected into a list first so that the
		/// source collection is not changed while it is being enumerated.
		/// </summary>
		private static void MoveControls(Control source, Control target)
		{
			Control.ControlCollection src = source.Controls;
			Control.ControlCollection dest = target.Controls;

			ChartSurface surface = null;
			ArrayList list = new ArrayList ();

			foreach (Control c in src)
			{
				if (surface == null)
					surface = c as ChartSurface;

				if (!(c is ChartSurface))
					list.Add (c);
			}

			src.Clear ();
			src.Add (surface);
			
			foreach (Control temp in list)
				dest.Add (temp);
		}

		#endregion	// [-17]

		#region [-20]

		private void UseContainerControls(DockableFrame dockFrame)
		{
			dockFrame.Controls = container.Controls;
		}

		#endregion	// [-20]

		#region [-19]

		private static void UseOwnControls(DockableFrame dockFrame)
		{
			dockFrame.Controls = dockFrame.Container.Controls;
		}

		#endregion	// [-19]

		#region [-2]

		private static void OpenUrl (string url)
		{
			// Process.Start opens the string with the system's default handler for it.
			Process.Start (url);
		}

		#endregion	// [-2]

		#region [-21]

		/// <summary>
		/// Shows the prompt modally, and Cancel returns with nothing changed. Any other result
		/// clears license validation, marks the runtime session active, then resyncs and repaints
		/// the background.
		/// </summary>
		internal static void ShowUpgradeDialog(Chart chart)
		{
			Internal.UI.DevStudioPromptForm dlg = new Internal.UI.DevStudioPromptForm (chart);
			
			DialogResult dr = dlg.ShowDialog ();

			if (dr == DialogResult.Cancel)
				return;

			if (dlg.ShowMoreInfo)
			{
				CultureInfo ci = CultureInfo.InvariantCulture;
				
				string link = string.Format (ci, "http://{0}", new Object[1] { GetUpgradeUrl (chart) } );

				// When opening the link throws SecurityException, the link is shown in a message
				// formatted from the string table instead.
				try
				{
					OpenUrl (link);
				}
				catch (SecurityException)
				{
					string msg = ((IAmbient) chart).GetStringFromTable ("DevStudioLink");

					string text = string.Format (ci, msg, new Object[1] { link } );

					chart.ShowMessage (text, null);
				}
			}

			chart.License.ClearValidated ();
            RuntimeLicense.SetSessionActive(true);
            chart.SyncBackgroundAdornment();
			chart.Invalidate ();
		}

		#endregion	// [-21]

		#region [-15]

		internal void CreateContainer(DockableFrame dockFrame)
		{
			container = new ContainerControl();
			// After the move, only the chart surface stays in the frame's own control collection.
			MoveControls(dockFrame.Container, container);
			
			dockFrame.Controls = container.Controls;
			// The layout is recomputed with bars ignored so the frame fits the chart surface
			// without the moved controls.
			dockFrame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.IgnoreBars);
		}

		#endregion	// [-15]

		#region [-14]

		internal void RestoreContainer()
		{
			MoveControls(container, frame.Container);
			container.Dispose ();

			frame.Controls = frame.Container.Controls;
			// This full layout omits IgnoreBars, so the restored controls take part again.
			frame.RecalcLayout (null, LayoutFlag.FullLayout);
		}

		#endregion	// [-14]

		#region [-16]

		/// <summary>
		/// Reserves no space, so the frame layout is unchanged by this adornment.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rcInner, ref Rectangle rcOuter, int flags)
		{
		}

		#endregion	// [-16]

		#region [-22]

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int x, out int y)
		{
			x = 0; y = 0;
		}

		#endregion	// [-22]

		#region [~1]

        AdornmentFlags IAdornment.Flags
		{ get { return 0; } }

        IAdornmentHost IAdornment.Host
		{ 
			get	{ return host; }
			set	{ host = value; }
		}

        Color IAdornment.Color
		{
			get { return Color.Empty; }
			set	{				}
		}

        /// <summary>
        /// This overload paints nothing; all drawing happens in the overload taking an
        /// AdornmentItem.
        /// </summary>
        void IAdornment.Draw(Graphics g, Rectangle rc, Color color)
		{
		}

		#endregion	// [~1]

		#region [~2]

		private static Image LoadImage(string name)
		{
			// A null name yields null, which is how the layout turns an image off.
			if (name == null)
				return null;

			return (Image) Chart.GetResourceObject (name+".png", true);
		}

		#endregion	// [~2]

		#region [-23]

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx g, ref Rectangle rc, ref AdornmentInfo info, ref PaintInfo paint)
		{
			Point ptContainer = new Point(0, 0);
			Color clrContainerBack = info.clrBack;
			bool bBack = true;

			Rectangle rcBack = rc;	// backup because clipped below
			// rcBackUp is the rectangle the texts are centered in; for the inner bar it becomes
			// the scaled control rectangle.
			Rectangle rcBackUp = rc;
			using (Brush br = new SolidBrush (clrContainerBack))
			{
				g.CurrentObject = this;
				g.FillRectangle (br, rc);
				g.CurrentObject = null;
			}

			// Inner bar: use the control rectangle. No background bit: take the chart's back color
			// for contrast. Otherwise only offsets are computed and bBack is cleared, so no logo
			// content is drawn.
			if ((paint.paintBar & PaintBar.Inner) != 0)
				rc = rcBackUp = (Rectangle) ambient.ScaleInfo.m_rcControl;
			else if ((paint.paintBar & PaintBar.Background) == 0)
				clrContainerBack = chart.BackColor;
			else
			{
				if ((paint.paintBar & PaintBar.Frame) != 0)
				{
					ptContainer.X = frame.Origin.X - rc.Left;
					ptContainer.Y = frame.Origin.Y - rc.Top;
				}
				else
				{
					ptContainer.X = ambient.ScaleInfo.m_rcControl.left;
					ptContainer.Y = ambient.ScaleInfo.m_rcControl.top;
				}

				bBack = false;
			}

			Point ptImage = new Point(0, 0), ptMsg = new Point(0, 0);
			string msgImage = "LogoSmall";
			string useImage = null;
			int msgFontSize = 8;
			int useFontSize;

			Color clrNew;

			// Text and the tinted image are black on backgrounds brighter than half and white
			// otherwise.
			if (clrContainerBack.GetBrightness () > 0.50)
				clrNew = Color.Black;
			else
				clrNew = Color.White;

			string msg = String.Format (CultureInfo.InvariantCulture, ambient.GetStringFromTable ("DevStudioMsg"), GetCompanyName (chart));
			string use = ambient.GetStringFromTable ("DevStudioUse");

			int msgHeight = MeasureTextHeight (g, msgFontSize, msg, rc);

			ptMsg.Y = rc.Top + 10 + ptContainer.Y;

			// yDisp is the height of the logo row above the use text.
			int yDisp = 54;

			// Under 200 px wide the large logo is used alone with an 82 px row; from 600 px up the
			// large caption image is used, and the small one in between.
			if (rc.Width < 200)
			{
				msgImage = "Logo";
				yDisp = 82;
				useFontSize = 10;
			}
			else if (rc.Width >= 600)
			{
				useImage = "DevStudio";
				useFontSize = 14;
			}
			else
			{
				useImage = "DevStudioSmall";
				useFontSize = 12;
			}

			int useHeight = MeasureTextHeight (g, useFontSize, use, rc);
			int useTop = ptMsg.Y + yDisp;
			int previewTop = useTop + useHeight;

			// Example: top 0 and useHeight 20 give previewTop 0+10+54+20 = 84. At height 70 the 10
			// px margin is dropped, giving 74, which is still too tall, so the logo is dropped and
			// previewTop becomes 20. The caption image is dropped whenever the first layout fails.
			if (rc.Height < previewTop)
			{
				msgImage = "LogoSmall";
				yDisp = 54;
				ptMsg.Y = rc.Top + ptContainer.Y;
				useTop = ptMsg.Y + yDisp;
				previewTop = useTop + useHeight;

				if (rc.Height < previewTop)
				{
					msgImage = null;
					yDisp = 0;
					useTop = ptMsg.Y;
					previewTop = useTop + useHeight;
				}

				useImage = null;
			}

			ImageAttributes iatUse = null;

			// Only the sizes are read under the lock here; drawing takes it again later.
			imageLock.WaitOne ();
			Image imgMsg = LoadImage (msgImage);
			Image imgUse = LoadImage (useImage);

			int logoWidth = (imgMsg != null) ? imgMsg.Width : 0;
			Size sizeUse = (imgUse != null) ? imgUse.Size : Size.Empty;
			imageLock.ReleaseMutex ();

			if (imgUse == null)
				ptMsg.X = (rc.Left + rc.Right - logoWidth) / 2;
			else
			{
				iatUse = new ImageAttributes ();

				if (clrNew != Color.White)
				{
					// The matrix scales the R, G and B channels by the target color, so black
					// turns the image black and keeps its alpha; white needs no matrix.
					ColorMatrix matrix = new ColorMatrix ();
					matrix.Matrix00 = clrNew.R / 255f;
					matrix.Matrix11 = clrNew.G / 255f;
					matrix.Matrix22 = clrNew.B / 255f;

					iatUse.SetColorMatrix (matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}

				int totalWidth = logoWidth + sizeUse.Width;

				// Example: left 0, width 400, logo 100 and caption 150 give totalWidth 250,
				// ptMsg.X 75 and ptImage.X 175, with the caption centered vertically in the yDisp
				// row.
				ptMsg.X = rc.Left + (rc.Width - totalWidth) / 2 + ptContainer.X;
				ptImage.X = ptMsg.X + logoWidth;
				ptImage.Y = ptMsg.Y + (yDisp - sizeUse.Height) / 2;
			}

			g.Graphics.SetClip (rcBack);
			previousBackground.Draw (g.Graphics, rcBack, Color.Empty);

			if (bBack)
			{
				// A zero font size makes MeasureTextHeight and DrawCenteredText skip the message.
				if (rc.Height < previewTop + msgHeight)
				{
					msgHeight = 0;
					msgFontSize = 0;
				}

				Size sizePreview = Size.Empty;

				if (imgUse != null && rc.Width > 200)
				{
					sizePreview.Width = logoWidth + sizeUse.Width;
					// The preview keeps a 5:3 ratio over the combined logo and caption width.
					// Example: width 250 gives height 150; with 120 px of space, which is over 80,
					// the height becomes 110 and the width 183.
					sizePreview.Height = sizePreview.Width * 3 / 5;

					int space = rc.Height - (previewTop + msgHeight);

					if (space - sizePreview.Height < 0)
					{
						if (space <= 80)
							sizePreview = Size.Empty;
						else
						{
							sizePreview.Height = space - 10;
							sizePreview.Width = sizePreview.Height * 5 / 3;
						}
					}

					if (!sizePreview.IsEmpty)
					{
						space -= sizePreview.Height;
						// Half of the leftover height shifts every element down so the block is
						// centered vertically.
						space /= 2;

						ptMsg.Y += space;
						ptImage.Y += space;
						useTop += space;
						previewTop += space;
					}
				}

				imageLock.WaitOne ();

				if (imgMsg != null)
					g.DrawImage (imgMsg, ptMsg.X, ptMsg.Y);

				if (imgUse != null)
				{
					if (iatUse != null)
					{
						Rectangle rcIcon = new Rectangle (ptImage, sizeUse);

						g.DrawImage (imgUse, rcIcon, 0, 0, sizeUse.Width, sizeUse.Height,
							GraphicsUnit.Pixel, iatUse);

						iatUse.Dispose ();
					}
					else
						g.DrawImage (imgUse, ptImage.X, ptImage.Y);
				}

				imageLock.ReleaseMutex ();

				if (!sizePreview.IsEmpty)
				{
					IAdornment border = null;
					Color clrChartBack = Color.Empty;
					bool bExported = false;

					if (previewImage == null)
					{
						// For the export, background and border are removed and validation is
						// cleared so the bare chart renders at four times the preview size as a
						// metafile.
						bExported = true;
						border = frame.Border;

						if (chart.ShouldSerializeBackColor ())
							clrChartBack = chart.BackColor;

						frame.Background = null;
						frame.Border = null;
						UseContainerControls (frame);
						chart.License.ClearValidated ();

						try
						{
							// must set these two together
							chart.IgnoreBackground = true;
							chart.ExportImageSize = new Size (sizePreview.Width * 4, sizePreview.Height * 4);

							previewImage = chart.ExportMetafile (null);
						}
						catch (SecurityException)
						{
							// A bitmap at twice the size is used when the metafile export throws
							// SecurityException.
							chart.ExportImageSize = new Size (sizePreview.Width * 2, sizePreview.Height * 2);

							previewImage = chart.ExportBitmap (null);
						}

						chart.IgnoreBackground = false;
						chart.License.MarkValidated ();
					}

					// The preview is centered under the combined logo and caption width.
					int xPreview = ptMsg.X + (logoWidth + sizeUse.Width - sizePreview.Width) / 2;
					RectangleF rcPreview = new RectangleF (xPreview, previewTop, sizePreview.Width, sizePreview.Height);

					g.DrawImage (previewImage, rcPreview);

					if (bExported)
					{
						frame.Background = this;
						frame.Border = border;
						UseContainerControls (frame);

						if (!clrChartBack.IsEmpty)
							chart.BackColor = clrChartBack;

						// Clearing the export size and re-laying out without visible updates
						// returns the chart to on-screen sizing.
						chart.ExportImageSize = Size.Empty;
						frame.RecalcLayout (null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
					}
				}

				DrawCenteredText (g, rcBackUp, useTop, useFontSize, use, clrNew);
				// A negative top bottom-aligns the message within rcBackUp.
				DrawCenteredText (g, rcBackUp, -1, msgFontSize, msg, clrNew);
			}

			g.Graphics.ResetClip ();

			return AdornmentFlags.AddPatch;
		}

        #endregion	// [-23]

        #region [-37]

        /// <summary>
        /// Frees the cached preview and the container; restoring the background is left to Detach.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (previewImage != null)
            {
                previewImage.Dispose();
                previewImage = null;
            }

            AdornmentPainter.DisposeObject(container);
        }

        #endregion	// [-37]

        #region [=6]

        HitType IHitTestElement.HitType
		{
			get { return HitType.Border; }
		}

        object IHitTestElement.ContextData
		{
			get { return null; }
		}

		#endregion	// [=6]
		#region [=7]
		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(
			object target, CommandsEventArgs e, ref bool pbHandled)
		{
		}

		object IUIObject.GetValue(UIValue uiValue)
		{
			switch (uiValue)
			{
				// Only the link value is supported; every other request returns null.
				case UIValue.Link:
					if (upgradeLink == null)
					{
						upgradeLink = new Link ();
						upgradeLink.Url = "http://" + GetUpgradeUrl(chart);
					}

					return upgradeLink;
			}

			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		string IUIObject.GetString(UIString uiString)
		{
			return null;
		}
		#endregion	// [=7]

		#region [-47]

		/// <summary>
		/// Finds "key=" in the license string and returns the text up to the next ';' or the end.
		/// Example: "A=1;K=xy;B=2" with key K finds "K=" at 4, starts at 6, stops at 8 and returns
		/// "xy". A null license or a missing key gives defaultValue.
		/// </summary>
		private static string GetLicenseValue(Chart chart, string key, string defaultValue)
		{
			string all = chart.License.GetLicenseString ();
			string str = String.Format (CultureInfo.InvariantCulture, "{0}=",
                new Object[1] { key });
			int tempIndex = str.Length, start, end;

			if (all != null)
				start = all.IndexOf (str);
			else
				start = -1;

			if (start == -1)
				return defaultValue;

			start += tempIndex;
			end = all.IndexOf (';', start);

			if (end == -1)
				end = all.Length;

			return all.Substring (start, end - start);
		}

		#endregion	// [-47]

		#region [-38]

		internal static string GetUpgradeUrl(Chart chart)
		{
			return GetLicenseValue (chart, "DSU", "www.sysavo.com/upgradedevstudio/");
		}

		#endregion	// [-38]
		#region [-39]

		internal static string GetCompanyName(Chart chart)
		{
			return GetLicenseValue (chart, "DSN", "SysaVo");
		}

		#endregion	// [-39]

		#region [-40]

		/// <summary>
		/// A zero size returns 0 so hidden texts take no height; text is wrapped to rc.Width, and
		/// null text measures one line of the font.
		/// </summary>
		private static int MeasureTextHeight(IGraphicsEx g, int fontSize, string text, Rectangle rc)
		{
			Font fnt = null;
			int height;

			if (fontSize != 0)
				fnt = new Font ("Verdana", fontSize);
			else
				return 0;

			if (text != null)
			{
				SizeF size = g.Graphics.MeasureString (text, fnt, rc.Width);
				height = (int) size.Height;
			}
			else
				height = (int) fnt.GetHeight (g.Graphics);

			fnt.Dispose ();

			return height;
		}

		#endregion	// [-40]

		#region [-41]

		/// <summary>
		/// A zero font size draws nothing. When top is 0 or more, rc.Y moves to top with its height
		/// unchanged, and text wider than rc is left-aligned so its start stays visible.
		/// </summary>
		internal static void DrawCenteredText(IGraphicsEx g, Rectangle rc, int top, int fontSize, string text, Color color)
		{
			if (fontSize == 0)
				return;

			Font fnt = new Font ("Verdana", fontSize);
			Brush br = new SolidBrush (color);
			StringFormat sf = new StringFormat ();
			SizeF sizeOverall = g.MeasureString (text, fnt);
			Size size = sizeOverall.ToSize ();

			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = (top < 0 ? StringAlignment.Far :
				StringAlignment.Near);

            if (top >= 0)
            {
                rc.Y = top;
                if (size.Width > rc.Width)
                {
                    sf.Alignment = StringAlignment.Near;
                }
            }

			g.DrawString (text, fnt, br, rc, sf);

			sf.Dispose ();
			br.Dispose ();
			fnt.Dispose ();
		}

		#endregion	// [-41]

		#region [-42]

		/// <summary>
		/// Static, so all instances and paint threads share it when loading and drawing resource
		/// images.
		/// </summary>
		private static Mutex imageLock = new Mutex ();

        #endregion	// [-42]
    }
}
