/*
 * Loads an image, then reads its latitude/longitude corners, display name and projection from a
 * .txt file sharing its base name, and stretches the image over the projected corner rectangle
 * when painted. The constructor loads before creating the menu item, so the menu text uses the
 * name from the file. The Visible setter keeps the menu check mark in step with the drawing flag.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Com.Galtetia {
/* This class represents a background image.
   Its bounds default to the whole world unless
   a .txt file with lat/lon bounds is found
   beside the image. */

public class BgImage {
	private String filename = "";
	private Image image;
	private String projection = "lat/lon";
	private Log log;
	public MenuItem menuItem;
	private String name= "Unnamed";
	/// <summary>
	/// The corners default to the whole world, with (x1,y1) as the north-west corner and (x2,y2) as
	/// the south-east corner.
	/// </summary>
	private double x1 = -180;
	private double y1 = 90;
	private double x2 = 180;
	private double y2 = -90;
	private bool visible = true;

	public BgImage(String _filename) {
		filename = _filename;
		log = new Log(Log.NOTICE);
		LoadFiles();
		menuItem = new MenuItem(name);
		menuItem.Checked = true;
	}
	public String Name {get{return name;}}
	public bool Visible {get{return visible;} set {visible = value; menuItem.Checked = value;}}

	private void LoadFiles() {
		try{
			image = Image.FromFile(filename);
		}catch{
			log.warning("Could not load the graphic " + filename);
		}finally{}
		try{
			// Group 1 is everything before the last dot, so "maps/world.jpg" looks for
			// "maps/world.txt". A name with no dot fails the match and keeps the defaults.
			Regex re = new Regex(@"^(.+)\.(.+?)$");
			Match fileMatch = re.Match(filename);
			log.debug("Looking for image info file that goes with [" + filename + "]");
			if (fileMatch.Success == true) {
				String iinfo = fileMatch.Groups[1] + ".txt";
				log.debug("Filename was compatible with converting to [" + iinfo + "]");
				if (File.Exists(iinfo) == false) {
					log.warning("File does not exist [" + iinfo + "]");
				} else {
					StreamReader sr = File.OpenText(iinfo);
					log.debug("Image coords info opened successfully.  Reading [" + iinfo + "]");
					// Each line is key=value. The greedy key group splits at the last '=', keys
					// are compared after ToLower, and lines that do not match are ignored.
					Regex re2 = new Regex(@"^(.+)=(.+)$");
					String l = sr.ReadLine();
					while (l != null) {
						log.debug("Line:" + l);
						Match m = re2.Match(l);
						if (m.Success == true) {
							String key = "" + m.Groups[1];
							String val = "" + m.Groups[2];
							if (key.ToLower() == "lat1") {log.debug("lat1=" + val); y1 = Double.Parse(val, CultureInfo.InvariantCulture);}
							if (key.ToLower() == "lon1") {log.debug("lon1=" + val); x1 = Double.Parse(val, CultureInfo.InvariantCulture);}
							if (key.ToLower() == "lat2") {log.debug("lat2=" + val); y2 = Double.Parse(val, CultureInfo.InvariantCulture);}
							if (key.ToLower() == "lon2") {log.debug("lon2=" + val); x2 = Double.Parse(val, CultureInfo.InvariantCulture);}
							if (key.ToLower() == "name") {log.debug("name=" + val); name = val;}
							if (key.ToLower() == "projection") {log.debug("projection=" + val); projection = val;}
						}
						l = sr.ReadLine();						
					}
					sr.Close();
				}
			}
			return; /* We return here on purpose.  If it got here the file was loaded successfully.
				   If reading fails the name is set to the filename since they may not have
				   specified the coordinate file correctly. */
		}catch{
			// Reached on any failure, including a number that fails to parse. Bounds parsed before
			// the failure are kept, and the others keep their defaults.
			log.notice("Could not load the graphic coordinate file from:" + filename + ".  Assuming full world");
			name = filename;
		}finally{}
	}

	public void Paint(Object sender, PaintEventArgs e, int width,
		int height, double mapX, double mapY, double zoom) {
		log.debug("Painting bg image visiblity[" + visible + "] :" + filename + "with width=" + width + " height=" + height + " x=" + mapX + " y=" + mapY + " zoom=" + zoom);
		if (visible  &&  image != null) {
			Graphics g = e.Graphics;
			// For example, x1=-180 with mapX=0, zoom=2 and width=800 gives xx1 = -360 + 400 = 40.
			int xx1 = (int) ((x1 - mapX) * zoom + width / 2);
			int yy1 = (int) (-(y1 - mapY) * zoom + height / 2);
			int xx2 = (int) ((x2 - mapX) * zoom + width / 2);
			int yy2 = (int) (-(y2 - mapY) * zoom + height / 2);
			log.debug("Painting bg image: xx1=" + xx1 + " yy1=" + yy1 + " xx2=" + xx2 + " yy2=" + yy2);
			g.DrawImage(image,new Rectangle(xx1,yy1, xx2-xx1, yy2-yy1));
		}
	}
}
}
