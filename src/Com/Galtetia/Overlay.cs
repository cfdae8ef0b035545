using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;

namespace Com.Galtetia
{
	 /// <summary>
	 /// CSV point overlay. The header row names the columns, and each later row becomes a Location
	 /// colored by its category.
	 /// </summary>
	 class Overlay
	{
		// String name of our overlay
		private string name = "";
		// Our Log
		private Log log = new Log(Log.NOTICE);
		// Our menu
		public MenuItem menuItem;
		// Are we visible
		private bool visible;
		// Where is our file
		private string filename = "";
		// Our list of labels
		private ArrayList labelList;
		// Our list of locations
		private ArrayList locationList;
		// Our arc list
		private ArrayList arcList;
		// hashtable of field numbers for categorization fields
		private Hashtable catFieldNumHash;
		// hashtable of colors for categories
		private Hashtable catColorHash;

		// Array of colors
		private Color[] colors = new Color[] {
  	    	Color.White,Color.Blue, Color.Pink, Color.GreenYellow, Color.Orange, Color.Black, Color.Beige, Color.Yellow
		};

		public Overlay(string file) {
			filename = file;
			name = file;
			log.debug("Creating overlay " + file);
			arcList = new ArrayList();
			labelList = new ArrayList();
			locationList = new ArrayList();
			Load(filename);
			menuItem = new MenuItem(filename);
			
			menuItem.Checked = visible;
		}

		public bool Visible { 
			get { return visible; }
			set { 
				visible = value; 
				menuItem.Checked = value;
			}
		}

		public string Name {
			get { return name; }
		}

		public ArrayList LocationList {
			get { return locationList; }
		}

		public void Load(string filename) {
			catFieldNumHash = new Hashtable();
			catColorHash = new Hashtable();
			int colorCounter = 0;

			log.debug("Loading layer " + filename);
			try {
				log.debug("File opening: [" + filename + "]");
				StreamReader sr = File.OpenText(filename);
				log.debug("File opened successfully.  Reading...");
				// Parse the GeoData file
				string line = sr.ReadLine();
				// get a count of the lines 
				int lineCount = 1;
				// position of lat in the file
				int latFieldNum = -1;
				// position of long in the file
				int lonFieldNum = -1;
				// position of id in the file
				int idFieldNum  = -1;
				// position of value in the file
				int valFieldNum = -1;

				// Matches each field plus an empty match after it, so column k sits at match index
				// 2k. "a,,b" becomes "a,-,b", giving matches "a","","-","","b","".
				Regex r = new Regex("([^,]+)?");
				while ( line != null ) {
					double lat = 0;
					double lon = 0;
					// Rows default to size 3 when no Val column exists; an unparsable value gives
					// 0.
					double val = 3;
					string id = "";

					// Quotes are stripped before splitting, so a comma inside a quoted field still
					// splits it.
					Regex f = new Regex("\"");
					line = f.Replace(line,"");
					// Each empty field is filled with "-" so that it keeps its own match index.
					f = new Regex("(?<=^|,),");
					line = f.Replace(line,"-,");

					MatchCollection mc = r.Matches(line);

					string cat = "";
					// Field numbers stored below are match indexes (2 x column), not column
					// numbers.
					for ( int i = 0; i < mc.Count; i+=2) {
						string value = mc[i].Value;
						if ( lineCount == 1 ) {
							// Header matching is case-sensitive and checked in order lat, lon, id,
							// cat, val. "-Lon" has no end anchor, so any header containing it
							// counts as the longitude.
							Regex latRegex = new Regex("-Lat\"?$|^lat$|^latitude$");
							Regex lonRegex = new Regex("-Lon\"?|^lon$|^longitude$");
							Regex catRegex = new Regex("-Cat.*$");
							Regex idRegex = new Regex("-Id\"?$");
							Regex valRegex = new Regex("-Val$");
							Match latMatch = latRegex.Match(value);
							Match lonMatch = lonRegex.Match(value);
							Match catMatch = catRegex.Match(value);
							Match idMatch = idRegex.Match(value);
							Match valMatch = valRegex.Match(value);
							if ( latMatch.Success ) {
								log.debug("Lat field:"+i);
								latFieldNum = i;
							} else if ( lonMatch.Success ) {
								log.debug("Lon field:"+i);
								lonFieldNum = i;
							} else if ( idMatch.Success ) {
								log.debug("Id field:"+i);
								idFieldNum = i;
							} else if ( catMatch.Success ) {
								log.debug("Cat field:"+i);
								catFieldNumHash.Add(i,true);
							} else if ( valMatch.Success ) {
								log.debug("Cat field:"+i);
								valFieldNum = i;
							}
						} else if ( i == latFieldNum ) {
							try {
								lat = Double.Parse(value,CultureInfo.InvariantCulture);
							} catch ( Exception e ) {
								// An empty or bad cell arrives as "-" and becomes -9999, and the
								// row is still added.
								lat = -9999;
								log.warning("Bad overlay latitude on line :"+lineCount);
							}
						} else if ( i == lonFieldNum ) {
							try {
								lon = Double.Parse(value,CultureInfo.InvariantCulture);
							} catch ( Exception e ) {
								lon = -9999;
								log.warning("Bad overlay longitude on line :"+lineCount);
							}
						} else if ( i == valFieldNum ) {
							try {
								val = Double.Parse(value,CultureInfo.InvariantCulture);
							} catch ( Exception e ) {
								val = 0;
								log.warning("Bad overlay value on line :"+lineCount);
							}
						} else if ( i == idFieldNum ) {
							id = value;
						} else if ( catFieldNumHash.ContainsKey(i) ) {
							// Several category columns join in column order, e.g. "red:large".
							// Rows with no category columns all share the key "".
							if ( cat != "" ) {
								cat += ":";
							}
							cat += value;
						}

					}

					if ( lineCount != 1 ) {
						// Each new category takes the next color, cycling after eight, so the
						// ninth category reuses White.
						if ( ! catColorHash.ContainsKey(cat) ) {
							Color color = colors[colorCounter];
							colorCounter = ( colorCounter + 1 ) % colors.Length;
							catColorHash.Add(cat,color);
						}
						log.debug("Adding location: [" + lon + "],[" + lat + "],[" + cat + "],[" + id + "],[" +val + "]");
						// Location takes lon then lat (x, y). The size is capped at 10.
						locationList.Add(new Location(lon,lat,id,(Color)catColorHash[cat],Math.Min(val,10)));
					}
					line = sr.ReadLine();
					lineCount++;
				}
				sr.Close();
			} catch(FileNotFoundException e) {
				log.warning("GeoData file read error");
				throw e;
			}
		}

		/// <summary>
		///  Paint the labels
		/// </summary>
		public void paint(object sender, PaintEventArgs e, int width, int height, double x, double y, double zoom) {
			log.debug("Painting " + name + "with width=" + width + " height=" + height + " x=" + x + " y=" + y + " zoom="+ zoom);
			if ( visible ) {
				Graphics g = e.Graphics;
				int num = 0;

				log.debug("Painting: w["+width+"] h["+height+"] x["+x+"] y["+y+"] z["+zoom+"]");

				// draw Locations
				foreach ( Location l in locationList ) {
					l.paint(sender,e,width,height,x,y,zoom);
					num++;
				}

				// draw key
				int yPadding = 10,xPadding=10;

				// draw faded box
				Brush semiTransparentBrush = new SolidBrush(Color.FromArgb(200,128,128,128));
				// The key is drawn only for two or more categories. Box height is 10 px per entry
				// plus 20, e.g. 3 categories gives 50.
				if (  catColorHash.Count > 1 ) {
					g.FillRectangle(semiTransparentBrush,5,5,150,(catColorHash.Count*10)+20);

					// draw key title
					semiTransparentBrush = new SolidBrush(Color.White);
					g.DrawString("KEY for " + filename + ":" + (catColorHash.Count),new Font("Verdana",6.0f),semiTransparentBrush,new RectangleF(xPadding,yPadding,150,20));
					yPadding += 10;
					// fill in key
					foreach ( string s in catColorHash.Keys ) {
						semiTransparentBrush = new SolidBrush((Color)catColorHash[s]);
						g.DrawString(s,new Font("Verdana",6.0f),semiTransparentBrush,new RectangleF(xPadding,yPadding,200,20));
						yPadding += 10;
					}
				}
				log.debug("painted :"+num);
			} 
		}
	}
}
