namespace NorleNo.Common.Base
{
    /// <summary>
    /// A point in the text an expression scanner reads: file name, line and column.
    /// </summary>
    public class position
    {
        public string filename;
        public int line;
        public int column;

        public position()
        {
        }

        public position(position other)
        {
            filename = other.filename;
            line = other.line;
            column = other.column;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}.{2}", filename, line, column);
        }
    }

    /// <summary>
    /// The span of one token: where it begins and where it ends.
    /// </summary>
    public class location
    {
        public position begin;
        public position end;

        public location()
        {
            begin = new position();
            end = new position();
        }

        public location(location other)
        {
            begin = new position(other.begin);
            end = new position(other.end);
        }

        public override string ToString()
        {
            return begin + "-" + end.line + "." + end.column;
        }
    }
}
