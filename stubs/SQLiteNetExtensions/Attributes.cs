// Stand-in for SQLiteNetExtensions (outside code, not served here): the relationship attributes
// that the app's tables use. They derive from sqlite-net's own attributes, so its table mapping
// indexes foreign keys and skips relationship and text-blob properties, as the real library does.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// What a relationship does to its related rows when the owner is read, inserted or deleted.
    /// </summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>
    /// Marks an integer column as the key of a row of <see cref="ForeignType"/>; the column is indexed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; private set; }
    }

    /// <summary>
    /// A property that is not a column but is read and written by the extension methods.
    /// </summary>
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// A list of the rows of the element type whose <see cref="ForeignKeyAttribute"/> column holds
    /// the owner's primary key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    /// <summary>
    /// A value kept as JSON text in the string property named <see cref="TextProperty"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : RelationshipAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; private set; }
    }
}
