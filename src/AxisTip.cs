/*
 * Provides two helpers for a chart surface: a control that re-lays out the chart when a window
 * size or move loop ends, and an animator that moves a translucent disc carrying rotating text
 * across a control. Each animator moves its disc on timer ticks and restarts on a new path once
 * the disc leaves the client area. After 100 ticks it may create one successor, so animators form
 * a chain that is painted and disposed from its head. The name and colour indices are static, so
 * successive discs step through the shared lists.
 */
namespace DravoTec.NetIEClient
{
  using DravoTec.NetIEClient.Adornments;
  using Internal;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  internal sealed class ResizeEndWatcher : Control
  {
    private const int WM_EXITSIZEMOVE = 0x232;

    private ChartSurface surface;

    public ResizeEndWatcher(ChartSurface owner)
    {
      this.surface = owner;
    }

    /// <summary>
    /// WM_EXITSIZEMOVE is the Win32 message that ends a modal size or move loop; the base handler
    /// runs before the layout refresh.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      if (m.Msg == WM_EXITSIZEMOVE)
      {
        this.surface.RefreshChartLayout();
      }
    }
  }

  /// <summary>
  /// Owns its timer and, once created, the next animator in the chain, so disposing the head stops
  /// every timer in the chain.
  /// </summary>
  internal class LogoAnimator : IDisposable
  {
    private const int LogoWidth = 100;
    private const int LogoHeight = 100;
    private const int Step = 2;
    private const int MaxDistance = 10000;
    private const int FrameInterval = 40;
    private const ElementColor TextElementColor = ElementColor.Foreground;
    private const SmoothFlags TextSmoothing = SmoothFlags.Text | SmoothFlags.InhibitDithering;
    private Internal.IAmbient ambient;
    private Color fillColor;
    private Color textColor;
    private int fontSize;
    private int angle;
    private int direction;
    private double slope;
    private int baseY;
    private int offset;
    private Rectangle bounds;
    private string text;
    private ITimerControl timer;
    private int distance;
    private int remaining;
    private Control control;
    private Random random;
    private LogoAnimator next;
    /// <summary>
    /// Index 0 gets a horizontal path through the vertical middle and a smaller font; every other
    /// entry gets a random path.
    /// </summary>
    private static string[] names = new string[] { 
            "The\nDravoTec\nTeam", "MarkT", "LisaW", "PaulD", "NinaS", "OscarB", "TinaR", "VictorL", "WendyH", "YvesN", 
            "ZoeF", "HugoJ"
        };
    /// <summary>
    /// Shared by all instances, so each Restart anywhere advances the name and colour for the next
    /// disc.
    /// </summary>
    private static int nameIndex;
    private static int colorIndex;

    /// <summary>
    /// remaining limits how many successors this chain may still spawn. interval only sets the
    /// delay before the first tick, since OnTick sets 80 afterwards.
    /// </summary>
    public LogoAnimator(Control control, Internal.IAmbient ambient, int remaining, int interval)
    {
      this.remaining = remaining;
      this.control = control;
      this.ambient = ambient;
      this.random = new Random();
      this.Restart();
      this.timer = new DelayTimer(new EventHandler(this.OnTick), interval);
      this.timer.Reset();
    }

    private void Restart()
    {
      this.distance = 0;
      this.angle = 0;
      if (nameIndex != 0)
      {
        // NextDouble is in [0,1), so the slope is in (-1,1]; Next(9) gives 0..8, so 5 of 9 paths
        // run rightwards.
        this.slope = 1.0 - 2.0 * this.random.NextDouble();
        this.direction = this.random.Next(9) < 5 ? 2 : -2;
        this.baseY = this.random.Next(this.control.Height / 2);
      }
      else
      {
        this.slope = 0.0;
        this.direction = 2;
        this.baseY = this.control.Height / 2;
      }

      this.fillColor = AdornmentPainter.ApplyAlpha(170, this.ambient.GetDefaultSeriesColor(colorIndex));
      // The ambient must also implement IAmbientDisplay, or this cast throws.
      this.textColor = ((IAmbientDisplay)this.ambient).GetElementColor(TextElementColor);
      this.bounds = new Rectangle(0, 0, 100, 100);
      this.fontSize = nameIndex == 0 ? 10 : 14;
      this.text = names[nameIndex];
      nameIndex = (nameIndex + 1) % names.Length;
      colorIndex = (colorIndex + 1) % 16;
      this.bounds = new Rectangle(0, 0, 100, 100);
      // A rightward disc starts 100 pixels left of the client area; a leftward one starts at the
      // right edge, since its X is Width minus offset.
      this.offset = this.direction > 0 ? -100 : 0;
      this.bounds.X = this.direction > 0 ? -100 : this.control.Width;
      // For a height of 400, the first disc gets baseY 200 - 50 = 150, so its 100-pixel circle is
      // centred at 200. Falling paths start lower by (Height - 100) / 2.
      if (this.slope >= 0.0)
      {
        this.baseY -= 50;
      }
      else
      {
        this.baseY += (this.control.Height - 100) / 2;
      }
    }

    private void OnTick(object sender, EventArgs args)
    {
      // distance grows by 2 per tick and is zeroed on Restart, so it reaches 200 after 100 ticks;
      // at most one successor is created per animator.
      if ((this.remaining > 0) && (this.next == null) && (this.distance == 200))
      {
        this.next = new LogoAnimator(this.control, this.ambient, this.remaining - 1, 1);
      }

      // Rectangle.Intersect returns Rectangle.Empty when there is no overlap, which triggers a new
      // path.
      Rectangle visible = Rectangle.Intersect(this.control.ClientRectangle, this.bounds);
      if (visible.IsEmpty)
      {
        this.Restart();
        this.control.Refresh();
        return;
      }

      if (this.direction > 0)
      {
        this.bounds.X = this.offset;
        this.angle = (this.angle + 10) % 360;
      }
      else
      {
        this.bounds.X = this.control.Width - this.offset;
        // Adding 360 before the modulo keeps a leftward angle non-negative, turning opposite to
        // rightward discs.
        this.angle = (this.angle + 360 - 10) % 360;
      }

      // With slope 0.5, baseY 150 and offset 40, Y is 170.
      this.bounds.Y = (int) ((double) this.offset * this.slope + (double) this.baseY);
      this.offset += 2;
      this.distance += 2;
      // Only the chain's tail calls Refresh, and painting the head draws every disc, so a longer
      // chain does not repaint more often.
      if (this.next == null)
      {
        this.control.Refresh();
      }

      this.timer.Interval = 80;
    }

    /// <summary>
    /// Draws this disc and then the rest of the chain, so newer discs appear on top.
    /// </summary>
    public void Paint(Graphics graphics)
    {
      GraphicsEx ex = new GraphicsEx(graphics, false);
      ex.Smooth = TextSmoothing;
      using (Brush brush = new SolidBrush(this.fillColor))
      {
        graphics.FillEllipse(brush, this.bounds);
      }

      SolidBrush textBrush = new SolidBrush(this.textColor);
      Font font = new Font("Arial", (float) this.fontSize, FontStyle.Bold);
      StringFormat format = new StringFormat();
      format.LineAlignment = StringAlignment.Center;
      format.Alignment = StringAlignment.Center;
      ex.DrawStringAngle(this.text, font, textBrush, new Point((this.bounds.X + this.bounds.Right) / 2, (this.bounds.Y + this.bounds.Bottom) / 2), format, (float) this.angle);
      format.Dispose();
      textBrush.Dispose();
      font.Dispose();
      if (this.next != null)
      {
        this.next.Paint(graphics);
      }

      ex.Dispose();
    }

    /// <summary>
    /// The timer is flagged and disposed before the successor, and each animator repeats this down
    /// the chain.
    /// </summary>
    public void Dispose()
    {
      this.timer.SetFlag(1, true);
      this.timer.Dispose();
      if (this.next != null)
      {
        this.next.Dispose();
      }
    }
  }
}
