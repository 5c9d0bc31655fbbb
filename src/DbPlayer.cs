/*
 * Serializable record that holds a single player string.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbPlayer
    {

        public string player { get; set; }
 
    }
}
