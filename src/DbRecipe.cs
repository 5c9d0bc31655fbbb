/*
 * Serializable record of a recipe name, its groups stored as one string, and enabled and deleted
 * flags.
 */
using System;

namespace renrozo
{
    [Serializable]
    public class DbRecipe
    {
        public int id { get; set; }
        public string recipeName { get; set; }  
        public string groups { get; set; }  
        public bool enabled { get; set; }  
        public bool deleted { get; set; }  
    }
}
