/*
 * Serializable whitelist record with two integer ids, a steamid, a character name and three
 * boolean flags: isnew, banned and permadeath.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbWhitelist
    {
        public int pid { get; set; }
        public int cid { get; set; }
        public string steamid{ get; set; }
        public string charactername { get; set; }  
        public bool isnew { get; set; }  
        public bool banned { get; set; }  
        public bool permadeath { get; set; }  
    }
}
