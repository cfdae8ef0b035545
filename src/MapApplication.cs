namespace Exemplar {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;
	using Com.Galtetia;

	/// <summary>
	/// A class to show vector map data
	/// </summary>
	public class MapApplication : System.Windows.Forms.Form {
		private System.ComponentModel.Container components;
		private Log log;
		private MainMenu mainMenu;
		private MenuItem layersMenu;
		private Icon icon;
		private ArrayList mapList;
		private ArrayList overlayList;
			
		private LayerInfo layerInfo;
		private SaveFileDialog fd;
		private Location location;
		private ArrayList imageList;

		// width and height
		// are the view size
		private int width=640;
		private int height=480;

		// directories
		private string imageBasedir = "../data/image/"; 
		private string dataBasedir = "../data/vector/";
		private string overlayBasedir = "../data/overlay/";
		private string configBasedir = "../config/";
			
		// zoom is the camera zoom
		// = pixels / distance unit
		private double zoom=50;
			
		private MenuItem locationDataMenuItem;
		private bool locationDataVisible = false;
		private bool crosshairsVisible = true;
		private int crosshairsSize = 5;
		private MenuItem crosshairsMenuItem;

		// the text asked for by Find and the index of the last place found
		private string findText;
		private int findIndex = -1;

		public MapApplication() {
			log = new Log(Log.NOTICE);
			log.notice("Application started");

			Splash splash = new Splash("Exemplar Map");
			splash.Show();

			// location is the camera location
			// = the point around which the map is built
			location = new Location(-4,54);

			// Must exist before GetMapList, because every Map is constructed with it.
			layerInfo = new LayerInfo();

			InitializeComponent();
				
			splash.Status = "Getting image list";
			// Lets the splash paint its status text before the slow loading steps begin.
			Application.DoEvents();
			GetImageList();

			splash.Status = "Getting map list";
			GetMapList();
				
			splash.Status = "Getting overlay list";
			GetOverlayList();

			splash.Status = "Adding menus";
			// Builds items from imageList, mapList and overlayList, so those must be filled first.
			AddMenus();
		
			// Do this AFTER AddMenus as the CONFIG acts on the Menu items
			splash.Status = "Reading config";
			// The CrosshairsVisible and LocationDataVisible setters write to the menu items'
			// Checked state, so those items must exist before this runs.
			ReadConfig(); // reads config.fem

			splash.Dispose();	// don't need it anymore
		}

		protected override void Dispose( bool disposing ) {
			// This runs on every dispose, so closing the window and choosing Exit both save the
			// current state to config.fem.
			WriteConfig(configBasedir+"config.fem");	// write config.fem
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// reads all of the configuration information
		/// from the config/config.fem file
		/// </summary>
		private void ReadConfig() {
			log.debug("Loading Config");
			if(File.Exists(configBasedir+"config.fem")) {
				StreamReader sr = File.OpenText(configBasedir+"config.fem");
				log.debug("File opened successfully.  Reading...");

				// block start regexp
				Regex retBlockStart = new Regex(@"^(.+?)-(.+)$");

				// attribute regexp
				Regex retParse = new Regex(@"^  (.+):(.+);$");

				// initialising contextual variables
				string inputLine = sr.ReadLine();
				string inputBlockType = "";
				string inputBlockName = "";
					
				while(inputLine!=null) {
					log.debug("Config line:"+inputLine);

					// check for a block start/end
					Match mBlockStart=retBlockStart.Match(inputLine);

					// check for odinary attribute
					Match mParse=retParse.Match(inputLine);

					// we got a regular attribute
					if(mParse.Success) {
						string inputAttribute = ""+mParse.Groups[1];
						string inputValue = ""+mParse.Groups[2];

						// Some kind of map attribute
						// WE ARE IN => map-[mapName] * 
						if(inputBlockType == "map") {
							log.debug("Setting Map:"+inputBlockName+"'s "+inputAttribute+" to "+inputValue);

							if(inputAttribute.ToLower()=="visible" &&
								inputValue.ToLower()=="true") {
								log.debug("Enabling map: "+inputBlockName);
								// ToggleMap flips the map's visibility rather than setting it, so
								// only a "true" value calls it. A "false" value leaves the map as
								// it is.
								ToggleMap(inputBlockName);
							}
						}
							
						// some kind of LAYER attribute
						else if(inputBlockType.ToLower() == "layer") {
							log.debug("Setting Layer:"+inputBlockName+"'s "+inputAttribute+" to "+inputValue);

							if(inputAttribute.ToLower()=="longname") {
								log.debug("Setting "+inputBlockName+"'s Long Name to "+inputValue);
								layerInfo.layerHash[inputBlockName] = inputValue;
								UpdateLayerMenu();
							}
							else if(inputAttribute.ToLower()=="visible") {
								log.debug("Setting "+inputBlockName+"'s Visibility to "+inputValue);
								layerInfo.LayerIsVisible(inputBlockName);	// ensures the hashes are properly set up
								if(inputValue.ToLower()=="true") {
									layerInfo.layerVisibility[inputBlockName]=true;
								}
								else {
									layerInfo.layerVisibility[inputBlockName]=false;
								}
							}
							else if(inputAttribute.ToLower()=="color") {
								log.debug("Setting "+inputBlockName+"'s Color to "+inputValue);
								// A component above 255 still matches \d+, and Color.FromArgb then
								// throws. Nothing in ReadConfig catches that.
								Match mColor = new Regex(@"A=(\d+), R=(\d+), G=(\d+), B=(\d+)").Match(inputValue);
								if(mColor.Success) {
									Color color = Color.FromArgb(Int32.Parse(""+mColor.Groups[1]),Int32.Parse(""+mColor.Groups[2]),Int32.Parse(""+mColor.Groups[3]),Int32.Parse(""+mColor.Groups[4]));
									layerInfo.colorHash[inputBlockName] = color;
									// the shown maps' layers are loaded already
									foreach(Map map in mapList) {
										if(map.LayerList != null) {
											foreach(Layer layer in map.LayerList) {
												if(layer.Name == inputBlockName) {
													layer.Color = color;
												}
											}
										}
									}
								}
							}
							else if(inputAttribute.ToLower()=="penwidth") {
								log.debug("Setting "+inputBlockName+"'s Penwidth to "+inputValue);
												
								// A pen width that is not an integer is ignored, and the layer
								// keeps its previous width.
								try {
									if(!layerInfo.penWidthHash.ContainsKey(inputBlockName)) {
										layerInfo.penWidthHash.Add(inputBlockName,Int32.Parse(inputValue));
									}
									else {
										layerInfo.penWidthHash[inputBlockName] = Int32.Parse(inputValue);
									}
								}
								catch {
									// do nothing
								}
							}
						}
						// some kind of CAMERA attribute
						else if(inputBlockType.ToLower() == "camera") {
							log.debug("Setting Camera:"+inputBlockName+"'s "+inputAttribute+" to "+inputValue);

							if(inputAttribute.ToLower()=="zoom") {
								// The zoom value is written and parsed with the current culture,
								// unlike location. Text that cannot be parsed throws out of
								// ReadConfig.
								log.debug("setting Zoom to "+Double.Parse(inputValue));
								this.Zoom=Double.Parse(inputValue);
							}
							else if(inputAttribute.ToLower()=="crosshairs") {
								log.debug("setting crosshairsVisible to "+Boolean.Parse(inputValue));
								this.CrosshairsVisible= Boolean.Parse(inputValue);
							}
							else if(inputAttribute.ToLower()=="locationdata") {
								log.debug("setting locationDataVisible to "+Boolean.Parse(inputValue));
								this.LocationDataVisible = Boolean.Parse(inputValue);
							}
							else if(inputAttribute.ToLower()=="location") {
								try {
									// The value is split at the first comma, so "-4.5,54.2" gives
									// x -4.5 and y 54.2. Without a comma, IndexOf returns -1 and
									// Substring throws. The catch then keeps the current location.
									double loc_x = Double.Parse(inputValue.Substring(0,inputValue.IndexOf(",")),CultureInfo.InvariantCulture);
									double loc_y = Double.Parse(inputValue.Substring(inputValue.IndexOf(",")+1),CultureInfo.InvariantCulture);
									location = new Location(loc_x,loc_y);
									this.UpdateLocation();
								}
								catch {
									log.warning("Config File malformed camera location ["+inputValue+"].  Using default.");
								}
							}
						}
					}
						
					// got a block start
					else if(mBlockStart.Success) {
						inputBlockType = ""+mBlockStart.Groups[1];
						inputBlockName = ""+mBlockStart.Groups[2];
						log.debug("Block "+inputBlockType+"="+inputBlockName);
					}
					// block end drops out
					inputLine = sr.ReadLine();
				}
					
				sr.Close();
				log.debug("Finished reading");
			}
			else {
				log.warning("Config file does not exist.  One will be written when the program exits.");
			}
		}
			
		/// <summary>
		/// This writes the various configurations and settings for the map,
		/// the layers, etc.  This occurs when the program ends, and can later
		/// be read on start up to retrieve the previous states.
		/// </summary>
		private void WriteConfig(string filename) {
			log.notice("Writing Config File");
			if(!Directory.Exists(configBasedir)) {
				log.warning("No config directory exists.  Creating...");
				Directory.CreateDirectory(configBasedir);
			}

			// this does all of the output into a single
			// string
			string data="";
			// The layout written here must match the patterns in ReadConfig: "type-name" block
			// lines and attribute lines with a two-space indent and a trailing semicolon.
			data+="camera-this\r\n";
			data+="{\r\n";
			data+="  zoom:"+zoom+";\r\n";
			data+="  crosshairs:"+crosshairsVisible+";\r\n";
			data+="  locationData:"+locationDataVisible+";\r\n";
			data+="  location:"+location.x.ToString(CultureInfo.InvariantCulture)+","+location.y.ToString(CultureInfo.InvariantCulture)+";\r\n";
			data+="}\r\n";
			data+="\r\n";

			// This loop writes the map part of the config file
			// [map] -> name / visible(true/false) / priority
			foreach(Map map in mapList) {
				data += map.GetConfig();
			}

			// This writes the layer portion of the config file
			// [layer] -> longname / color(rrr.ggggg.bbb) / pixelwidth
			data += layerInfo.GetConfig();

			// writes the data to config/config.fem file
			StreamWriter sw = new StreamWriter(filename);
			sw.WriteLine(data);
			sw.Close();
			log.debug("Finished writing");

		}
			
		/// <summary>
		/// Adds menu items each corresponding to different
		/// layers of data to the layer menu, which is
		/// active once data is loaded.
		/// </summary>
		private void UpdateLayerMenu() {
			// empty the list of available layers
			layerInfo.ClearAvailableLayers();
				
			// go through the map list
			// making sure we only load menus/layers for
			// ones that are visible
			foreach(Map map in mapList) {
				if(map.Visible) {
					log.debug("Map is now visible, adjusting the layers menu");
					foreach(Layer layer in map.LayerList) {
						log.debug("Adding Layer Menu: "+layer.Name+" to layerInfo");
						// A layer name shared by several shown maps is listed only once.
						if(!layerInfo.availableLayers.Contains(layer.Name)) {
							layerInfo.availableLayers.Add(layer.Name);
						}
					}
				}
			}

			// go through the available layers
			// using the long names from the layer hash
			foreach(string layerName in layerInfo.availableLayers) {
				MenuItem newMenu = new MenuItem((string)layerInfo.layerHash[layerName]);
				newMenu.Checked = layerInfo.LayerIsVisible(layerName);
				this.layersMenu.MenuItems.Add(newMenu);
				layerInfo.menuItems.Add(newMenu);
				newMenu.Click += new System.EventHandler(this.HandleLayerMenuClick);
			}
		}

		/// <summary>
		/// Changes the view scale and repaints
		/// </summary>
		private double Zoom {
			get {
				return zoom;
			}
			set {
				zoom = value;
				this.RefreshDisplay();
			}
		}
		private bool CrosshairsVisible {
			get {
				return this.crosshairsVisible;
			}
			set {
				this.crosshairsVisible = value;
				this.crosshairsMenuItem.Checked = value;
				this.RefreshDisplay();
			}
		}
		private bool LocationDataVisible {
			get {
				return this.locationDataVisible;
			}
			set {
				this.locationDataVisible = value;
				this.locationDataMenuItem.Checked = value;
				this.RefreshDisplay();
			}
		}
			
		private void HandleMouseWheel(object sender, MouseEventArgs e) {
			// A wheel delta above 1 doubles the zoom, for example 50 to 100. Any other delta,
			// including 0, halves it.
			if(e.Delta > 1) {
				this.Zoom = this.Zoom*2;
			}
			else {
				this.Zoom = this.Zoom/2;
			}
		}

		private void HandlePaint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality ;
				
			// The order sets the stacking: background images first, then vector maps, then
			// overlays. The location text and crosshairs are drawn last, on top.
			foreach(BgImage image in imageList) {
				image.Paint(this, e, width, height, location.x, location.y, zoom);
			}
				
			foreach(Map map in mapList) {
				map.paint(this, e, width, height, location.x, location.y, zoom);
			}
			foreach(Overlay overlay in overlayList) {
				overlay.paint(this, e, width, height, location.x, location.y, zoom);
			}
				
			if(locationDataVisible) {
				Brush textBrush = new SolidBrush(Color.White);
				Font infoFont = new System.Drawing.Font("Verdana",6);
				int yoff = 10;
				// The text is placed in a 150-pixel-wide area at the right edge of the view.
				g.DrawString("Lon:"+location.x,infoFont,textBrush,new RectangleF(width-150,yoff+10,150,10));
				g.DrawString("Lat:"+location.y,infoFont,textBrush,new RectangleF(width-150,yoff+20,150,10));
			}

			if(crosshairsVisible) {
				Pen crosshairsPen = new Pen(Color.White);
				crosshairsPen.Width=1.0F;
				// Each arm reaches crosshairsSize pixels either side of the view centre. With size
				// 5, each arm spans 11 pixels.
				g.DrawLine(crosshairsPen,width/2-crosshairsSize,height/2,width/2+crosshairsSize,height/2);
				g.DrawLine(crosshairsPen,width/2,height/2-crosshairsSize,width/2,height/2+crosshairsSize);
			}

			g.Dispose();
		}
			
		private void GetImageList() {
			// The list is created before the try, so a missing directory leaves it empty rather
			// than null, and later loops over it still work.
			imageList = new ArrayList();
			try {
				string[] list = Directory.GetFiles(imageBasedir,"*.jpg");
				log.debug(list.Length+" image datasets found in: "+imageBasedir);
				Array.Sort(list);
				// The files are sorted first, so the alphabetically first image is the one shown
				// at start.
				bool visible=true;	// first image is set to visible
				foreach (string dir in list) {
					log.notice("Loading background ["+dir+"]");
					BgImage image = new BgImage(dir);
					image.Visible = visible;
					imageList.Add(image);
					visible = false;
				}
			}
			catch(Exception e) {
				log.warning("Failed to read background files:"+e.ToString());
			}
			finally {
					
			}
		}

		private void GetOverlayList() {
			overlayList = new ArrayList();
				
			// get all of the overlay list
			try {
				string[] list = Directory.GetFiles(overlayBasedir,"*.csv");
				log.debug(list.Length+" overlay datasets found in: "+overlayBasedir);
				foreach (string dir in list) {
					log.notice("Loading overlay ["+dir+"]");
					Overlay overlay = new Overlay(dir);
					overlayList.Add(overlay);
				}
			}
			catch(Exception e) {
				log.warning("Failed to read overlay files:"+e.ToString());
			}
			finally {
					
			}
		}


		/// <summary>
		/// Gets a list of files contained in the mapdata directory.
		/// The file names are listed with a time value, with the idea
		/// being that the data may change over time, and this will 
		/// allow the different versions of the data to be inspected
		/// </summary>
		private void GetMapList() {
			// setup the map list
			mapList = new ArrayList();
				
			// get all of the files
			try {
				// Each subdirectory is one map dataset. A missing data directory is logged and
				// leaves the map list empty.
				string[] list = Directory.GetDirectories(dataBasedir, "*");
				log.debug(list.Length+" map datasets found.");
				Array.Sort(list);
				foreach (string dir in list) {
					// makes it look better -- eg. "person" instead of ".\mapdata\person"
					string shortDir = Path.GetFileName(dir);
					log.debug("Found map data directory ["+dir+"]");
					mapList.Add(new Map(dataBasedir,shortDir,layerInfo));
				}
			}
			catch(Exception e) {
				log.error("Failed to open data directory:"+e.ToString());
			}
			finally {
					
			}
		}
			
		// creates all relevant Menus
		private void AddMenus() {
			// menu stuff
				
			log.debug("Adding Menus");
				
			log.debug("Adding Main Menu");
			mainMenu = new MainMenu();
				
			log.debug("Adding File Menu");
			MenuItem fileMenu = mainMenu.MenuItems.Add("&File");

			//File	
			MenuItem mainItem = new MenuItem("Save Config &As..");
			fileMenu.MenuItems.Add(mainItem);
			mainItem.Click += new EventHandler(HandleGeneralMenuClick);
			mainItem = new MenuItem("E&xit");
			fileMenu.MenuItems.Add(mainItem);
			mainItem.Click += new EventHandler(HandleGeneralMenuClick);

			log.debug("Adding Find Menu");
			MenuItem findMenu = mainMenu.MenuItems.Add("F&ind");
			mainItem = new MenuItem("&Find..");
			findMenu.MenuItems.Add(mainItem);
			mainItem.Click += new EventHandler(HandleGeneralMenuClick);
			mainItem = new MenuItem("Find &Next..");
			findMenu.MenuItems.Add(mainItem);
			mainItem.Click += new EventHandler(HandleGeneralMenuClick);
			
				
			// Maps
			log.debug("Adding Maps Menu");
			MenuItem mapsMenu = mainMenu.MenuItems.Add("&Maps");

				
			// Background Maps
			log.debug("Adding Background Maps Menu");
			MenuItem bgImageMenu = mapsMenu.MenuItems.Add("&Background Maps");
			foreach(BgImage image in imageList) {
				bgImageMenu.MenuItems.Add(image.menuItem);
				image.menuItem.Click += new EventHandler(HandleBgImageMenuClick);
			}

			// Vector Maps.
			// NOTE: this also creates the Layers Menu
			log.debug("Adding Vector Maps Menu");
			MenuItem vectorMapMenu = mapsMenu.MenuItems.Add("&Vector Maps");

			// Add Layers Menu
			log.debug("Adding Layers Menu");
			layersMenu = vectorMapMenu.MenuItems.Add("&Layers");
			mainItem = new MenuItem("&All");
			mainItem.Click += new EventHandler(HandleLayerMenuClick);
			layersMenu.MenuItems.Add(mainItem);
			mainItem = new MenuItem("&None");
			mainItem.Click += new EventHandler(HandleLayerMenuClick);
			layersMenu.MenuItems.Add(mainItem);
			layersMenu.MenuItems.Add("-");

			// Add a divider
			vectorMapMenu.MenuItems.Add("-");
				
			// Add data sets menu
			foreach(Map map in mapList) {
				log.debug("Adding Base Maps Menu for "+map.Name);
				vectorMapMenu.MenuItems.Add(map.menuItem);
				map.menuItem.Click += new EventHandler(HandleMapMenuClick);
			}
				
			log.debug("Adding Base Maps Menu complete");
		
			// Overlays
			log.debug("Adding Overlay Maps Menu");
			MenuItem overlayMapMenu = mapsMenu.MenuItems.Add("&Overlay Maps");
			foreach(Overlay overlay in overlayList) {
				overlayMapMenu.MenuItems.Add(overlay.menuItem);
				overlay.menuItem.Click += new EventHandler(HandleOverlayMenuClick);
			}
				
			// Options
			log.debug("Adding Options Menu");
			MenuItem optionMenu = mainMenu.MenuItems.Add("&Options");
			this.locationDataMenuItem = new MenuItem("Show &Location Data");
			optionMenu.MenuItems.Add(locationDataMenuItem);
			locationDataMenuItem.Checked = this.locationDataVisible;
			locationDataMenuItem.Click += new EventHandler(HandleGeneralMenuClick);
			crosshairsMenuItem = new MenuItem("Show &Crosshairs");
			optionMenu.MenuItems.Add(crosshairsMenuItem);
			crosshairsMenuItem.Checked = this.crosshairsVisible;
			crosshairsMenuItem.Click += new EventHandler(HandleGeneralMenuClick);
				

			// About
			MenuItem helpMenu = mainMenu.MenuItems.Add("&About");
			helpMenu.MenuItems.Add(new MenuItem("&About", new EventHandler(HandleGeneralMenuClick)));		// Need this to force MenuItems.Add into being recognized *grrr*
				
			this.Menu = mainMenu;
			this.BackColor =Color.LightGray;
		}

		// event handler for when a map menu item is clicked
		// toggles the check mark and the visibility of that map
		protected void HandleMapMenuClick(object sender, EventArgs e) {
			// The caption must equal the map's Name, because ToggleMap matches on it. The overlay
			// and background image handlers rely on the same rule.
			string Title = ((MenuItem)sender).Text;
			((MenuItem)sender).Checked = !((MenuItem)sender).Checked;
			log.debug("Toggling Vector Map ["+Title+"]");
			this.ToggleMap(Title);
			this.RefreshDisplay();
		}
		protected void HandleOverlayMenuClick(object sender, EventArgs e) {
			string Title = ((MenuItem)sender).Text;
			log.notice("Changing Overlay: "+Title);
			foreach(Overlay overlay in overlayList) {
				log.debug("Considering "+overlay.Name+" against ["+Title+"]");
				if(overlay.Name==Title) {
					overlay.Visible = !overlay.Visible;
					log.debug("BG Image "+overlay.Name+" visibility is now: "+overlay.Visible);
				}
			}
			this.RefreshDisplay();
		}
		protected void HandleBgImageMenuClick(object sender, EventArgs e) {
			string Title = ((MenuItem)sender).Text;
			log.debug("Toggling BG Image: "+Title);
			foreach(BgImage image in imageList) {
				log.debug("Considering "+image.Name+" against ["+Title+"]");
				if(image.Name==Title) {
					image.Visible = !image.Visible;
					log.debug("BG Image "+image.Name+" visibility is now: "+image.Visible);
				}
			}
			this.RefreshDisplay();
		}
						
		// handles a layer menu item being clicked
		protected void HandleLayerMenuClick(object sender, EventArgs e) {
			string Title = ((MenuItem)sender).Text;
			// "&All" and "&None" are recognised by caption, so any other caption is treated as a
			// single layer.
			if(Title == "&None") {
				layerInfo.MakeAllLayersVisible(false);
			}
			else if(Title == "&All") {
				layerInfo.MakeAllLayersVisible(true);
			}
			else {
				((MenuItem)sender).Checked = !((MenuItem)sender).Checked;
				log.debug("Toggling: "+Title);
				layerInfo.ToggleLayer(Title);
				log.debug("Layer visibility is now: "+layerInfo.layerVisibility[Title]);
			}
			this.RefreshDisplay();
		}
			
		/// <summary>
		/// Items are dispatched by their caption text, including the ampersand, so a caption
		/// changed in AddMenus must also be changed here.
		/// </summary>
		protected void HandleGeneralMenuClick(object sender, EventArgs e) {
			string Title = ((MenuItem)sender).Text;
			log.debug("Got File menu event:" + Title);
			// File menu - save config as...
			if(Title == "Save Config &As..") {
				fd = new SaveFileDialog();
				fd.DefaultExt="*.fem";
				fd.Filter="All Files (*.*)|*.fem";
				if(fd.ShowDialog() == DialogResult.OK) {
					WriteConfig(fd.FileName);
				}
			}
			// File menu - exit program
			else if(Title == "E&xit") {
				// Dispose also writes config.fem.
				Dispose();
			}
			else if(Title == "&Find..") {
				string text = AskText("Find");
				if(text != null) {
					findText = text;
					FindPlace(0);
				}
			}
			else if(Title == "Find &Next..") {
				// findIndex starts at -1, so Find Next before any hit searches from the first
				// place.
				FindPlace(findIndex+1);
			}
			// about menu - about
			else if(Title == "&About") {
				MessageBox.Show("Galtetia Exemplar Map", "About");
			}
			// options menu - location data
			else if(Title == "Show &Location Data") {
				log.debug("Toggling location data");
				locationDataVisible = !locationDataVisible;
				locationDataMenuItem.Checked = locationDataVisible;
				this.RefreshDisplay();
			}
			// options menu - crosshairs
			else if(Title == "Show &Crosshairs") {
				log.debug("Toggling crosshairs");
				crosshairsVisible = !crosshairsVisible;
				crosshairsMenuItem.Checked = crosshairsVisible;
				this.RefreshDisplay();
			}
		}

		// event handler to deal with
		// key strokes on the main window
		private void HandleKeyDown(object sender, KeyEventArgs e) {
			// PageUp halves the zoom (pixels per unit), which shows more of the map. PageDown
			// doubles it.
			if(e.KeyCode == Keys.PageUp) {
				this.Zoom = this.Zoom/2;
			}
			if(e.KeyCode == Keys.PageDown) {
				this.Zoom = this.Zoom*2;
			}

		}

		// asks for a text in a small modal prompt
		// returns null on Cancel
		private string AskText(string title) {
			Form prompt = new Form();
			prompt.Text = title;
			prompt.ClientSize = new Size(220,60);
			prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
			TextBox textBox = new TextBox();
			textBox.SetBounds(10,8,200,20);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(50,32,75,23);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(135,32,75,23);
			prompt.Controls.AddRange(new Control[] {textBox,ok,cancel});
			prompt.AcceptButton = ok;
			prompt.CancelButton = cancel;
			string text = null;
			// Modal and owned by the main form. Closing the prompt any way other than OK returns
			// null.
			if(prompt.ShowDialog(this) == DialogResult.OK) {
				text = textBox.Text;
			}
			prompt.Dispose();
			return text;
		}

		// recentres the view on the first place from start on
		// whose name holds the find text: the annotation texts
		// of the shown maps, then the names of the shown overlays
		private void FindPlace(int start) {
			// The place list is rebuilt on every search. findIndex therefore refers to the list
			// built for the last search, and it points elsewhere if the shown maps or overlays
			// have changed since then.
			ArrayList places = new ArrayList();
			foreach(Map map in mapList) {
				if(map.Visible) {
					foreach(Layer layer in map.LayerList) {
						foreach(Com.Galtetia.Label label in layer.LabelList) {
							Location at = (Location)label.textLineVertices[0];
							places.Add(new Location(at.x,at.y,label.text));
						}
					}
				}
			}
			foreach(Overlay overlay in overlayList) {
				if(overlay.Visible) {
					places.AddRange(overlay.LocationList);
				}
			}
			// An empty or null find text, or an empty place list, skips the loop and only logs a
			// warning. The modulo visits every place once, wrapping round: with 5 places and start
			// 4, it checks 4, 0, 1, 2, 3.
			for(int i=0; findText != null && findText != "" && i<places.Count; i++) {
				int n = (start+i)%places.Count;
				Location place = (Location)places[n];
				// The match is a case-insensitive substring test.
				if(place.name.ToLower().IndexOf(findText.ToLower()) >= 0) {
					log.debug("Found "+place.name);
					findIndex = n;
					location.x = place.x;
					location.y = place.y;
					this.UpdateLocation();
					return;
				}
			}
			log.warning("Nothing found for ["+findText+"]");
		}

		private void UpdateLocation() {
			Invalidate();
		}

		// recentres the view on the point clicked with the left button
		private void HandleMouseDown(object sender, MouseEventArgs e) {
			switch(e.Button) {
				case MouseButtons.Left:
					// Converts screen pixels to map units. Screen y grows downwards, so y is
					// subtracted. Example: with width 640 and zoom 50, a click at x 420 moves the
					// centre (420-320)/50 = 2 units east.
					location.x = location.x+((e.X-width/2)/zoom);
					location.y = location.y-((e.Y-height/2)/zoom);
					this.UpdateLocation();
					break;
				case MouseButtons.Right:
					break;
				case MouseButtons.Middle:
					break;
				case MouseButtons.XButton1:
					break;
				case MouseButtons.XButton2:
					break;
				case MouseButtons.None:
					break;
			} 
		}
			
		private void InitializeComponent() {
			log.debug("Component Initialising");
			icon = new Icon("../images/galtetia.ico");
			this.Icon = icon;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(width, height);
			this.Name = "Exemplar Map Main Form";
			this.Text = "Exemplar Map";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.HandlePaint);
			this.Resize += new System.EventHandler(this.HandleResize);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HandleMouseDown);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.HandleMouseWheel);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleKeyDown);
			log.debug("Component Initialised");
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for dialogs and the clipboard.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MapApplication());
		}
			
		// toggles visibility of maps
		// on the main display
		private void ToggleMap(string name) {
			log.debug("Toggling Map: "+name);
			foreach(Map map in mapList) {
				log.debug("Considering "+map.Name);
				if(map.Name==name) {
					map.Visible = !map.Visible;
					log.debug("Map "+name+" visibility is now: "+map.Visible);
						
					// alter the layers menu
					this.UpdateLayerMenu();
				}
			}
		}

		private void HandleResize(object sender, EventArgs e) {
			Control c = (Control)sender;
			// width and height track the client area. Painting and click conversion use them as
			// the view size.
			height=c.ClientSize.Height;
			width=c.ClientSize.Width;
			this.RefreshDisplay();
		}

		private void RefreshDisplay() {
			Rectangle updateRect = new System.Drawing.Rectangle(0,0,width,height);
			this.Invalidate(updateRect);
		}
	}
}
