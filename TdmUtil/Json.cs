using System;
using System.Text;
namespace TdmUtil
{
    /**
     * A PjsonImmutable is a value that can't be changed. There are five
     * types of PjsonImmutable values:
     * <ul>
     *	  <li>{@link PjsonObj}</li>
     *	  <li>{@link PjsonString}</li>
     *	  <li>{@link PjsonNumber}</li>
     *	  <li>{@link PjsonBool}</li>
     *	  <li>{@link PjsonNull}</li>
     * </ul>
     */
    public abstract class PjsonImmutable
    {

        /**
         * Make a PjsonImmutable value from an external representation.
         *
         * @param x
         *			A Pjson tokenizer positioned to the first character of the
         *			PjsonImmutable value.
         * @return A Pjson value.
         * @throws PjsonException If there is a syntax error in the source string.
         */
        public static PjsonImmutable parseImmutable(PjsonTokener x)
        {
            PjsonImmutable r;

            // PjsonImmutables are subtype friendly, anything inside a Json message must be
            // a valid immutable. 
            // Note: There is a good argument for using subtype friendliness only at the
            // highest level of the message. i.e. the root object must be a valid object

            r = PjsonString.parse(x);
            if (r != null)
                return r;

            r = PjsonNumber.parse(x);
            if (r != null)
                return r;

            r = PjsonBool.parse(x);
            if (r != null)
                return r;

            r = PjsonNull.parse(x);
            if (r != null)
                return r;

            return PjsonObj.NULL;
        }

        public abstract string getString();
    }

    /**
     * PjsonNull is the immutable value of a Json null.
     *
     * PjsonObj.NULL is equivalent to the value that different programming languages
     * use to signify unassigned or default reference types. (NULL in Pascal & C,
     * Nil in Small talk, None in Python, nil in Lisp).
     */
    public class PjsonNull : PjsonImmutable
    {
        /**
         * Get the "null" string value.
         *
         * @return The string "null".
         */
        public override string getString()
        {
            return ToString();
        }

        /**
         * Get the "null" string value.
         *
         * @return The string "null".
         */
        public override string ToString()
        {
            return "null";
        }

        /**
         * Make a PjsonNull from a PjsonTokener positioned at the "null" literal.
         *
         * @param x
         *			A source tokener to draw characters from.
         * @return The PjsonObj.NULL value, or null if the next value is not a null.
         */
        public static PjsonNull parse(PjsonTokener x)
        {
            char c = x.nextClean();
            if (c != 'n')
            {
                x.back();
                return null;
            }
            StringBuilder sb = new StringBuilder();

            for (; c >= ' ' && c != ':' && c != ',' && c != ']' &&
                c != '}' && c != '/'; c = x.next())
            {
                sb.Append(c);
            }
            x.back();

            // Real Json null is lower-case null
            string result = sb.ToString().Trim();
            if (result == "null")
                return PjsonObj.NULL;
            else
                throw new PjsonException("Null decoding error");

        }
    }

    /**
     * A PjsonString is an immutable string, printed quoted with its escapes.
     */
    public class PjsonString : PjsonImmutable
    {
        private string source;

        public PjsonString(string s)
        {
            source = s;
        }

        public override string getString()
        {
            return source;
        }

        public override string ToString()
        {
            return PjsonHelper.enquote(source);
        }

        /**
         * Make a PjsonString from a PjsonTokener positioned at a quoted string.
         *
         * @return The string, or null if the next value is not quoted.
         * @throws PjsonException If the string is not closed or an escape is cut short.
         */
        public static PjsonString parse(PjsonTokener x)
        {
            if (x.nextClean() != '"')
            {
                x.back();
                return null;
            }
            StringBuilder sb = new StringBuilder();
            for (char c = x.next(); c != '"'; c = x.next())
            {
                if (c == '\0' || c == '\n' || c == '\r')
                    throw new PjsonException("Unterminated string");
                if (c == '\\')
                {
                    c = x.next();
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 't': c = '\t'; break;
                        case 'n': c = '\n'; break;
                        case 'f': c = '\f'; break;
                        case 'r': c = '\r'; break;
                        case 'u':
                            string hex = "";
                            for (int i = 0; i < 4; i++)
                                hex += x.next();
                            try
                            {
                                c = (char)Convert.ToInt32(hex, 16);
                            }
                            catch (Exception)
                            {
                                throw new PjsonException("Illegal escape \\u" + hex);
                            }
                            break;
                        case '\0':
                            throw new PjsonException("Unterminated string");
                    }
                }
                sb.Append(c);
            }
            return new PjsonString(sb.ToString());
        }
    }

    /**
     * A PjsonBool is an immutable that represents a boolean, true or false.
     */
    public class PjsonBool : PjsonImmutable
    {
        private bool source;



        /**
         * A boolean.
         */
        public PjsonBool(bool s)
        {
            source = s;
        }

        public PjsonBool(string s)
        {
            source = (s == "true") ? true : false;
        }

        public bool getBool()
        {
            return source;
        }

        public override string getString()
        {
            return ToString();
        }


        public override string ToString()
        {
            if (this.source)
            {
                return "true";
            }
            else
            {
                return "false";
            }
        }

        public static PjsonBool parse(PjsonTokener x)
        {
            char c = x.nextClean();
            switch (c)
            {
                case 't':
                case 'f':
                    StringBuilder sb = new StringBuilder();

                    for (; c >= ' ' && c != ':' && c != ',' && c != ']' &&
                        c != '}' && c != '/'; c = x.next())
                    {
                        sb.Append(c);
                    }
                    x.back();

                    // Real Json booleans are lower-case
                    string result = sb.ToString().Trim();
                    if (result == "true" || result == "false")
                        return new PjsonBool(result);
                    else
                        throw new PjsonException("Boolean decoding error");


                default:
                    x.back();
                    return null;
            }
        }
    }




}
