/*
 * Stand-in for the SQLiteNetExtensions package, which no registry here serves: reads rows together
 * with their one-to-many children. A property marked OneToMany, of type List<TChild>, is filled with
 * the TChild rows whose ForeignKey(typeof(parent)) column holds the parent's primary key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, bool recursive = false) where T : new()
        {
            var elements = conn.Table<T>().ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }
            return elements;
        }

        /// <summary>
        /// Returns null when no row has that primary key.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Find<T>(pk);
            if (element != null)
            {
                conn.GetChildren(element, recursive);
            }
            return element;
        }

        private static void GetChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            var type = element.GetType();
            foreach (var property in type.GetProperties().Where(p => p.IsDefined(typeof(OneToManyAttribute))))
            {
                var childType = property.PropertyType.GetGenericArguments()[0];
                var foreignKey = childType.GetProperties()
                    .First(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == type);
                var childMapping = conn.GetMapping(childType);
                var query = string.Format("SELECT * FROM \"{0}\" WHERE \"{1}\" = ?",
                    childMapping.TableName, childMapping.FindColumnWithPropertyName(foreignKey.Name).Name);

                var children = (IList)Activator.CreateInstance(property.PropertyType);
                foreach (var child in conn.Query(childMapping, query, conn.GetMapping(type).PK.GetValue(element)))
                {
                    if (recursive)
                    {
                        conn.GetChildren(child, true);
                    }
                    children.Add(child);
                }
                property.SetValue(element, children);
            }
        }
    }
}
