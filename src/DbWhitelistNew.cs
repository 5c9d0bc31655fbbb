/*
 * Serializable record with the same ids and steamid as DbWhitelist, but no flags.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbWhitelistNew
    {
        public int pid { get; set; }
        public int cid { get; set; }
        public string steamid{ get; set; }
        public string charName { get; set; }  
    }
}
