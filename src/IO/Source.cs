/*
 * Base for sources identified by a path: the constructor rejects null and derives both name forms
 * once, and subclasses supply the stream through Open.
 */
using System;
using System.IO;

namespace EVLAZA.IO
{
    public abstract class Source : ISource
    {
        public string Path { get; protected set; }
        public string Name { get; protected set; }
        public string NameWithoutExtension { get; protected set; }

        public Source(string path)
        {
            Path = path ?? throw new NullReferenceException("Null Path");
            // For "data/run.bin", Name is "run.bin" and NameWithoutExtension is "run".
            Name = System.IO.Path.GetFileName(Path);
            NameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(Path);
        }

        public abstract Stream Open();

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
    }
}
