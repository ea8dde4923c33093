using System;

namespace IxteVo
{
    class supportFuncs
    {
        /// <summary>
        /// Pads the line with spaces to a fixed width: 24 characters for type 1, and 32 for type 0
        /// or any other type. A line already at or over that width comes back unchanged.
        /// </summary>
        public string centerHeaderLine(string line, int type)
        {
            //Få längden på raden och och anpassa efter Microscribe
            int length = line.Length;
            int value = 0;
            char c = ' ';
            switch(type)
            {
                case(0):
                    value = 32 - length;
                    if(value == 0)
                    {
                        return line;
                    }
                    break;
                case(1):
                    value = 24 - length;
                    if(value == 0)
                    {
                        return line;
                    }
                    break;
                default:
                    value = 32 - length;
                    if (value == 0)
                    {
                        return line;
                    }
                    break;
            }
            if (value < 0)
            {
                return line;
            }
            
                if(value % 2 == 0)       // jämnt antal mellanslag, dela tal med två och lägg på mellanrum.
                {
                    value = value / 2;
                    line = line.PadLeft(value + length, c);
                    line += new string(' ', value);
                }
                else if (value % 2 != 0) // Udda antal mellanslag, ändast plats för till vänster med brytning.
                {
                    // Integer division drops the odd space, and the 1 in PadLeft adds it back on
                    // the left. For example, length 5 with type 1 leaves 19 spaces, so 10 go left
                    // and 9 go right, for a total of 24.
                    value = value / 2;
                    line = line.PadLeft(1 + value + length, c);
                    line += new string(' ', value);
                }
            return line;
        }
        public string hex2Binary(string hexvalue)
        {
            // Parses the text as a 32-bit integer and prints it in base 2 without leading zeros,
            // so "A" gives "1010". More than eight hex digits overflow and throw.
            return Convert.ToString(Convert.ToInt32(hexvalue, 16), 2);
        }
    }
}
