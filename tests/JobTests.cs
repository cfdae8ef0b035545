/*
 * Drives a started map window the way a user would, through menu clicks, raised mouse, key and
 * paint events and answered modal dialogs. Each job is checked by sampling pixels of an off-screen
 * paint or by reading the settings file that File > Exit writes. Every test starts the window with
 * Start, which sizes it to 640x480 so pixel positions follow the view formula in Layout, and ends
 * with Exit. Vector maps start unchecked, so their pixels only show once a map item is clicked,
 * while the Relief background starts checked and covers the middle of the view.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Exemplar.Tests {
	/// <summary>
	/// One test a job of ../shared/JOBS.md, through the menus, the window's events and its settings file
	/// </summary>
	public class JobTests : Layout {
		/// <summary>
		/// The colour the coast layer's line is expected in once its map is checked; Near accepts
		/// any colour within a summed RGB difference of 90.
		/// </summary>
		static Color Ocean = Color.FromArgb(128, 128, 255);

		[Fact]
		public void StartShowsTheWindowWithItsIconAndMenus() {
			MapApplication app = Start();
			Assert.Equal("Exemplar Map", app.Text);
			Assert.NotNull(app.Icon);
			Assert.Equal(new string[] {"&File", "F&ind", "&Maps", "&Options", "&About"}, Texts(app.Menu));
			Exit(app);
		}

		[Fact]
		public void BackgroundImagesAreListedShownAndToggled() {
			MapApplication app = Start();
			MenuItem images = Item(app, "Maps", "Background Maps");
			// The image with a bounds file is listed by its name= entry and the one without as
			// Unnamed; only the first starts checked.
			Assert.Equal(new string[] {"Relief", "Unnamed"}, Texts(images));
			Assert.True(images.MenuItems[0].Checked);
			Assert.False(images.MenuItems[1].Checked);
			Bitmap drawn = Draw(app, 640, 480);
			// Relief spans lon -6..-2 and lat 56..52, which maps to x 220..420 and y 140..340, so
			// 300,200 falls inside it and 100,100 outside; the world image is still unchecked, so
			// 100,100 is not blue.
			Assert.True(Near(drawn, 300, 200, Color.Red));
			Assert.False(Near(drawn, 100, 100, Color.Blue));

			// the image without bounds covers the whole world
			images.MenuItems[0].PerformClick();
			// Each click toggles its own item: Relief goes off and the world image on, so both
			// points now show blue.
			images.MenuItems[1].PerformClick();
			drawn = Draw(app, 640, 480);
			Assert.True(Near(drawn, 300, 200, Color.Blue));
			Assert.True(Near(drawn, 100, 100, Color.Blue));
			Assert.False(images.MenuItems[0].Checked);
			Exit(app);
		}

		[Fact]
		public void CheckedVectorMapDrawsItsLayers() {
			MapApplication app = Start();
			MenuItem maps = Item(app, "Maps", "Vector Maps");
			// Vector Maps holds the Layers submenu, a separator and one item for each folder under
			// data/vector.
			Assert.Equal(new string[] {"&Layers", "-", "coast", "north-towns"}, Texts(maps));
			// Before any map is checked, the coast line at lon -9, x = (-9+4)*50+320 = 70, is not
			// drawn.
			Assert.False(Near(Draw(app, 640, 480), 70, 240, Ocean));
			Item(app, "Maps", "Vector Maps", "coast").PerformClick();
			Item(app, "Maps", "Vector Maps", "north-towns").PerformClick();
			Assert.True(Item(app, "Maps", "Vector Maps", "coast").Checked);
			Bitmap drawn = Draw(app, 640, 480);
			Assert.True(Near(drawn, 70, 240, Ocean));
			// The north-towns point at 2,57 lands at ((2+4)*50+320, 240-(57-54)*50) = 620,90.
			Assert.True(Near(drawn, 620, 90, Color.Yellow));
			Exit(app);
		}

		[Fact]
		public void LayersMenuHidesAndShowsLayers() {
			MapApplication app = Start();
			Item(app, "Maps", "Vector Maps", "coast").PerformClick();
			Item(app, "Maps", "Vector Maps", "north-towns").PerformClick();
			MenuItem layers = Item(app, "Maps", "Vector Maps", "Layers");
			// With both maps checked, the Layers submenu lists their layers by long name alongside
			// its other entries, five items in all.
			Assert.Equal(5, layers.MenuItems.Count);
			Assert.Contains("Political Ocean (network)", Texts(layers));
			Assert.Contains("Populated Places (points)", Texts(layers));

			// Clicking one layer's entry hides that layer alone: the ocean line goes while the
			// towns' point stays.
			Item(app, "Maps", "Vector Maps", "Layers", "Political Ocean (network)").PerformClick();
			Assert.False(Item(app, "Maps", "Vector Maps", "Layers", "Political Ocean (network)").Checked);
			Bitmap drawn = Draw(app, 640, 480);
			Assert.False(Near(drawn, 70, 240, Ocean));
			Assert.True(Near(drawn, 620, 90, Color.Yellow));

			// None unchecks and hides every layer; All below checks and shows them again.
			Item(app, "Maps", "Vector Maps", "Layers", "None").PerformClick();
			Assert.False(Item(app, "Maps", "Vector Maps", "Layers", "Populated Places (points)").Checked);
			Assert.False(Near(Draw(app, 640, 480), 620, 90, Color.Yellow));

			Item(app, "Maps", "Vector Maps", "Layers", "All").PerformClick();
			Assert.True(Item(app, "Maps", "Vector Maps", "Layers", "Political Ocean (network)").Checked);
			drawn = Draw(app, 640, 480);
			Assert.True(Near(drawn, 70, 240, Ocean));
			Assert.True(Near(drawn, 620, 90, Color.Yellow));
			Exit(app);
		}

		[Fact]
		public void OverlayDrawsSizedColouredDotsAndKey() {
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			MapApplication app = Start();
			Assert.Contains("Bad overlay value on line :3", output.ToString());
			Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").PerformClick();
			Assert.True(Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").Checked);
			Bitmap drawn = Draw(app, 640, 480);
			// Upper Mill, the first category
			Assert.True(Near(drawn, 570, 440, Color.White));
			// Big Pit, the third, its size at most 10
			Assert.True(Near(drawn, 528, 450, Color.Pink));
			// Big Pit at 0,49.8 is centred at 520,450; its dot reaches 528 but not 535..537, so
			// its radius stays under about 15 pixels.
			Assert.False(Near(drawn, 536, 450, Color.Pink));
			// the key's box
			Assert.True(Near(drawn, 150, 52, Color.Gray));
			Exit(app);
		}

		[Fact]
		public void ClickRecentresKeysAndWheelZoomAndResizeRedraws() {
			MapApplication app = Start();
			// A left click recentres on the clicked point: 420,190 gives lon -4+(420-320)/50 = -2
			// and lat 54+(240-190)/50 = 55, the location asserted below.
			Raise(app, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 420, 190, 0));
			// The net effect of these keys and wheel turns is checked only through the zoom:25
			// line of the settings.
			Raise(app, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
			Raise(app, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
			Raise(app, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
			Raise(app, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			Raise(app, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			// Relief starts checked, so this click turns it off, leaving the centre pixel to the
			// crosshairs.
			Item(app, "Maps", "Background Maps", "Relief").PerformClick();
			// After the resize the crosshairs follow the new centre 400,300 and are no longer at
			// the old 320,240.
			app.ClientSize = new Size(800, 600);
			Bitmap drawn = Draw(app, 800, 600);
			Assert.True(Near(drawn, 400, 300, Color.White));
			Assert.False(Near(drawn, 320, 240, Color.White));
			string settings = Exit(app);
			Assert.Contains("  zoom:25;", settings);
			Assert.Contains("  location:-2,55;", settings);
		}

		[Fact]
		public void OptionsToggleWithCheckMarks() {
			MapApplication app = Start();
			// Location data starts off and crosshairs on, so one click on each flips both.
			Item(app, "Options", "Show Location Data").PerformClick();
			Item(app, "Options", "Show Crosshairs").PerformClick();
			Assert.True(Item(app, "Options", "Show Location Data").Checked);
			Assert.False(Item(app, "Options", "Show Crosshairs").Checked);
			Item(app, "Maps", "Background Maps", "Relief").PerformClick();
			// With Relief off, no white at the centre shows the crosshairs are hidden.
			Assert.False(Near(Draw(app, 640, 480), 320, 240, Color.White));
			string settings = Exit(app);
			Assert.Contains("  crosshairs:False;", settings);
			Assert.Contains("  locationData:True;", settings);
		}

		[Fact]
		public void SettingsWrittenAtExitAreRestoredAtStart() {
			MapApplication app = Start();
			// The view and options are changed here so the written blocks differ from the
			// defaults, and the restart below must bring them all back.
			Raise(app, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
			Raise(app, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 370, 240, 0));
			Item(app, "Options", "Show Crosshairs").PerformClick();
			Item(app, "Options", "Show Location Data").PerformClick();
			Item(app, "Maps", "Vector Maps", "north-towns").PerformClick();
			Item(app, "Maps", "Vector Maps", "Layers", "Populated Places (points)").PerformClick();
			string settings = Exit(app);
			// Each settings block is a name line, an opening brace, two-space indented key:value;
			// entries and a closing brace, with CRLF line ends.
			Assert.Contains("map-north-towns\r\n{\r\n  visible:True;", settings);
			Assert.Contains("  longName:Populated Places (points);\r\n  visible:False;", settings);

			app = Start();
			Assert.True(Item(app, "Maps", "Vector Maps", "north-towns").Checked);
			Assert.False(Item(app, "Maps", "Vector Maps", "Layers", "Populated Places (points)").Checked);
			Assert.False(Item(app, "Options", "Show Crosshairs").Checked);
			Assert.True(Item(app, "Options", "Show Location Data").Checked);
			// Exiting untouched after the restart must write the same text, so every setting read
			// at start is written back unchanged.
			Assert.Equal(settings, Exit(app));
		}

		[Fact]
		public void SaveConfigAsWritesTheChosenFileAndCancelWritesNothing() {
			// The chosen file sits in the layout's root, not ../config, so it cannot be confused
			// with what Exit writes.
			string chosen = Path.Combine(root, "mine.fem");
			MapApplication app = Start();
			Item(app, "Maps", "Vector Maps", "coast").PerformClick();
			Answer(Item(app, "File", "Save Config As.."), delegate(Form dialog) {
				// The save dialog's focused control takes the path before Save is pressed.
				dialog.ActiveControl.Text = chosen;
				Press(dialog, "Save");
			});
			string saved = File.ReadAllText(chosen);
			// Save As writes the same blocks as Exit, opening with the camera block at the
			// starting zoom of 50.
			Assert.StartsWith("camera-this\r\n{\r\n  zoom:50;", saved);
			Assert.Contains("map-coast\r\n{\r\n  visible:True;", saved);
			Assert.Contains("layer-ponet.e00\r\n{\r\n  longName:Political Ocean (network);", saved);

			File.Delete(chosen);
			Answer(Item(app, "File", "Save Config As.."), delegate(Form dialog) {
				dialog.ActiveControl.Text = chosen;
				Press(dialog, "Cancel");
			});
			// Cancel leaves no file even though a path was typed.
			Assert.False(File.Exists(chosen));
			// Exit writes the same text Save As did, as nothing changed in between.
			Assert.Equal(saved, Exit(app));
		}

		/// <summary>
		/// Opens Find.., types the text into the prompt's first control and confirms with OK; the
		/// search result is read back only through the location Exit writes.
		/// </summary>
		static void Find(MapApplication app, string text) {
			Answer(Item(app, "Find", "Find.."), delegate(Form prompt) {
				prompt.Controls[0].Text = text;
				Press(prompt, "OK");
			});
		}

		[Fact]
		public void FindAndFindNextStepThroughMatchingPlaces() {
			MapApplication app = Start();
			Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").PerformClick();
			Item(app, "Maps", "Vector Maps", "north-towns").PerformClick();
			// maps before overlays, ignoring case
			Find(app, "p");
			// Port Ness at 1,57 on map north-towns, and the sites Upper Mill and Big Pit, all
			// contain p, and the view lands on Port Ness.
			Assert.Contains("  location:1,57;", Exit(app));

			app = Start();
			Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").PerformClick();
			Find(app, "MILL");
			// Find lands on Upper Mill at 1,50; the first Find Next moves to Lower Mill at 2,49.4,
			// and the second wraps back to Upper Mill.
			Item(app, "Find", "Find Next..").PerformClick();
			Item(app, "Find", "Find Next..").PerformClick();
			Assert.Contains("  location:1,50;", Exit(app));

			app = Start();
			Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").PerformClick();
			Find(app, "mill");
			Item(app, "Find", "Find Next..").PerformClick();
			// One Find Next after the first match stops on Lower Mill.
			Assert.Contains("  location:2,49.4;", Exit(app));
		}

		[Fact]
		public void FindWithNoMatchOrCancelKeepsTheView() {
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			MapApplication app = Start();
			Item(app, "Maps", "Overlay Maps", "../data/overlay/sites.csv").PerformClick();
			Find(app, "nowhere");
			// No match logs a warning; the empty search, the cancelled prompt and the Find Next
			// that follow leave the view at the default -4,54.
			Assert.Contains("WARNING : Nothing found for [nowhere]", output.ToString());
			Find(app, "");
			Answer(Item(app, "Find", "Find.."), delegate(Form prompt) {
				prompt.Controls[0].Text = "mill";
				Press(prompt, "Cancel");
			});
			Item(app, "Find", "Find Next..").PerformClick();
			Assert.Contains("  location:-4,54;", Exit(app));
		}

		[Fact]
		public void AboutShowsTheProgramsName() {
			MapApplication app = Start();
			string shown = null;
			Answer(Item(app, "About", "About"), delegate(Form box) {
				// The text the message box shows is read by reflection from its non-public
				// instance field msgbox_text before OK closes the box.
				shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				Press(box, "OK");
			});
			Assert.Equal("Galtetia Exemplar Map", shown);
			Exit(app);
		}
	}
}
