/*
 * Checkbox drawn as a toggle switch: UserPaint lets OnPaint draw a rounded track inset by
 * Padding.All, plus a round knob that sits at the right edge when checked and at the left edge
 * when not.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PokerStarsBotClientv2.Forms
{
	public class MyCheckBox : CheckBox
	{
		public MyCheckBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			Padding = new Padding(6);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			OnPaintBackground(e);

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			using (var path = new GraphicsPath())
			{
				var d = Padding.All;
				// With Height 25 and padding 6, h is 13, so each end of the track is a 13-pixel
				// half circle starting 6 pixels in.
				var h = Height - 2 * d;

				path.AddArc(d, d, h, h, 90, 180);
				path.AddArc(Width - h - d, d, h, h, -90, 180);
				path.CloseFigure();

				e.Graphics.FillPath(Checked ? Brushes.DarkGray : Brushes.LightGray, path);

				// The knob spans the full height; with Height 25 and Width 61 it is 24 pixels wide
				// and, when checked, starts at x = 36.
				h = Height - 1;
				var rect = Checked ? new Rectangle(Width - h - 1, 0, h, h) : new Rectangle(0, 0, h, h);
				e.Graphics.FillEllipse(Checked ? Brushes.DeepSkyBlue : Brushes.WhiteSmoke, rect);
			}
		}
	}
}
