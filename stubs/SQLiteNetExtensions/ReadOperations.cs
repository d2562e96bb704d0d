// Stand-in for SQLiteNetExtensions (outside code, not served here): reading rows together with
// their [OneToMany] children and [TextBlob] values.
using System.Collections.Generic;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The row with this primary key, its text blobs read and its [OneToMany] lists filled.
        /// Throws like <see cref="SQLiteConnection.Get{T}(object)"/> when there is no such row.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object primaryKey) where T : new()
        {
            T element = conn.Get<T>(primaryKey);
            GetChildren(conn, element);
            return element;
        }

        /// <summary>
        /// Every row of the table, each with its text blobs read and its [OneToMany] lists filled.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn) where T : new()
        {
            List<T> elements = conn.Table<T>().ToList();
            foreach (T element in elements)
            {
                GetChildren(conn, element);
            }
            return elements;
        }

        private static void GetChildren(SQLiteConnection conn, object element)
        {
            Relations.ReadTextBlobs(element);

            TableMapping mapping = conn.GetMapping(element.GetType());
            foreach (OneToManyRelation relation in Relations.OneToMany(element.GetType()))
            {
                object key = Relations.PrimaryKey(mapping, element);
                List<object> children = Relations.SelectChildren(conn, conn.GetMapping(relation.ChildType), relation, key);
                foreach (object child in children)
                {
                    Relations.ReadTextBlobs(child);
                }
                Relations.SetChildren(relation, element, children);
            }
        }
    }
}
