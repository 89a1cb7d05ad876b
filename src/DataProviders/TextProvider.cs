/*
 * Reads delimited text line by line and exposes it as rows of typed columns through IDataProvider.
 * GetItemProperties builds the column schema from the first one or two lines: names from a header
 * line, and types (double, DateTime or string) inferred from the first data line. MoveNext keeps a
 * one-line lookahead, and reading Current splits the current line into the shared values array,
 * from which each TextPropertyDescriptor converts its own column on demand. All field splitting
 * goes through ParseField, which handles separators, quotes and backslash escapes. Open must run
 * before anything else, because it sets the reader and the parser state.
 */
using DravoTec.NetIEClient.Internal;
using System;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using System.Collections;
using System.Text;

namespace DravoTec.NetIEClient.DataProviders
{
	/// <summary>
	/// A data provider that reads rows of separated values from a text file or a TextReader
	/// </summary>
    public class TextProvider : IDataProvider
	{
        private TextReader reader;
        private char[] separators;
        /// <summary>
        /// Line read ahead of currentRow; after the schema is built it holds the first data line,
        /// and it is null once the reader is exhausted.
        /// </summary>
        private string nextRow;
        private string currentRow;
        private StringBuilder buf;
        /// <summary>
        /// Text of the field most recently parsed by ParseField; the schema code and GetColumnType
        /// read it right after each call.
        /// </summary>
        private string fieldText;
        /// <summary>
        /// Number of columns fixed by the schema, the Legend column included; it sizes values and
        /// bounds every row split by Current.
        /// </summary>
        private int count;
        /// <summary>
        /// Set when the first line is taken as column names; Flags reports it as ColumnNames.
        /// </summary>
        private bool header;
        /// <summary>
        /// A character equal to this keeps a field numeric and is never treated as a separator.
        /// </summary>
        private char decimalSeparator;
        /// <summary>
        /// True only when the provider opened the reader itself from a file name, so MoveNext must
        /// close it when the rows run out.
        /// </summary>
        private bool closeReader;
        private PropertyDescriptorCollection itemProperties;
        private string dateFormat;
        /// <summary>
        /// Field texts of the current row, one per column; filled by Current and read by
        /// TextPropertyDescriptor.GetValue, with null for columns past the end of a short row.
        /// </summary>
        private string[] values;
        private CultureInfo culture;
        /// <summary>
        /// COnstructs a TextProvider
        /// </summary>
        public TextProvider() { }
        /// <summary>
        /// COnstructs a TextProvider iterating the rows in a text file
        /// </summary>
        /// <param name="fileName">the file name</param>
        public TextProvider(string fileName) { Open(fileName); }
        /// <summary>
        /// COnstructs a TextProvider iterating the rows in a TextReader
        /// </summary>
        /// <param name="reader">the reader</param>
        public TextProvider(TextReader reader) { Open(reader); }

        /// <summary>
        /// Both Open overloads call this after setting the reader, so any Separators or Culture set
        /// before Open is overwritten; dateFormat and closeReader are left as they are.
        /// </summary>
        private void _Init()
        {
            separators = new char[] { ',', '\t' };
            buf = new StringBuilder();
            header = false;
            decimalSeparator = '.';
            culture = new CultureInfo("en-US");
            itemProperties = null;
        }
        /// <summary>
        /// Opens the source text file
        /// </summary>
        /// <param name="fileName">the file name</param>
        public void Open(string fileName)
        {
            reader = File.OpenText(fileName);
            closeReader = true;
            _Init();
        }
        /// <summary>
        /// Opens a TextReader
        /// </summary>
        /// <param name="reader">the reader</param>
        public void Open(TextReader reader)
        {
            this.reader = reader;
            closeReader = false;
            _Init();
        }
        /// <summary>
        /// Closes the provider
        /// </summary>
        public void Close()
        {
            // Closes the reader whoever opened it, and drops the cached schema.
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
            itemProperties = null;
        }
        object IDataProvider.Current
        {
            get
            {
                DataProviderOptions schema;
                // Splits currentRow into values, one field per column, so MoveNext must have
                // returned true first. The provider itself is the row object that the descriptors
                // read from. Example: with three columns, the line "a,b" gives "a", "b" and null;
                // fields beyond count are never read.
                int len = currentRow.Length;
                int pos = 0;
                int col = 0;
                while (col < count)
                {
                    schema = ParseField(currentRow, len, ref pos, false);
                    values[col] = fieldText;
                    // Once the line is exhausted, the remaining columns are set to null so values
                    // from the previous row do not survive; the outer col++ then ends the loop.
                    if ((schema & DataProviderOptions.LastField) != 0)
                    {
                        col++;
                        while (col < count)
                        {
                            values[col] = null;
                            col++;
                        }
                    }
                    col++;
                }
                return this;
            }
        }
        PropertyDescriptorCollection IDataProvider.GetItemProperties()
        {
            DataProviderOptions schema;
            char c;
            ArrayList list;
            bool allStrings;
            bool legend;
            int length;
            int pos;
            int ci;
            Type columnType;
            string itemName;
            char[] seps;
            int j;
            Type dataType;
            TextPropertyDescriptor col;
            TextPropertyDescriptor newCol;
            PropertyDescriptor[] descr;

            // The schema is built only once per Open, because building it consumes lines from the
            // reader.
            if (itemProperties != null)
                return itemProperties;
            legend = false;
            // The default date pattern comes from the culture at the time the schema is first
            // built.
            if (dateFormat == null)
                dateFormat = culture.DateTimeFormat.ShortDatePattern;
            nextRow = reader.ReadLine();
            c = (nextRow != null && nextRow.Length > 0) ? nextRow[0] : '\0';
            seps = separators;
            j = 0;
            // A line that starts with a separator has an empty top-left cell, which marks it as a
            // header whose first column holds row labels.
            while (j < seps.Length)
            {
                if (seps[j] == c)
                {
                    header = true;
                    legend = true;
                    break;
                }
                j++;
            }

            list = new ArrayList();
            allStrings = true;
            length = nextRow != null ? nextRow.Length : 0;
            pos = 0;
            ci = 0;
            // Skips the leading separator and adds a string column named Legend at index 0, so the
            // remaining fields take indices from 1.
            if (legend)
            {
                pos++;
                list.Add(new TextPropertyDescriptor(0, "Legend", typeof(string)));
                ci++;
            }
            // Each field of the first line becomes a column. An empty first line or empty file
            // gives one double column named "0", because an empty field counts as numeric.
            while (true)
            {
                schema = ParseField(nextRow, length, ref pos, true);
                columnType = GetColumnType(schema);
                itemName = fieldText.Trim();
                // A blank name falls back to the column index, e.g. "2".
                if (itemName.Length == 0)
                    itemName = ci.ToString(culture);
                list.Add(new TextPropertyDescriptor(ci, itemName, columnType));
                if (columnType != typeof(string))
                    allStrings = false;
                // LastField marks the field that reached the end of the line. Columns are counted
                // from the first line only, so longer later rows are cut off.
                if ((schema & DataProviderOptions.LastField) != 0)
                    break;
                ci++;
            }

            count = list.Count;
            values = new string[count];

            // If every first-line field is text, or a legend was found, the first line is taken as
            // names and the types are recomputed from the second line. Otherwise the first line
            // stays in nextRow and MoveNext returns it as data, while the columns keep its trimmed
            // texts as names and Flags reports no column names.
            if (allStrings || header)
            {
                // the first row held the column names, the types come from the next one
                nextRow = reader.ReadLine();
                length = nextRow != null ? nextRow.Length : 0;
                pos = 0;
                ci = 0;
                if (legend)
                {
                    ParseField(nextRow, length, ref pos, true);
                    ci++;
                }
                // Columns past the end of the second line see an empty field and become double; if
                // there is no second line, the first-line types stay.
                while (nextRow != null && ci < count)
                {
                    schema = ParseField(nextRow, length, ref pos, true);
                    dataType = GetColumnType(schema);
                    col = (TextPropertyDescriptor)list[ci];
                    newCol = new TextPropertyDescriptor(ci, col.Name, dataType);
                    list[ci] = newCol;
                    ci++;
                }
                header = true;
            }

            descr = (PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor));
            itemProperties = new PropertyDescriptorCollection(descr);
            return itemProperties;
        }
        /// <summary>
        /// Rows are only read forward, so no position or total is tracked: both report -1 and
        /// assignments are ignored.
        /// </summary>
        int IDataProvider.Position
        {
            get { return -1; }
            set { }
        }
        int IDataProvider.Count
        {
            get { return -1; }
        }
        bool IDataProvider.MoveNext()
        {
            // Reading the schema consumes the header line(s) and leaves the first data line in
            // nextRow.
            if (itemProperties == null)
            {
                // lazy init
                ((IDataProvider)this).GetItemProperties();
            }
            // This is a one-line lookahead. currentRow becomes the row exposed through Current, while
            // nextRow already holds the next unread line.
            currentRow = nextRow;
            if (currentRow != null)
            {
                nextRow = reader.ReadLine();
                return true;
            }
            // Only a reader opened from a file name is closed here; a caller's reader stays open.
            if (closeReader)
            {
                reader.Close();
                reader = null;
            }
            return false;
        }
        DataProviderFlags IDataProvider.Flags
        {
            get
            {
                DataProviderFlags flags = DataProviderFlags.None;
                if (header)
                    flags |= DataProviderFlags.ColumnNames;
                return flags;
            }
        }
        event DataChangedEventHandler IDataProvider.DataChanged
        {
            // Handlers are not stored, so DataChanged is never raised.
            add { }
            remove { }
        }

        /// <summary>
        /// Gets, sets the column separators. The default are comma and tab ('\t')
        /// </summary>
        public string Separators
        {
            get { return new string(separators); }
            // Each character of the string is one separator. Setting this before Open has no
            // effect, because Open restores comma and tab.
            set { separators = value.ToCharArray(); }
        }
        /// <summary>
        /// Gets or sets the used date time format
        /// </summary>
        public string DateFormat { get { return dateFormat; } set { dateFormat = value; } }
        /// <summary>
        /// Gets or set the current culture
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            // Only the first character of the decimal separator is used. With a culture whose
            // decimal separator is a comma, commas stop splitting fields and stay inside numbers:
            // "1,5", a tab, then "2" gives the fields "1,5" and "2".
            set { culture = value; decimalSeparator = culture.NumberFormat.NumberDecimalSeparator[0]; }
        }

        /// <summary>
        /// Reads one field from text starting at pos and leaves pos just past the field's
        /// terminating separator. The returned flags carry Numeric or Text when detectType is set,
        /// and LastField when pos reaches len. A trailing separator is consumed with the last
        /// field, so "a,b," yields two fields, not three.
        /// </summary>
        private DataProviderOptions ParseField(string text, int len, ref int pos, bool detectType)
        {
            int length = 0;
            bool quoted = false;
            bool numeric = true;
            bool escaped = false;
            bool endOfField = false;
            DataProviderOptions schema = 0;
            char c;
            // buf and fieldText are shared per instance, so the result of a call is valid only until the
            // next ParseField.
            buf.Length = 0;

            while (!endOfField && pos < len)
            {
                c = text[pos];
                bool regular = false;
                if (c > '"')
                {
                    // Outside quotes a backslash appends a placeholder backslash that the next
                    // character may overwrite; a second backslash toggles the state back and
                    // leaves one backslash. The continue skips the reset of escaped at the end of
                    // the loop, which carries the escape to the next character. Inside quotes a
                    // backslash is kept literally.
                    if (c == '\\')
                    {
                        if (quoted)
                        {
                            buf.Append("\\");
                            length++;
                        }
                        else
                        {
                            escaped = !escaped;
                            if (escaped)
                            {
                                buf.Append('\\');
                                length++;
                                numeric = false;
                            }
                        }
                        pos++;
                        continue;
                    }
                    // An escaped n turns the placeholder into a carriage return plus a line feed,
                    // adding one character; a plain n is just text.
                    if (c == 'n')
                    {
                        if (escaped)
                        {
                            buf[length - 1] = '\r';
                            buf.Append('\n');
                        }
                        else
                            buf.Append('n');
                        length++;
                        numeric = false;
                    }
                    else if (c == 't')
                    {
                        // An escaped t replaces the placeholder with a tab, so the length is
                        // unchanged.
                        if (escaped)
                            buf[length - 1] = '\t';
                        else
                        {
                            buf.Append('t');
                            length++;
                        }
                        numeric = false;
                    }
                    else
                        regular = true;
                }
                else if (c == '\0')
                {
                    // A NUL character ends the field without being stored.
                    endOfField = true;
                }
                else if (c == '\n')
                {
                    // skip line feeds at the beginning of a field
                    if (length != 0)
                        regular = true;
                }
                else if (c == '"')
                {
                    // Outside quotes an escaped quote replaces the placeholder with a literal
                    // quote; otherwise quotes only toggle quoting and are dropped from the text.
                    // Any quote makes the field text.
                    if (escaped && !quoted)
                        buf[length - 1] = '"';
                    else
                        quoted = !quoted;
                    numeric = false;
                }
                else
                    regular = true;

                if (regular)
                {
                    bool append = true;
                    // Digits, the decimal separator and '-' keep the field numeric. A separator
                    // ends the field and is dropped, unless inside quotes, where it is kept as
                    // text. Any other character, space included, makes the field text, so " 12" is
                    // not numeric.
                    if ((c < '0' || c > '9') && (c != decimalSeparator) && (c != '-'))
                    {
                        for (int i = 0; i < separators.Length; i++)
                        {
                            if (c == separators[i])
                            {
                                append = quoted;
                                endOfField = !quoted;
                                break;
                            }
                        }
                        if (!endOfField)
                            numeric = false;
                    }
                    if (append)
                    {
                        buf.Append(c);
                        length++;
                    }
                }
                // An escape covers only the next character; if that is not n, t or a quote, the
                // placeholder backslash stays in the text.
                escaped = false;
                pos++;
            }

            fieldText = buf.ToString();
            if (detectType)
            {
                if (numeric)
                    schema |= DataProviderOptions.Numeric;
                else
                    schema |= DataProviderOptions.Text;
            }
            // The field that ran to the end of the text is flagged with LastField. This is how
            // callers know the line has no more fields.
            if (pos == len)
                schema |= DataProviderOptions.LastField;
            return schema;
        }
        /// <summary>
        /// Numeric fields map to double; other text is tried as a date with dateFormat and culture,
        /// and falls back to string.
        /// </summary>
        private Type GetColumnType(DataProviderOptions schema)
        {
            DateTime date;
            if ((schema & DataProviderOptions.Numeric) != 0)
                return typeof(double);
            if (fieldText == null)
                return typeof(string);
            if (DateConverter.TryParse(fieldText, dateFormat, culture, out date))
                return typeof(DateTime);
            return typeof(string);
        }
        private class TextPropertyDescriptor : TypedDescriptor
        {
            int colIndex;
            public TextPropertyDescriptor(int colIndex, string name, Type type) : base(name, type) { this.colIndex = colIndex; }
            /// <summary>
            /// Converts this column's entry in the row last split by Current. Null or empty text
            /// gives null; double and DateTime columns are parsed with the provider's culture and
            /// date format.
            /// </summary>
            public override object GetValue(object instance)
            {
                TextProvider dyn = (TextProvider)instance;
                string val = dyn.values[colIndex];
                if (val == null)
                    return null;
                if (val.Length == 0)
                    return null;
                try
                {
                    TypeCode tc = Type.GetTypeCode(PropertyType);
                    switch (tc)
                    {
                        case TypeCode.Double:
                            return double.Parse(val, dyn.culture);
                        case TypeCode.Int32:
                            return int.Parse(val, dyn.culture);
                        case TypeCode.DateTime:
                            return DateTime.ParseExact(val, dyn.dateFormat, dyn.culture);
                        case TypeCode.String:
                            return val;
                        case TypeCode.Decimal:
                            return val;
                    }
                }
                catch (FormatException)
                {
                    // Text that fails to parse is returned as the raw string, so one column can
                    // yield values of mixed types.
                    return val; // string
                }
                return val;
            }
        }
    }
}
