/*
 * Turns a string into a double-quoted, JSON-style literal without needing a Pjson object.
 */
using System;
using System.Text;
namespace TdmUtil
{
    /**
     * This class is for Json helper functions that do not need a pjson object
     */
    public class PjsonHelper
    {
        public static string enquote(string s)
        {
            // Null and empty both give the two-character literal "".
            if (s == null || s.Length == 0)
            {
                return "\"\"";
            }
            char c;
            int i;
            int len = s.Length;
            // The capacity covers the two quotes plus a little room for escapes; the builder grows
            // as needed.
            StringBuilder sb = new StringBuilder(len + 4);
            sb.Append('"');
            for (i = 0; i < len; i += 1)
            {
                c = s[i];
                // Backslash, double quote and '>' are each written with a backslash in front.
                if ((c == '\\') || (c == '"') || (c == '>'))
                {
                    sb.Append('\\');
                    sb.Append(c);
                }
                else if (c == '\b')
                {
                    sb.Append("\\b");
                }
                else if (c == '\t')
                {
                    sb.Append("\\t");
                }
                else if (c == '\n')
                {
                    sb.Append("\\n");
                }
                else if (c == '\f')
                {
                    sb.Append("\\f");
                }
                else if (c == '\r')
                {
                    sb.Append("\\r");
                }
                else
                {
                    if (c < ' ')
                    {
                        string t;
                        byte b = System.Convert.ToByte(c);
                        t = "000" + b.ToString("X2");
                        sb.Append("\\u" + t.Substring(t.Length - 4));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
            }
            sb.Append('"');
            return sb.ToString();
        }
    }
}
