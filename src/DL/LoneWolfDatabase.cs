/*
 * Opens an SQLite database file through sqlite-net and makes sure the tables for Character, Item,
 * Fight and StatsModifier exist. DatabaseFilePath gives a default location in the personal folder.
 */
using System;
using System.IO;
using SQLite;
using LoneWolf.Droid.BL;

namespace LoneWolf.Droid.DL
{
    public class LoneWolfDatabase : SQLiteConnection
    {

        public static string DatabaseFilePath
        {
            get
            {
                var libraryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder
                return Path.Combine(libraryPath, "LWDB.db3");
            }
        }

        public LoneWolfDatabase(string path) : base(path, true)
        {
            // CreateTable runs each time a connection is constructed, and sqlite-net leaves an
            // existing table in place, so reopening the file keeps its rows.
            CreateTable<Character>();
            CreateTable<Item>();
            CreateTable<Fight>();
            CreateTable<StatsModifier>();
        }
    }
}
