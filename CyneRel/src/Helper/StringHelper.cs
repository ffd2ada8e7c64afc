/*
 * Measures a string's display width by counting each character above code 161 as 1 and any other
 * as 0.5, so "ab中" gives 2 and null or empty gives 0.
 */
namespace CyneRel.Helper
{
    public static class StringHelper
    {
        public static double GetStringLength(this string input)
        {
            if (string.IsNullOrEmpty(input)) return 0;
            double length = 0;
            foreach (char c in input.ToCharArray())
            {
                if (c > 161)
                {
                    length = length + 1;
                }
                else
                {
                    length = length + 0.5;
                }
            }
            return length;
        }
    }
}
