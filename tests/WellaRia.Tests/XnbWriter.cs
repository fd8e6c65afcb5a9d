/*
 * Builds a content file in memory and writes it to disk for the content manager to load during
 * tests. The chained calls only fill an in-memory body; Save writes the file. It puts the header,
 * including the list of reader types the body used, ahead of the body's bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace WellaRia.Tests
{
    /// <summary>
    /// Writes content files in the layout that the stand-in ContentManager documents: Object writes
    /// a reader index and then the data that the given action writes.
    /// </summary>
    public sealed class XnbWriter
    {
        /// <summary>
        /// Holds reader types in the order they were first used. A type's position in this list is
        /// the index the body refers to.
        /// </summary>
        readonly List<Type> readers = new List<Type>();
        readonly MemoryStream body = new MemoryStream();

        public XnbWriter() { W = new BinaryWriter(body); }

        /// <summary>The raw writer, for data a reader takes without ReadObject.</summary>
        public BinaryWriter W { get; private set; }

        public XnbWriter Object<TReader>(Action<XnbWriter> data) where TReader : ContentTypeReader
        {
            // A reader that is used again keeps its first index, so the header lists each type
            // only once.
            int index = readers.IndexOf(typeof(TReader));
            if (index < 0)
            {
                readers.Add(typeof(TReader));
                index = readers.Count - 1;
            }
            // The index is stored plus one because 0 means null, which is what Null writes.
            W.Write7BitEncodedInt(index + 1);
            data(this);
            return this;
        }

        public XnbWriter Null() { W.Write7BitEncodedInt(0); return this; }
        public XnbWriter Int(int value) { return Object<Int32Reader>(w => w.W.Write(value)); }
        public XnbWriter String(string value) { return Object<Microsoft.Xna.Framework.Content.StringReader>(w => w.W.Write(value)); }
        /// <summary>
        /// A TimeSpan is stored as its tick count.
        /// </summary>
        public XnbWriter Time(TimeSpan value) { return Object<TimeSpanReader>(w => w.W.Write(value.Ticks)); }
        public XnbWriter Matrix(Matrix value) { return Object<MatrixReader>(w => w.RawMatrix(value)); }

        /// <summary>
        /// Writes the count as a four-byte int, then passes each item to the callback. The callback
        /// writes the item itself, with its own reader index if it goes through Object.
        /// </summary>
        public XnbWriter List<T>(IList<T> items, Action<XnbWriter, T> item)
        {
            return Object<ListReader<T>>(w =>
            {
                w.W.Write(items.Count);
                foreach (T t in items)
                    item(w, t);
            });
        }

        /// <summary>
        /// Writes the sixteen elements row by row, M11 through M44, with no reader index.
        /// </summary>
        public XnbWriter RawMatrix(Matrix m)
        {
            foreach (float f in new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                                        m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 })
                W.Write(f);
            return this;
        }

        public void Save(string root, string asset)
        {
            // Backslashes in asset names become forward slashes, so a name like "Sprites\\Ship"
            // maps to a subfolder, and ".xnb" is appended.
            string path = Path.Combine(root, asset.Replace('\\', '/')) + ".xnb";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                // Writes the XNB magic bytes, target platform 'w', format version 4 and a zero
                // flags byte, then writes 0 into the four-byte size field.
                file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'w', 4, 0 });
                file.Write(0);
                // Each reader is written as its assembly-qualified name followed by a version of
                // 0.
                file.Write7BitEncodedInt(readers.Count);
                foreach (Type reader in readers)
                {
                    file.Write(reader.AssemblyQualifiedName);
                    file.Write(0);
                }
                // Writes zero shared resources, then the body that the chained calls built.
                file.Write7BitEncodedInt(0);
                file.Write(body.ToArray());
            }
        }
    }
}
