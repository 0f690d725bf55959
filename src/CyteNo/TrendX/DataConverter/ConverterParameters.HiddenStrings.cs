namespace CyteNo.TrendX.DataConverter
{
    public partial class ConverterParameters
    {
        /// <summary>
        /// Hands back the hidden text as it is given; nothing is decoded here.
        /// </summary>
        /// <param name="text">hidden text</param>
        /// <returns>the same text</returns>
        public static string t(string text)
        {
            return text;
        }

        /// <summary>
        /// Hands back the hidden text as it is given; the seed is not used and nothing is decoded.
        /// </summary>
        /// <param name="text">hidden text</param>
        /// <param name="seed">seed of the hidden text</param>
        /// <returns>the same text</returns>
        public static string b(string text, int seed)
        {
            return text;
        }
    }
}
