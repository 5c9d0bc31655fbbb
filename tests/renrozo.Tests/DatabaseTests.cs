/*
 * Tests the plugin's Database class against a new SQLite file in the game's save folder. The
 * static constructor deletes any old file, runs the shipped schema script and adds two characters'
 * groups and one recipe per group. The facts then read back a row written by insertLog and check
 * the group and recipe lookups for each character.
 */
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using Xunit;

namespace renrozo.Tests
{
    // Database (src/DB.cs) on a renrozo.db made from the shipped schema in the game's save folder.
    public class DatabaseTests
    {
        /// <summary>
        /// Runs once before the class is first used, so all facts share one database and rows
        /// written by one fact remain for the others.
        /// </summary>
        static DatabaseTests()
        {
            string db = Utils.GetSaveDataPath() + "/renrozo.db";
            // File.Delete does nothing when the file does not exist, so the first run needs no
            // special case.
            File.Delete(db);
            // Schema and inserts go out as one command text; the data puts Bjorn in Laborer and
            // Blades, Astrid in Bows, and each group enables one recipe.
            Exec(db, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "renrozo.sql")) +
                "insert into Groups values ('Bjorn','Laborer'),('Bjorn','Blades'),('Astrid','Bows');" +
                "insert into Recipes values ('Pickaxe','Laborer'),('Sword','Blades'),('Bow','Bows');");
        }

        private static void Exec(string db, string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                var cmd = connection.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void InsertLogStoresTheRowWithItsTime()
        {
            Database.insertLog("Bjorn", "Sword", "equip", "Astrid", "raw line");

            using (var connection = new SqliteConnection("Data Source=" + Utils.GetSaveDataPath() + "/renrozo.db"))
            {
                connection.Open();
                var cmd = connection.CreateCommand();
                cmd.CommandText = "select datetime, player, item, action, creator, raw from log";
                using (var reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    // The stored time must parse with DateTime.Parse and lie within a minute of
                    // the local clock.
                    Assert.True((DateTime.Now - DateTime.Parse(reader.GetString(0))).TotalMinutes < 1);
                    Assert.Equal("Bjorn|Sword|equip|Astrid|raw line", string.Join("|", reader.GetString(1), reader.GetString(2), reader.GetString(3), reader.GetString(4), reader.GetString(5)));
                }
            }
        }

        [Fact]
        public void GroupsAreTheCharactersOwn()
        {
            // Sequence equality is ordered, so getGroups must return groups in the order they were
            // inserted.
            Assert.Equal(new[] { "Laborer", "Blades" }, Database.getGroups("Bjorn"));
            Assert.Equal(new[] { "Bows" }, Database.getGroups("Astrid"));
        }

        [Fact]
        public void RecipesSplitByTheCharactersGroups()
        {
            // Enabled recipes are those of the character's groups and disabled ones are the rest:
            // Bjorn's Laborer and Blades give Pickaxe and Sword, which leaves Bow.
            Assert.Equal(new[] { "Pickaxe", "Sword" }, Database.getRecipesEnabled("Bjorn"));
            Assert.Equal(new[] { "Bow" }, Database.getRecipesDisabled("Bjorn"));
            Assert.Equal(new[] { "Bow" }, Database.getRecipesEnabled("Astrid"));
            Assert.Equal(new[] { "Pickaxe", "Sword" }, Database.getRecipesDisabled("Astrid"));
        }
    }
}
