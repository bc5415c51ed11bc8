// Stands in for the mapping attributes of Dapper.Contrib (Dapper.Contrib.Extensions), which no registry here serves.
using System;

namespace Dapper.Contrib.Extensions
{
    /// <summary>Names the table a class maps to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; set; }
    }

    /// <summary>A key the database generates (auto-increment): left out of inserts and read back after them.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }

    /// <summary>A key the caller supplies: written on insert like any other column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExplicitKeyAttribute : Attribute
    {
    }

    /// <summary>Write(false) keeps a property out of inserts and updates.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : Attribute
    {
        public WriteAttribute(bool write)
        {
            Write = write;
        }

        public bool Write { get; }
    }

    /// <summary>A column the database fills: read, never written.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComputedAttribute : Attribute
    {
    }
}
