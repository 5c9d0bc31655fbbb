-- Schema of renrozo.db, the plugin's local store (src/DB.cs), in the game's save folder.
create table if not exists log (datetime text, player text, item text, action text, creator text, raw text);
create table if not exists Groups (charname text, groupname text);
create table if not exists Recipes (name text, groupname text);
