// Stand-in for SQLiteNetExtensions (outside code, not served here): finds the relationship and
// text-blob properties of a table type and reads and writes them through sqlite-net's mapping.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// A [OneToMany] list property: its element type and the element's foreign key to the owner.
    /// </summary>
    internal sealed class OneToManyRelation
    {
        public PropertyInfo Property { get; set; }

        public Type ChildType { get; set; }

        public PropertyInfo ForeignKey { get; set; }

        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// A [TextBlob] property and the string property that holds its JSON.
    /// </summary>
    internal sealed class TextBlob
    {
        public PropertyInfo Value { get; set; }

        public PropertyInfo Text { get; set; }
    }

    internal static class Relations
    {
        private static readonly ConcurrentDictionary<Type, OneToManyRelation[]> OneToManyCache = new ConcurrentDictionary<Type, OneToManyRelation[]>();
        private static readonly ConcurrentDictionary<Type, TextBlob[]> TextBlobCache = new ConcurrentDictionary<Type, TextBlob[]>();

        public static OneToManyRelation[] OneToMany(Type type)
        {
            return OneToManyCache.GetOrAdd(type, FindOneToMany);
        }

        public static TextBlob[] TextBlobs(Type type)
        {
            return TextBlobCache.GetOrAdd(type, FindTextBlobs);
        }

        /// <summary>
        /// The primary key value of a row; tables without a primary key cannot own children.
        /// </summary>
        public static object PrimaryKey(TableMapping mapping, object element)
        {
            if (mapping.PK == null)
            {
                throw new InvalidOperationException($"Table {mapping.TableName} has no primary key.");
            }
            return mapping.PK.GetValue(element);
        }

        /// <summary>
        /// True for a row whose auto-increment primary key still has its default value, so it has
        /// never been inserted.
        /// </summary>
        public static bool IsUnsaved(TableMapping mapping, object element)
        {
            if (mapping.PK == null || !mapping.PK.IsAutoInc)
            {
                return false;
            }
            object key = mapping.PK.GetValue(element);
            return key == null || Convert.ToInt64(key) == 0;
        }

        /// <summary>
        /// The stored rows whose foreign key column holds the owner's primary key, in key order.
        /// </summary>
        public static List<object> SelectChildren(SQLiteConnection conn, TableMapping childMapping, OneToManyRelation relation, object ownerKey)
        {
            TableMapping.Column foreignKey = childMapping.FindColumnWithPropertyName(relation.ForeignKey.Name);
            string sql = $"select * from \"{childMapping.TableName}\" where \"{foreignKey.Name}\" = ?";
            if (childMapping.PK != null)
            {
                sql += $" order by \"{childMapping.PK.Name}\"";
            }
            return conn.Query(childMapping, sql, ownerKey);
        }

        public static void SetForeignKey(OneToManyRelation relation, object child, object ownerKey)
        {
            Type keyType = Nullable.GetUnderlyingType(relation.ForeignKey.PropertyType) ?? relation.ForeignKey.PropertyType;
            relation.ForeignKey.SetValue(child, ownerKey == null ? null : Convert.ChangeType(ownerKey, keyType));
        }

        /// <summary>
        /// The children held by the list property, without null entries.
        /// </summary>
        public static List<object> GetChildren(OneToManyRelation relation, object element)
        {
            var children = relation.Property.GetValue(element) as IEnumerable;
            return children == null ? new List<object>() : children.Cast<object>().Where(child => child != null).ToList();
        }

        /// <summary>
        /// Puts the rows into the list property as a new collection of the property's type.
        /// </summary>
        public static void SetChildren(OneToManyRelation relation, object element, List<object> children)
        {
            Type propertyType = relation.Property.PropertyType;
            IList list;
            if (propertyType.IsArray)
            {
                list = Array.CreateInstance(relation.ChildType, children.Count);
                for (int i = 0; i < children.Count; i++)
                {
                    list[i] = children[i];
                }
            }
            else
            {
                Type listType = typeof(List<>).MakeGenericType(relation.ChildType);
                list = (IList)Activator.CreateInstance(propertyType.IsAssignableFrom(listType) ? listType : propertyType);
                foreach (object child in children)
                {
                    list.Add(child);
                }
            }
            relation.Property.SetValue(element, list);
        }

        /// <summary>
        /// Stores each [TextBlob] value as JSON in its text property.
        /// </summary>
        public static void WriteTextBlobs(object element)
        {
            foreach (TextBlob blob in TextBlobs(element.GetType()))
            {
                blob.Text.SetValue(element, JsonConvert.SerializeObject(blob.Value.GetValue(element)));
            }
        }

        /// <summary>
        /// Reads each [TextBlob] value back from its JSON. A row whose text was never written keeps
        /// the value its constructor gave it.
        /// </summary>
        public static void ReadTextBlobs(object element)
        {
            foreach (TextBlob blob in TextBlobs(element.GetType()))
            {
                var text = (string)blob.Text.GetValue(element);
                if (text != null)
                {
                    blob.Value.SetValue(element, JsonConvert.DeserializeObject(text, blob.Value.PropertyType));
                }
            }
        }

        private static OneToManyRelation[] FindOneToMany(Type type)
        {
            var relations = new List<OneToManyRelation>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttribute<OneToManyAttribute>(true);
                if (attribute == null)
                {
                    continue;
                }

                Type childType = ElementType(property.PropertyType);
                if (childType == null)
                {
                    throw new InvalidOperationException($"[OneToMany] property {type.Name}.{property.Name} is not a list.");
                }

                PropertyInfo foreignKey = childType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType?.IsAssignableFrom(type) == true);
                if (foreignKey == null)
                {
                    throw new InvalidOperationException($"{childType.Name} has no [ForeignKey(typeof({type.Name}))] property for {type.Name}.{property.Name}.");
                }

                relations.Add(new OneToManyRelation
                {
                    Property = property,
                    ChildType = childType,
                    ForeignKey = foreignKey,
                    CascadeOperations = attribute.CascadeOperations
                });
            }
            return relations.ToArray();
        }

        private static TextBlob[] FindTextBlobs(Type type)
        {
            var blobs = new List<TextBlob>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttribute<TextBlobAttribute>(true);
                if (attribute == null)
                {
                    continue;
                }

                PropertyInfo text = type.GetProperty(attribute.TextProperty, BindingFlags.Public | BindingFlags.Instance);
                if (text == null || text.PropertyType != typeof(string))
                {
                    throw new InvalidOperationException($"[TextBlob] property {type.Name}.{property.Name} needs a string property {attribute.TextProperty}.");
                }

                blobs.Add(new TextBlob { Value = property, Text = text });
            }
            return blobs.ToArray();
        }

        private static Type ElementType(Type collectionType)
        {
            if (collectionType.IsArray)
            {
                return collectionType.GetElementType();
            }
            if (collectionType.IsGenericType && collectionType.GetGenericArguments().Length == 1 && typeof(IEnumerable).IsAssignableFrom(collectionType))
            {
                return collectionType.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
