using System.IO;

namespace EVLAZA.IO
{
    /// <summary>
    /// A named source of data that can be opened as a stream.
    /// </summary>
    public interface ISource
    {
        string Path { get; }

        string Name { get; }

        string NameWithoutExtension { get; }

        /// <summary>
        /// Each call opens a new stream, which the caller disposes.
        /// </summary>
        Stream Open();
    }
}
