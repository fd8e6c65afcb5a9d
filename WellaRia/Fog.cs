using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    /** This class represents a fog in the game. 
     **/ 
    public class Fog
    {
        #region Fields
        
        //array with all vertices
        VertexPositionColor[] fogList;
        FogMovement[] direction;
        //declaration of vertex
        VertexDeclaration vertexDeclaration;

        //shader for getting particels to blend properly
        Effect shader;

        //texture on the particel
        Texture2D texture;

        //sizes of particels
        float  MinStartSize = 50;
        float  MaxStartSize = 55;    
        float  MinEndSize = 100;
        float  MaxEndSize = 505;

        //colors
        Color MinColor = new Color(255,255,255,5);
        Color MaxColor = new Color(255,255,255,10);


        /// <summary>
        /// Sets the particle count; Initialize sizes both arrays from it, so index i in fogList
        /// pairs with index i in direction.
        /// </summary>
        int intensity = 1500;
        #endregion

         public Fog()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the fog particles and the vertex declaration.
        /// </summary>
        public void Initialize()
        {
            fogList = new VertexPositionColor[intensity];
            direction = new FogMovement[intensity];
            
            //generates random structures
            for (int j = 0; j < fogList.Length; j++)
            {
                fogList[j].Position = RandomPointNearOrigin();

                fogList[j].Color = Color.WhiteSmoke;
                direction[j].angle = MathHelper.ToRadians(90);
                direction[j].timer = 0;

            }
            // Needs EngineResources.graphicsDevice to exist already, because the constructor calls
            // Initialize.
            vertexDeclaration = new VertexDeclaration(EngineResources.graphicsDevice, VertexPositionColor.VertexElements);
        }
         /// <summary>
         /// Called when fog is needed to removed properly together with level.
         /// </summary>
        public void Cleanup()
        {
            fogList = null;
            direction = null;
            // Cleanup can run before Initialize has finished or more than once; the null check
            // keeps a second call from disposing again.
            if (vertexDeclaration != null)
                vertexDeclaration.Dispose();
            vertexDeclaration = null;
            shader = null;
            texture = null;
            
        }
        /// <summary>
        /// Loads shader and texture from file.
        /// </summary>
        public void LoadContent()
        {
            // LoadContent must run before Draw, because Draw reads shader parameters and uses the
            // texture without null checks.
            shader = EngineResources.content.Load<Effect>("Effects\\FogShader");
            texture =EngineResources.content.Load<Texture2D>("Textures\\Particles\\Particle2");

        }
        /**
         * 
         * @return generates random points nearby origin.
         */ 
        private Vector3 RandomPointNearOrigin()
        {
            Vector3 randomPoint = EngineResources.camera.Position ;
            float rand1 = (float) EngineResources.random.NextDouble();            
            float rand2 =(float) EngineResources.random.NextDouble();

            // X and Z are uniform in [-2000, 2000), the same range the wrap in Update keeps X
            // inside.
            float randX =(float) (EngineResources.random.NextDouble( ) * 4000) - 2000;

            float randZ = (float) (EngineResources.random.NextDouble() * 4000) - 2000;

            float randy =(float) (EngineResources.random.NextDouble());
            // Every particle starts at height 100 and nothing changes Y later, so the fog stays a
            // flat layer.
            return  new Vector3(randX, 100, randZ); 
        }
       /// <summary>
        /// Updates properties of particels.
       /// </summary>
        public void Update()
        {
            //updates current properties
            for (int i = 0; i < fogList.Length; i++)
            {
                //wraps fog around when it is out of bounds.
                if (fogList[i].Position.X  < -2000)
                {
                    // Only the -X edge is checked, which matches the fixed -X drift. A particle
                    // passing -2000 jumps to +2000 with Y and Z unchanged, so the field stays 4000
                    // units wide.
                    fogList[i].Position.X = 2000;
                }
                //updatesposition of each vertex
                Vector3 DirectionVector = Vector3.Zero;
                DirectionVector.X = -(float)Math.Sin(direction[i].angle);
                DirectionVector.Z = -(float)Math.Cos(direction[i].angle);
                // Angle is 90 degrees for every particle, so sin gives 1 and cos gives about 0:
                // each Update moves a particle about 0.25 units toward -X with no Z drift.
                fogList[i].Position += DirectionVector / 4f;
                DirectionVector = Vector3.Zero;
                
            }
        }
      /// <summary>
      /// Draws fog in the graphical device.
      /// </summary>
      /// <param name="ViewMatrix">current view matrix</param>
        public void Draw(Matrix ViewMatrix)
        {

        //enables drawing with points
         EngineResources.graphicsDevice.RenderState.PointSpriteEnable = true;
//maximum size of each particel
         EngineResources.graphicsDevice.RenderState.PointSizeMax = 256;

//nicest way for blending colors - looks nicest
         EngineResources.graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
         // Destination factor One makes the blend additive, so overlapping particles only brighten
         // and draw order does not matter.
         EngineResources.graphicsDevice.RenderState.DestinationBlend =  Blend.One;
         EngineResources.graphicsDevice.RenderState.BlendFunction =  BlendFunction.Add;

          EngineResources.graphicsDevice.RenderState.DepthBufferEnable = true;
         // Depth is still tested so scene geometry hides the fog, but it is not written, so
         // particles do not hide each other.
         EngineResources.graphicsDevice.RenderState.DepthBufferWriteEnable = false;
         EngineResources.graphicsDevice.RenderState.AlphaBlendEnable = true;
         
        //sets vertex declaration
         EngineResources.graphicsDevice.VertexDeclaration = this.vertexDeclaration;



         Matrix WorldMatrix = Matrix.Identity;
            // The world matrix is identity, so positions are already in world space.
            Matrix WorldViewProjectionMatrix = WorldMatrix * ViewMatrix * EngineResources.camera.ProjectionMatrix;

          shader.Parameters["Projection"].SetValue(EngineResources.camera.ProjectionMatrix );

            //sets shader parameters before drawing the fog vertex list.
            shader.Parameters["ViewportHeight"].SetValue(600);
            shader.Parameters["WVPMatrix"].SetValue(WorldViewProjectionMatrix);
            shader.Parameters["SpriteTexture"].SetValue(texture);
            shader.Parameters["StartSize"].SetValue(new Vector2(MinStartSize, MaxStartSize));
            shader.Parameters["EndSize"].SetValue(new Vector2(MinEndSize, MaxEndSize));
            // Alpha 5 to 10 out of 255 keeps each particle very faint, so the fog only shows where
            // many particles overlap.
            shader.Parameters["MinColor"].SetValue(MinColor.ToVector4());
            shader.Parameters["MaxColor"].SetValue(MaxColor.ToVector4());
            shader.Begin();//starts shader
            // Every pass of the current technique draws the full particle list once.
            for (int i = 0; i < shader.CurrentTechnique.Passes.Count; i++)
            {
                shader.CurrentTechnique.Passes[i].Begin();
            
                DrawLineList();

                shader.CurrentTechnique.Passes[i].End();
            }
            shader.End();

            //returns graphics device to normal mode.
            EngineResources.graphicsDevice.RenderState.AlphaBlendEnable = false;
            // These restore the states this method changed; the blend pair goes back to
            // SourceAlpha and InverseSourceAlpha for later draws.
            EngineResources.graphicsDevice.RenderState.PointSpriteEnable = false;
        EngineResources.graphicsDevice.RenderState.DepthBufferWriteEnable = true;
        EngineResources.graphicsDevice.RenderState.SourceBlend =  Blend.SourceAlpha;
        EngineResources.graphicsDevice.RenderState.DestinationBlend =  Blend.InverseSourceAlpha;
        }

      /// <summary>
      /// Draws list of particels to graphical device.
      /// </summary>
        private void DrawLineList()
        {
            // Each vertex is drawn as one point sprite, and all fogList.Length vertices are sent
            // on every call.
            EngineResources.graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.PointList, this.fogList, 0,  fogList.Length);

        }
#region Fog structure

       /// <summary>
       /// A single point in the particle fog system.
       /// </summary>
        private struct FogMovement
        {
        public float angle;
        public float timer;
        };
#endregion
    }
}
