using System;
using System.Collections;

namespace TdmUtil {
	/// <summary>
	/// Ordered list of values; content is guarded by lock(content). Public mutators take that lock
	/// and call notifyChange after releasing it.
	/// </summary>
	public class PjsonArray : Pjson {

		ArrayList content = new ArrayList();
		public PjsonArray(PjsonService service) : base(service) {
		}

		// can add undigested parameter
		protected PjsonArray AddImm(PjsonImmutable val) {
			content.Add(val);
			return this;
		}

		// does not lock (so is only useful within classes to avoid calling monitor twice on the same object)
		protected PjsonArray AddQuiet(object val) {
			// Conversion: null becomes PjsonObj.NULL; int, long, float, double and decimal become
			// numbers; bool becomes a boolean; a PjsonObj or PjsonArray is copied; anything else
			// becomes a string of its ToString.
			if(val == null) {
				AddImm(PjsonObj.NULL);
			}
			else if(val is PjsonImmutable) {
				AddImm((PjsonImmutable)val);
			}
			else if(val is int) {
				AddImm(new PjsonNumber((int)val));
			}
			else if(val is long || val is Single || val is double || val is decimal) {
				AddImm(new PjsonNumber(Convert.ToDouble(val)));
			}
			else if(val is bool) {
                AddImm(new PjsonBool((bool)val));
			}
			else if(val is PjsonObj) {
				// A new child built from the object's text, so later changes to the original are
				// not seen. createObjQuiet has already appended it.
				PjsonObj newOne = createObjQuiet();
				newOne.parse(val.ToString());
			}
			else if(val is PjsonArray) {
				PjsonArray newArr = createArrQuiet();
				newArr.parse(new PjsonTokener(val.ToString()));
			}
			else {
				AddImm(new PjsonString(val.ToString()));
			}
			return this;
		}

		public PjsonArray Add(object val) {
			lock(content) {
				AddQuiet(val);
			}
			notifyChange();
			return this;
		}

		// does not lock (so is only useful within classes to avoid calling monitor twice on the same object)
		protected PjsonArray createArrQuiet() {
			PjsonArray child = null;
			child = createChildArr();
			content.Add(child);
			return child;
		}

		// initialize a null pjsonarray
		public PjsonArray createArr() {
			PjsonArray child = null;
			lock(content) {
				child = createArrQuiet();
			}
			notifyChange();
			return child;
		}

		// does not lock (so is only useful within classes to avoid calling monitor twice on the same object)
		protected PjsonObj createObjQuiet() {
			PjsonObj child = null;
			child = createChildObj();
			content.Add(child);
			return child;
		}

		// initialize a null pjsonobj
		public PjsonObj createObj() {
			PjsonObj child = null;
			lock(content) {
				child = createObjQuiet();
			}
			notifyChange();
			return child;
		}

		public override object getObj(object key) {
			object obj = null;

			// key must be a integer.
			lock(content) {
				// The key must be a boxed int, or the cast throws; an out-of-range index throws
				// from ArrayList.
				obj = content[(int)key];
			}
			return obj;
		}

		// return number of items in list
		public int getCount() {
			int n = 0;
			lock(content) {
				n = content.Count;
			}
			return n;
		}

		// joins member objects with separator string, literal even if obj is string
		protected string join(string separator) {
			object o;
			StringList sList = new StringList();
			for(int i = 0; i < content.Count; i++) {
				o = content[i];
				if(o != null) {
					if(o is Pjson || o is PjsonImmutable) {
						sList.Add(o.ToString());
					}
				}
			}
			return sList.join(separator);
		}

		/// <summary>
		/// joins members with separator, but if a member is a string the string representation is used (without quotes)
		/// </summary>
		/// <param name="separator"></param>
		/// <returns></returns>
		public string ToJoinString(string separator) {
			object o;
			StringList sList = new StringList();
			lock(content) {
				for(int i = 0; i < content.Count; i++) {
					o = content[i];
					if(o != null) {
						if(o is PjsonString) {
							PjsonString ps = (PjsonString)o;
							sList.Add(ps.getString());
						}
						else {
							sList.Add(o.ToString()); 
						}
					}
				}
			}
			return sList.join(separator);
		}

		public override string ToString() {
			string s = "[]";
			lock(content) {
				s = '[' + join(",") + ']';
			}
			return s;
		}

		/// <summary>
		/// Accepts '[' then values separated by ',' and a closing ']'. "[]" is empty, and one
		/// trailing comma is tolerated: "[1,2,]" gives two items. Each element goes through the
		/// public, notifying methods, so every element fires notifyChange.
		/// </summary>
		public void parse(PjsonTokener x) {
			if(x.nextClean() != '[') {
				throw new Exception("A PjsonArray must start with '['");
			}

			if(x.nextClean() == ']')
				return;
			x.back();
			for(; ; ) {
				char ch = x.nextClean();
				if(ch == '{') {
					x.back();
					// The child is appended before it is parsed, so element order follows the
					// text.
					PjsonObj child = createObj();
					child.parse(x);
				}
				else if(ch == '[') {
					x.back();
					PjsonArray child = createArr();
					child.parse(x);
				}
				else {
					x.back();
					Add(PjsonImmutable.parseImmutable(x));
				}
				switch(x.nextClean()) {
				case ',':
					if(x.nextClean() == ']')
						return;
					x.back();
					break;
				case ']':
					return;
				default:
					throw new Exception("Expected a ',' or ']'");
				}
			}
		}
	}
}
