namespace TdmUtil
{
    /**
     * A PjsonTokener reads the characters of a Json text one at a time, for the parse methods
     * of the Pjson classes.
     */
    public class PjsonTokener
    {
        private string source;
        private int index;

        public PjsonTokener(string s)
        {
            source = s;
            index = 0;
        }

        /**
         * Get the next character; '\0' past the end. The position moves on either way, so
         * back() always steps over what next() gave.
         */
        public char next()
        {
            char c = index < source.Length ? source[index] : '\0';
            index++;
            return c;
        }

        /**
         * Get the next character that is not white space, or '\0' at the end.
         */
        public char nextClean()
        {
            char c;
            do
            {
                c = next();
            } while (c != '\0' && c <= ' ');
            return c;
        }

        /**
         * Step back one character, so the last one read is read again.
         */
        public void back()
        {
            if (index > 0)
                index--;
        }
    }

    public class PjsonException : System.Exception
    {
        public PjsonException(string message)
            : base(message)
        {
        }
    }
}
