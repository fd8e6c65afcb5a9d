/*
 * Loads an XNA model (plain, skinned, instanced or animation-instanced), wraps each of its meshes
 * in a ModelPart, and draws those parts with a shared custom Effect. Texture sets are registered
 * under key strings in textureDictionary and attached to every part whose mesh name contains the
 * key. SortAlphaModels splits the parts between modelParts and alphaModelParts, and both Begin and
 * DrawAlpha run it first, so opaque and blended parts are drawn in separate passes. The usual
 * order is a Load call, then texture loading, then Begin, one or more Draw calls and End, with
 * DrawAlpha drawing the blended parts. UnloadContent disposes the textures and nulls the
 * collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia
{
    public class ModelManagement
    {
        #region variables
        /// <summary>
        /// Only released in UnloadContent; the skinned Draw overloads take their own controller
        /// argument rather than reading this field.
        /// </summary>
        AnimationControl animationController;
        /// <summary>
        /// Shared effect given to LoadModel parts and to instanced parts before they draw; the Draw
        /// overload that takes an Effect replaces it for all later draws.
        /// </summary>
        public Effect effect;
        /// <summary>
        /// Filled from Model.Tag by LoadInstancedSkinnedModel; its first element is read as the
        /// AnimationInstancedModel.
        /// </summary>
        List<object> taggedInfo;
        Model mod;
        InstancedModel inMod;
        GraphicsDevice GraphicsDevice;
        ContentManager Content;
        /// <summary>
        /// One matrix per bone, sized by the Load methods that read Model.Bones.Count; the draws
        /// refill it with CopyAbsoluteBoneTransformsTo and index it by each mesh's parent bone.
        /// </summary>
        protected Matrix[] absoluteTransforms;
        Camera camera;
        /// <summary>
        /// Scratch buffer that GetTexture copies the dictionary keys into; it has 30 slots and is
        /// reused across calls.
        /// </summary>
        string[] keyArray = new string[30];
        /// <summary>
        /// Parts drawn by the opaque draws; SortAlphaModels and AddAlphaModel move parts between
        /// this list and alphaModelParts by removing them from one and adding them to the other.
        /// </summary>
        List<ModelPart> modelParts = new List<ModelPart>();
        public List<ModelPart> alphaModelParts = new List<ModelPart>();
        /// <summary>
        /// Maps a key string to a texture set; keys are matched as substrings of mesh names, and
        /// each key can be registered once.
        /// </summary>
        Dictionary<string, EffectSettings> textureDictionary = new Dictionary<string, EffectSettings>();
        Color color;
        public int MaxShaderMatrices;
        public int MaxBoneMatrices;
        public AnimationInstancedModel animationInstancedModel;
        /// <summary>
        /// Begin stores its world argument in worMatrix, but the draw methods take their world
        /// matrices as arguments rather than reading these three.
        /// </summary>
        Matrix RotMatrix = Matrix.Identity;
        Matrix worMatrix = Matrix.Identity;
        Matrix scaleMat = Matrix.Identity;
        /// <summary>
        /// Last uniform factor given to Scale(float); Scale(Vector3) leaves it unchanged.
        /// </summary>
        float scale;
        /// <summary>
        /// Returned by GetTexture when no key matches, so callers get an EffectSettings object
        /// instead of null.
        /// </summary>
        EffectSettings defaultTextureContainer;
        int TextureIndex;
        /// <summary>
        /// Backs AlphaBlend and starts at 1; SetAlpha does not touch it and writes per-part
        /// ModelAlpha instead.
        /// </summary>
        float alpha;
        Matrix[] bones;
        #endregion
        #region Accessors
        public List<ModelPart> ModelParts
        {
            get { return modelParts; }
        }
        /// <summary>
        /// Set true by every Load method except LoadSkinnedModel(Model); nothing here sets it back
        /// to false.
        /// </summary>
        public bool ModelLoaded { get; set; }
        /// <summary>
        /// Assigning replaces the whole dictionary; parts keep whatever settings were already
        /// attached to them.
        /// </summary>
        public Dictionary<string, EffectSettings> TextureDictionary
        {
            get { return textureDictionary; }
            set { textureDictionary = value; }
        }
        public AnimationControl AnimationController
        {
            get { return animationController; }
            set { animationController = value; }
        }
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        public float AlphaBlend
        {
            get { return alpha; }
            set { alpha = value; }
        }
        /// <summary>
        /// A replacement array has to be at least as long as the bone count, because the draws copy
        /// bone transforms into it.
        /// </summary>
        public Matrix[] AbsoluteTransforms
        {
            get { return absoluteTransforms; }
            set { absoluteTransforms = value; }
        }
        public Matrix RotationMatrix
        {
            get { return RotMatrix; }
            set { RotMatrix = value; }
        }
        public Matrix ScaleMatrix
        {
            get { return scaleMat; }
            set { scaleMat = value; }
        }
        public Matrix WorldMatrix
        {
            get { return worMatrix; }
            set { worMatrix = value; }
        }
        public Model Model
        {
            get { return mod; }
            set { mod = value; }
        }
        public InstancedModel InstancedModel
        {
            get { return inMod; }
            set { inMod = value; }
        }
        public Matrix[] Bones
        {
            get
            {
                return bones;
            }
            set
            {
                bones = value;
            }
        }
        #endregion

        /// <summary>
        /// Keeps the camera, content manager and device; alpha starts at 1 and Color at white, and
        /// no model exists until a Load method runs.
        /// </summary>
        public ModelManagement(Camera cam, ContentManager content, GraphicsDevice g)
        {
            camera = cam;
            alpha = 1;
            GraphicsDevice = g;
            TextureIndex = 0;
            Content = content;
            Color = Color.White;
            defaultTextureContainer = new EffectSettings();
        }
        #region Load
        /// <summary>
        /// Load the model and give it a default effect
        /// </summary>
        public void LoadModel(string fileName, Effect Effect)
        {
            effect = Effect;
            // The content manager caches assets by name, so loading the same file twice returns
            // the same Model object.
            Model = Content.Load<Model>(fileName);
            // Sized to the bone count so the draws can copy absolute bone transforms into it.
            absoluteTransforms = new Matrix[Model.Bones.Count];
            // The part list is not cleared, so a second load appends the new meshes after those
            // already present.
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                modelParts.Add(new ModelPart(Model.Meshes[i]));

                // The part just added is the last in the list, so Count - 1 indexes it.
                modelParts[modelParts.Count - 1].Effect = effect;
            }
            ModelLoaded = true;
        }
        ///Used to load multiple models

        public void LoadModel(string fileName, Effect Effect, ContentManager content)
        {
            effect = Effect;
            // Same steps as the two-argument overload, but the asset is loaded into, and cached
            // by, the given content manager.
            Model = content.Load<Model>(fileName);
            absoluteTransforms = new Matrix[Model.Bones.Count];
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                modelParts.Add(new ModelPart(Model.Meshes[i]));

                modelParts[modelParts.Count - 1].Effect = effect;
            }
            ModelLoaded = true;
        }
        public void LoadModel(string fileName)
        {

            // Each part receives whatever the effect field already holds from an earlier load or
            // assignment.
            Model = Content.Load<Model>(fileName);
            absoluteTransforms = new Matrix[Model.Bones.Count];
            for (int i = 0; i < Model.Meshes.Count; i++)
            {

                modelParts.Add(new ModelPart(Model.Meshes[i]));

                modelParts[modelParts.Count - 1].Effect = effect;
            }
            ModelLoaded = true;
        }
        public void LoadInstanceModel(string fileName, Effect Effect)
        {
            // Loads an InstancedModel instead of a Model; no ModelParts or bone array are made,
            // and drawing goes through DrawInstances.
            this.InstancedModel = Content.Load<InstancedModel>(fileName);
            effect = Effect;
            ModelLoaded = true;
        }
        public void LoadInstanceModel(string fileName, Effect Effect, ContentManager content)
        {
            this.InstancedModel = content.Load<InstancedModel>(fileName);
            effect = Effect;
            ModelLoaded = true;
        }
        /// <summary>
        /// Unlike LoadModel, this leaves each part's Effect unset; the skinned Draw overloads hand
        /// the effect to each part at draw time.
        /// </summary>
        public void LoadSkinnedModel(string fileName, Effect Effect)
        {
            effect = Effect;
            Model = Content.Load<Model>(fileName);
            absoluteTransforms = new Matrix[Model.Bones.Count];
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                modelParts.Add(new ModelPart(Model.Meshes[i]));
            }
            ModelLoaded = true;
        }
        public void LoadInstancedSkinnedModel(string fileName)
        {
            Model = Content.Load<Model>(fileName);
            // Model.Tag must be a List<object> whose first item is an AnimationInstancedModel;
            // otherwise the as-cast yields null or the cast throws. No bone array is allocated
            // here.
            taggedInfo = Model.Tag as List<object>;
            animationInstancedModel = (AnimationInstancedModel)taggedInfo[0];
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                modelParts.Add(new ModelPart(Model.Meshes[i]));
            }
            ModelLoaded = true;
        }
        public void LoadInstancedSkinnedModel(string fileName, Effect Effect)
        {
            effect = Effect;
            Model = Content.Load<Model>(fileName);
            taggedInfo = Model.Tag as List<object>;
            animationInstancedModel = (AnimationInstancedModel)taggedInfo[0];
            // The animation-instanced model draws with the same effect passed in here.
            animationInstancedModel.Effect = Effect;
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                modelParts.Add(new ModelPart(Model.Meshes[i]));
            }
            ModelLoaded = true;
        }
        /// <summary>
        /// Only stores the model; no parts or bone array are created and ModelLoaded is not set.
        /// </summary>
        public void LoadSkinnedModel(Model model)
        {
            mod = model;
        }
        #endregion
        #region Textures
        /*
        Description: Load a specific texture that isn't auto-loaded. Strings use / for new directory instead of .

        If you want to load a texture from a specific model part, type the directory you want it to load 
        from then "-" and the name of the model part. Example: ("Content/Buildings/ImportantBuilding-ImportantDoor")
        
        If you want to load a texture for the entire model, just type in the whole directory
        Example: ("Content/Buildings/ImportantBuilding")
        */
        public void LoadTexture(string textureString, string diffuseFileName, string specularFileName, string alphaFileName, string normalFileName, string Technique)
        {
            // With no usable device the call returns without loading or registering anything.
            if (this.GraphicsDevice == null || this.GraphicsDevice.IsDisposed)
                return;

            // A key can be registered once; a repeat falls through to the exception at the end.
            if (!textureDictionary.ContainsKey(textureString))
            {
                EffectSettings set = new EffectSettings();
                set.diffuse = false;
                set.specular = false;
                set.alpha = false;
                set.normal = false;
                // A null file name leaves that slot empty and its flag false; UnloadContent
                // disposes only the slots whose flag is true.
                if (diffuseFileName != null)
                {
                    set.Texture = Content.Load<Texture2D>(diffuseFileName);
                    set.diffuse = true;
                }
                if (specularFileName != null)
                {
                    set.specularTexture = Content.Load<Texture2D>(specularFileName);
                    set.specular = true;
                }
                if (alphaFileName != null)
                {
                    set.alphaTexture = Content.Load<Texture2D>(alphaFileName);
                    set.alpha = true;
                }
                if (normalFileName != null)
                {
                    set.normalTexture = Content.Load<Texture2D>(normalFileName);
                    set.normal = true;
                }
                // A null technique leaves whatever technique a new EffectSettings starts with.
                if (Technique != null)
                {
                    set.Technique = Technique;
                }
                textureDictionary.Add(textureString, set);
                // Every part whose mesh name contains the key gets this set, so a key of "Door"
                // would match both "DungeonDoor" and "DoorFrame", and a later key that also
                // matches overwrites the earlier one. Only parts still in modelParts are searched;
                // parts already in alphaModelParts keep their settings.
                for (int i = modelParts.Count - 1; i >= 0; i--)
                {
                    ModelPart meshPart = GetMesh(textureString, i, false);

                    if (meshPart != null)
                    {
                        meshPart.EffectSettings = set;
                    }
                }
                // Instanced and animation-instanced parts are matched the same way, by substring
                // of their mesh names.
                if (inMod != null)
                {
                    for (int i = 0; i < inMod.modelParts.Count; i++)
                    {
                        InstancedModelPart meshPart = GetInstanceMesh(textureString, i, false);

                        if (meshPart != null)
                        {
                            meshPart.EffectSettings = set;
                        }
                    }
                }
                if (animationInstancedModel != null)
                {
                    for (int i = 0; i < animationInstancedModel.modelParts.Count; i++)
                    {
                        AnimationInstancedModelPart meshPart = GetAnimInstanceMesh(textureString, i, false);

                        if (meshPart != null)
                        {
                            // Assigns through the index rather than through meshPart; both refer
                            // to the same element, because the lookup only returns that entry or
                            // null.
                            animationInstancedModel.modelParts[i].EffectSettings = set;

                        }
                    }
                }
            }
            else
                throw new Exception("textureString already exists");

        }
        /// <summary>
        /// Writes the value to every part in both lists; the lists are re-split by SortAlphaModels
        /// on the next Begin or DrawAlpha. For example, SetAlpha(100) followed by Begin moves every
        /// opaque part into alphaModelParts.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            for (int i = 0; i < modelParts.Count; i++)
            {
                modelParts[i].ModelAlpha = alpha;
            }
            for (int i = 0; i < alphaModelParts.Count; i++)
            {
                alphaModelParts[i].ModelAlpha = alpha;
            }
        }
        /// <summary>
        /// Array form of LoadTexture: index 0 is the key, then the diffuse, specular, alpha and
        /// normal file names, so the array needs at least five elements. Textures load through the
        /// given content manager.
        /// </summary>
        public void LoadTexture(String[] filenames, string Technique, ContentManager content)
        {
            if (this.GraphicsDevice == null || this.GraphicsDevice.IsDisposed)
                return;

            if (!textureDictionary.ContainsKey(filenames[0]))
            {
                EffectSettings set = new EffectSettings();
                set.diffuse = false;
                set.specular = false;
                set.alpha = false;
                set.normal = false;
                if (filenames[1] != null)
                {
                    set.Texture = content.Load<Texture2D>(filenames[1]);
                    set.diffuse = true;
                }
                if (filenames[2] != null)
                {
                    set.specularTexture = content.Load<Texture2D>(filenames[2]);
                    set.specular = true;
                }
                if (filenames[3] != null)
                {
                    set.alphaTexture = content.Load<Texture2D>(filenames[3]);
                    set.alpha = true;
                }
                if (filenames[4] != null)
                {
                    set.normalTexture = content.Load<Texture2D>(filenames[4]);
                    set.normal = true;
                }
                if (Technique != null)
                {
                    set.Technique = Technique;
                }
                textureDictionary.Add(filenames[0], set);
                for (int i = modelParts.Count - 1; i >= 0; i--)
                {
                    ModelPart meshPart = GetMesh(filenames[0], i, false);

                    if (meshPart != null)
                    {
                        meshPart.EffectSettings = set;
                    }
                }
                if (inMod != null)
                {
                    for (int i = 0; i < inMod.modelParts.Count; i++)
                    {

                        InstancedModelPart meshPart = GetInstanceMesh(filenames[0], i, false);

                        if (meshPart != null)
                        {
                            meshPart.EffectSettings = set;
                        }
                    }
                }
                if (animationInstancedModel != null)
                {
                    for (int i = 0; i < animationInstancedModel.modelParts.Count; i++)
                    {
                        AnimationInstancedModelPart meshPart = GetAnimInstanceMesh(filenames[0], i, false);

                        if (meshPart != null)
                        {
                            animationInstancedModel.modelParts[i].EffectSettings = set;

                        }
                    }
                }
            }
            else
                throw new Exception("textureString already exists");

        }
        /// <summary>
        /// Registers each entry of a prepared dictionary and attaches it to matching parts the same
        /// way LoadTexture does, skipping entries with a null key.
        /// </summary>
        public bool ApplyTextures(Dictionary<string, EffectSettings> modelTextures)
        {
            // The duplicate-key exception is created up front so the catch can recognise it by
            // reference: that one is rethrown, while any other exception becomes a false return.
            Exception ex = new Exception("textureString already exists");
            try
            {
                foreach (KeyValuePair<string, EffectSettings> m in modelTextures)
                {
                    if (m.Key != null)
                    {
                        // Entries processed before a duplicate key stay registered and attached
                        // when the exception is thrown.
                        if (textureDictionary.ContainsKey(m.Key) == false)
                        {
                            textureDictionary.Add(m.Key, m.Value);
                            for (int i = modelParts.Count - 1; i >= 0; i--)
                            {
                                ModelPart meshPart = GetMesh(m.Key, i, false);

                                if (meshPart != null)
                                {
                                    meshPart.EffectSettings = m.Value;
                                }
                            }
                            if (inMod != null)
                            {
                                for (int i = 0; i < inMod.modelParts.Count; i++)
                                {
                                    InstancedModelPart meshPart = GetInstanceMesh(m.Key, i, false);
                                    if (meshPart != null)
                                    {
                                        meshPart.EffectSettings = m.Value;
                                    }
                                }
                            }
                            if (animationInstancedModel != null)
                            {
                                for (int i = 0; i < animationInstancedModel.modelParts.Count; i++)
                                {
                                    AnimationInstancedModelPart meshPart = GetAnimInstanceMesh(m.Key, i, false);

                                    if (meshPart != null)
                                    {
                                        animationInstancedModel.modelParts[i].EffectSettings = m.Value;

                                    }
                                }
                            }
                        }
                        else
                            throw ex;
                    }
                }
                // True means every entry was processed without an exception.
                return true;
            }
            catch (Exception e)
            {
                if (e == ex)
                    throw e;
                return false;
            }
        }
        /// <summary>
        /// Moves every part whose name contains modelName into alphaModelParts and marks it, so
        /// SortAlphaModels keeps it there even at full opacity.
        /// </summary>
        public void AddAlphaModel(string modelName)
        {
            // Walks backwards so RemoveAt does not shift parts that are still to be checked.
            for (int i = modelParts.Count - 1; i >= 0; i--)
            {
                ModelPart meshPart = GetMesh(modelName, i, false);

                if (meshPart != null)
                {
                    meshPart.AlphaModel = true;
                    alphaModelParts.Add(meshPart);
                    modelParts.RemoveAt(i);
                }

            }
        }
        /* Gets the texture reference from the name of the folder and the name of the file it's in. 
         *  Ex: key    GetTexture("Content/Buildings/DungeonDoor-DungeonDoor")
         */
        public EffectSettings GetTexture(string key)
        {
            // Returns the settings of the first stored key that is a substring of the lookup
            // string. With "Content/Buildings/DungeonDoor" registered, the lookup
            // "Content/Buildings/DungeonDoor-DungeonDoor" contains it and matches.
            textureDictionary.Keys.CopyTo(keyArray, 0);
            string sub = null;
            for (int i = 0; i < keyArray.Length; i++)
            {
                if (keyArray[i] != null)
                {
                    sub = keyArray[i];
                    if (key.Contains(sub))
                    {
                        return textureDictionary[keyArray[i]];
                    }
                }
            }
            // No stored key occurs in the lookup string.
            return defaultTextureContainer;

        }
        #endregion
        #region Unload
        /// <summary>
        /// Disposes each texture whose flag is set, empties the dictionary and part list, then
        /// nulls them along with the bones, the transforms and the controllers.
        /// </summary>
        public void UnloadContent()
        {
            this.Model = null;
            if (this.TextureDictionary != null)
            {
                foreach (KeyValuePair<string, EffectSettings> k in TextureDictionary)
                {
                    // The flags gate the Dispose calls, because a slot whose file name was null
                    // never received a texture.
                    if (textureDictionary[k.Key].diffuse == true)
                    {
                        textureDictionary[k.Key].Texture.Dispose();
                        textureDictionary[k.Key].Texture = null;
                    }
                    if (textureDictionary[k.Key].specular == true)
                    {
                        textureDictionary[k.Key].specularTexture.Dispose();
                        textureDictionary[k.Key].specularTexture = null;
                    }
                    if (textureDictionary[k.Key].normal == true)
                    {
                        textureDictionary[k.Key].normalTexture.Dispose();
                        textureDictionary[k.Key].normalTexture = null;
                    }
                    if (textureDictionary[k.Key].alpha == true)
                    {
                        textureDictionary[k.Key].alphaTexture.Dispose();
                        textureDictionary[k.Key].alphaTexture = null;
                    }
                    textureDictionary[k.Key].Technique = null;
                }

            }
            if (textureDictionary != null)
            {
                textureDictionary.Clear();
            }
            // From here on the dictionary and part list are null, so loading meshes or textures
            // again on this instance hits a null reference.
            textureDictionary = null;
            if (this.modelParts != null)
            {
                for (int i = 0; i < ModelParts.Count; i++)
                {
                    ModelParts[i].Mesh = null;
                }
            }
            if (modelParts != null)
            {
                ModelParts.Clear();
            }
            modelParts = null;
            if (animationController != null)
            {
                this.animationController.Cleanup();
            }
            this.animationInstancedModel = null;
            this.AbsoluteTransforms = null;
            if (this.inMod != null)
            {
                for (int i = 0; i < inMod.modelParts.Count; i++)
                {
                    this.inMod.modelParts[i] = null;
                }
                this.inMod.modelParts.Clear();
                this.inMod.modelParts = null;
            }
            bones = null;
            animationController = null;
            // Forces a garbage collection so the released model and texture data are reclaimed
            // immediately.
            GC.Collect();
        }
        #endregion
        #region Matrices
        /// <summary>
        /// Returns a new array of absolute bone transforms (the local hides the field) and sets
        /// every mesh effect to default lighting, per-pixel, with the given alpha and the stored
        /// camera's matrices. Each mesh effect must be a BasicEffect, since foreach casts every
        /// one.
        /// </summary>
        Matrix[] SetupEffectDefaults(Model model, float Alpha)
        {
            Matrix[] absoluteTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(absoluteTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                {
                    foreach (BasicEffect effects in mesh.Effects)
                    {
                        effects.EnableDefaultLighting();
                        effects.Alpha = Alpha;
                        effects.PreferPerPixelLighting = true;
                        effects.Projection = camera.ProjectionMatrix;
                        effects.View = camera.ViewMatrix;
                    }
                }
            }
            return absoluteTransforms;
        }
        /// <summary>
        /// ModelAlpha is on a 0–255 scale. A part below 255 moves to alphaModelParts, and it moves
        /// back only when it is at 255, has no alpha texture and was not put there by AddAlphaModel.
        /// For example, a part at 128 goes to the alpha list, and once set to 255 without an alpha
        /// map it returns to the opaque list.
        /// </summary>
        void SortAlphaModels(ref List<ModelPart> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].ModelAlpha < 255)
                {
                    alphaModelParts.Add(list[i]);
                    list.RemoveAt(i);
                }
            }
            for (int i = alphaModelParts.Count - 1; i >= 0; i--)
            {
                // A part that is fully opaque but has an alpha texture stays in the alpha list, so
                // texture transparency is still blended; so does one AddAlphaModel put there.
                if (alphaModelParts[i].ModelAlpha == 255 && alphaModelParts[i].EffectSettings.alpha == false && alphaModelParts[i].AlphaModel == false)
                {
                    list.Add(alphaModelParts[i]);
                    alphaModelParts.RemoveAt(i);
                }

            }
        }
        /// <summary>
        /// True only when the first part has an alpha texture, the second has none, and the first
        /// part's ModelAlpha is higher; a missing EffectSettings on either side gives false.
        /// Example: 255 with an alpha map against 128 without one gives true, and swapping the two
        /// gives false.
        /// </summary>
        bool CheckAlpha(ModelPart modelPart1, ModelPart modelPart2)
        {
            if (modelPart1.EffectSettings == null)
                return false;
            if (modelPart2.EffectSettings == null)
                return false;
            if (modelPart1.EffectSettings.alpha == true && modelPart2.EffectSettings.alpha == false)
            {
                if (modelPart1.ModelAlpha > modelPart2.ModelAlpha)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Draws each mesh with the given name, setting its BasicEffect world to its parent bone's
        /// absolute transform times worldMatrix. absoluteTransforms is read, not refreshed, so it
        /// must already hold current values.
        /// </summary>
        void rotateMesh(Matrix worldMatrix, string MeshName)
        {
            foreach (ModelMesh mesh in Model.Meshes)
            {
                if (mesh.Name == MeshName)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = absoluteTransforms[mesh.ParentBone.Index] * worldMatrix;
                    }
                    mesh.Draw();
                }
            }
        }
        /// <summary>
        /// Sets the world matrix on the first matching part in each list; a name found in neither
        /// list changes nothing.
        /// </summary>
        public void SetMeshWorldMatrix(string MeshName, Matrix worldMatrix, bool equals)
        {
            ModelPart m = GetMesh(MeshName, equals);
            if (m != null)
            {
                m.WorldMatrix = worldMatrix;
            }
            m = GetAlphaMesh(MeshName, equals);
            if (m != null)
            {
                m.WorldMatrix = worldMatrix;
            }
        }
        /// <summary>
        /// Translates first and then rotates about X, Y and Z, so the offset point swings around
        /// the origin. With distance (0,0,5) and angle.Y = π/2, the origin maps to (5,0,0).
        /// </summary>
        public Matrix createPivotRotation(Vector3 angle, Vector3 distance)
        {
            return (Matrix.CreateTranslation(distance) * Matrix.CreateRotationX(angle.X) * Matrix.CreateRotationY(angle.Y) * Matrix.CreateRotationZ(angle.Z));
        }
        /// <summary>
        /// Stores the result in RotationMatrix as well as returning it; the rotations apply X, then
        /// Y, then Z.
        /// </summary>
        public Matrix createMatrixRotation(Vector3 Rotation)
        {
            return (RotationMatrix = Matrix.CreateRotationX(Rotation.X) * Matrix.CreateRotationY(Rotation.Y) * Matrix.CreateRotationZ(Rotation.Z));
        }
        #endregion
        #region Positioning
        /// <summary>
        /// Multiplies onto the current world matrix, so calls add up: two calls with (1,0,0) on an
        /// identity world give a translation of (2,0,0).
        /// </summary>
        public virtual void setPosition(Vector3 Position)
        {
            WorldMatrix *= (Matrix.CreateTranslation(Position));
        }
        /// <summary>
        /// Records the factor for getScale and replaces the scale matrix rather than multiplying
        /// onto it.
        /// </summary>
        public void Scale(float scale)
        {
            this.scale = scale;
            ScaleMatrix = (Matrix.CreateScale(scale));

        }

        public float getScale()
        {
            return scale;
        }
        /// <summary>
        /// Leaves the scale field alone, so getScale still returns the last uniform factor.
        /// </summary>
        public void Scale(Vector3 scale)
        {
            ScaleMatrix = (Matrix.CreateScale(scale));
        }
        #endregion
        #region Draws
        #region DrawGlobalEffects
        #region BeginL
        /// <summary>
        /// Starts the entire models Drawing (Auto-checks for alpha models and orders them properly. Must call End() at some point after)
        /// </summary>
        public void Begin(Matrix WorldMatrix, Matrix ViewMatrix, string Technique)
        {
            // Re-splits opaque and blended parts before drawing, so any ModelAlpha change made
            // since the last call takes effect here.
            SortAlphaModels(ref modelParts);
                effect.CurrentTechnique = effect.Techniques[Technique];
                // Projection comes from EngineResources.camera, not from the camera given to the
                // constructor.
                effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
                effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
                worMatrix = WorldMatrix;

                // The effect stays begun until End; Draw(world, view) begins and ends each pass
                // around its parts.
                effect.Begin();

        }
        #endregion
        /// <summary>
        /// Auto-Draws Static Model given proper World and View Matrices. Use for static Models with multiple Textures and Model Parts only.
        /// </summary>

        public void Draw(Matrix WorldMatrix, Matrix ViewMatrix)
        {
            // Must run between Begin and End: it begins and ends each pass itself, but not the
            // effect.
            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            // Setting the root transform moves the whole bone hierarchy, and
            // CopyAbsoluteBoneTransformsTo then gives each bone its final world matrix; the root
            // keeps this transform after the call.
            Model.Root.Transform = WorldMatrix;
            Model.CopyAbsoluteBoneTransformsTo(AbsoluteTransforms);
            for (int j = 0; j < effect.CurrentTechnique.Passes.Count; j++)
            {
                effect.CurrentTechnique.Passes[j].Begin();
                for (int i = 0; i < modelParts.Count; i++)
                {
                    // Helper meshes are skipped: the collision map and water names must match
                    // exactly, while the sphere, bounding-box and event names match by substring.
                    if (modelParts[i].Mesh.Name.Equals(ModelManagementStrings.CollisionMap) == false
                        && modelParts[i].Mesh.Name.Contains(ModelManagementStrings.Sphere) == false
                        && modelParts[i].Mesh.Name.Contains(ModelManagementStrings.BoundingBox) == false
                        && modelParts[i].Mesh.Name.Contains(ModelManagementStrings.Event) == false
                        && modelParts[i].Mesh.Name != ModelManagementStrings.Water)
                    {
                        // Each part is drawn with its parent bone's absolute transform.
                        modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect);
                    }
                }
                effect.CurrentTechnique.Passes[j].End();
            }

        }

        /// <summary>
        /// End the Begin() Draw function. Should be after you call your last draw function from this class.
        /// </summary>
        public void End()
        {

            // Closes the effect that Begin opened.
            effect.End();
        }
        #endregion
        #region DrawAlphaBlendLighting
        public void DrawAlpha(Matrix WorldMatrix, Matrix ViewMatrix, string Technique)
        {
            // Re-splits first so parts whose alpha dropped since the last call are drawn here.
            SortAlphaModels(ref modelParts);
            Model.Root.Transform = WorldMatrix;
            Model.CopyAbsoluteBoneTransformsTo(AbsoluteTransforms);
            // Blends each pixel by its source alpha over what is already drawn, giving src·a +
            // dest·(1−a); at a = 0.5 the result is half of each.
            EngineResources.graphicsDevice.RenderState.AlphaBlendEnable = true;
            EngineResources.graphicsDevice.RenderState.AlphaTestEnable = true;

            EngineResources.graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            EngineResources.graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            // The technique is always the AlphaModels one, whatever technique name is passed in.
            effect.CurrentTechnique = effect.Techniques[ModelManagementStrings.AlphaModels];

            effect.Begin();
            effect.CommitChanges();
            for (int j = 0; j < effect.CurrentTechnique.Passes.Count; j++)
            {
                effect.CurrentTechnique.Passes[j].Begin();
                for (int i = 0; i < alphaModelParts.Count; i++)
                {
                    // Fewer names are filtered than in the opaque Draw: only the exact collision
                    // map and water names.
                    if (alphaModelParts[i].Mesh.Name.Equals(ModelManagementStrings.CollisionMap) == false && alphaModelParts[i].Mesh.Name != ModelManagementStrings.Water)
                    {
                        alphaModelParts[i].DrawModelParts(AbsoluteTransforms[alphaModelParts[i].Mesh.ParentBone.Index], effect);
                    }
                }
                effect.CurrentTechnique.Passes[j].End();
            }
            effect.End();
            // Blending is switched back off so that later draws are not blended.
            EngineResources.graphicsDevice.RenderState.AlphaBlendEnable = false;
        }
        #endregion

        #region DrawSkinned
        /// <summary>
        /// Draw this for skinned mesh nodes.That do animation in Code with an xml.
        ///First, calculate the animation for your object and call that animControllers SetBonesDelegate 
        ///then call this.
        /// </summary>
        public void Draw(AnimationControl animController, Matrix ViewMatrix, string Technique, BoundingSphere bs)
        {
            // Neither the effect nor a pass is begun here, so both have to be active already when
            // this is called.
            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            // Skin transforms are read fresh on each call from the controller's main animation
            // player.
            effect.Parameters[ModelManagementStrings.Bones].SetValue(animController.MainAnimationPlayer.GetSkinTransforms());
            effect.CommitChanges();
            for (int i = 0; i < modelParts.Count; i++)
            {
                // Overwrites each part's slot in AbsoluteTransforms with identity, so every part
                // is passed identity and earlier copied bone values are lost. AbsoluteTransforms
                // must have been sized by a Load method that reads the bone count.
                this.AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index] = Matrix.Identity;
                modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect);
            }
        }
        public void Draw(Matrix[] skinTransforms, Matrix ViewMatrix, string Technique, BoundingSphere bs)
        {
            // Unlike the controller overloads, this one sets the technique and begins and ends the
            // effect and every pass itself, passing the bounding sphere on to each part.
            effect.CurrentTechnique = effect.Techniques[Technique];
            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            effect.Parameters[ModelManagementStrings.Bones].SetValue(skinTransforms);
            effect.Begin();
            effect.CommitChanges();
            for (int j = 0; j < effect.CurrentTechnique.Passes.Count; j++)
            {
                effect.CurrentTechnique.Passes[j].Begin();
                for (int i = 0; i < modelParts.Count; i++)
                {
                    this.AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index] = Matrix.Identity;
                    modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect, bs);
                }
                effect.CurrentTechnique.Passes[j].End();
            }
            effect.End();
        }

        /// <summary>
        /// Draw this for skinned mesh nodes.That do animation in Code with an xml.
        ///First, calculate the animation for your object and call that animControllers SetBonesDelegate 
        ///then call this.
        /// </summary>
        public void Draw(AnimationControl animController, Matrix ViewMatrix, Effect effect, string Technique)
        {
            // The effect argument hides the field, so the shared effect is left unchanged; as in
            // the other controller overload, nothing is begun here.
            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            effect.Parameters[ModelManagementStrings.Bones].SetValue(animController.MainAnimationPlayer.GetSkinTransforms());
            effect.CommitChanges();
            for (int i = 0; i < modelParts.Count; i++)
            {
                this.AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index] = Matrix.Identity;
                modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect);

            }
        }
        #endregion
        #region DrawSimple
        /// <summary>
        /// Used to Draw every part of the model whose name contains the given name.
        /// </summary>
        public void Draw(string ModelPartName, Matrix WorldMatrix)
        {

            // Draws parts whose mesh name contains ModelPartName with the shared effect without
            // beginning it or any pass, so it has to be called inside an active pass.
            Model.Root.Transform = WorldMatrix;
            Model.CopyAbsoluteBoneTransformsTo(AbsoluteTransforms);


            for (int i = 0; i < modelParts.Count; i++)
            {
                if (modelParts[i].Mesh.Name.Contains(ModelPartName))
                {
                    modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect);
                }
            }

        }

        public void DrawExactly(string ModelPartName, Matrix WorldMatrix, Matrix ViewMatrix, string Technique)
        {
            // Exact-name draw that runs the whole begin, pass and end cycle itself with the named
            // technique.
            Model.Root.Transform = WorldMatrix;
            Model.CopyAbsoluteBoneTransformsTo(AbsoluteTransforms);
            effect.CurrentTechnique = effect.Techniques[Technique];
            effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            effect.Parameters[ModelManagementStrings.View].SetValue(ViewMatrix);
            effect.CurrentTechnique = effect.Techniques[Technique];
            effect.Begin();
            effect.CommitChanges();
            for (int j = 0; j < effect.CurrentTechnique.Passes.Count; j++)
            {
                effect.CurrentTechnique.Passes[j].Begin();
                for (int i = 0; i < modelParts.Count; i++)
                {
                    if (modelParts[i].Mesh.Name.Equals(ModelPartName))
                    {
                        modelParts[i].DrawModelParts(AbsoluteTransforms[modelParts[i].Mesh.ParentBone.Index], effect);
                    }
                }
                effect.CurrentTechnique.Passes[j].End();
            }
            effect.End();
        }
        /// <summary>
        /// Returns the first part in modelParts that matches by exact name or by substring, or
        /// null; alpha parts are not searched.
        /// </summary>
        public ModelPart GetMesh(string ModelPartName, bool exact)
        {
            for (int i = 0; i < modelParts.Count; i++)
            {
                if (exact)
                {
                    if (modelParts[i].Mesh.Name.Equals(ModelPartName))
                    {
                        return modelParts[i];
                    }
                }
                else
                {
                    if (modelParts[i].Mesh.Name.Contains(ModelPartName))
                    {
                        return modelParts[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The same search, over alphaModelParts.
        /// </summary>
        public ModelPart GetAlphaMesh(string ModelPartName, bool exact)
        {
            for (int i = 0; i < alphaModelParts.Count; i++)
            {
                if (exact)
                {
                    if (alphaModelParts[i].Mesh.Name.Equals(ModelPartName))
                    {
                        return alphaModelParts[i];
                    }
                }
                else
                {
                    if (alphaModelParts[i].Mesh.Name.Contains(ModelPartName))
                    {
                        return alphaModelParts[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Tests one index, which must lie inside modelParts, and returns that part or null; the
        /// texture loops call it once per index.
        /// </summary>
        public ModelPart GetMesh(string ModelPartName, int i, bool equals)
        {
            if (equals)
            {
                if (modelParts[i].Mesh.Name.Equals(ModelPartName))
                {
                    return modelParts[i];
                }
            }
            else
            {
                if (modelParts[i].Mesh.Name.Contains(ModelPartName))
                {
                    return modelParts[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when no instanced model is loaded.
        /// </summary>
        public InstancedModelPart GetInstanceMesh(string ModelPartName, bool exact)
        {
            if (inMod != null)
            {
                for (int i = 0; i < inMod.modelParts.Count; i++)
                {
                    if (exact)
                    {
                        if (inMod.modelParts[i].meshName.Equals(ModelPartName))
                        {
                            return inMod.modelParts[i];
                        }
                    }
                    else
                    {
                        if (inMod.modelParts[i].meshName.Contains(ModelPartName))
                        {
                            return inMod.modelParts[i];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reads inMod without a null check, so callers check it first, as the texture methods do.
        /// </summary>
        public InstancedModelPart GetInstanceMesh(string ModelPartName, int i, bool equals)
        {
            if (equals)
            {
                if (inMod.modelParts[i].meshName.Equals(ModelPartName))
                {
                    return inMod.modelParts[i];
                }
            }
            else
            {
                if (inMod.modelParts[i].meshName.Contains(ModelPartName))
                {
                    return inMod.modelParts[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Reads animationInstancedModel directly; the texture methods call it only after checking
        /// that model is non-null.
        /// </summary>
        public AnimationInstancedModelPart GetAnimInstanceMesh(string ModelPartName, int i, bool equals)
        {
            if (equals)
            {
                if (animationInstancedModel.modelParts[i].Meshname.Equals(ModelPartName))
                {
                    return animationInstancedModel.modelParts[i];
                }
            }
            else
            {
                if (animationInstancedModel.modelParts[i].Meshname.Contains(ModelPartName))
                {
                    return animationInstancedModel.modelParts[i];
                }
            }
            return null;
        }
        public void Draw(string ModelPartName, Matrix WorldMatrix, Effect Effect)
        {

            Model.Root.Transform = WorldMatrix;
            Model.CopyAbsoluteBoneTransformsTo(AbsoluteTransforms);
            // Replaces the shared effect field for every later draw as well.
            effect = Effect;
            // Stays -1 when no part has this exact name, and then nothing is drawn; otherwise only
            // the first match is drawn.
            int j = -1;
            effect.Begin();
            effect.CommitChanges();
            for (int x = 0; x < effect.CurrentTechnique.Passes.Count; x++)
            {
                effect.CurrentTechnique.Passes[x].Begin();
                // The search repeats in each pass and finds the same index each time.
                for (int i = 0; i < modelParts.Count; i++)
                {
                    if (modelParts[i].Mesh.Name == ModelPartName)
                    {
                        j = i;
                        break;
                    }
                }
                if (j >= 0)
                    modelParts[j].DrawModelParts(AbsoluteTransforms[modelParts[j].Mesh.ParentBone.Index], effect);
                effect.CurrentTechnique.Passes[x].End();
            }
            effect.End();

        }

        public void DrawInstances(Matrix[] InstanceTransforms, Matrix ViewMatrix, InstancingTechnique technique, string textureNameSuffix)
        {

            // An empty transform array draws nothing.
            if (InstanceTransforms.Length == 0)
                return;
            foreach (InstancedModelPart pi in InstancedModel.modelParts)
            {
                // Each instanced part is given the manager's current effect before it draws.
                pi.Effect = this.effect;
                pi.Draw(technique, InstanceTransforms, ViewMatrix);
            }
        }
        public void DrawInstances(Matrix[] InstanceTransforms, Matrix ViewMatrix, InstancingTechnique technique)
        {

            if (InstanceTransforms.Length == 0)
                return;
            foreach (InstancedModelPart pi in InstancedModel.modelParts)
            {
                pi.Effect = this.effect;
                pi.Draw(technique, InstanceTransforms, ViewMatrix);
            }
        }

        public void DrawInstances(Vector4[] InstanceTransforms, Matrix[] BoneTransforms, Vector4[] color, float[] rotation, Matrix ViewMatrix)
        {


        }
        #endregion

        #endregion
    }


}
