// Stand-in for part of Microsoft XNA Framework 3.1: the type readers that the engine's content needs.
// ContentManager.cs documents each one's data.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class Int32Reader : ContentTypeReader<int>
    {
        protected override int Read(ContentReader input, int existingInstance) { return input.ReadInt32(); }
    }

    public class StringReader : ContentTypeReader<string>
    {
        protected override string Read(ContentReader input, string existingInstance) { return input.ReadString(); }
    }

    public class TimeSpanReader : ContentTypeReader<TimeSpan>
    {
        protected override TimeSpan Read(ContentReader input, TimeSpan existingInstance) { return new TimeSpan(input.ReadInt64()); }
    }

    public class MatrixReader : ContentTypeReader<Matrix>
    {
        protected override Matrix Read(ContentReader input, Matrix existingInstance) { return ReadMatrix(input); }

        internal static Matrix ReadMatrix(ContentReader input)
        {
            float[] m = new float[16];
            for (int i = 0; i < 16; i++)
                m[i] = input.ReadSingle();
            return new Matrix(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }
    }

    public class ListReader<T> : ContentTypeReader<List<T>>
    {
        protected override List<T> Read(ContentReader input, List<T> existingInstance)
        {
            int count = input.ReadInt32();
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
                list.Add(input.ReadObject<T>());
            return list;
        }
    }

    public class DictionaryReader<TKey, TValue> : ContentTypeReader<Dictionary<TKey, TValue>>
    {
        protected override Dictionary<TKey, TValue> Read(ContentReader input, Dictionary<TKey, TValue> existingInstance)
        {
            int count = input.ReadInt32();
            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(count);
            for (int i = 0; i < count; i++)
            {
                TKey key = input.ReadObject<TKey>();
                dictionary.Add(key, input.ReadObject<TValue>());
            }
            return dictionary;
        }
    }

    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
        protected override Texture2D Read(ContentReader input, Texture2D existingInstance)
        {
            Texture2D texture = new Texture2D(input.ContentManager.GraphicsDevice, input.ReadInt32(), input.ReadInt32());
            Color[] pixels = new Color[texture.Width * texture.Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(input.ReadByte(), input.ReadByte(), input.ReadByte(), input.ReadByte());
            texture.SetData(pixels);
            return texture;
        }
    }

    public class EffectReader : ContentTypeReader<Effect>
    {
        protected override Effect Read(ContentReader input, Effect existingInstance)
        {
            var techniques = new List<KeyValuePair<string, string[]>>();
            int techniqueCount = input.ReadInt32();
            for (int i = 0; i < techniqueCount; i++)
            {
                string name = input.ReadString();
                string[] passes = new string[input.ReadInt32()];
                for (int p = 0; p < passes.Length; p++)
                    passes[p] = input.ReadString();
                techniques.Add(new KeyValuePair<string, string[]>(name, passes));
            }
            string[] parameters = new string[input.ReadInt32()];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = input.ReadString();
            return new Effect(input.ContentManager.GraphicsDevice, techniques, parameters);
        }
    }

    public class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected override SpriteFont Read(ContentReader input, SpriteFont existingInstance)
        {
            return new SpriteFont(input.ReadInt32(), input.ReadInt32());
        }
    }

    public class VertexDeclarationReader : ContentTypeReader<VertexDeclaration>
    {
        protected override VertexDeclaration Read(ContentReader input, VertexDeclaration existingInstance)
        {
            VertexElement[] elements = new VertexElement[input.ReadInt32()];
            for (int i = 0; i < elements.Length; i++)
                elements[i] = new VertexElement(input.ReadInt16(), input.ReadInt16(), (VertexElementFormat)input.ReadInt32(),
                                                (VertexElementMethod)input.ReadInt32(), (VertexElementUsage)input.ReadInt32(), input.ReadByte());
            return new VertexDeclaration(input.ContentManager.GraphicsDevice, elements);
        }
    }

    public class VertexBufferReader : ContentTypeReader<VertexBuffer>
    {
        protected override VertexBuffer Read(ContentReader input, VertexBuffer existingInstance) { return new VertexBuffer(input.ContentManager.GraphicsDevice); }
    }

    public class IndexBufferReader : ContentTypeReader<IndexBuffer>
    {
        protected override IndexBuffer Read(ContentReader input, IndexBuffer existingInstance) { return new IndexBuffer(); }
    }

    public class ModelReader : ContentTypeReader<Model>
    {
        protected override Model Read(ContentReader input, Model existingInstance)
        {
            GraphicsDevice device = input.ContentManager.GraphicsDevice;

            List<ModelBone> bones = new List<ModelBone>();
            int boneCount = input.ReadInt32();
            for (int i = 0; i < boneCount; i++)
            {
                ModelBone bone = new ModelBone(input.ReadString(), i, MatrixReader.ReadMatrix(input));
                int parent = input.ReadInt32();
                if (parent >= i)
                    throw new ContentLoadException("A bone's parent must come before it.");
                bone.Parent = parent < 0 ? null : bones[parent];
                bones.Add(bone);
            }

            List<ModelMesh> meshes = new List<ModelMesh>();
            int meshCount = input.ReadInt32();
            for (int i = 0; i < meshCount; i++)
            {
                string name = input.ReadString();
                ModelBone parentBone = bones[input.ReadInt32()];
                BoundingSphere sphere = new BoundingSphere(new Vector3(input.ReadSingle(), input.ReadSingle(), input.ReadSingle()), input.ReadSingle());
                VertexDeclaration declaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
                ModelMeshPart[] parts = new ModelMeshPart[input.ReadInt32()];
                for (int p = 0; p < parts.Length; p++)
                {
                    parts[p] = new ModelMeshPart
                    {
                        StreamOffset = input.ReadInt32(), BaseVertex = input.ReadInt32(), NumVertices = input.ReadInt32(),
                        StartIndex = input.ReadInt32(), PrimitiveCount = input.ReadInt32(), VertexStride = input.ReadInt32(),
                        VertexDeclaration = declaration, Effect = new BasicEffect(device, null)
                    };
                }
                meshes.Add(new ModelMesh(name, parentBone, sphere, parts, new VertexBuffer(device), new IndexBuffer()));
            }

            Model model = new Model(bones, meshes, bones[input.ReadInt32()]);
            model.Tag = input.ReadObject<object>();
            return model;
        }
    }
}
