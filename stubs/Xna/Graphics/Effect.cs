// Stand-in for part of Microsoft XNA Framework 3.1: effects. An effect has the techniques, passes and
// parameter names that its content file declares and runs no shader. SetValue stores a value and the
// GetValue calls read it back; a pass's Begin and CommitChanges apply the values, and the device
// records the applied values with each draw made inside the pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectPool { }

    public class EffectParameter
    {
        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }
        internal object Value { get; private set; }

        void Set(object value) { Value = value; }

        public void SetValue(bool value) { Set(value); }
        public void SetValue(int value) { Set(value); }
        public void SetValue(float value) { Set(value); }
        public void SetValue(Vector2 value) { Set(value); }
        public void SetValue(Vector3 value) { Set(value); }
        public void SetValue(Vector4 value) { Set(value); }
        public void SetValue(Matrix value) { Set(value); }
        public void SetValue(Matrix[] value) { Set(value == null ? null : (Matrix[])value.Clone()); }
        public void SetValue(Texture2D value) { Set(value); }

        /// <summary>
        /// A parameter that was never set holds null here, so these reads throw, where XNA returns
        /// the default value the effect file gives the parameter.
        /// </summary>
        public bool GetValueBoolean() { return (bool)Value; }
        public float GetValueSingle() { return (float)Value; }
        public Matrix GetValueMatrix() { return (Matrix)Value; }
        public Matrix[] GetValueMatrixArray(int count) { return ((Matrix[])Value).Take(count).ToArray(); }
    }

    public class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        readonly List<EffectParameter> parameters;

        internal EffectParameterCollection(List<EffectParameter> parameters) { this.parameters = parameters; }

        public int Count { get { return parameters.Count; } }

        /// <summary>Null for a name the effect does not declare.</summary>
        public EffectParameter this[string name] { get { return parameters.FirstOrDefault(p => p.Name == name); } }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectPass
    {
        internal EffectPass(Effect effect, string name)
        {
            Effect = effect;
            Name = name;
        }

        internal Effect Effect { get; private set; }
        public string Name { get; private set; }

        public void Begin()
        {
            Effect.Apply();
            if (Effect.GraphicsDevice != null)
                Effect.GraphicsDevice.appliedPass = this;
        }

        public void End()
        {
            if (Effect.GraphicsDevice != null && Effect.GraphicsDevice.appliedPass == this)
                Effect.GraphicsDevice.appliedPass = null;
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name, List<EffectPass> passes)
        {
            Name = name;
            Passes = new ReadOnlyCollection<EffectPass>(passes);
        }

        public string Name { get; private set; }
        public ReadOnlyCollection<EffectPass> Passes { get; private set; }
    }

    public class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        readonly List<EffectTechnique> techniques;

        internal EffectTechniqueCollection(List<EffectTechnique> techniques) { this.techniques = techniques; }

        public int Count { get { return techniques.Count; } }
        public EffectTechnique this[int index] { get { return techniques[index]; } }

        /// <summary>Null for a name the effect does not declare.</summary>
        public EffectTechnique this[string name] { get { return techniques.FirstOrDefault(t => t.Name == name); } }

        public IEnumerator<EffectTechnique> GetEnumerator() { return techniques.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Effect
    {
        internal Dictionary<string, object> applied = new Dictionary<string, object>();

        /// <summary>An effect with the given techniques (name and pass names) and parameter names.</summary>
        internal Effect(GraphicsDevice graphicsDevice, IEnumerable<KeyValuePair<string, string[]>> techniques, IEnumerable<string> parameterNames)
        {
            GraphicsDevice = graphicsDevice;
            Techniques = new EffectTechniqueCollection(techniques.Select(
                t => new EffectTechnique(t.Key, t.Value.Select(p => new EffectPass(this, p)).ToList())).ToList());
            Parameters = new EffectParameterCollection(parameterNames.Select(n => new EffectParameter(n)).ToList());
            CurrentTechnique = Techniques.Count > 0 ? Techniques[0] : null;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }
        public EffectParameterCollection Parameters { get; private set; }
        /// <summary>
        /// Begin and End do nothing in this stub, where XNA's Effect.Begin starts applying the
        /// current technique; here values reach the device only through a pass's Begin or
        /// CommitChanges.
        /// </summary>
        public void Begin() { }
        public void End() { }

        /// <summary>Applies the values set since the pass began.</summary>
        public void CommitChanges() { Apply(); }

        internal void Apply()
        {
            applied = Parameters.ToDictionary(p => p.Name, p => p.Value);
        }
    }

    /// <summary>One technique with one pass; its properties are kept in parameters of the same names.</summary>
    public class BasicEffect : Effect
    {
        /// <summary>
        /// The pool is ignored, so no parameters are shared between effects, unlike XNA, where
        /// effects built on one pool share their shared parameters.
        /// </summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device, new[] { new KeyValuePair<string, string[]>("BasicEffect", new[] { "P0" }) },
                   new[] { "World", "View", "Projection", "Alpha", "VertexColorEnabled", "LightingEnabled", "PreferPerPixelLighting" })
        {
            World = View = Projection = Matrix.Identity;
            Alpha = 1;
            VertexColorEnabled = LightingEnabled = PreferPerPixelLighting = false;
        }

        public Matrix World { get { return Parameters["World"].GetValueMatrix(); } set { Parameters["World"].SetValue(value); } }
        public Matrix View { get { return Parameters["View"].GetValueMatrix(); } set { Parameters["View"].SetValue(value); } }
        public Matrix Projection { get { return Parameters["Projection"].GetValueMatrix(); } set { Parameters["Projection"].SetValue(value); } }
        public float Alpha { get { return Parameters["Alpha"].GetValueSingle(); } set { Parameters["Alpha"].SetValue(value); } }
        public bool VertexColorEnabled { get { return Parameters["VertexColorEnabled"].GetValueBoolean(); } set { Parameters["VertexColorEnabled"].SetValue(value); } }
        public bool LightingEnabled { get { return Parameters["LightingEnabled"].GetValueBoolean(); } set { Parameters["LightingEnabled"].SetValue(value); } }
        public bool PreferPerPixelLighting { get { return Parameters["PreferPerPixelLighting"].GetValueBoolean(); } set { Parameters["PreferPerPixelLighting"].SetValue(value); } }

        /// <summary>
        /// This stub only sets LightingEnabled; XNA's EnableDefaultLighting also sets up an ambient
        /// colour and three directional lights.
        /// </summary>
        public void EnableDefaultLighting() { LightingEnabled = true; }
    }
}
