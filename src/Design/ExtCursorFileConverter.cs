/*
 * Type converter for a cursor file path property. It accepts strings, rejects a non-empty path
 * that does not point to an existing file, and shows a short summary text for the edited cursor
 * instead of its value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Globalization;

namespace ExtCursors.Design
{
    public class ExtCursorFileConverter : StringConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null && value is string)
            {
                string strVal = (string)value;
                if (strVal != "")
                {
                    // An empty string skips the check so the property can be cleared.
                    if (!File.Exists(strVal))
                    {
                        throw new System.Exception("Specified file does not exist.");
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            try
            {
                // Any failure here, such as a null context or an Instance that is not an
                // ExtCursor, is shown by returning the exception message as the display text.
                ExtCursor Cursor = (ExtCursor)context.Instance;
                if (Cursor._CursorStream == null)
                    return "(none)";

                return "ExtCursors.ExtCursor";
            }
            catch (System.Exception Ex)
            {
                return Ex.Message;
            }
        }
    }
}
