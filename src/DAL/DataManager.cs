/*
 * Wraps one SQLite database connection behind static methods that read, insert, update and delete
 * characters, items and stats modifiers. Every static method goes through the shared Instance,
 * built once in the static constructor, so all callers use the same connection. ReloadDatabase
 * closes that connection and opens a new one on the same file path.
 */
using LoneWolf.Droid.DL;
using LoneWolf.Droid.BL;
using System.Collections.Generic;
using Xamarin.Forms;
using SQLiteNetExtensions.Extensions;

namespace LoneWolf.Droid.DAL
{
    public class DataManager
    {
        private LoneWolfDatabase _database;

        internal static readonly DataManager Instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static DataManager()
        {
            Instance = new DataManager();
        }

        protected DataManager()
        {
            _database = new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath);
        }


        public static Character GetCharacterWithChildren(int id)
        {
            return Instance._database.GetWithChildren<Character>(id);
        }

        public static List<Character> GetAllCharactersWithChildren()
        {
            return Instance._database.GetAllWithChildren<Character>();
        }

        public static bool CharacterNameExists(string name)
        {
            // Find returns null when no character matches, so this is true only if some stored
            // character has exactly this name.
            return Instance._database.Find<Character>(character => character.Name == name) != null;
        }

        public static void UpdateCharacterWithChildren(Character cha)
        {
            Instance._database.UpdateWithChildren(cha);
        }

        public static void InsertCharacter(Character cha)
        {
            Instance._database.Insert(cha);
        }

        public static void UpdateItem(Item item)
        {
            Instance._database.Update(item);
        }

        public static void InsertItem(Item item)
        {
            Instance._database.Insert(item);
        }

        public static void InsertStatsModifier(StatsModifier modifier)
        {
            Instance._database.Insert(modifier);
        }

        public static void DeleteCharacterRecursive(Character cha)
        {
            // Passing true asks the extension to delete the character's related children along
            // with it.
            Instance._database.Delete(cha, true);
        }

        public void ReloadDatabase()
        {
            _database.Close();
            // Static methods read Instance._database on each call, so they use this new connection
            // from their next call on.
            _database = new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath);
        }
    }
}
