/*
 * Saves the head Pjson tree to a text file and loads it back. syncOut serializes the head inside
 * the service's timed wait and writes the file after releasing it. syncIn reads the whole file
 * first and parses it into the head only if the wait succeeds within maxWait.
 */
using System.IO;

namespace TdmUtil {
	public class PjsonFileService : PjsonService {

		string filename;

		public PjsonFileService(string filename) {
			this.filename = filename;
		}

		public override bool syncOut() {
			string str = "";
			bool retVal = false;       	// assume false
			if(timedWait(maxWait())) {
				str = getHead().ToString();
				release();
				retVal = true;
			}
			if(!retVal) {
				return false;
			}
			// A write error returns false.
			try {
				using(TextWriter tw = new StreamWriter(filename)) {
					tw.Write(str);
				}
			}
			catch {
				retVal = false;
			}
			return retVal;
		}

		public override bool syncIn() {
			string str = null;
			try {
				using(TextReader tr = new StreamReader(filename)) {
					str = tr.ReadToEnd();
				}
			}
			catch {
			}
			// A missing or unreadable file leaves str null, so false is returned and the head is
			// not changed.
			if(str == null) {
				return false;
			}

			if(timedWait(maxWait())) {
				getHead().parse(str);
				release();
				return true;
			}
			return false;
		}
	}
}
