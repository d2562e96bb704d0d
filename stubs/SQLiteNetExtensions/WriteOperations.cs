// Stand-in for SQLiteNetExtensions (outside code, not served here): writing rows together with
// their [OneToMany] children and [TextBlob] values, and deleting with cascade.
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Updates the row and, for each [OneToMany] list, points every child at it, inserts the
        /// children never stored (auto-increment key 0), updates the others and deletes the stored
        /// children of this row that the list no longer holds. All in one transaction.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.RunInTransaction(() =>
            {
                Relations.WriteTextBlobs(element);
                conn.Update(element);

                TableMapping mapping = conn.GetMapping(element.GetType());
                foreach (OneToManyRelation relation in Relations.OneToMany(element.GetType()))
                {
                    object key = Relations.PrimaryKey(mapping, element);
                    TableMapping childMapping = conn.GetMapping(relation.ChildType);
                    var kept = new HashSet<object>();
                    foreach (object child in Relations.GetChildren(relation, element))
                    {
                        Relations.SetForeignKey(relation, child, key);
                        Relations.WriteTextBlobs(child);
                        // A child whose row is gone (deleted elsewhere) is stored again.
                        if (Relations.IsUnsaved(childMapping, child) || conn.Update(child) == 0)
                        {
                            conn.Insert(child);
                        }
                        kept.Add(Relations.PrimaryKey(childMapping, child));
                    }

                    foreach (object stored in Relations.SelectChildren(conn, childMapping, relation, key))
                    {
                        object storedKey = Relations.PrimaryKey(childMapping, stored);
                        if (!kept.Contains(storedKey))
                        {
                            conn.Delete(storedKey, childMapping);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Deletes the row; when recursive, first deletes (recursively) the stored children of each
        /// [OneToMany] relation marked <see cref="CascadeOperation.CascadeDelete"/>.
        /// </summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            conn.RunInTransaction(() => DeleteElement(conn, element, recursive));
        }

        private static void DeleteElement(SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                TableMapping mapping = conn.GetMapping(element.GetType());
                foreach (OneToManyRelation relation in Relations.OneToMany(element.GetType()))
                {
                    if (!relation.CascadeOperations.HasFlag(CascadeOperation.CascadeDelete))
                    {
                        continue;
                    }
                    object key = Relations.PrimaryKey(mapping, element);
                    foreach (object child in Relations.SelectChildren(conn, conn.GetMapping(relation.ChildType), relation, key))
                    {
                        DeleteElement(conn, child, true);
                    }
                }
            }
            conn.Delete(element);
        }
    }
}
