/*
 * Pairs a generated report's in-memory content with the file name and extension it should be saved
 * under; the values are set once when the object is created.
 */
using WatchfulModels;

namespace WatchfulCore.Reports
{
    public class FileList
    {

        public FileList(MemoryStream memoryStream, string filename, string extension)
        {
            MemoryStream = memoryStream;
            FileName = filename;
            Extension = extension;
        }

        public MemoryStream MemoryStream { get; init; }
        public string FileName { get; init; }

        public string Extension { get; init; }

    }
}
