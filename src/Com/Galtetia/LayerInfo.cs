/*
 * Keeps the fixed table of known geodata layers and their display settings, all keyed by the short
 * file name: long display name, colour, pen width and a visibility flag. The constructor creates
 * empty tables and then MakeHashes fills the name, colour and pen width tables. Visibility starts
 * empty and is filled lazily by LayerIsVisible and ToggleLayer, and a layer with no visibility
 * entry counts as visible. GetConfig writes these settings out as text blocks, while the menu item
 * and available layer lists are only reset here, by ClearAvailableLayers.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace Com.Galtetia
{
	class LayerInfo
	{
		public Hashtable layerHash;
		public Hashtable colorHash;
		public Hashtable penWidthHash;
		/// <summary>
		/// Maps short file name to bool and holds only names that were queried or toggled, so a
		/// missing key means visible.
		/// </summary>
		public Hashtable layerVisibility;
		//Arraylist of all available data layers
		public ArrayList availableLayers;
		//ArrayList of all available menu items
		public ArrayList menuItems;
		
		public LayerInfo()
		{
			layerHash = new Hashtable();
			layerVisibility = new Hashtable();
			colorHash = new Hashtable();
			penWidthHash = new Hashtable();
			menuItems = new ArrayList();
			availableLayers = new ArrayList();
			
			// MakeHashes uses Add, so it can run only once per instance; a second call throws on
			// the duplicate keys.
			MakeHashes();
		}
		
		public String GetConfig()
		{
			String ret = "";
			// Writes one block per known layer, in the Hashtable's own key order rather than the
			// order the keys were added. A layer whose visibility was never recorded looks up
			// null, which string concatenation turns into an empty visible value.
			foreach( String s in layerHash.Keys ) 
			{
				ret += "layer-" + s + "\r\n";
				ret += "{\r\n";
				ret += "  longName:" + layerHash[s] + ";\r\n";
				ret += "  visible:" + layerVisibility[s] + ";\r\n";
				ret += "  color:" + colorHash[s].ToString() + ";\r\n";
				ret += "  penWidth:" + penWidthHash[s].ToString() + ";\r\n";
				ret += "}\r\n";
				ret += "\r\n";
			}
			return ret;
		}
		
		public void ToggleLayer( String layerLongName )
		{
			String layerShortName = "";
			
			//find the short layer name
			foreach( String s in layerHash.Keys ) 
			{
				// Linear search of the long names; if more than one short name maps to the same
				// long name, the last one met in enumeration order wins.
				if ( (String)layerHash[s] == layerLongName ) 
				{
					layerShortName = s;
				}
			}
			if ( layerVisibility.ContainsKey( layerShortName ) ) {
				layerVisibility[layerShortName] = !(bool)layerVisibility[layerShortName];
			}
			else 
			{//previously empty layer, which should really be considered active unless altered...
				// No entry yet means the layer was shown as visible, so the first toggle records
				// it as hidden.
				layerVisibility.Add( layerShortName, false );
			}
		}
		
		public void ClearAvailableLayers()
		{
			foreach( MenuItem m in menuItems ) 
			{
				m.Dispose();
			}
			// Fresh lists are assigned after the old menu items are disposed; the layer tables are
			// left untouched.
			menuItems = new ArrayList();
			availableLayers = new ArrayList();
		}
		
		public bool LayerIsVisible( String name )
		{
			if ( layerVisibility.ContainsKey( name ) ) 
			{
				return (bool)layerVisibility[name];
			}
			else 
			{
				// Querying an unseen name records it as visible, so this check also adds entries.
				layerVisibility.Add( name, true );
				return true;
			}
		}
		
		public void MakeAllLayersVisible( bool value )
		{
			//Set all the menu items to the given checked state
			foreach( MenuItem m in menuItems ) 
			{
				m.Checked = value;
			}

			//Set all the layer visibilities to the given value
			Hashtable ht = (Hashtable)layerVisibility.Clone();
			// Enumerates a copy of the keys because setting a value through the indexer while
			// enumerating the same Hashtable makes its enumerator throw. Only names already
			// present change, so layers never queried still default to visible even after passing
			// false.
			foreach( String s in ht.Keys ) 
			{
				layerVisibility[s] = value;
			}
		}
		
		public void MakeHashes(){
			//layerHash is used to map between the original file name (key) and the long name (value)
			layerHash.Add( "aepoint.e00", "Airports" );
			// Alpha 255 makes every layer colour fully opaque; pen widths are stored as boxed ints
			// and read back by key.
			colorHash.Add( "aepoint.e00", Color.FromArgb( 255, 255, 0, 0 ) );
			penWidthHash.Add( "aepoint.e00", 4 );

			layerHash.Add( "clline.e00", "Cultural Landmarks (lines)" );
			colorHash.Add( "clline.e00", Color.FromArgb( 255, 192, 128, 0 ) );
			penWidthHash.Add( "clline.e00", 1 );

			layerHash.Add( "clpoint.e00", "Cultural Landmarks (points)" );
			colorHash.Add( "clpoint.e00", Color.FromArgb( 255, 192, 128, 0 ) );
			penWidthHash.Add( "clpoint.e00", 1 );

			layerHash.Add( "dnnet.e00", "Drainage (network)" );
			colorHash.Add( "dnnet.e00", Color.FromArgb( 255, 128, 128, 255 ) );
			penWidthHash.Add( "dnnet.e00", 1 );

			layerHash.Add( "dnpoint.e00", "Drainage (points)" );
			colorHash.Add( "dnpoint.e00", Color.FromArgb( 255, 128, 128, 255 ) );
			penWidthHash.Add( "dnpoint.e00", 1 );

			layerHash.Add( "dspoint.e00", "Drainage Supplemental (points)" );
			colorHash.Add( "dspoint.e00", Color.FromArgb( 255, 128, 128, 255 ) );
			penWidthHash.Add( "dspoint.e00", 1 );

			layerHash.Add( "hsline.e00", "Hypsography Supplemental (lines)" );
			colorHash.Add( "hsline.e00", Color.FromArgb( 255, 64, 192, 64 ) );
			penWidthHash.Add( "hsline.e00", 1 );

			layerHash.Add( "hspoint.e00", "Hypsography Supplemental (points)" );
			colorHash.Add( "hspoint.e00", Color.FromArgb( 255, 64, 192, 64 ) );
			penWidthHash.Add( "hspoint.e00", 1 );

			layerHash.Add( "hynet.e00", "Hypsography (network)" );
			colorHash.Add( "hynet.e00", Color.FromArgb( 255, 64, 128, 64 ) );
			penWidthHash.Add( "hynet.e00", 1 );

			layerHash.Add( "hypoint.e00", "Hypsography (points)" );
			colorHash.Add( "hypoint.e00", Color.FromArgb( 255, 64, 128, 64 ) );
			penWidthHash.Add( "hypoint.e00", 1 );

			layerHash.Add( "lcpoint.e00", "Land Cover (points)" );
			colorHash.Add( "lcpoint.e00", Color.FromArgb( 255, 64, 255, 64 ) );
			penWidthHash.Add( "lcpoint.e00", 1 );

			layerHash.Add( "lcpoly.e00", "Land Cover (polygons)" );
			colorHash.Add( "lcpoly.e00", Color.FromArgb( 255, 64, 255, 64 ) );
			penWidthHash.Add( "lcpoly.e00", 1 );

			layerHash.Add( "ofline.e00", "Ocean Feature (lines)" );
			colorHash.Add( "ofline.e00", Color.FromArgb( 255, 64, 64, 255 ) );
			penWidthHash.Add( "ofline.e00", 1 );

			layerHash.Add( "ofpoint.e00", "Ocean Feature (points)" );
			colorHash.Add( "ofpoint.e00", Color.FromArgb( 255, 255, 255, 255 ) );
			penWidthHash.Add( "ofpoint.e00", 1 );

			layerHash.Add( "phline.e00", "Physiography (lines)" );
			colorHash.Add( "phline.e00", Color.FromArgb( 255, 0, 255, 0 ) );
			penWidthHash.Add( "phline.e00", 1 );

			layerHash.Add( "ponet.e00", "Political Ocean (network)" );
			colorHash.Add( "ponet.e00", Color.FromArgb( 255, 128, 128, 255 ) );
			penWidthHash.Add( "ponet.e00", 2 );

			layerHash.Add( "popoint.e00", "Political Ocean (points)" );
			colorHash.Add( "popoint.e00", Color.FromArgb( 255, 128, 128, 255 ) );
			penWidthHash.Add( "popoint.e00", 1 );

			layerHash.Add( "pppoint.e00", "Populated Places (points)" );
			colorHash.Add( "pppoint.e00", Color.FromArgb( 255, 255, 255, 0 ) );
			penWidthHash.Add( "pppoint.e00", 2 );

			layerHash.Add( "pppoly.e00", "Populated Places (polygons)" );
			colorHash.Add( "pppoly.e00", Color.FromArgb( 255, 255, 255, 0 ) );
			penWidthHash.Add( "pppoly.e00", 2 );

			layerHash.Add( "rdline.e00", "Roads (lines)" );
			colorHash.Add( "rdline.e00", Color.FromArgb( 255, 192, 0, 0 ) );
			penWidthHash.Add( "rdline.e00", 1 );

			layerHash.Add( "rrline.e00", "Railroads (lines)" );
			colorHash.Add( "rrline.e00", Color.FromArgb( 255, 0, 0, 0 ) );
			penWidthHash.Add( "rrline.e00", 1 );

			layerHash.Add( "tsline.e00", "Transportation Structures (lines)" );
			colorHash.Add( "tsline.e00", Color.FromArgb( 255, 0, 128, 0 ) );
			penWidthHash.Add( "tsline.e00", 1 );

			layerHash.Add( "utline.e00", "Utilities (lines)" );
			colorHash.Add( "utline.e00", Color.FromArgb( 255, 128, 128, 128 ) );
			penWidthHash.Add( "utline.e00", 1 );

			layerHash.Add( "vgpoly.e00", "Vegetation (polygons)" );
			colorHash.Add( "vgpoly.e00", Color.FromArgb( 255, 0, 255, 0 ) );
			penWidthHash.Add( "vgpoly.e00", 1 );
		}
	}
}
