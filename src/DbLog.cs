/*
 * Serializable record of five string properties, each named by a single letter.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbLog
    {

        public string p { get; set; }
        public string i { get; set; }
        public string a { get; set; }
        public string c { get; set; }
        public string r { get; set; }
    }
}
