/*
 * Abstract base for JSON containers that can be bound to a PjsonService. syncOut, syncIn, wait,
 * release and notifyChange all forward to the service when one is set. Without a service they fall
 * back: sync calls return false, wait returns true, and release and notifyChange do nothing.
 * Children made through createChildArr/createChildObj get the same service, so a whole tree
 * reports to one service. Typed getters sit on the abstract getObj and return the caller's default
 * when a key is missing or holds another type.
 */
using System;
using System.Net.Sockets;

namespace TdmUtil
{
    // abtract parent class of PjsonObj & PjsonArray
    public abstract class Pjson
    {
        /// <summary>
        /// Null marks a standalone tree; every service call below is then skipped.
        /// </summary>
        private PjsonService service;

        public Pjson()
        {
            this.service = null;
        }

        public Pjson(PjsonService service)
        {
            this.service = service;
        }

        // abstract functions
        public abstract object getObj(object key);

        public bool syncOut()
        {
            if (this.service == null) return false;
            return this.service.syncOut();
        }

        public bool syncIn()
        {
            if (this.service == null) return false;
            return this.service.syncIn();
        }

        public bool wait()
        {
            // With no service, wait succeeds at once, so code that waits and then releases still
            // proceeds.
            if (this.service == null) return true;
            return this.service.wait();
        }

        public void release()
        {
            if (this.service == null) return;
            this.service.release();
        }

        protected void notifyChange()
        {
            if (this.service == null) return;
            this.service.notifyChange(this);
        }

        protected PjsonArray createChildArr()
        {
            return new PjsonArray(service);
        }

        protected PjsonObj createChildObj()
        {
            return new PjsonObj(service);
        }

        public PjsonArray getJArr(object key)
        {
            return this.getObj(key) as PjsonArray;
        }

        public PjsonObj getJObj(object key)
        {
            return this.getObj(key) as PjsonObj;
        }

        /// <summary>
        /// Only a PjsonString yields text; a number or bool stored under the key returns def.
        /// </summary>
        public String getString(object key, String def)
        {
            PjsonString str = this.getObj(key) as PjsonString;
            if (str == null) return def;
            return str.getString();
        }

        /// <summary>
        /// A PjsonString is parsed by its text and any other value by ToString, using
        /// Boolean.Parse, which ignores case: "True" gives true, while "1" or "yes" throw and fall
        /// back to def.
        /// </summary>
        public bool getBool(object key, bool def)
        {
            object data = this.getObj(key);
            String s = null;
            if (data == null) return def;
            if (data is PjsonString)
            {
                PjsonString str = (PjsonString)data;
                s = str.getString();
            }
            else
            {
                s = data.ToString();
            }
            try
            {
                return Boolean.Parse(s);
            }
            catch (Exception e)
            {
            }
            return def;
        }

        /// <summary>
        /// A PjsonNumber goes through getInt; a PjsonString goes through Convert.ToInt32, so "42"
        /// gives 42, while "4.2", "abc" or an out-of-range value throw and return def.
        /// </summary>
        public int getInt(object key, int def)
        {
            object data = this.getObj(key);

            PjsonNumber obj = data as PjsonNumber;
            if (obj != null)
                return obj.getInt();

            //try to convert String->int
            PjsonString str = data as PjsonString;
            if (str == null) return def;
            try
            {
                return Convert.ToInt32(str.getString());
            }
            catch (Exception e) { }
            return def;
        }

        /// <summary>
        /// Unlike getInt, a numeric string is not converted here and returns def.
        /// </summary>
        public double getDouble(object key, double def)
        {
            PjsonNumber num = this.getObj(key) as PjsonNumber;
            if (num == null) return def;
            return num.getDouble();
        }


    }
}
