using System.Text;

namespace Summoner
{
    /// <summary>
    /// Random ids made of decimal digits.
    /// </summary>
    public static class UniqueIdGenerator
    {
        static System.Random _random = new System.Random();

        /// <summary>
        /// A random id of exactly that many digits; the first is never 0.
        /// </summary>
        public static string GetDigitsID(int digits)
        {
            var id = new StringBuilder(digits);
            for (int i = 0; i < digits; i++)
            {
                id.Append((char)('0' + (i == 0 ? _random.Next(1, 10) : _random.Next(0, 10))));
            }
            return id.ToString();
        }
    }
}
