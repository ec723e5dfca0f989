using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Reads comma-separated records, as the device data files hold them: fields are separated by
    /// commas, a field in double quotes may hold commas, line breaks and doubled quotes (""), and
    /// blank lines are skipped.
    /// </summary>
    internal static class CyCsvFile
    {
        /// <summary>
        /// Returns the fields of the next record, or null at the end of the input.
        /// </summary>
        public static IList<string> GetNextRecord(TextReader reader)
        {
            string line;
            do
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    return null;
                }
            } while (line.Trim().Length == 0);

            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;
            int i = 0;
            while (true)
            {
                if (i >= line.Length)
                {
                    if (inQuotes)
                    {
                        // A quoted field goes on over the line break.
                        string next = reader.ReadLine();
                        if (next == null)
                        {
                            break;
                        }
                        field.Append('\n');
                        line = next;
                        i = 0;
                        continue;
                    }
                    break;
                }
                char c = line[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Length = 0;
                }
                else
                {
                    field.Append(c);
                }
                i++;
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
