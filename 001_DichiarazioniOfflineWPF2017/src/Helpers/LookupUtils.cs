using System.Collections.Generic;
using System.Linq;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Letter/number tables of the check character of the stringa: A..Z stand for 0..25.
    /// </summary>
    public static class LookupUtils
    {
        public static readonly string LookupDecodeIntToChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static readonly Dictionary<string, int> LookupDecodeCharToInt = LookupDecodeIntToChar.ToDictionary(c => c.ToString(), c => c - 'A');
    }
}
