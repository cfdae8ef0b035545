/*
 * Holds one map point with an optional name, colour and size value, and draws it as a filled dot
 * plus its name. The shorter paint overloads supply the point's own colour, then its value
 * truncated to an int as the dot radius.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Com.Galtetia
{
	class Location
	{
		public double x;
		public double y;
		public Color color;
		public String name = "";
		public double value = 2;
		
		public Location( double xx, double yy )
		{
			x = xx;
			y = yy;
		}
		
		public Location( double xx, double yy, String s )
		{
			x = xx;
			y = yy;
			name = s;
		}
		
		public Location( double xx, double yy, String s, Color c )
		{
			x = xx;
			y = yy;
			name = s;
			color = c;
		}

		public Location( double xx, double yy, String s, Color c, double v )
		{
			x = xx;
			y = yy;
			name = s;
			color = c;
			value = v;
		}

		public void paint( object sender, PaintEventArgs e, int width, int height, double mapX, double mapY, double zoom )
		{
			paint( sender, e, width, height, mapX, mapY, zoom, color );
		}
		
		public void paint( object sender, PaintEventArgs e, int width, int height, double mapX, double mapY, double zoom, Color thisColor )
		{
			paint( sender, e, width, height, mapX, mapY, zoom, thisColor, (int)value );
		}
		
		public void paint( object sender, PaintEventArgs e, int width, int height, double mapX, double mapY, double zoom, Color thisColor, int v )
		{
			System.Drawing.Graphics   formGraphics;
			formGraphics = e.Graphics;
			
			//determine the pen's color for drawing for this objecte
			SolidBrush brush = new System.Drawing.SolidBrush( thisColor );
			
			// Offsets from the view centre, scales by zoom and moves to the window centre, with y
			// negated because screen y grows downward. Example: x=10, mapX=8, zoom=5, width=200
			// gives 2*5+100 = 110.
			int drawX = (int)((x - mapX) * zoom + width / 2);
			int drawY = (int)(-(y - mapY) * zoom + height / 2);
			
			// An off-window point skips its dot, but its name below is still drawn.
			if ( drawX >= 0 && drawX <= width && drawY >= 0 && drawY <= height ) 
			{
				//Step one: the dot
				formGraphics.FillEllipse( brush, new Rectangle( drawX - v, drawY - v, v * 2 + 1, v * 2 + 1 ) );
			}
			
			//Step two: the label
			if ( name != "" ) 
			{
				formGraphics.DrawString( name, new System.Drawing.Font( "Verdana", 6 ), brush, new RectangleF( drawX + v, drawY + v, 100, 20 ) );
			}
			
		}
	}
}
