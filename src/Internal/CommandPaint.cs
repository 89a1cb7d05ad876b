/*
 * Groups the brushes, pens, font and spacing values used to paint a command, and fills its
 * background. Dispose releases only some of these objects.
 */
using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	public struct CommandPaint : IDisposable
	{
		public IPainter painterBack;
		public Brush brushBack;
		public Pen penSeparatorDark;
		public Pen penSeparatorLight;
		public Brush brushText;
		public SolidBrush brushTextDisabled;
		public Font fontText;
		public int xGapText;
		public CommandStyles cmdStyle;
		public int imageGap;

		/// <summary>
		/// A non-null painterBack is used first; brushBack fills the rectangle only when
		/// painterBack is null.
		/// </summary>
		public void DrawBackground(IGraphicsEx gx, Rectangle r)
		{
			if( null != painterBack )
				painterBack.Paint(gx, r);
			else
				gx.FillRectangle(brushBack, r);
		}
		#region IDisposable Members

		/// <summary>
		/// Disposes and nulls the two separator pens, brushBack and brushTextDisabled; brushText,
		/// fontText and painterBack are not disposed here. Because this is a struct, the nulling
		/// affects only the copy Dispose is called on.
		/// </summary>
		public void Dispose()
		{
			if (null != penSeparatorDark)
			{
				penSeparatorDark.Dispose();
				penSeparatorDark = null;
			}
			if (null != brushBack)
			{
				brushBack.Dispose();
				brushBack = null;
			}
			if (null != penSeparatorLight)
			{
				penSeparatorLight.Dispose();
				penSeparatorLight = null;
			}
			if (null != brushTextDisabled)
			{
				brushTextDisabled.Dispose();
				brushTextDisabled = null;
			}
		}

		#endregion
	}
}
