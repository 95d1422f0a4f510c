using System;
using System.Data.SqlClient;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using Support;

namespace App.Catalog
{
    /// <summary>
    /// Maps catalog field types to SQL column types and converts text values into parameter values
    /// for those columns.
    /// </summary>
    internal class ValueConverter
    {
        /// <summary>
        /// Returns the SQL type for the given FieldDefinition.
        /// </summary>
        /// <param name='type'>
        /// The type.
        /// </param>
        public string GetSqlType(FieldDefinition type)
        {
            // Reference and record-number fields are tested before the flag checks, so they get
            // this type whatever flags they carry.
            if ((type is FieldDefinition_Reference) || (type is FieldDefinitionCalculated_RowId))
            {
                return "UNIQUEIDENTIFIER";
            }

            // The flag checks run in a fixed order, and the first flag set wins. A field with both
            // DateTime and Date flags is typed as a date-time.
            if ((type.ValueAlignment & AccessFlags.DateTime) != 0)
            {
                return ResourceStrings.Get(38310);
            }

            if ((type.ValueAlignment & AccessFlags.Date) != 0)
            {
                return ResourceStrings.Get(38317);
            }

            if ((type.ValueAlignment & AccessFlags.Currency) != 0)
            {
                return ResourceStrings.Get(38312);
            }

            if ((type.ValueAlignment & AccessFlags.Float) != 0)
            {
                return ResourceStrings.Get(38322);
            }

            if ((type.ValueAlignment & AccessFlags.Boolean) != 0)
            {
                return ResourceStrings.Get(38332);
            }

            if ((type.ValueAlignment & AccessFlags.Integer) != 0)
            {
                return ResourceStrings.Get(38328);
            }

            // Default
            return "NVARCHAR(MAX)";
        }

        /// <summary>
        /// Converts from a string value to a native SQL value, per the given FieldDefinition.
        /// </summary>
        public object ConvertValue(FieldDefinition type, string value)
        {
            // Boolean is checked before the blank test, so an empty boolean value becomes 0, never
            // DBNull.
            if ((type.ValueAlignment & AccessFlags.Boolean) != 0)
            {
                return new FieldDefinition_CheckBox().IsTrue(value) ? (object)1 : 0;
            }
            // Whitespace-only input is stored as NULL for every non-boolean type. Trim throws if
            // value is null.
            if (value.Trim() == "")
            {
                return DBNull.Value;
            }
            // A value that does not parse as a Guid is stored as NULL rather than raising an
            // error.
            if ((type is FieldDefinition_Reference) || (type is FieldDefinitionCalculated_RowId))
            {
                Guid guid;

                if (Guid.TryParse(value, out guid))
                {
                    return guid;
                }

                return DBNull.Value;
            }
            // The flag order here differs from GetSqlType: Integer is tested before nothing else
            // but after Decimal, and Boolean is handled above. Keep both methods in step when
            // adding flags.
            if ((type.ValueAlignment & AccessFlags.DateTime) != 0)
            {
                return Nulled(new FieldDefinition_DateTime().ParseDefault(value));
            }
            if ((type.ValueAlignment & AccessFlags.Date) != 0)
            {
                return Nulled(new FieldDefinition_Date().ParseDefault(value));
            }
            if ((type.ValueAlignment & AccessFlags.Currency) != 0)
            {
                return Nulled(new FieldDefinition_Currency().ParseDefault(value));
            }
            if ((type.ValueAlignment & AccessFlags.Float) != 0)
            {
                return Nulled(new FieldDefinition_Float().ParseDefault(value));
            }
            if ((type.ValueAlignment & AccessFlags.Integer) != 0)
            {
                return Nulled(new FieldDefinition_Integer().ParseDefault(value));
            }

            // No conversion needed
            return value;
        }

        /// <summary>
        /// Convert nulls to DBNull.Value, for the benefit of SqlCommand object.
        /// </summary>
        private object Nulled(object o)
        {
            return (o != null) ? o : DBNull.Value;
        }
    }

    /// <summary>
    /// Allows only ASCII letters, digits, parentheses, braces, underscore and space, from 1 to 128
    /// characters.
    /// </summary>
    internal class IdentifierValidator
    {
        /// <summary>
        /// Validates identifier for use in the final output. Throws exception if the
        /// identifier is not viable for use in the final output.
        /// </summary>
        /// <param name="str">Identifier to validate for use in the final output.</param>
        /// <exception cref="ApplicationException">Identifier is invalid.</exception>
        public void Validate(string str)
        {
            if (str.Length < 1)
            {
                throw new ApplicationException("Identifier must have length > 0.");
            }

            // A length of exactly 128 passes this check.
            if (str.Length > 128)
            {
                throw new ApplicationException("Identifier must be under 128 characters.");
            }

            for (int i = 0; i < str.Length; i++)
            {
                if (!IsValidCharacter(str[i]))
                {
                    throw new ApplicationException(ResourceStrings.Get(38190) + str);
                }
            }
        }

        private bool IsValidCharacter(char c)
        {
            if ((c >= 'a') && (c <= 'z'))
            {
                return true;
            }

            if ((c >= 'A') && (c <= 'Z'))
            {
                return true;
            }

            if ((c >= '0') && (c <= '9'))
            {
                return true;
            }

            if ((c == '(') || (c == ')'))
            {
                return true;
            }

            if ((c == '{') || (c == '}'))
            {
                return true;
            }

            if (c == '_')
            {
                return true;
            }

            if (c == ' ')
            {
                return true;
            }

            return false;
        }
    }

    internal class TableScriptBuilder
    {
        private IdentifierValidator validator;
        private IdentifierSanitizer sanitizer;
        private ValueConverter converter;
        private string tableName;
        private View filterSet;

        public TableScriptBuilder(string tableName, View filterSet)
        {
            this.validator = new IdentifierValidator();
            // The table name is validated but not sanitized, and the INSERT script brackets it.
            this.validator.Validate(tableName);
            this.sanitizer = new IdentifierSanitizer();
            this.converter = new ValueConverter();

            // A filter set with no filters is rejected here, so a table with zero columns is never
            // scripted.
            if (filterSet.ViewColumns.Count == 0)
            {
                throw new ApplicationException("EntityType " + filterSet.Name + " has no fields.");
            }

            this.tableName = tableName;
            this.filterSet = filterSet;
        }

        /// <summary>
        /// Returns "CREATE TABLE" SQL.
        /// </summary>
        public string CreateTableScript()
        {
            string result = ResourceStrings.Get(38040) + this.tableName + ResourceStrings.Get(38113) +
                this.tableName + ResourceStrings.Get(37919) + this.tableName + ResourceStrings.Get(37931);
            bool hasPrimaryKey = false;
            for (int i = 0; i < this.filterSet.ViewFields.Count; i++)
            {
                Field field = this.filterSet.ViewFields[i];
                if (i > 0) result += ", ";
                string type = converter.GetSqlType(field.FieldDefinition);
                // Only the first record-number field becomes the primary key. Later ones are plain
                // columns of the same type.
                if ((field.FieldDefinition is FieldDefinitionCalculated_RowId) && (!hasPrimaryKey))
                {
                    result = result + "[" + SafeSqlString(field.Name) + "] " + type + "  PRIMARY KEY NONCLUSTERED";
                    hasPrimaryKey = true;
                }
                else
                {
                    result = result + "[" + SafeSqlString(field.Name) + "] " + type + " ";
                }
            }
            result += "); ";

            return result;
        }

        /// <summary>
        /// Returns "INSERT INTO" SQL.
        /// </summary>
        public string CreateInsertScript()
        {
            string result = "INSERT INTO [" + this.tableName + "] ( ";
            for (int i = 0; i < this.filterSet.ViewFields.Count; i++)
            {
                Field field = this.filterSet.ViewFields[i];
                if (i > 0) result += ", ";
                result = result + "[" + SafeSqlString(field.Name) + "]";
            }
            result += ") VALUES ( ";

            for (int i = 0; i < this.filterSet.ViewFields.Count; i++)
            {
                if (i > 0) result += ", ";
                // The index i must match the one used in AddParameters, or values land in the
                // wrong columns.
                result = result + ResourceStrings.Get(38805) + ParameterName(i);
            }
            result += " ); ";

            return result;
        }

        /// <summary>
        /// Copies the data of the given record entry into the given SqlCommand object.
        /// </summary>
        public void AddParameters(Row entry, SqlCommand command)
        {
            for (int i = 0; i < this.filterSet.ViewFields.Count; i++)
            {
                Field field = this.filterSet.ViewFields[i];
                // Each call adds one parameter per field, so a fresh SqlCommand is needed per row,
                // or the names repeat.
                object v = converter.ConvertValue(field.FieldDefinition, entry.GetStoredValueLatest(field.Id));
                command.Parameters.Add(new SqlParameter(ParameterName(i), v));
            }
        }

        /// <summary>
        /// Sanitizes and validates an identifier string for use in the final SQL output.
        /// </summary>
        private string SafeSqlString(string str)
        {
            // Sanitizing runs before validation, so the validator only sees the sanitized form. It
            // still throws if sanitizing leaves any character outside the allowed set.
            str = sanitizer.Sanitize(str);
            validator.Validate(str);
            return str;
        }

        /// <summary>
        /// Provides the sequential parameter name (e.g., @p0, @p1).
        /// </summary>
        private string ParameterName(int ordinal)
        {
            return String.Format("@p{0}", ordinal);
        }
    }
}
