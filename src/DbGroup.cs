/*
 * Serializable record pairing a character name with a group name, plus a deleted flag.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbGroup
    {
        public int id { get; set; }
        public string charName { get; set; }  
        public string groupName { get; set; }  
        public bool deleted { get; set; }  
    }
}
