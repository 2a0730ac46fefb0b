/*
 * Stand-in for the SQLiteNetExtensions package, which no registry here serves: the relationship
 * attributes that the models use. sqlite-net skips a property marked with either relationship,
 * since both derive from its IgnoreAttribute.
 */
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : IgnoreAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : IgnoreAttribute
    {
    }

    /// <summary>
    /// Marks the column that holds the primary key of a row of ForeignType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public Type ForeignType { get; }

        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }
    }
}
