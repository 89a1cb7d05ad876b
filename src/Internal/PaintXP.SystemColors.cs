using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	public sealed partial class PaintXP
	{
		/// <summary>
		/// Takes the colours, brushes and pen from the current system colours. With menu set it
		/// also rebuilds the shared menu paint for commands of cmdStyle.
		/// </summary>
		public void SyncSystem(bool menu, CommandStyles cmdStyle)
		{
			colorHotBegin = ProfessionalColors.ButtonSelectedGradientBegin;
			colorHotMiddle = ProfessionalColors.ButtonSelectedGradientMiddle;
			colorHotEnd = ProfessionalColors.ButtonSelectedGradientEnd;
			colorPushedBegin = ProfessionalColors.ButtonPressedGradientBegin;
			colorPushedMiddle = ProfessionalColors.ButtonPressedGradientMiddle;
			colorPushedEnd = ProfessionalColors.ButtonPressedGradientEnd;
			colorBarBegin = ProfessionalColors.ImageMarginGradientBegin;
			colorBarMiddle = ProfessionalColors.ImageMarginGradientMiddle;
			colorBarEnd = ProfessionalColors.ImageMarginGradientEnd;
			colorChecked = ProfessionalColors.CheckBackground;
			colorBack = visualStyle == ToggleState.Off ? SystemColors.Menu : ProfessionalColors.ToolStripDropDownBackground;

			DisposeGradientBrushes();
			// Without visual styles the highlight colour is blended toward white: lightest when
			// only checked, darkest when pushed.
			brushNormal = Shade(SystemColors.Highlight, 0x30);
			brushHot = Shade(SystemColors.Highlight, 0x50);
			brushPushed = Shade(SystemColors.Highlight, 0x80);
			penBorder = new Pen(visualStyle == ToggleState.Off ? Blacken(SystemColors.Highlight) : ProfessionalColors.ButtonSelectedBorder);
			systemSynced = true;

			if (!menu)
				return;
			menuPaint.Dispose();
			menuPaint.brushBack = new SolidBrush(colorBack);
			menuPaint.brushText = SystemBrushes.MenuText;
			menuPaint.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			menuPaint.fontText = font == null ? commandUI.MenuFont : font;
			menuPaint.xGapText = ListGapText;
			menuPaint.cmdStyle = cmdStyle;
			// A negative gap makes PaintImage use this painter's own gap.
			menuPaint.imageGap = -1;
			// Windows adds the check mark width to owner-drawn menu items (Mono adds nothing);
			// measuring takes it off again.
			sideBarWidth = System.Type.GetType("Mono.Runtime") == null ? commandUI.MenuCheckSize.Width : 0;
		}
	}
}
