using System;
using System.Collections.Generic;
using System.Data;

namespace MireRex.SSMSTools2012.DataAccess
{
    /// <summary>
    /// Binds a property to a column of a select script's result set. DbController reads the
    /// column named FieldName into the property named PropertyName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DbFieldAttribute : Attribute
    {
        public DbFieldAttribute(string FieldName)
        {
            this.FieldName = FieldName;
        }

        /// <summary>
        /// Gets the name of the column in the result set.
        /// </summary>
        public string FieldName { get; private set; }

        /// <summary>
        /// Gets or sets the name of the property that receives the column; the classes set it
        /// when they collect their fields.
        /// </summary>
        public string PropertyName { get; set; }

        public SqlDbType DataType { get; set; }

        public bool IsNullable { get; set; }

        /// <summary>
        /// Gets or sets the value that a NULL in the column gives the property.
        /// </summary>
        public object DefaultValue { get; set; }
    }

    /// <summary>
    /// Marks a property that is not read from the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IgnoreDbFieldAttribute : Attribute
    {
    }

    /// <summary>
    /// A class that DbController fills: the fields it reads, with their PropertyName set.
    /// </summary>
    public interface IDbDefault
    {
        List<DbFieldAttribute> SelectFields { get; set; }
    }
}
