/*
 * A borderless splash form that shows a title and a status line. Setting Status invalidates the
 * drawing area and then calls Application.DoEvents, so the new text is painted even while the
 * caller keeps the UI thread busy with loading work.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Com.Galtetia
{
    public class Splash : System.Windows.Forms.Form
    {
		private System.ComponentModel.Container components;
		private System.Drawing.Icon icon;
		private string title = "Galtetia Application";
		private string status = "Loading...";
		private int width = 300;
		private int height = 200;


		public Splash(string _title) {
			title = "Galtetia " + _title;
			InitializeComponent();
		}

		/// <summary>
		/// Set the displayed status
		/// </summary>
		public string Status {
			set {
				status = value;
				RefreshDisplay();
				Application.DoEvents();
			}
		}

		private void RefreshDisplay() {
			Rectangle area = new Rectangle(0,0,width,height);
			Invalidate(area);
		}

		private void InitializeComponent()
		{
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(width,height);
			Name = "Exemplar Map Main Form";
			Text = "Exemplar Map";
			Paint += new System.Windows.Forms.PaintEventHandler(HandlePaint);
			MaximizeBox = false;
			MinimizeBox = false;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		}

		private void HandlePaint(object sender,System.Windows.Forms.PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Brush textBrush = new SolidBrush(Color.Black);
			Font f = new Font("Verdana",6.0f);
			// Both strings are drawn into 150 by 10 rectangles at heights 10 and 50, so text
			// beyond that area is cut off.
			g.DrawString(title,f,textBrush,new RectangleF(10,10,150,10));
			g.DrawString(status,f,textBrush,new RectangleF(10,50,150,10));
			g.Dispose();
		}
    }
}
