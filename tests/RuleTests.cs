/*
 * Checks the readers and settings rules beneath the jobs directly. Layers are painted straight
 * into a bitmap, overlays are built from small CSV files written on the spot, and settings files
 * are placed in ../config before Start. What the window then shows and writes back is compared
 * with what was written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Com.Galtetia;
using Xunit;

namespace Exemplar.Tests {
	/// <summary>
	/// The rules the jobs rest on: the E00 sections, the CSV columns and the settings file's blocks
	/// </summary>
	public class RuleTests : Layout {
		/// <summary>
		/// Paints with no sender, an empty clip rectangle and the 640x480 view around -4,54 at zoom
		/// 50, so the layout's pixel formula holds.
		/// </summary>
		static Bitmap Paint(Layer layer) {
			Bitmap bitmap = new Bitmap(640, 480);
			layer.paint(null, new PaintEventArgs(Graphics.FromImage(bitmap), Rectangle.Empty), 640, 480, -4, 54, 50, 2);
			return bitmap;
		}

		[Fact]
		public void E00ArcLinesOfOneAndTwoPairsLabPointsAndTx7Texts() {
			Bitmap arcs = Paint(new Layer(Path.Combine(root, "data/vector/coast"), "ponet.e00", Color.Green));
			// a line of two pairs, then a line of one
			Assert.True(Near(arcs, 70, 240, Color.Green));
			// 95,390 is halfway from the first line's end at 70,390 to the lone pair's point -8,51
			// at 120,390.
			Assert.True(Near(arcs, 95, 390, Color.Green));

			Layer towns = new Layer(Path.Combine(root, "data/vector/north-towns"), "pppoint.e00", Color.Green);
			Bitmap drawn = Paint(towns);
			// The label point 2,57 is drawn at 620,90.
			Assert.True(Near(drawn, 620, 90, Color.Green));
			Com.Galtetia.Label label = (Com.Galtetia.Label)Assert.Single(towns.LabelList);
			Assert.Equal("Port Ness", label.text);
			// the text in the layer's colour
			bool green = false, white = false;
			// The text anchored at 1,57, which is 570,90, is sought along y 95 from x 572 to 599
			// and must show green and never white.
			for(int x = 572; x < 600; x++) {
				green |= Near(drawn, x, 95, Color.Green);
				white |= Near(drawn, x, 95, Color.White);
			}
			Assert.True(green && !white);
			Assert.Equal(1, ((Location)label.textLineVertices[0]).x);
			Assert.Equal(57, ((Location)label.textLineVertices[0]).y);
		}

		[Fact]
		public void CsvPlainHeaderNamesAndBadNumbers() {
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Overlay overlay = new Overlay(Write("plain.csv", "name-Id,lat,lon,kind-Cat", "Here,50,1,a", "There,x,2,b"));
			Location here = (Location)overlay.LocationList[0];
			Location there = (Location)overlay.LocationList[1];
			Assert.Equal(new object[] {"Here", 1.0, 50.0}, new object[] {here.name, here.x, here.y});
			Assert.Equal(new object[] {"There", 2.0, -9999.0}, new object[] {there.name, there.x, there.y});
			Assert.Contains("WARNING : Bad overlay latitude on line :3", output.ToString());

			// Full latitude and longitude headers work too: the row 51,3 gives x 3 and y 51.
			here = (Location)new Overlay(Write("long.csv", "latitude,longitude", "51,3")).LocationList[0];
			Assert.Equal(new double[] {3, 51}, new double[] {here.x, here.y});

			// empty fields, three commas in a row, leading or quoted, keep the columns in place
			overlay = new Overlay(Write("gaps.csv", "name-Id,note,ref,lat,lon", "Echo,,,51.5,3.5", ",x,y,52,4", "Golf,\"\",z,53,5"));
			// Every row in gaps.csv has lon = lat - 48, so any column shift fails this check.
			foreach(Location gap in overlay.LocationList) {
				Assert.Equal(gap.y - 48, gap.x);
			}
		}

		/// <summary>
		/// Writes the settings file the next Start reads; the constructor has already removed any
		/// earlier one.
		/// </summary>
		static void Settings(string text) {
			Directory.CreateDirectory("../config");
			File.WriteAllText("../config/config.fem", text);
		}

		[Fact]
		public void LayerBlockSetsLongNameColourAndPenWidth() {
			string layer = "layer-ponet.e00\r\n{\r\n  longName:Coastline;\r\n  visible:True;\r\n  color:Color [A=255, R=255, G=0, B=0];\r\n  penWidth:6;\r\n}\r\n";
			Settings("map-coast\r\n{\r\n  visible:True;\r\n}\r\n\r\n" + layer);
			MapApplication app = Start();
			Assert.True(Item(app, "Maps", "Vector Maps", "Layers", "Coastline").Checked);
			// Relief is switched off so that only the line can show red.
			Item(app, "Maps", "Background Maps", "Relief").PerformClick();
			Bitmap drawn = Draw(app, 640, 480);
			// The coast line at x 70, drawn with pen width 6, covers 73 but not 76..78.
			Assert.True(Near(drawn, 73, 240, Color.Red));
			Assert.False(Near(drawn, 77, 240, Color.Red));
			// The layer block is written back with the same text and order.
			Assert.Contains(layer, Exit(app));
		}

		[Fact]
		public void MalformedCameraLocationIsLoggedAndTheDefaultKept() {
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Settings("camera-this\r\n{\r\n  zoom:20;\r\n  location:nowhere;\r\n}\r\n");
			MapApplication app = Start();
			// The bad location is logged and replaced by the default -4,54, while the valid zoom
			// of 20 is kept.
			Assert.Contains("WARNING : Config File malformed camera location [nowhere].  Using default.", output.ToString());
			string settings = Exit(app);
			Assert.Contains("  zoom:20;", settings);
			Assert.Contains("  location:-4,54;", settings);
		}
	}
}
