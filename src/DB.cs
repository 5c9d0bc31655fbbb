/*
 * Keeps game data in a SQLite file in the save-data folder. One method appends timestamped action
 * records to the log table. Three methods look up a character's groups and split recipe names into
 * those reachable through the character's groups and the rest. Every method opens its own
 * connection and disposes it before returning, so no connection is shared between calls; the
 * tables must already exist.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;

namespace renrozo
{
    public static class Database
    {
        /// <summary>
        /// This path is computed once, on first use of the class, so a later change to the
        /// save-data path is not picked up by these methods.
        /// </summary>
        private static string dbpath = Utils.GetSaveDataPath() + "/renrozo.db";

        public static void insertLog(string player, string item, string action, string creator, string raw)
        {
            using (var connection = new SqliteConnection("Data Source=" + dbpath))
            {
                connection.Open();

                var insertCmd = connection.CreateCommand();
                // The values are bound through $-named parameters, so quotes or other SQL
                // characters in names or raw text are stored as data and not parsed as SQL.
                insertCmd.CommandText =
                    @"insert into log(datetime,player,item,action,creator,raw)
                Values($d,$p,$i,$a,$c,$r)
                ";
                // The timestamp is the machine's local time when the row is written, not UTC.
                insertCmd.Parameters.AddWithValue("$d", DateTime.Now);
                insertCmd.Parameters.AddWithValue("$p", player);
                insertCmd.Parameters.AddWithValue("$i", item);
                insertCmd.Parameters.AddWithValue("$a", action);
                insertCmd.Parameters.AddWithValue("$c", creator);
                insertCmd.Parameters.AddWithValue("$r", raw);

                insertCmd.ExecuteNonQuery();
            }
        }

        public static List<string> getGroups(string charname)
        {
            var list = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + dbpath))
            {
                connection.Open();
                var queryGroups = connection.CreateCommand();
                queryGroups.CommandText =
                @"select groupname from Groups where charname = $c";
                queryGroups.Parameters.AddWithValue("$c", charname);
                using (var reader = queryGroups.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                }
            }

            return list;
        }

        public static List<string> getRecipesEnabled(string charname)
        {
            var list = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + dbpath))   
            {
                connection.Open();
                var queryR = connection.CreateCommand();
                // A recipe is listed once per Groups row that pairs this character with the
                // recipe's group, so duplicate group rows repeat the recipe name.
                queryR.CommandText =
                @"
                    select 
                    r.name 
                    from Recipes r
                    join Groups g on g.groupname = r.groupname
                    where g.charname = $c
                ";
                queryR.Parameters.AddWithValue("$c", charname);
                using (var reader = queryR.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                }
            }

            return list;
        }

        public static List<string> getRecipesDisabled(string charname)
        {
            var list = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + dbpath))
            {
                connection.Open();
                var queryR = connection.CreateCommand();
                queryR.CommandText =
                @"select name from Recipes where groupname not in (select groupname from Groups where charname = $c)";
                queryR.Parameters.AddWithValue("$c", charname);
                using (var reader = queryR.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                }
            }

            return list;
        }
    }



}
