// Stand-in for part of Microsoft XNA Framework 3.1: content loading, which does the real work.
//
// Load<T>("Folder\\Asset") reads <RootDirectory>/Folder/Asset.xnb (a backslash is a folder separator)
// and keeps the object by asset name, so a second Load returns the same object. The file layout, all
// little-endian, strings as BinaryWriter writes them (7-bit-encoded byte length, then UTF-8):
//
//   header         the bytes "XNB", a platform byte ('w'), a version byte (4), a flags byte (0) and
//                  the file's length as an Int32
//   readers        a 7-bit-encoded count, then for each reader its assembly-qualified type name
//                  (string, resolved with Type.GetType) and a version (Int32, not read)
//   shared count   a 7-bit-encoded count of shared resources; always 0
//   primary object one object, written as ReadObject reads it
//
// ReadObject<T> reads a 7-bit-encoded reader index, 0 for null and otherwise one more than the
// reader's place in the list above, then that reader's data. The stand-in's readers, in
// Microsoft.Xna.Framework.Content, and their data:
//   Int32Reader         Int32
//   StringReader        string
//   TimeSpanReader      Int64 ticks
//   MatrixReader        16 Singles, M11 to M44 row by row
//   ListReader`1[T]     Int32 count, then count objects, each read with ReadObject<T> (T may be Object)
//   DictionaryReader`2  Int32 count, then count keys and values, each read with ReadObject
//   Texture2DReader     Int32 width, Int32 height, then width x height colours, row by row, each as
//                       four bytes R, G, B, A
//   EffectReader        Int32 technique count; for each: string name, Int32 pass count and the pass
//                       names; then Int32 parameter count and the parameter names
//   SpriteFontReader    Int32 glyph width, Int32 line spacing
//   VertexDeclarationReader  Int32 element count; for each element: Int16 stream, Int16 offset, Int32
//                       format, Int32 method, Int32 usage (each its enum's value), byte usage index
//   VertexBufferReader, IndexBufferReader  no data: the buffers hold none, since the device draws nothing
//   ModelReader         Int32 bone count; for each bone: string name, Matrix (16 Singles), Int32
//                       parent index (-1 for none; a parent comes before its children);
//                       Int32 mesh count; for each mesh: string name, Int32 parent bone index,
//                       bounding sphere (3 Singles centre, Single radius), Int32 part count and for
//                       each part six Int32s: stream offset, base vertex, vertex count, start index,
//                       primitive count, vertex stride; then Int32 root bone index; then the Tag,
//                       read with ReadObject<object>. Each part gets a BasicEffect of its own.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        internal GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = ServiceProvider == null ? null
                    : ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (loadedAssets.TryGetValue(assetName, out asset))
                return (T)asset;

            string path = Path.Combine(RootDirectory, assetName.Replace('\\', '/')) + ".xnb";
            if (!File.Exists(path))
                throw new ContentLoadException("File not found: " + path);

            using (ContentReader reader = new ContentReader(this, File.OpenRead(path)))
            {
                T result = reader.ReadAsset<T>();
                loadedAssets[assetName] = result;
                return result;
            }
        }
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public sealed class ContentReader : BinaryReader
    {
        readonly List<ContentTypeReader> readers = new List<ContentTypeReader>();

        internal ContentReader(ContentManager contentManager, Stream input) : base(input)
        {
            ContentManager = contentManager;
        }

        public ContentManager ContentManager { get; private set; }

        internal T ReadAsset<T>()
        {
            byte[] magic = ReadBytes(3);
            if (magic.Length != 3 || magic[0] != 'X' || magic[1] != 'N' || magic[2] != 'B')
                throw new ContentLoadException("Not an XNB file.");
            ReadBytes(3);
            ReadInt32();

            int readerCount = Read7BitEncodedInt();
            for (int i = 0; i < readerCount; i++)
            {
                string name = ReadString();
                ReadInt32();
                Type type = Type.GetType(name);
                if (type == null)
                    throw new ContentLoadException("Reader type not found: " + name);
                readers.Add((ContentTypeReader)Activator.CreateInstance(type));
            }
            Read7BitEncodedInt();
            return ReadObject<T>();
        }

        public T ReadObject<T>()
        {
            int index = Read7BitEncodedInt();
            if (index == 0)
                return default(T);
            return (T)readers[index - 1].ReadObjectData(this);
        }
    }

    public abstract class ContentTypeReader
    {
        internal abstract object ReadObjectData(ContentReader input);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        internal override object ReadObjectData(ContentReader input) { return Read(input, default(T)); }

        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
