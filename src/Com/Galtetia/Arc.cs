/*
 * Holds a polyline of Location points along with coverage, node and polygon ids, and draws it on a
 * Windows Forms paint surface by projecting each point around a map centre at a zoom factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.Galtetia {

internal class Arc : System.Collections.ArrayList {
	public int coverageNum;
	public int coverageId;
	public int fromNode;
	public int toNode;
	public int leftPolygon;
	public int rightPolygon;
	public int numberOfCoordinates;

	public void paint(Object sender, PaintEventArgs e, int width,
		int height, double mapX, double mapY, double zoom, Color color,
		int penWidth) {
		Graphics g = e.Graphics;
		Pen pen = new Pen(color);
		pen.Width = penWidth;
		bool first = true;
		bool wasVisible = false;
		int lastX = 0, lastY = 0;
		int halfWidth = width / 2;
		int halfHeight = height / 2;
		foreach (Location lcn in this) {
			int x = (int) ((lcn.x - mapX) * zoom + halfWidth);
			int y = (int) (-(lcn.y - mapY) * zoom + halfHeight);
			bool isVisible = (x >= 0  &&  x <= width  &&  y >= 0  &&  y <= height);
			// A segment is drawn when either endpoint lies inside the view, so segments crossing
			// the edge still show.
			if (isVisible  ||  wasVisible) {
				if (!first) g.DrawLine(pen, lastX, lastY, x, y);
			}
			wasVisible = isVisible;
			lastX = x;
			lastY = y;
			first = false;
		}
	}
}
}
