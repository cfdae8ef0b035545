/*
 * Builds, once per process, a temporary folder tree under the system temp path holding a blank
 * icon, two solid-colour background images, two small E00 vector files and an overlay CSV. The
 * tests get helpers that start the window, click menus by their visible text, raise protected
 * event methods, paint off-screen and answer modal dialogs. Each test's constructor sets the
 * working folder to bin, so the program's ../ paths resolve inside the tree, and deletes
 * ../config, so every start reads no settings. Exit reads back the settings file the program
 * writes there.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// the working folder is one for the whole process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Exemplar.Tests {
	/// <summary>
	/// A temporary layout of the program's folders (bin, images, data, config)
	/// with a small data set, and the ways a user drives the program.
	/// At zoom 50 around -4,54 on 640x480, lon/lat x,y is drawn at
	/// ((x+4)*50+320, 240-(y-54)*50).
	/// </summary>
	public class Layout {
		/// <summary>
		/// A fresh GUID keeps each run's tree apart from any earlier run's.
		/// </summary>
		public static string root = Path.Combine(Path.GetTempPath(), "exemplar-" + Guid.NewGuid());

		static Layout() {
			Directory.CreateDirectory(Path.Combine(root, "bin"));
			Directory.CreateDirectory(Path.Combine(root, "images"));
			using(FileStream icon = File.Create(Path.Combine(root, "images/galtetia.ico"))) {
				// The icon is a blank 16x16 bitmap converted through a handle and saved in icon
				// format.
				Icon.FromHandle(new Bitmap(16, 16).GetHicon()).Save(icon);
			}
			// Relief gets a bounds file spanning lat 56..52 and lon -6..-2; the world image gets
			// none.
			Image("a_relief", Color.Red, "name=Relief\nlat1=56.0\nlon1=-6.0\nlat2=52.0\nlon2=-2.0\n");
			Image("b_world", Color.Blue, null);
			// In the ARC record the last integer, 3, is its vertex count: two coordinate pairs on
			// one line and the third alone on the next, before the End line.
			Write("data/vector/coast/ponet.e00", "EXP  0 /TEST/PONET.E00", "ARC  2", Ints(1, 1, 1, 2, 0, 0, 3),
				Reals(-9, 57, -9, 51), Reals(-8, 51), End, "EOS");
			// The LAB record places a point at 2,57, followed by its bounding-box line; the TX7
			// section carries the text Port Ness anchored at 1,57.
			Write("data/vector/north-towns/pppoint.e00", "EXP  0 /TEST/PPPOINT.E00", "LAB  2", Ints(1, 0) + Reals(2, 57),
				Reals(2, 57, 2, 57), Ints(-1, 0) + Reals(2, 57), "TX7  2", "ANNO.TEXT", Ints(1, 1, 1, 0, 1, 0, 9, 0),
				Ints(0, 0, 0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0),
				Reals(0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0), Reals(0, 0, 0, 0, 0),
				Reals(1, 57), "Port Ness", End, "JABBERWOCKY", "EOS");
			// The header names carry the -Id, -Lat, -Lon, -Cat and -Val suffixes; Odd Well has a
			// non-numeric value and Big Pit the large value 25.
			Write("data/overlay/sites.csv", "\"Site-Id\",\"Site-Lat\",\"Site-Lon\",\"Site-Cat\",\"Site-Val\"",
				"Upper Mill,50,1,Mill,4", "Odd Well,49.6,-1,Well,x", "Big Pit,49.8,0,Pit,25", "Lower Mill,49.4,2,Mill,3");
		}

		/// <summary>
		/// The line of -1 and six zeros that closes an E00 section's records.
		/// </summary>
		public const string End = "        -1         0         0         0         0         0         0";

		/// <summary>
		/// Right-aligns each integer in a field of 10; for example Ints(1, 0) is nine spaces, 1,
		/// nine spaces, 0.
		/// </summary>
		public static string Ints(params int[] values) {
			string line = "";
			foreach(int i in values) {
				line += i.ToString().PadLeft(10);
			}
			return line;
		}

		/// <summary>
		/// Formats each value in invariant scientific notation right-aligned to 14 characters, so
		/// 57 becomes a space and 5.7000000E+01 even under the comma culture.
		/// </summary>
		public static string Reals(params double[] values) {
			string line = "";
			foreach(double d in values) {
				line += d.ToString("0.0000000E+00", CultureInfo.InvariantCulture).PadLeft(14);
			}
			return line;
		}

		/// <summary>
		/// Joins the lines with CRLF, ends with one more, creates the folders needed under root and
		/// returns the full path for callers that pass it on.
		/// </summary>
		public static string Write(string name, params string[] lines) {
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
			return path;
		}

		/// <summary>
		/// Saves a 20x20 image of one colour as JPEG, plus a bounds text file of the same name only
		/// when bounds is given.
		/// </summary>
		static void Image(string name, Color color, string bounds) {
			Bitmap image = new Bitmap(20, 20);
			Graphics.FromImage(image).Clear(color);
			Directory.CreateDirectory(Path.Combine(root, "data/image"));
			image.Save(Path.Combine(root, "data/image/" + name + ".jpg"), ImageFormat.Jpeg);
			if(bounds != null) {
				Write("data/image/" + name + ".txt", bounds);
			}
		}

		// each test starts with no settings file, under a locale whose decimal separator is a comma
		public Layout() {
			System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			// Set before every test, since the working folder belongs to the whole process.
			Directory.SetCurrentDirectory(Path.Combine(root, "bin"));
			if(Directory.Exists("../config")) {
				Directory.Delete("../config", true);
			}
		}

		/// <summary>
		/// Sizes the client area to 640x480, the view the pixel formula above assumes.
		/// </summary>
		public static MapApplication Start() {
			MapApplication app = new MapApplication();
			app.ClientSize = new Size(640, 480);
			return app;
		}

		// File > Exit, then what it wrote
		public static string Exit(MapApplication app) {
			Item(app, "File", "Exit").PerformClick();
			// The path is relative to bin, the working folder the constructor sets.
			return File.ReadAllText("../config/config.fem");
		}

		/// <summary>
		/// Walks down the menus by text with &amp; markers removed; if two items match, the last
		/// one wins, and a final text that matches nothing returns null.
		/// </summary>
		public static MenuItem Item(MapApplication app, params string[] path) {
			Menu menu = app.Menu;
			foreach(string text in path) {
				MenuItem found = null;
				foreach(MenuItem item in menu.MenuItems) {
					if(item.Text.Replace("&", "") == text) {
						found = item;
					}
				}
				menu = found;
			}
			return (MenuItem)menu;
		}

		/// <summary>
		/// Keeps the &amp; markers, unlike Item, so tests compare menu texts as written.
		/// </summary>
		public static string[] Texts(Menu menu) {
			string[] texts = new string[menu.MenuItems.Count];
			for(int i = 0; i < texts.Length; i++) {
				texts[i] = menu.MenuItems[i].Text;
			}
			return texts;
		}

		// raises a protected On... event method, as the window system does
		public static void Raise(Control control, string method, EventArgs e) {
			// The method is looked up on the runtime type, so the window class's own override is
			// the one that runs.
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] {e});
		}

		public static Bitmap Draw(MapApplication app, int width, int height) {
			// Painting into a bitmap lets tests sample pixels without showing the window.
			Bitmap bitmap = new Bitmap(width, height);
			Raise(app, "OnPaint", new PaintEventArgs(Graphics.FromImage(bitmap), new Rectangle(0, 0, width, height)));
			return bitmap;
		}

		// whether a pixel around x,y has about the colour c
		public static bool Near(Bitmap bitmap, int x, int y, Color c) {
			// Checks the 3x3 block around x,y, so the point must lie at least one pixel inside the
			// bitmap; a pixel matches with alpha over 150 and summed RGB distance under 90, so
			// 128,128,255 against Blue 0,0,255 differs by 256 and fails.
			for(int i = x - 1; i <= x + 1; i++) {
				for(int j = y - 1; j <= y + 1; j++) {
					Color p = bitmap.GetPixel(i, j);
					if(p.A > 150 && Math.Abs(p.R - c.R) + Math.Abs(p.G - c.G) + Math.Abs(p.B - c.B) < 90) {
						return true;
					}
				}
			}
			return false;
		}

		// clicks the item and answers the modal dialog that it shows
		public static void Answer(MenuItem item, Action<Form> answer) {
			// A Windows Forms timer ticks on this thread through the dialog's own message loop
			// while PerformClick below blocks; every 100 ms it looks for a modal form, stops
			// itself and hands that form to answer.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				foreach(Form form in Application.OpenForms) {
					if(form.Modal) {
						timer.Stop();
						answer(form);
						return;
					}
				}
			};
			timer.Start();
			item.PerformClick();
			// If no modal dialog ever opened, the timer is simply disposed once the click returns.
			timer.Dispose();
		}

		public static void Press(Form form, string button) {
			foreach(Control control in form.Controls) {
				// Clicks every button whose text equals the given text exactly, including any &
				// marker.
				if(control is Button && control.Text == button) {
					((Button)control).PerformClick();
				}
			}
		}
	}
}
