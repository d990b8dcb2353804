/*
 * A JSON number held as a double, either given directly or parsed from a tokener, and written back
 * with the invariant culture so the decimal separator is a period.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Text;

namespace TdmUtil
{
    public class PjsonNumber : PjsonImmutable
    {
        private double source;

        public PjsonNumber(double s)
        {
            this.source = s;
        }

        public PjsonNumber(object s)
        {
            this.source = Convert.ToDouble(s.ToString());
        }

        public double getDouble()
        {
            return source;
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; values outside
        /// int's range throw OverflowException.
        /// </summary>
        public int getInt()
        {
            return Convert.ToInt32(source);
        }

        public override string getString()
        {
            return this.ToString();
        }

        public override string ToString()
        {
            return source.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// If the character from nextClean cannot start a number, it is pushed back and null is
        /// returned. Otherwise characters are collected until a control character or one of : , ] }
        /// /, the terminator is pushed back, and the text is parsed. For example, "1e3" gives 1000,
        /// and text that does not parse throws PjsonException.
        /// </summary>
        public static PjsonNumber parse(PjsonTokener x)
        {
            char c = x.nextClean();
            if (!char.IsDigit(c) && c != '.' && c != '-' && c != '+')
            {
                x.back();
                return null;
            }

            StringBuilder sb = new StringBuilder();
            while (c >= ' ' && c != ':' && c != ',' && c != ']' && c != '}' && c != '/')
            {
                sb.Append(c);
                c = x.next();
            }
            x.back();
            try
            {
                return new PjsonNumber(Convert.ToDouble(sb.ToString().Trim(), CultureInfo.InvariantCulture));
            }
            catch
            {
                throw new PjsonException("Unknow numbering system.");
            }
        }
    }
}
