using System;

namespace Com.Galtetia
{
	/// <summary>
	/// Application logger
	/// </summary>
	class Log
	{
		/// <summary>
		/// Available log levels:  DEBUG, NOTICE, WARNING, ERROR
		/// </summary>
		public static int DEBUG = 0;
		public static int NOTICE = 1;
		public static int WARNING = 2;
		public static int ERROR = 3;

		/// <summary>
		/// Store the log level
		/// </summary>
		private int level = WARNING;

		/// <summary>
		/// Long names of the log levels
		/// </summary>
		private string[] levelString = new string[] {"DEBUG  ","NOTICE ","WARNING","ERROR  "};

		/// <summary>
		/// Constructor
		/// </summary>
		public Log() {}

		/// <summary>
		/// Constructor
		/// </summary>
		public Log(int i) {
			Level = i;
		}

		/// <summary>
		/// Set the log level
		/// </summary>
		public int Level {
			get { return level; }
			// Any int is accepted. A value above ERROR silences all output.
			set { level = value; }
		}

		/// <summary>
		/// log something at debug level
		/// </summary>
		/// <param name="s">string to log</param>
		public void debug(string s) {
			display(s,DEBUG);
		}

		/// <summary>
		/// log something at notice level
		/// </summary>
		/// <param name="s">string to log</param>
		public void notice(string s) {
			display(s,NOTICE);
		}

		/// <summary>
		/// log something at warning level
		/// </summary>
		/// <param name="s">string to log</param>
		public void warning(string s) {
			display(s,WARNING);
		}

		/// <summary>
		/// log something at error level
		/// </summary>
		/// <param name="s">string to log</param>
		public void error(string s) {
			display(s,ERROR);
		}

		/// <summary>
		/// Display something to stdout
		/// </summary>
		/// <param name="s">string to display</param>
		/// <param name="thisLevel">log level at which to display</param>
		private void display(string s, int thisLevel) {
			// Only messages at or above the current level print. With the default WARNING, debug
			// and notice output is dropped.
			if ( thisLevel >= level ) {
				// The level names are indexed by thisLevel, so DEBUG through ERROR must stay 0 to
				// 3 in the same order as this array. The names are padded to seven characters so
				// messages line up.
				Console.WriteLine(GetTime() + " " + levelString[thisLevel] + " : " + s);
			}
		}

		/// <summary>
		/// Log a timestamp
		/// </summary>
		/// <returns>timestamp</returns>
		private string GetTime() {
			string retVal = "";
			// The clock is read once so every field comes from the same instant.
			DateTime time = DateTime.Now;
			int hour = time.Hour,
				minute = time.Minute,
				second = time.Second,
				month = time.Month,
				day = time.Day,
				year = time.Year;

			retVal = year.ToString();
			// Single-digit fields are zero-padded, so month 3 becomes "03".
			retVal += "/" + (month >= 10 ? month.ToString() : "0" + month.ToString());
			retVal += "/" + (day >= 10 ? day.ToString() : "0" + day.ToString());
			retVal += " " + (hour >= 10 ? hour.ToString() : "0" + hour.ToString());
			retVal += ":" + (minute >= 10 ? minute.ToString() : "0" + minute.ToString());
			retVal += ":" + (second >= 10 ? second.ToString() : "0" + second.ToString());

			return retVal;
		}
	}
}
