/*
 * Holds one map annotation's text, style codes and vertex lists, and paints the text at the screen
 * position of its first text-line vertex, using the caller's view centre, zoom and view size.
 */
namespace Com.Galtetia {
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Tyoe Annotation, holds a font, label text, etc.
	/// </summary>
	class Label {
		public string text;
		public int numTextLineVertices;
		public int numArrowVertices;
		public int userId;
		public int level;
		public int font;
		public int chars;
		public int textJustification;
		public System.Collections.ArrayList textLineVertices;
		public System.Collections.ArrayList arrowVertices;
		public Label() {
			textLineVertices = new System.Collections.ArrayList();
			arrowVertices = new System.Collections.ArrayList();
		}

		/// <summary>
		/// textJustification indexes this array, so toString throws unless it is between 0 and 8.
		/// </summary>
		public static string[] textJustifyString = {"BottomLeft","BottomMiddle","BottomRight","MiddleLeft","MiddleMiddle","MiddleRight","TopLeft","TopMiddle","TopRight"};
		public string toString() {
			return "Text=["+text+"] UserID=["+userId+"] Level=["+level+"] NumTextLineVertices=["+numTextLineVertices+"] numArrowVertices=["+numArrowVertices+"] Font=["+font+"] Chars=["+chars+"] textJustification="+textJustifyString[textJustification];

		}

		// draws the annotation text at its specified location
		public void paint(object sender, PaintEventArgs e,int width, int height, double mapX, double mapY, double zoom, System.Drawing.Color color) {
			Graphics graphics = e.Graphics;
			SolidBrush brush = new SolidBrush(color); 
			// World-to-screen: (x-mapX)*zoom+width/2, e.g. x=-3, mapX=-4, zoom=50, width=640 gives
			// 370; needs at least one Location in textLineVertices.
			int x = (int)((((Location)textLineVertices[0]).x-mapX)*zoom+width/2);
			// Y is negated because screen y grows downward while map y grows upward.
			int y = (int)((-(((Location)textLineVertices[0]).y-mapY)*zoom+height/2));
			// Text is clipped to a 100x20 pixel box whose top-left corner is the vertex.
			graphics.DrawString(text,new System.Drawing.Font("Verdana",6), brush,new RectangleF(x,y,100,20));
		}
	}
}
