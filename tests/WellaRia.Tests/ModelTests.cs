/*
 * Exercises ModelManagement, MeshRenderer and the model emitter against content that the test
 * builds itself. The constructor registers two test effects, writes a level model and four
 * one-pixel textures, and points the camera frustum at a fixed view. Each test loads models
 * through one of the load forms, then records the device's draw calls with Draws and checks their
 * count, their order and the effect parameters each call carried. Worlds are checked as the
 * product of a mesh's bone transform and the world passed in: the hinge T(5, 0, 0) with world T(0,
 * 0, 10) gives T(5, 0, 10).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    /// <summary>
    /// A level model: Root, and a Hinge bone at (5, 0, 0); three visible meshes (the DungeonDoor on
    /// the hinge) and the five helper meshes the draws skip.
    /// </summary>
    public class ModelTests : EngineTest
    {
        /// <summary>
        /// Parameter names both test effects expose; the assertions read these same names,
        /// including the lowercase world, back from each recorded call.
        /// </summary>
        static readonly string[] Parameters = { "Projection", "View", "world", "diffuseTexture", "diffuseMapEnabled", "specularTexture", "specularMapEnabled",
                                                "alphaTexture", "alphaMapEnabled", "NormalMap", "normalMapEnabled", "Alpha", "Bones", "InstanceTransforms" };
        /// <summary>
        /// Mesh order as written to the model. Index 1, DungeonDoor, is the only mesh bound to the
        /// Hinge bone, and the last five are the helpers that the model draws skip.
        /// </summary>
        static readonly string[] Meshes = { "Wall", "DungeonDoor", "DoorFrame", "CollisionMap", "Sphere01", "BoundingBox02", "Event03", "Water" };
        /// <summary>
        /// The camera sits at z = 50 looking at the origin, so a sphere at z = 100 lies behind it
        /// and outside the frustum built from this view.
        /// </summary>
        static readonly Matrix View = Matrix.CreateLookAt(new Vector3(0, 0, 50), Vector3.Zero, Vector3.Up);

        readonly ModelManagement models;
        readonly Effect effect;

        public ModelTests()
        {
            // The Model effect carries the four techniques the tests select by name; TwoPass is
            // built with the count 2, and the render tests see it draw each mesh twice.
            Effect("Effects\\Model", new[] { "Lit", "AlphaModels", "ShaderInstancing", "NoInstancing" }, Parameters);
            Effect("Effects\\TwoPass", new[] { "First", "Second" }, Parameters, 2);
            // Root has no parent (-1) and Hinge hangs from it. Each mesh gets a unit bounding
            // sphere at the origin, and only DungeonDoor is bound to bone 1.
            Model("Models\\Level", new[] { new BoneSpec("Root", Matrix.Identity, -1), new BoneSpec("Hinge", T(5, 0, 0), 0) },
                  Meshes.Select((name, i) => new MeshSpec(name, i == 1 ? 1 : 0, new BoundingSphere(Vector3.Zero, 1), 2)).ToArray(), w => w.Null());
            foreach (string texture in new[] { "Door", "Spec", "Alpha", "Wall" })
                Texture("Textures\\" + texture, 1, 1, Color.White);
            effect = EngineResources.content.Load<Effect>("Effects\\Model");
            models = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            // Culling in the sphere-tested draws uses this frustum, so it has to match View and
            // the camera's projection.
            EngineResources.camera.cameraFrustum.Matrix = View * EngineResources.camera.ProjectionMatrix;
        }

        static Matrix T(float x, float y, float z) { return Matrix.CreateTranslation(new Vector3(x, y, z)); }

        Texture2D Tex(string name) { return EngineResources.content.Load<Texture2D>("Textures\\" + name); }

        /// <summary>
        /// Clears the device's record first so only this action's calls are counted, and copies the
        /// list so later draws do not change it.
        /// </summary>
        List<DrawCall> Draws(Action draw)
        {
            Device.DrawCalls.Clear();
            draw();
            return Device.DrawCalls.ToList();
        }

        /// <summary>
        /// Writes a one-mesh model named Body. Its tag is a two-item list: an instanced-animation
        /// part list naming Body, then the skinning data AnimationTests uses.
        /// </summary>
        void Skinned(string asset)
        {
            Model(asset, new[] { new BoneSpec("Root", Matrix.Identity, -1) }, new[] { new MeshSpec("Body", 0, new BoundingSphere(Vector3.Zero, 2), 2) },
                  w => w.List<object>(new object[] { 0, 1 }, (x, item) =>
                  {
                      if ((int)item == 0)
                          x.Object<AnimationInstancedModelReader>(y => { y.W.Write(1); y.W.Write("Body"); });
                      else
                          x.Object<SkinningDataReader>(AnimationTests.Skinning);
                  }));
        }

        /// <summary>Trunk's vertices are VertexPositionNormalTexture, 32 bytes each; Leaves' VertexPositionColor, 16.</summary>
        void Trees(string asset)
        {
            // Two parts, each written as its name, two counts and its geometry. The second count
            // times the number of instances gives the primitive count, so with three transforms
            // Trunk's 12 and Leaves' 10 become the 36 and 30 the instancing test expects.
            new XnbWriter().Object<InstancedModelReader>(w =>
            {
                w.W.Write(2);
                w.W.Write("Trunk"); w.W.Write(24); w.W.Write(12);
                Geometry(w, 32, VertexPositionNormalTexture.VertexElements);
                w.W.Write("Leaves"); w.W.Write(30); w.W.Write(10);
                Geometry(w, 16, VertexPositionColor.VertexElements);
            }).Save(Root, asset);
        }

        /// <summary>
        /// Writes a part's vertex stride, its declaration as each element's six fields, and empty
        /// vertex and index buffers, so each part's draw carries its own declaration.
        /// </summary>
        static void Geometry(XnbWriter w, int stride, VertexElement[] elements)
        {
            w.W.Write(stride);
            w.Object<VertexDeclarationReader>(d =>
            {
                d.W.Write(elements.Length);
                foreach (VertexElement e in elements)
                {
                    d.W.Write(e.Stream); d.W.Write(e.Offset); d.W.Write((int)e.VertexElementFormat);
                    d.W.Write((int)e.VertexElementMethod); d.W.Write((int)e.VertexElementUsage); d.W.Write(e.UsageIndex);
                }
            }).Object<VertexBufferReader>(b => { }).Object<IndexBufferReader>(b => { });
        }

        [Fact]
        public void EveryLoadFormLoadsItsModel()
        {
            // With an effect given, every part takes that effect, and the two absolute transforms
            // are one per bone.
            models.LoadModel("Models\\Level", effect);
            Assert.True(models.ModelLoaded);
            Assert.Equal(Meshes, models.ModelParts.Select(p => p.Mesh.Name));
            Assert.All(models.ModelParts, p => Assert.Same(effect, p.Effect));
            Assert.Equal(2, models.AbsoluteTransforms.Length);

            ContentManager own = new ContentManager(Game.Services, Root);
            ModelManagement second = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            // A separate ContentManager yields a separate Model instance. Loading again without an
            // effect adds another eight parts to the eight already there, giving 16.
            second.LoadModel("Models\\Level", effect, own);
            Assert.NotSame(models.Model, second.Model);
            second.LoadModel("Models\\Level");
            Assert.Equal(16, second.ModelParts.Count);

            Skinned("Models\\Hero");
            ModelManagement hero = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            // The skinned form leaves the part's Effect null. The instanced skinned form stores
            // the effect passed and reads its part list from the model's tag.
            hero.LoadSkinnedModel("Models\\Hero", effect);
            Assert.Single(hero.ModelParts);
            Assert.Null(hero.ModelParts[0].Effect);
            ModelManagement crowd = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            crowd.LoadInstancedSkinnedModel("Models\\Hero", effect);
            Assert.Same(effect, crowd.animationInstancedModel.Effect);
            crowd.LoadInstancedSkinnedModel("Models\\Hero");
            Assert.Equal("Body", crowd.animationInstancedModel.modelParts[0].Meshname);
            ModelManagement shared = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            shared.LoadSkinnedModel(hero.Model);
            Assert.Same(hero.Model, shared.Model);

            Trees("Models\\Trees");
            ModelManagement trees = new ModelManagement(EngineResources.camera, EngineResources.content, Device);
            trees.LoadInstanceModel("Models\\Trees", effect);
            // Loading the instance model a second time still leaves exactly two parts, Trunk then
            // Leaves.
            trees.LoadInstanceModel("Models\\Trees", effect, own);
            Assert.Equal(new[] { "Trunk", "Leaves" }, trees.InstancedModel.modelParts.Select(p => p.meshName));
        }

        [Fact]
        public void BeginDrawEndDrawsTheVisibleMeshesAndSkipsTheHelpers()
        {
            models.LoadModel("Models\\Level", effect);
            List<DrawCall> draws = Draws(() =>
            {
                models.Begin(T(0, 0, 10), View, "Lit");
                models.Draw(T(0, 0, 10), View);
                models.End();
            });
            // Each draw runs in the effect's pass with its part's world (the door on its hinge) and alpha.
            Assert.All(draws, d => Assert.Same(effect, d.Effect));
            // Three draws for the three visible meshes, in mesh order; the door's world is its
            // hinge T(5, 0, 0) times T(0, 0, 10).
            Assert.Equal(new[] { T(0, 0, 10), T(5, 0, 10), T(0, 0, 10) }, draws.Select(d => (Matrix)d.Parameters["world"]));
            Assert.All(draws, d => Assert.Equal(1f, (float)d.Parameters["Alpha"]));
            Assert.Equal(View, effect.Parameters["View"].GetValueMatrix());

            // The name matches by substring, so "Door" hits DungeonDoor and DoorFrame with one
            // draw each. With TwoPass, DoorFrame alone draws once per pass, and the effect passed
            // in replaces the stored one.
            Assert.Equal(2, Draws(() => models.Draw("Door", Matrix.Identity)).Count);
            Effect other = EngineResources.content.Load<Effect>("Effects\\TwoPass");
            Assert.Equal(2, Draws(() => models.Draw("DoorFrame", Matrix.Identity, other)).Count);
            Assert.Same(other, models.effect);
        }

        [Fact]
        public void DrawExactlySendsThePartsMatrixBoneAndWorldWithItsSettings()
        {
            models.LoadModel("Models\\Level", effect);
            models.LoadTexture("Door", "Textures\\Door", null, null, null, "Lit");
            // The mesh matrix applies before the hinge and the world: T(0, 1, 0) · T(5, 0, 0) ·
            // T(0, 0, 10) = T(5, 1, 10).
            models.SetMeshWorldMatrix("DungeonDoor", T(0, 1, 0), true);

            DrawCall draw = Assert.Single(Draws(() => models.DrawExactly("DungeonDoor", T(0, 0, 10), View, "Lit")));
            Assert.Equal(T(5, 1, 10), (Matrix)draw.Parameters["world"]);
            Assert.Same(Tex("Door"), draw.Parameters["diffuseTexture"]);
            Assert.Equal(true, draw.Parameters["diffuseMapEnabled"]);
            Assert.Equal(1f, draw.Parameters["Alpha"]);
            Assert.Equal(View, (Matrix)draw.Parameters["View"]);
        }

        [Fact]
        public void TextureKeysMatchBySubstringARepeatedKeyThrowsAndUnloadDisposesThem()
        {
            models.LoadModel("Models\\Level", effect);
            models.LoadTexture("Door", "Textures\\Door", "Textures\\Spec", null, null, "Lit");
            // A lookup succeeds when a stored key occurs inside the queried name, so this long
            // path finds "Door"; both door meshes share that one settings object.
            EffectSettings door = models.GetTexture("Content/Level/DungeonDoor-Hinge");
            Assert.Same(Tex("Door"), door.Texture);
            Assert.Same(door, models.GetMesh("DungeonDoor", true).EffectSettings);
            Assert.Same(door, models.GetMesh("DoorFrame", true).EffectSettings);
            Assert.NotSame(door, models.GetMesh("Wall", true).EffectSettings);
            // A name with no match returns settings with no texture, not null.
            Assert.Null(models.GetTexture("Roof").Texture);
            // Reusing a key throws, both here and in the array form, whose entries follow the same
            // order as the separate arguments.
            Assert.Throws<Exception>(() => models.LoadTexture("Door", null, null, null, null, null));

            models.LoadTexture(new[] { "Wall", "Textures\\Wall", null, null, null }, "Lit", EngineResources.content);
            Assert.Same(Tex("Wall"), models.GetMesh("Wall", true).EffectSettings.Texture);
            Assert.Throws<Exception>(() => models.LoadTexture(new[] { "Wall", null, null, null, null }, null, EngineResources.content));

            EffectSettings water = new EffectSettings();
            // ApplyTextures stores the settings object as given and returns true; adding the same
            // key again throws.
            Assert.True(models.ApplyTextures(new Dictionary<string, EffectSettings> { { "Water", water } }));
            Assert.Same(water, models.GetTexture("Water"));
            Assert.Throws<Exception>(() => models.ApplyTextures(new Dictionary<string, EffectSettings> { { "Water", water } }));

            // Unloading disposes every loaded texture and drops the part list.
            models.UnloadContent();
            Assert.True(Tex("Door").IsDisposed && Tex("Spec").IsDisposed && Tex("Wall").IsDisposed);
            Assert.Null(models.ModelParts);
        }

        [Fact]
        public void TheAlphaSortMovesPartsBothWaysAndDrawAlphaDrawsThem()
        {
            models.LoadModel("Models\\Level", effect);
            models.LoadTexture("Wall", null, null, "Textures\\Alpha", null, null);
            // An alpha below 255 moves all eight parts out of the normal draw, so Begin, Draw and
            // End draw nothing.
            models.SetAlpha(128);
            Assert.Empty(Draws(() =>
            {
                models.Begin(Matrix.Identity, View, "Lit");
                models.Draw(Matrix.Identity, View);
                models.End();
            }));
            Assert.Equal(8, models.alphaModelParts.Count);

            // DrawAlpha sends the alpha as 128 / 255 and leaves the AlphaModels technique current.
            List<DrawCall> draws = Draws(() => models.DrawAlpha(Matrix.Identity, View, "Lit"));
            Assert.Equal(6, draws.Count);
            Assert.All(draws, d => Assert.Equal(128 / 255f, d.Parameters["Alpha"]));
            Assert.Same(effect.Techniques["AlphaModels"], effect.CurrentTechnique);

            // At full alpha the next Begin sorts the parts back. Only Wall, which has an alpha
            // texture, stays, which leaves 7 normal parts.
            models.SetAlpha(255);
            models.Begin(Matrix.Identity, View, "Lit");
            Assert.Equal(new[] { "Wall" }, models.alphaModelParts.Select(p => p.Mesh.Name));
            Assert.Equal(7, models.ModelParts.Count);

            // Parts added by name stay in the alpha list through the next sort, though fully opaque.
            models.AddAlphaModel("Door");
            models.Begin(Matrix.Identity, View, "Lit");
            Assert.Equal(new[] { "Wall", "DoorFrame", "DungeonDoor" }, models.alphaModelParts.Select(p => p.Mesh.Name));
        }

        [Fact]
        public void SkinnedDrawsSendTheBonePaletteAndTheSphereFormDrawsOnlyInView()
        {
            Skinned("Models\\Hero");
            models.LoadSkinnedModel("Models\\Hero", effect);
            // One update of the Walk clip yields a bone palette; the Bones parameter is then read
            // back as three matrices.
            AnimationControl control = new AnimationControl(models.Model, EngineResources.content);
            control.SetClip(0, "Walk", 0);
            control.Update(EngineResources.gameTime, Matrix.Identity, 1);
            Matrix[] palette = control.MainAnimationPlayer.GetSkinTransforms();

            // The control form draws even when given an empty bounding sphere.
            Assert.Single(Draws(() => models.Draw(control, View, "Lit", new BoundingSphere())));
            Assert.Equal(palette, effect.Parameters["Bones"].GetValueMatrixArray(3));

            // The sphere form culls. Radius 2 at the origin is in view, but at z = 100 the sphere
            // is behind the camera at z = 50 and nothing is drawn.
            DrawCall draw = Assert.Single(Draws(() => models.Draw(palette, View, "Lit", new BoundingSphere(Vector3.Zero, 2))));
            Assert.Equal(palette, (Matrix[])draw.Parameters["Bones"]);
            Assert.Empty(Draws(() => models.Draw(palette, View, "Lit", new BoundingSphere(new Vector3(0, 0, 100), 2))));

            Effect other = EngineResources.content.Load<Effect>("Effects\\TwoPass");
            // Passing an effect to the control form sends the palette to that effect, but unlike
            // the named mesh draw it keeps the stored effect.
            Assert.Single(Draws(() => models.Draw(control, View, other, "Lit")));
            Assert.Equal(palette, other.Parameters["Bones"].GetValueMatrixArray(3));
            Assert.Same(effect, models.effect);
        }

        [Fact]
        public void DrawInstancesDrawsEveryTransformOfEveryPartByTechnique()
        {
            Trees("Models\\Trees");
            models.LoadInstanceModel("Models\\Trees", effect);
            models.LoadTexture("Trunk", "Textures\\Wall", null, null, null, null);
            Matrix[] transforms = { T(1, 0, 0), T(2, 0, 0), T(3, 0, 0) };

            // Without instancing, each part draws once per transform, Trunk's three before Leaves'
            // three. The element counts 3 and 2 come from the two declarations, and the last bound
            // stride is Leaves' 16.
            List<DrawCall> draws = Draws(() => models.DrawInstances(transforms, View, InstancingTechnique.NoInstancing));
            Assert.Equal(6, draws.Count);
            Assert.Equal(transforms.Concat(transforms), draws.Select(d => (Matrix)d.Parameters["world"]));
            // Each part draws from its own geometry.
            Assert.Equal(new[] { 3, 3, 3, 2, 2, 2 }, draws.Select(d => d.VertexDeclaration.GetVertexElements().Length));
            Assert.Equal(16, Device.Vertices[0].VertexStride);
            Assert.Same(Tex("Wall"), draws[0].Parameters["diffuseTexture"]);
            Assert.Equal(EngineResources.camera.ProjectionMatrix, (Matrix)draws[0].Parameters["Projection"]);

            // Shader instancing draws each part once with the whole transform array, so three
            // instances times 12 and 10 give 36 and 30. An empty array draws nothing.
            draws = Draws(() => models.DrawInstances(transforms, View, InstancingTechnique.ShaderInstancing, "_lod"));
            Assert.Equal(new[] { 36, 30 }, draws.Select(d => d.PrimitiveCount));
            Assert.Equal(transforms, (Matrix[])draws[1].Parameters["InstanceTransforms"]);
            Assert.Empty(Draws(() => models.DrawInstances(new Matrix[0], View, InstancingTechnique.NoInstancing)));
        }

        [Fact]
        public void PositionRotationAndScaleHelpersBuildTheirMatrices()
        {
            // A quarter turn about Y carries the offset (0, 0, 5) to (5, 0, 0).
            Vector3 swung = models.createPivotRotation(new Vector3(0, MathHelper.Pi / 2, 0), new Vector3(0, 0, 5)).Translation;
            Assert.True(Vector3.Distance(new Vector3(5, 0, 0), swung) < 0.001f);
            // Rotations compose X, then Y, then Z, and the result is kept as RotationMatrix.
            Matrix rotation = models.createMatrixRotation(new Vector3(0.1f, 0.2f, 0.3f));
            Assert.Equal(Matrix.CreateRotationX(0.1f) * Matrix.CreateRotationY(0.2f) * Matrix.CreateRotationZ(0.3f), rotation);
            Assert.Equal(rotation, models.RotationMatrix);

            // setPosition adds to the current position rather than replacing it, so two moves of 1
            // give x = 2.
            models.setPosition(new Vector3(1, 0, 0));
            models.setPosition(new Vector3(1, 0, 0));
            Assert.Equal(T(2, 0, 0), models.WorldMatrix);
            // The uniform form records the factor for getScale; the vector form replaces
            // ScaleMatrix.
            models.Scale(2);
            Assert.Equal((Matrix.CreateScale(2), 2f), (models.ScaleMatrix, models.getScale()));
            models.Scale(new Vector3(1, 2, 3));
            Assert.Equal(Matrix.CreateScale(new Vector3(1, 2, 3)), models.ScaleMatrix);
        }

        [Fact]
        public void MeshRendererDrawsPrimitivesAndRendersWithBasicEffects()
        {
            models.LoadModel("Models\\Level", effect);
            // DrawPrimitive draws all eight meshes, helpers included.
            Assert.Equal(8, Draws(() => MeshRenderer.DrawPrimitive(models.Model, Device)).Count);

            // With the root at T(0, 0, 10), the door's absolute transform is T(5, 0, 10), and the
            // world T(0, 0, 10) adds another 10. That gives T(5, 0, 20), which reaches the basic
            // effect's World.
            models.Model.Root.Transform = T(0, 0, 10);
            List<DrawCall> draws = Draws(() => MeshRenderer.Render(models, T(0, 0, 10), View, Matrix.Identity));
            Assert.Equal(8, draws.Count);
            Assert.Equal(T(5, 0, 20), (Matrix)draws[1].Parameters["World"]);
            Assert.Equal(View, (Matrix)draws[1].Parameters["View"]);
            Assert.Equal(true, draws[1].Parameters["LightingEnabled"]);
        }

        [Fact]
        public void RenderAnimDrawsByArmourInEveryPassWithEachMeshsTextures()
        {
            models.LoadModel("Models\\Level", effect);
            models.LoadTexture("DungeonDoor", "Textures\\Door", "Textures\\Spec", null, null, null);
            Effect twoPass = EngineResources.content.Load<Effect>("Effects\\TwoPass");

            // Eight meshes in each of TwoPass's two passes give 16 draws, and the door's textures
            // reach its draw with the specular flag set. The flag combinations that follow change
            // which meshes draw: 16 again, then 2, then none.
            List<DrawCall> draws = Draws(() => MeshRenderer.RenderAnim(models, Matrix.Identity, twoPass, Device, false, false, false));
            Assert.Equal(16, draws.Count);
            Assert.Same(Tex("Door"), draws[1].Parameters["diffuseTexture"]);
            Assert.Same(Tex("Spec"), draws[1].Parameters["specularTexture"]);
            Assert.Equal(true, draws[1].Parameters["specularMapEnabled"]);
            Assert.Equal(16, Draws(() => MeshRenderer.RenderAnim(models, Matrix.Identity, twoPass, Device, true, true, false)).Count);
            Assert.Equal(2, Draws(() => MeshRenderer.RenderAnim(models, Matrix.Identity, twoPass, Device, true, false, false)).Count);
            Assert.Empty(Draws(() => MeshRenderer.RenderAnim(models, Matrix.Identity, twoPass, Device, true, false, true)));
        }

        [Fact]
        public void RenderWithACustomEffectDrawsEachMeshOncePerPassWithItsCommittedWorld()
        {
            models.LoadModel("Models\\Level", effect);
            Effect twoPass = EngineResources.content.Load<Effect>("Effects\\TwoPass");

            // Each mesh draws once per pass, 8 × 2 = 16, with its world set per mesh: Wall at T(0,
            // 0, 10) and the door on its hinge at T(5, 0, 10).
            List<DrawCall> draws = Draws(() => MeshRenderer.Render(models, T(0, 0, 10), twoPass, Device));
            Assert.Equal(16, draws.Count);
            Assert.Equal(T(0, 0, 10), (Matrix)draws[0].Parameters["world"]);
            Assert.Equal(T(5, 0, 10), (Matrix)draws[1].Parameters["world"]);
        }

        [Fact]
        public void AnEmitterPoolLaunchesDrawsAndTakesBackItsParticles()
        {
            models.LoadModel("Models\\Level", effect);
            // The pool holds two, so the third AddParticle adds nothing to the six draws. Two
            // updates raise each particle to y = 3; draws[2] and draws[5] are each particle's
            // DoorFrame, whose world is the particle's translation alone.
            ModelEmiiter emitter = new ModelEmiiter(models, 2);
            emitter.AddParticle(Vector3.Zero, 1);
            emitter.AddParticle(new Vector3(10, 0, 0), 1);
            emitter.AddParticle(new Vector3(20, 0, 0), 1);
            emitter.Update();
            emitter.Update();

            List<DrawCall> draws = Draws(() => emitter.Draw("Lit"));
            Assert.Equal(6, draws.Count);
            Assert.Equal(new[] { T(0, 3, 0), T(10, 3, 0) }, new[] { draws[2], draws[5] }.Select(d => (Matrix)d.Parameters["world"]));

            // Sixty updates in all end both particles, so nothing draws.
            for (int i = 0; i < 58; i++)
                emitter.Update();
            Assert.Empty(Draws(() => emitter.Draw("Lit")));

            // A new particle draws its three meshes at its start position before any update, and
            // its last draw leaves T(0, 0, 7) in the effect's world.
            emitter.AddParticle(new Vector3(0, 0, 7), 0);
            Assert.Equal(3, Draws(() => emitter.Draw("Lit")).Count);
            Assert.Equal(T(0, 0, 7), effect.Parameters["world"].GetValueMatrix());
            emitter.Cleanup();
        }
    }
}
