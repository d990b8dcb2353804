/*
 * JSON object that keeps insertion order. contentMap holds values by key string, and keyList
 * records each key once, in first-insertion order, for getKeys and ToString. Put, createObj and
 * createArr lock contentMap, change it, and call notifyChange after the lock is released. The
 * Quiet variants change contents without locking or notifying, for use inside those locks. parse
 * reads tokens from a PjsonTokener: nested objects and arrays become children sharing this
 * object's service, and scalars come from PjsonImmutable.parseImmutable. Copies are made by
 * serializing with ToString and parsing the text again.
 */
using System;
using System.Collections;
using System.Text;


namespace TdmUtil
{
    public class PjsonObj : Pjson
    {
        //encapsulation

        public int length()
        {
            // Counts distinct keys, since PutIntern adds each key to keyList only once; getCount
            // returns the same value.
            return this.keyList.Count;
        }

        //internal structure
        private Hashtable contentMap = new Hashtable();
        /// <summary>
        /// Putting a, then b, then a again gives the order a, b: the value of a is replaced, but a
        /// keeps its first position.
        /// </summary>
        private ArrayList keyList = new ArrayList();

        public PjsonObj()
        {
        }

        public int getCount()
        {
            return this.keyList.Count;
        }

        public PjsonObj(PjsonService service)
            : base(service)
        {
        }

        /// <summary>
        /// Neither locks nor notifies; callers that need thread safety hold the contentMap lock
        /// around it.
        /// </summary>
        protected PjsonObj PutIntern(String key, object val)
        {
            this.contentMap[key] = val;
            if (!this.keyList.Contains(key)) this.keyList.Add(key);
            return this;
        }

        protected PjsonObj createObjQuiet(String key)
        {
            PjsonObj obj = null;
            obj = createChildObj();
            PutIntern(key, obj);
            return obj;
        }

        /// <summary>
        /// Any value already under the key is replaced by the new empty child, which is returned
        /// for filling.
        /// </summary>
        public PjsonObj createObj(String key)
        {
            PjsonObj obj = null;
            lock (this.contentMap)
            {
                obj = createObjQuiet(key);
            }
            notifyChange();
            return obj;
        }

        protected PjsonArray createArrQuiet(String key)
        {
            PjsonArray arr = null;
            arr = createChildArr();
            PutIntern(key, arr);
            return arr;
        }

        public PjsonArray createArr(String key)
        {
            PjsonArray arr = null;
            lock (contentMap)
            {
                arr = createArrQuiet(key);
            }
            notifyChange();
            return arr;
        }

        //methods
        public override object getObj(object key)
        {
            object ret = null;
            lock (this.contentMap)
            {
                // The key is converted with ToString, so an integer 3 looks up the entry "3".
                ret = this.contentMap[key.ToString()];
            }
            return ret;
        }

        /// <summary>
        /// Null maps to the shared NULL. A PjsonObj or PjsonArray is deep-copied by serializing and
        /// reparsing into a new child, so later edits to the source don't show here.
        /// </summary>
        protected PjsonObj PutQuiet(String key, object val)
        {
            if (val == null)
            {
                PutIntern(key, NULL);
            }
            else if (val is PjsonImmutable)
            {
                PutIntern(key, val);
            }
            else if (val is PjsonObj)
            {
                PjsonObj newJson = createObjQuiet(key);
                newJson.parse(val.ToString());
            }
            else if (val is PjsonArray)
            {
                PjsonArray newArr = createArrQuiet(key);
                newArr.parse(new PjsonTokener(val.ToString()));
            }
            else if (val is int || val is long || val is float || val is double || val is decimal)
            {
                // Only these five types count as numbers and are stored as a double; short, byte
                // or uint fall through to the string branch.
                PutIntern(key, new PjsonNumber(Convert.ToDouble(val)));
            }
            else if (val is Boolean)
            {
                PutIntern(key, new PjsonBool((Boolean)val));
            }
            else
            {
                // Anything else is stored as its ToString text, so a char 'x' becomes the string
                // "x".
                PutIntern(key, new PjsonString(val.ToString()));
            }
            return this;
        }

        public PjsonObj Put(String key, object val)
        {
            lock (this.contentMap)
            {
                PutQuiet(key, val);
            }
            notifyChange();
            return this;
        }

        /// <summary>
        /// The copy is made through text and has no service, so edits to it are neither reported
        /// nor seen here.
        /// </summary>
        public PjsonObj detach()
        {
            PjsonObj newObj = new PjsonObj();
            newObj.parse(this.ToString());
            return newObj;
        }

        public IEnumerator getKeys()
        {
            return this.keyList.GetEnumerator();
        }

        //accumulate : if contentMap doesn't contain key, insert (key, val),
        //else create an array with [origval,nwVal]
        public PjsonObj accumulate(String key, object val)
        {
            // A missing key stores val plainly. A second value turns the entry into an array:
            // ("k",1) gives 1, ("k",2) gives [1,2], and ("k",3) gives [1,2,3]. A key holding the
            // NULL marker counts as present, because NULL is not a C# null.
            object obj = this.contentMap[key];
            if (obj == null)
            {
                this.Put(key, val);
                return this;
            }
            PjsonArray arr;
            if (obj is PjsonArray)
            {
                arr = (PjsonArray)obj;
                arr.Add(val);
                return this;
            }
            //create array
            arr = this.createArr(key);
            arr.Add(obj);
            arr.Add(val);
            return this;
        }

        public PjsonObj remove(String key)
        {
            // Removes the key from both structures; the remaining keys keep their order.
            this.contentMap.Remove(key);
            this.keyList.Remove(key);
            return this;
        }

        /// <returns>"{...}"</returns>
        public override String ToString()
        {
            object val = null;
            StringList ss = new StringList();
            // Keys are written in keyList order, each passed through PjsonHelper.enquote and
            // followed by ':' and the value's ToString.
            IEnumerator it = this.keyList.GetEnumerator();
            String key;
            String valStr = "";
            lock (this.contentMap)
            {
                while (it.MoveNext())
                {
                    key = (String)it.Current;
                    if (key == null) break;
                    val = this.contentMap[key];
                    valStr = "";
                    if (val is PjsonObj || val is PjsonArray || val is PjsonImmutable)
                        valStr = val.ToString();
                    ss.Add(PjsonHelper.enquote(key) + ":" + valStr);
                }
            }
            return '{' + ss.join(",") + '}';
        }

        /// <summary>
        /// Neither ClearQuiet nor Clear calls notifyChange; only Clear takes the lock.
        /// </summary>
        public void ClearQuiet()
        {
            this.contentMap.Clear();
            this.keyList.Clear();
        }

        public void Clear()
        {
            lock (contentMap)
            {
                ClearQuiet();
            }
        }

        public bool parse(String input)
        {
            return parse(new PjsonTokener(input));
        }

        //taken from JSONObject::parseKey
        private String parseKey(PjsonTokener x)
        {
            // A quoted key is tried first. Otherwise, characters are read until a control
            // character or one of : , ] } /, then back() returns the delimiter to the caller and
            // the text is trimmed, so " name :" yields "name".
            PjsonString keyString = PjsonString.parse(x);
            if (keyString != null)
            {
                return keyString.getString();
            }

            char c = x.nextClean();
            StringBuilder sb = new StringBuilder();

            while (c >= ' ' && c != ':' && c != ',' && c != ']' && c != '}' && c != '/')
            {
                sb.Append(c);
                c = x.next();
            }

            // process the trailing chars: ' ', '\t' etc.
            x.back();
            return sb.ToString().Trim();
        }

        public bool parse(PjsonTokener x)
        {
            // Parsed keys are merged into existing contents without clearing them first; an empty
            // "{}" returns true at once.
            if (x.nextClean() != '{')
                throw new PjsonException("A JSONObject must begin with '{'");

            while (true)
            {
                String key = ""; 
                char cc = x.nextClean();
                // A zero character from the tokener means the input ended before the closing
                // brace.
                if (cc == 0)
                    throw new Exception("A PjsonObj must end with '}'");
                if (cc == '}')
                    return true;
                x.back();
                key = parseKey(x);

                if (x.nextClean() != ':')
                    throw new Exception("Expected a ':' after a key");

                char z = x.nextClean();
                // The first character only picks the value kind; back() pushes it back so the
                // child parser sees '{' or '[' itself.
                if (z == '{')
                {
                    x.back();
                    PjsonObj obj = this.createObj(key);
                    obj.parse(x);
                }
                else if (z == '[')
                {
                    x.back();
                    PjsonArray arr = this.createArr(key);
                    arr.parse(x);
                }
                else
                {
                    x.back();
                    PutIntern(key, PjsonImmutable.parseImmutable(x));
                }

                switch (x.nextClean())
                {
                    case ',':
                        // A trailing comma before '}' is accepted, so {"a":1,} parses.
                        if (x.nextClean() == '}')
                            return true;
                        x.back();
                        break;
                    case '}':
                        return true;
                    default:
                        throw new Exception("Expected a ',' or '}'");
                }
            }
        }

        /// <summary>
        /// One shared marker instance stores a null value in every object.
        /// </summary>
        public static readonly PjsonNull NULL = new PjsonNull();
    }
}
