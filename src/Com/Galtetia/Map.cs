/*
 * Represents one named map whose vector layers come from the .e00 files in a directory under the
 * data base directory, loaded only when the map is first shown. Setting Visible mirrors the state
 * onto the menu item and triggers that load, colouring each layer from the shared layer info or
 * black. paint draws only while visible, and only layers that the layer info lists as available
 * and visible.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace Com.Galtetia
{
	 class Map
	{
		private Log log = new Log(Log.NOTICE);

		private ArrayList layerList;

		private int numLabels;
		private bool visible;
		private bool loaded;
		private string path = "";
		private string baseDir = "";
		private string name = "";
		private LayerInfo layerInfo;

		public MenuItem menuItem;

		public Map(string dataBasedir, string mapName, LayerInfo _layerInfo) {
			baseDir = dataBasedir;
			name = mapName;
			menuItem = new MenuItem(name);
			menuItem.Checked = visible;
			// The path is a plain concatenation, so dataBasedir must end with a directory
			// separator: "data/" + "coast" gives "data/coast".
			path = baseDir + name;
			layerInfo = _layerInfo;
		}

		public LayerInfo LayerInfo {
			get { return layerInfo; }
		}

		public bool Visible { 
			get { return visible; }
			set { 
				visible = value; 
				menuItem.Checked = value;
				// loaded stays true after the first load, so hiding and showing the map again does
				// not rescan the directory.
				if ( visible && !loaded ) {
					log.debug("Map " + name + " is visible, but not yet loaded.");
					GetLayers();
				}
			}
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public ArrayList LayerList {
			get { return layerList; }
		}

		public string GetConfig() {
			string retVal = "";
			retVal += "map-" + name + "\r\n";
			retVal += "{\r\n";
			retVal += "  visible:" + visible + ";\r\n";
			retVal += "}\r\n";
			retVal += "\r\n";
			return retVal;
		}

		private void GetLayers() {
			log.notice("Loading vectors [" + name + "] from [" + path + "]");
			layerList = new ArrayList();

			DirectoryInfo di = new DirectoryInfo(path);
			
			FileInfo[] fiArr = di.GetFiles("*.e00");
			foreach ( FileInfo fi in fiArr ) {
				log.debug("Loading layer " + fi.Name);
				Color color;
				if ( layerInfo.colorHash.ContainsKey(fi.Name) ) {
					color = (Color)layerInfo.colorHash[fi.Name];
				} else {
					color = Color.Black;
				}
				layerList.Add(new Layer(path,fi.Name,color));
			}

			loaded = true;
			log.debug("Layers loaded.");
		}

		public void paint(object sender, PaintEventArgs e, int width, int height, double x, double y, double zoom) {
			if ( visible ) {
				foreach ( Layer layer in layerList ) {
					if (
						layerInfo.availableLayers.Contains(layer.Name) &&
						layerInfo.LayerIsVisible(layer.Name)
					) {
						// The pen width is unboxed from penWidthHash by layer name, so every
						// available layer needs an int entry there.
						layer.paint(sender,e,width,height,x,y,zoom,(int)layerInfo.penWidthHash[layer.Name]);
					}

				}
			}
		}
	}
}
