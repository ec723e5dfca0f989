using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// Gives SharpZipLib a caller-supplied stream as a zip entry source; the stream is not owned or
    /// disposed here.
    /// </summary>
    public class CustomStaticDataSource : IStaticDataSource
    {
        private Stream _stream;
        // Implement IStaticDataSource to get a source to use an input stream.
        public Stream GetSource()
        {
            return _stream;
        }


        // Sets the stream returned by GetSource.
        public void SetStream(Stream inputStream)
        {
            _stream = inputStream;

            // set position to the begining of the stream.
            _stream.Position = 0;
        }
    }
}
