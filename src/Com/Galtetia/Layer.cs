using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
/// <summary>
/// Layer class contains data relevant to a particular data layer parsed from a geodata file.
/// </summary>
namespace Com.Galtetia
{
	/// <summary>
	/// Parses an .e00 export file into labels, label points and arcs. A header line picks the
	/// section mode, and the following lines are read under that mode until an end marker resets it
	/// to NONE.
	/// </summary>
	class Layer
	{		
		Log log;
		String path = "";
		String precision = "0";
		String name = "";
		String filename = "";
		Color color;
		ArrayList labelList;
		ArrayList locationList;
		ArrayList arcList;
		
		private const int NONE = 0;
		private const int EXP = 1;
		private const int LAB = 2;
		private const int TOL = 3;
		private const int TX7 = 4;
		private const int SIN = 5;
		private const int LOG = 6;
		private const int PRJ = 7;
		private const int IFO = 8;
		private const int ARC = 9;
		private const int PAL = 10;
		
		/// <summary>
        /// Create the layer object.
        /// </summary>
        /// <param name="path">The directory holding the geodata file</param>
        /// <param name="file">The name of a geodata file to load</param>
        /// <param name="cc">The color used to paint the layer</param>
		public Layer( String path, String file, Color cc )
		{
			log = new Log( Log.NOTICE );			

			name = file;
			log.debug( "Creating layer " + name );
			this.filename = Path.Combine( path, file );
			
			arcList = new ArrayList();
			labelList = new ArrayList();
			locationList = new ArrayList();
			color = cc;
			
			Load( filename );
		}
		
		public String Name{ get{ return name; } }
		
		public ArrayList LabelList{ get{ return labelList; } }
		
		public Color Color{ set{ color = value; } }
		
		/// <summary>
        /// Load the file to make the layer.
        /// </summary>
        /// <param name="filename">The name of a geodata file to load</param>
		public void Load( String filename ) 
		{
			log.debug( "Loading layer " + filename );
			
			try {
				log.debug( "File opening: [" + filename + "]" );
				//load up the file
				StreamReader sr = File.OpenText( filename );
				log.debug( "File opened successfully.  Reading..." );
				
				// 1-based line counter, used only in warnings.
				int lineNum = 1;
				String s = sr.ReadLine();
				int mode = NONE;
				
				//Initialize the regexs used to control the parsing process.
				Regex expRegex = new Regex( @"^EXP +0 +(.+?) *$" );//Export file name
				Regex labRegex = new Regex( @"^LAB +(.+?)$" );//Label Point Coordinates and topology
				Regex tolRegex = new Regex( @"^TOL +(.+?)$" );//Tolerence
				Regex tx7Regex = new Regex( @"^TX7 +(.+?)$" );//Annotations
				Regex sinRegex = new Regex( @"^SIN +(.+?)$" );//Spatial index
				Regex logRegex = new Regex( @"^LOG +(.+?)$" );//Coverage History
				Regex prjRegex = new Regex( @"^PRJ +(.+?)$" );//Projection Parameters
				Regex arcRegex = new Regex( @"^ARC +(.+?)$" );//Arc Coord and Topology
				Regex palRegex = new Regex( @"^PAL +(.+?)$" );//Polygon topology
				
				// Fixed-width column layouts. A line must match the widths exactly, including its
				// length; otherwise it is logged or ignored, depending on the section.
				Regex labLineRegex = new Regex( @"^(.{10})(.{10})(.{14})(.{14})$" );//Label line point parser
				Regex arcLineRegex = new Regex( @"^(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})$" );//Arc Coord and Topology early parse
				Regex tolLineRegex = new Regex( @"^(.{10})(.{10})(.{14})$" );//Tolerence
				Regex palLineRegex = new Regex( @"^(.{10})(.{14})(.{14})(.{14})(.{14})$" );//Polygon Topology
				// End-of-section marker: -1 right-aligned in a 10-wide column, followed by six 0
				// columns.
				Regex endRegex = new Regex( @"^        -1         0         0         0         0         0         0$" );//End of data token
				
				//while there is more input...
				for( ; s != null; s = sr.ReadLine(), lineNum++ ) 
				{
					//Test to see if this is a start-of-section line.
					Match expMatch = expRegex.Match( s );
					Match labMatch = labRegex.Match( s );
					Match tolMatch = tolRegex.Match( s );
					Match tx7Match = tx7Regex.Match( s );
					Match sinMatch = sinRegex.Match( s );
					Match logMatch = logRegex.Match( s );
					Match prjMatch = prjRegex.Match( s );
					Match arcMatch = arcRegex.Match( s );
					Match palMatch = palRegex.Match( s );
					
					//export mode
					if ( expMatch.Success ) 
					{
						log.debug( "EXP Mode (export). Export file name='" + expMatch.Groups[1] + "'" );
						mode = EXP;
					}
					//Label point coordinates and topology
					else if ( labMatch.Success ) 
					{
						log.debug( "LAB mode (label point coordinates and topology). Precision='" + labMatch.Groups[1] + "'" );
						mode = LAB;
					}
					//Tolerence
					else if ( tolMatch.Success ) 
					{
						log.debug( "TOL mode (tolerence). Precision='" + tolMatch.Groups[1] + "'" );
						mode = TOL;
					}
					//Annotations
					else if ( tx7Match.Success ) 
					{
						log.debug( "TX7 mode (annotations). Precision='" + tx7Match.Groups[1] + "'" );
						mode = TX7;
						//just skip this for now.
						s = sr.ReadLine();
						lineNum++;
					}
					//Spatial index
					else if ( sinMatch.Success ) 
					{
						log.debug( "SIN mode (Spatial Index). Precision='" + sinMatch.Groups[1] + "'" );
						mode = SIN;
					}
					//Projection parameters
					else if( prjMatch.Success )
					{
						log.debug("PRJ mode (Projection parameters). Precision='" + prjMatch.Groups[1] + "'");
						mode = PRJ;
					}
					//Coverage History
					else if ( logMatch.Success ) 
					{
						log.debug( "LOG mode (Coverage History). Precision='" + logMatch.Groups[1] + "'" );
						mode = LOG;
					}
					//Arc Coordinates and Topology
					else if ( arcMatch.Success ) 
					{
						log.debug( "ARC mode (Arc coordinates and topology). Precision='" + arcMatch.Groups[1] + "'" );
						mode = ARC;
					}
					//Polygon Topology
					else if ( palMatch.Success ) 
					{
						log.debug( "PAL mode (Polygon topology). Precision='" + palMatch.Groups[1] + "'" );
						mode = PAL;
					}
					//Extract the actually important data, which depends on the mode we're in.
					else 
					{
						switch ( mode ) 
						{
							case NONE:
								log.warning( "Unable to handle line - Unknown mode" );
								break;
							case EXP:
								// Lines after an EXP header carry no data here; each one only logs
								// a warning.
								log.warning( "GeoData file appears malformed.  Got an extra ine in EXP mode." );
								break;
							case LAB:
								Match labLineMatch = labLineRegex.Match( s );
								if ( labLineMatch.Success ) 
								{
									// Parse failures throw FormatException. Only
									// FileNotFoundException is caught below, so the exception
									// leaves Load and the Layer constructor.
									int coverageId = int.Parse( "" + labLineMatch.Groups[1] );
									int polygon = int.Parse( "" + labLineMatch.Groups[2] );
									double x = Double.Parse( "" + labLineMatch.Groups[3], CultureInfo.InvariantCulture );
									double y = Double.Parse( "" + labLineMatch.Groups[4], CultureInfo.InvariantCulture );
									
									log.debug( "Lab: coverageId='" + coverageId + "' polygon='" + polygon + "' x='" + x + "' y='" + y + "'" );									
									// The terminating -1 record is also added as a location before
									// the mode resets.
									locationList.Add( new Location( x, y ) );
									
									//-1 signals the end of the LAB section.
									if ( coverageId == -1 ) 
									{
										log.debug( "End of LAB section." );
										mode = NONE;
									}
									else
									{
										log.debug( "Reading useless line." );
										//Read past the next line because it's all useless.									
										s = sr.ReadLine();
										lineNum++;
									}
								}
								else
								{
									log.warning( "GeoData file LAB data appears malformed on line [" + lineNum + "]: [" + s + "]." );
								}
								break;
							case TOL:
								Match tolLineMatch = tolLineRegex.Match( s );
								// TOL lines are matched only to find the end marker, and nothing
								// is stored. A line matching neither pattern is dropped silently;
								// PAL below works the same way.
								if ( tolLineMatch.Success ) 
								{
									log.debug( "Ignoring TOL line [" + s + "]" );
								}
								else
								{
									Match endMatch = endRegex.Match( s );
									if ( endMatch.Success ) 
									{
										log.debug( "End of TOL section" );
										mode = NONE;
									}
								}
								break;
							case PAL:
								Match palLineMatch = palLineRegex.Match( s );
								if ( palLineMatch.Success ) 
								{
									log.debug( "Ignoring PAL line [" + s + "]" );
								}
								else
								{
									Match endMatch = endRegex.Match( s );
									if ( endMatch.Success ) 
									{
										log.debug( "End of PAL section" );
										mode = NONE;
									}
								}
								break;
							case ARC:
								Match arcLineMatch = arcLineRegex.Match( s );
								if ( arcLineMatch.Success ) 
								{
									Arc arc = new Arc();
									arc.coverageNum = int.Parse( "" + arcLineMatch.Groups[1] );
									arc.coverageId = int.Parse( "" + arcLineMatch.Groups[2] );
									arc.fromNode = int.Parse( "" + arcLineMatch.Groups[3] );
									arc.toNode = int.Parse( "" + arcLineMatch.Groups[4] );
									arc.leftPolygon = int.Parse( "" + arcLineMatch.Groups[5] );
									arc.rightPolygon = int.Parse( "" + arcLineMatch.Groups[6] );
									arc.numberOfCoordinates = int.Parse( "" + arcLineMatch.Groups[7] );
									
									//Parse all the subsequent lines until we have the expected number of coordinates.
									for( int i = 0; i < (arc.numberOfCoordinates+1)/2; i++ ) 
									{
										s = sr.ReadLine();
										lineNum++;
										
										log.debug( s );
										
										// A line is either one pair (28 chars) or two pairs (56
										// chars). A line matching neither adds nothing, so the arc
										// can hold fewer points than numberOfCoordinates.
										Regex rS = new Regex( @"^(.{14})(.{14})$" );
										Regex rD = new Regex( @"^(.{14})(.{14})(.{14})(.{14})$" );
										
										Match mS = rS.Match( s );
										Match mD = rD.Match( s );
										
										if ( mS.Success ) 
										{
											log.debug( "Single!" );
											double x = Double.Parse( "" + mS.Groups[1], CultureInfo.InvariantCulture );
											double y = Double.Parse( "" + mS.Groups[2], CultureInfo.InvariantCulture );
											arc.Add( new Location( x, y ) );
										}
										else if ( mD.Success ) 
										{
											log.debug( "Double!" );											
											double x1 = Double.Parse( "" + mD.Groups[1], CultureInfo.InvariantCulture );
											double y1 = Double.Parse( "" + mD.Groups[2], CultureInfo.InvariantCulture );
											double x2 = Double.Parse( "" + mD.Groups[3], CultureInfo.InvariantCulture );
											double y2 = Double.Parse( "" + mD.Groups[4], CultureInfo.InvariantCulture );
											arc.Add( new Location( x1, y1 ) );
											arc.Add( new Location( x2, y2 ) );
										}
									}
									
									arcList.Add( arc );
								}
								else
								{
									Match endMatch = endRegex.Match( s );
									if ( endMatch.Success ) 
									{
										log.debug( "End of ARC section" );
										mode = NONE;
									}
								}
								break;
							case TX7:
								// Created for every line, but stored only when the line is not the
								// end marker.
								Label label = new Label();
								Match tx7EndMatch = endRegex.Match( s );
								if ( tx7EndMatch.Success ) 
								{
									log.debug( "End of TX7 Section" );
									// One more line after the end marker is consumed unparsed.
									s = sr.ReadLine();
									lineNum++;
									mode = NONE;
								}
								else
								{
									log.debug( "TX7 LINE: [" + s + "]" );
									Regex tx7Line1Regex = new Regex( @"^(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})$" );
									Match tx7Line1Match = tx7Line1Regex.Match( s );
									if ( tx7Line1Match.Success ) 
									{
										label.userId = int.Parse( "" + tx7Line1Match.Groups[1] );
										label.level = int.Parse( "" + tx7Line1Match.Groups[2] );
										label.numTextLineVertices = int.Parse( "" + tx7Line1Match.Groups[3] );
										label.numArrowVertices = int.Parse( "" + tx7Line1Match.Groups[4] );
										label.font = int.Parse( "" + tx7Line1Match.Groups[5]);
										//skip offset - NA
										label.chars = int.Parse( "" + tx7Line1Match.Groups[7] );
										log.debug( "UserID=[" + label.userId + "] Level=[" + label.level + "] NumTextLineVertices=[" + label.numTextLineVertices + "] numArrowVertices=[" + label.numArrowVertices + "] Font=[" + label.font + "] Chars=[" + label.chars + "] "  );
									}
									else
									{
										log.warning( "Badly formed TX7 line(1) [" + lineNum + "]." );
									}
									s = sr.ReadLine();
									lineNum++;
									Regex tx7Line2Regex = new Regex( @"^(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})(.{10})$" );
									Match tx7Line2Match = tx7Line2Regex.Match( s );
									if ( tx7Line2Match.Success ) 
									{
										label.textJustification = int.Parse( "" + tx7Line2Match.Groups[1] );
										// A justification outside 0..8 throws here.
										log.debug( "textJustification=" + Label.textJustifyString[label.textJustification] );
									}
									else
									{
										log.warning( "Badly formed TX7 line(2) [" + lineNum + "]." );
									}
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									s = sr.ReadLine();
									lineNum++;
									
									log.debug( "TX7 line 9=[" + s + "]" );
									// Vertex counts are used as absolute values, with one 28-char
									// pair per line. A malformed line still uses up a line but
									// adds no vertex.
									for( int i = 0; i < Math.Abs(label.numTextLineVertices); i++ ) 
									{
										double x = 0;
										double y = 0;
										s = sr.ReadLine();
										lineNum++;
										Regex rTXe = new Regex( @"^(.{14})(.{14})$" );
										Match mTXs = rTXe.Match( s );
										if ( mTXs.Success ) 
										{
											x = Double.Parse( "" + mTXs.Groups[1], CultureInfo.InvariantCulture );
											y = Double.Parse( "" + mTXs.Groups[2], CultureInfo.InvariantCulture );
											label.textLineVertices.Add( new Location( x, y ) );				
										}
										else
										{
											log.warning( "Badly formed TX7 Vertex" );
										}
										log.debug( "Line Vertex [" + i + "]: [" + x + "," + y + "]" );												
									}
									for( int i = 0; i < Math.Abs(label.numArrowVertices); i++ ) 
									{
										double x = 0;
										double y = 0;
										s = sr.ReadLine();
										lineNum++;
										Regex rTXa = new Regex( @"^(.{14})(.{14})$" );
										Match mTXa = rTXa.Match( s );
										if ( mTXa.Success ) 
										{
											x = Double.Parse( "" + mTXa.Groups[1], CultureInfo.InvariantCulture );
											y = Double.Parse( "" + mTXa.Groups[2], CultureInfo.InvariantCulture );
											label.arrowVertices.Add( new Location( x, y ) );				
										}
										else
										{
											log.warning( "Badly formed TX7 Vertex" );
										}
										log.debug( "Arrow Vertex [" + i + "]: [" + x + "," + y + "]" );												
									}

									
									//Finally...
									label.text = sr.ReadLine();
									log.debug( "Label: [" + label.text + "]" );
									log.debug( "Created label:" + label.toString() );
									labelList.Add( label );
								}
								break;
							case SIN:
								log.debug( "SIN mode not implemented" );
								break;
							case PRJ:
								log.debug( "PRJ mode not implemented" );
								break;
							case LOG:
								log.debug( "LOG mode not implemented" );
								break;
							default:
								log.warning( "GeoData default case reached?!" );
								break;
						}
					}
				}//for( String s = ...)
				sr.Close();
				
				return;
			} catch( FileNotFoundException fnfe ) 
			{
				log.warning( "GeoData file read error" );
				// A missing file is logged and rethrown, so constructing the Layer fails.
				throw fnfe;
			} finally 
			{
				//nothing to do
			}
		}
		
		/// <summary>
        /// Render the layer in a given painting event, with a given width and height.
        /// </summary>
        /// <param name="sender">The calling object from the paintEvent.</param>
        /// <param name="e">The current paint event.</param>
        /// <param name="width">The current width of the window.</param>
        /// <param name="height">The current height of the window.</param>
        /// <param name="x">The current x position of the mouse, scaled to the window coordinates.</param>
        /// <param name="y">The current y position of the mouse, scaled to the window coordinates.</param>
        /// <param name="zoom">The zoom factor to use in painting the layer</param>
        /// <param name="penWidth">The pen width to use when painting this layer</param>
		public void paint( object sender, PaintEventArgs e, int width, int height, double x, double y, double zoom, int penWidth )
		{
			log.debug( "Painting " + name + "with width=" + width + " height=" + height + " x=" + x + " y=" + y + " zoom=" + zoom + " penWidth=" + penWidth );
			
			//Start by painting text labels, since they're in the saddest spot.
			foreach( Label l in labelList ) 
			{
				l.paint( sender, e, width, height, x, y, zoom, color );
			}

			//Next, drawing the locations
			foreach( Location l in locationList ) 
			{
				l.paint( sender, e, width, height, x, y, zoom, color, penWidth );
			}

			//Finally, drawing the arcs
			foreach( Arc a in arcList ) 
			{
				a.paint( sender, e, width, height, x, y, zoom, color, penWidth );
			}
		}
	}
}
