/*
 * Base for classes that write values into XML attribute text and read them back, using one fixed
 * culture and fixed GUID and date formats so that text written on one machine parses on another.
 * Each Format method has a matching Read method. The Read methods throw ApplicationException
 * naming the attribute when the text is missing or does not parse, except ReadEnumAttribute, which
 * leaves that to Enum.Parse.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Support
{
    /// <summary>
    /// Base class for writing values to and reading them from XML attributes in a fixed culture.
    /// </summary>
    internal abstract class XmlAttributeParser
    {
        private static string guidFormat = StringTable.GetString(8457);
        private static string dateFormat = StringTable.GetString(2966);
        /// <summary>
        /// Filled on first use of Culture and then reused.
        /// </summary>
        private static CultureInfo culture = null;

        protected string FormatGuid(Guid value) {
            return value.ToString(guidFormat);
        }

        protected string FormatInt(int value) {
            return value.ToString(Culture);
        }

        protected string FormatUInt(uint value) {
            return value.ToString(Culture);
        }

        protected string FormatFloat(float value) {
            return value.ToString(Culture);
        }

        protected string FormatBool(bool value) {
            if (value)
                return StringTable.GetString(2762);

            return StringTable.GetString(2760);
        }

        /// <summary>
        /// Writes the member name; a value with no named member gives null.
        /// </summary>
        protected string FormatEnum(Enum value) {
            return Enum.GetName(value.GetType(), value);
        }

        /// <summary>
        /// Only UTC times are accepted, so every stored date is in one time zone.
        /// </summary>
        protected string FormatUtcDate(DateTime value) {
            if (value.Kind != DateTimeKind.Utc)
                throw new ApplicationException(StringTable.GetString(2806));

            return value.ToString(dateFormat, Culture);
        }

        /// <summary>
        /// An attribute that is present with empty text still counts as present.
        /// </summary>
        protected static bool HasAttribute(XmlReader reader, string name) {
            return reader.GetAttribute(name) != null;
        }

        protected string ReadAttribute(XmlReader reader, string name) {
            return reader.GetAttribute(name);
        }

        protected Guid ReadGuidAttribute(XmlReader reader, string name) {
            Guid value;
            // The text must match the same GUID format that FormatGuid writes.
            if (!Guid.TryParseExact(reader.GetAttribute(name), guidFormat, out value))
                throw new ApplicationException(StringTable.GetString(2784) + name + StringTable.GetString(2710));

            return value;
        }

        protected int ReadIntAttribute(XmlReader reader, string name) {
            int value;
            // Parses without an explicit culture, so the current culture's number rules apply.
            if (!int.TryParse(reader.GetAttribute(name), out value))
                throw new ApplicationException(StringTable.GetString(2784) + name + StringTable.GetString(2720));

            return value;
        }

        protected uint ReadUIntAttribute(XmlReader reader, string name) {
            uint value;
            if (!uint.TryParse(reader.GetAttribute(name), out value))
                throw new ApplicationException(StringTable.GetString(2784) + name + StringTable.GetString(2895));

            return value;
        }

        protected float ReadFloatAttribute(XmlReader reader, string name) {
            float value;
            // Uses the same fixed culture as FormatFloat, so the decimal separator that is written
            // is the one read back.
            if (!float.TryParse(reader.GetAttribute(name), NumberStyles.Number, Culture, out value))
                throw new ApplicationException(StringTable.GetString(2784) + name + StringTable.GetString(2837));

            return value;
        }

        protected bool ReadBoolAttribute(XmlReader reader, string name) {
            string text = reader.GetAttribute(name);
            bool value;
            // Only the two exact strings FormatBool writes are accepted; a difference in case or a
            // missing attribute throws.
            if (text == StringTable.GetString(2762))
                value = true;
            else if (text == StringTable.GetString(2760))
                value = false;
            else
                throw new ApplicationException(StringTable.GetString(2871) + name + StringTable.GetString(2853));

            return value;
        }

        protected object ReadEnumAttribute(XmlReader reader, string name, Type enumType) {
            string text = reader.GetAttribute(name);
            // Enum.Parse is case-sensitive here and throws its own exceptions for a missing or
            // unknown name.
            return Enum.Parse(enumType, text);
        }

        protected static DateTime ReadUtcDateAttribute(XmlReader reader, string name) {
            DateTime value;
            // AssumeUniversal reads the text as UTC and AdjustToUniversal keeps the result's Kind
            // as Utc, matching what FormatUtcDate requires.
            if (!DateTime.TryParseExact(reader.GetAttribute(name), dateFormat, Culture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value))
                throw new ApplicationException(StringTable.GetString(2784) + name + StringTable.GetString(3027));

            return value;
        }

        /// <summary>
        /// Static, so one culture object serves every subclass.
        /// </summary>
        private static CultureInfo Culture {
            get {
                if (culture == null)
                    culture = new CultureInfo(StringTable.GetString(3052));

                return culture;
            }
        }
    }
}
