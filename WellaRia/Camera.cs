/*
 * Drives the game's 3D camera through four modes: a scripted intro fly-by, a per-frame framing
 * camera that keeps every player in view, an orbit around the winner, and a timed screen shake.
 * Call setUp first, because it fills the fly-by tables and builds the projections and line batch.
 * Then call startCameraUpdate until StartCameraFinish is true, Update once per frame during play,
 * and WinningCameraUpdate at the end. Update also builds the light and camera frustums, the water
 * reflection view, and the fading of models that block the camera's line of sight to a player. The
 * intro and the winner orbit share MovementPercentage, and several fields are static, so all
 * Camera instances share them.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using Microsoft.Xna.Framework.Input;

#endregion

namespace WellaRia
{
    /// <summary>
    /// Basic camera class for viewing the scene.
    /// </summary>
    public class Camera
    {
        #region Fields

        float AR;

        public Vector3 pos;
        float rot;
        
        #endregion



        public Matrix view;     // public, so that skybox's Draw() method can access it
        public Matrix proj;

        private GraphicsDevice GraphicsDevice;

        private float MovementPercentage;

        /// <summary>
        /// Parallel per-segment tables indexed by camIndex: each segment moves the eye from
        /// StartPosition to EndPosition while looking at ViewPos, and advances by cameraSpeeds per
        /// call.
        /// </summary>
        private Vector3[] StartPosition = new Vector3[7];
        private Vector3[] EndPosition = new Vector3[7];
        private Vector3[] ViewPos = new Vector3[7];
        private float[] cameraSpeeds = new float[7];
        public bool startCameraFinish = false;
        public int camIndex = 0;

        private float cam_yaw = 0;
        /// <summary>
        /// Parts tested each frame for blocking the view of a player; their ModelAlpha is faded
        /// down or up by CheckViewIntersection.
        /// </summary>
        public List<ModelPart> modelParts = new List<ModelPart>();
        Ray collisionRay = new Ray();

        int numOfPlayers;


        #region Properties

        public Vector3 V3Back
        {
            set { v3Back = value; }
        }
        private Vector3 buildLookAt;
        private Vector3 centrePos;
        private Vector3 tempLookAt;
        private Vector3 zoomPos;
        private float BuildMovePercentage;
        private bool bBuildEvent;
        Matrix reflectionViewMatrix;
        public float previousRotation = 0.0f, currentRotation = 0.0f;

        public BoundingSphere RestrictedBoundingSphere;
        public BoundingFrustum lightFrustum, cameraFrustum;

        /// <summary>
        /// These statics are shared by every Camera instance, so a second camera's constructor or
        /// Update overwrites them.
        /// </summary>
        private static float fDistanceToCenter;
        public static Vector3 v3Back;
        private static BoundingSphere sceneSphere;

        /// <summary>
        /// Scratch values for CreateSceneSphere, reset at the start of each call.
        /// </summary>
        private static float minX = float.MaxValue, maxX = float.MinValue;
        private static float minZ = float.MaxValue, maxZ = float.MinValue;
        private static Vector3 current;
        private static BoundingBox boundingBox;

        static float sinHalfFov;

        public BoundingSphere SceneSphere
        {
            get { return sceneSphere; }
            set { sceneSphere = value; }
        }

        Matrix LightProjection;

        /// <summary>
        /// Transform matrix which can be passed to shaders which enables them to reflect 3d objects
        /// for the purpose of creating water.
        /// </summary>
        public Matrix ReflectionViewMatrix
        {
            get { return reflectionViewMatrix; }
            set { reflectionViewMatrix = value; }
        }

        /// <summary>
        /// Are we currently playing the introduction sequence for this level?
        /// </summary>
        public bool BuildEvent
        {
            get { return bBuildEvent; }
            set { bBuildEvent = value; }
        }

        public bool StartCameraFinish
        {
            get { return startCameraFinish; }
        }


        /// <summary>
        /// The aspect ratio determines how to scale 3d to 2d projection.
        /// </summary>
        public float AspectRatio
        {
            get { return AR; }
            set { AR = value; }
        }

        /// <summary>
        /// The position of the camera in world space.
        /// </summary>
        public Vector3 Position
        {
            get { return pos; }
            set { pos = value; }
        }

        public LineBatch lineBatch;

        /// <summary>
        /// Rotation of the camera in radians. 
        /// Counterclockwise treating up as positive y.
        /// </summary>
        public float Rotation
        {
            get { return rot; }
            set { rot = value; }
        }

        /// <summary>
        /// The view transform of the camera.
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return view; }
            set { view = value; }
        }

        /// <summary>
        /// The projection transform of the camera.
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return proj; }
            set { proj = value; }
        }

        public void FindRotation(Vector3 PlayerPosition)
        {
            float Rot = 0.0f;
           

           
            Vector3 cameraPos = EngineResources.camera.Position;

            Vector3 sceneCentre = SceneSphere.Center;
            // Atan2 of the X and Z offsets gives the heading around the Y axis from the camera to
            // the scene centre; the PlayerPosition argument is not used.
            Rot = (float)Math.Atan2((sceneCentre.X - cameraPos.X), (sceneCentre.Z - cameraPos.Z));
            // Maps Atan2's (-π, π] result onto [0, 2π): a negative Rot gains 2π, so -π/2 → 3π/2,
            // and 0 stays 0.
            if (Rot < 0)
                Rot += 2 * (float)Math.PI;

            //Lock rotations
            previousRotation = currentRotation;
            currentRotation = Rot;
            // Both values are rounded to one decimal so small jitter does not register as a turn:
            // 0.12 and 0.18 become 0.1 and 0.2.
            currentRotation = (float)Math.Round(currentRotation, 1);
            previousRotation = (float)Math.Round(previousRotation, 1);




        }

        /// <summary>
        /// Returns the rounded change since the last FindRotation, for example 0.2 - 0.1 = 0.1.
        /// Across the 0/2π seam it is large, for example 0.1 - 6.2 = -6.1.
        /// </summary>
        public float CameraRotationOffset()
        {
            if (currentRotation != previousRotation)
            {
                return currentRotation - previousRotation;
            }

            return 0.0f;
        }

        #endregion
        #region Constructors
        public Camera() : base()
        {
            // 0.38268346 is sin 22.5°, half of the 45° field of view used in setUp; Update divides
            // by it to place the camera far enough back.
            sinHalfFov = 0.38268346f;
            v3Back = new Vector3(0.705f, 1.3f, 0.673f);
            zoomPos = Vector3.Zero;
            RestrictedBoundingSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            lightFrustum = new BoundingFrustum(Matrix.Identity);
            cameraFrustum = new BoundingFrustum(Matrix.Identity);
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Must run before Update, which needs LightProjection, the frustums and lineBatch; it
        /// loads the second fly-by table into the segment arrays.
        /// </summary>
        public void setUp(GraphicsDevice graphics)
        {
            GraphicsDevice = graphics;

             FlyByCamera2SetUp();

            Position = StartPosition[camIndex];
            ViewMatrix = Matrix.CreateLookAt(Position, Vector3.Zero, Vector3.Up);

            // The cast forces floating division: 1280 / 720f gives about 1.78, whereas integer
            // division would give 1.
            AspectRatio = GraphicsDevice.Viewport.Width / (float)GraphicsDevice.Viewport.Height;
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45), AspectRatio, 1, 20000);

            // Light projection shares the field of view and aspect but has a nearer far plane
            // (10000 vs 20000), so the light frustum is shorter than the camera frustum.
            LightProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), AspectRatio, 1, 10000);

            MovementPercentage = 0.0f;
            numOfPlayers = 4;

            lineBatch = new LineBatch(EngineResources.graphicsDevice, 255);
        }

        /// <summary>
        /// Restores intro state without reloading the segment tables, and rebuilds the projection
        /// with the AspectRatio already stored.
        /// </summary>
        public void ResetCamera()
        {
            Position = StartPosition[0];
            ViewMatrix = Matrix.CreateLookAt(Position, Vector3.Zero, Vector3.Up);

            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45), AspectRatio, 1, 20000);

            MovementPercentage = 0.0f;
            numOfPlayers = 4;
            bBuildEvent = false;
            previousRotation = 0.0f;
            currentRotation = 0.0f;
            startCameraFinish = false;
            camIndex = 0;
            cam_yaw = 0;
        }

        /// <summary>
        /// Each call either advances the current segment or, once the segment reaches 1, resets the
        /// progress and moves to the next index; at speed 0.005 a segment takes about 200 calls
        /// plus one call to switch.
        /// </summary>
        public void startCameraUpdate()
        {
            if (MovementPercentage >= 1.0f)
            {
                MovementPercentage = 0.0f;

                // The finish flag is set when segment 3 completes; after that the else branch no
                // longer moves the camera, and MovementPercentage stays at the 0 it was just reset
                // to.
                if (camIndex == 3)
                {
                    startCameraFinish = true;
                }

                camIndex++;
            }
            else
            {
                if (startCameraFinish == false)
                {
                    Position = Vector3.Lerp(StartPosition[camIndex], EndPosition[camIndex], MovementPercentage);
                    ViewMatrix = Matrix.CreateLookAt(Position, ViewPos[camIndex], Vector3.Up);
                    MovementPercentage += cameraSpeeds[camIndex];
                }
            }
        }

        /// <summary>
        /// Lerps from EndPosition[2] to an orbit point around the winner, then circles it. It
        /// starts from whatever MovementPercentage holds, which is 0 after setUp, ResetCamera or a
        /// completed intro.
        /// </summary>
        public void WinningCameraUpdate(Vector3 winnerPosition)
        {
            float dist = 150.0f;
            float height = 90.0f;

            // Orbit point at radius 150 and height 90 around the winner; cam_yaw is in degrees, so
            // at cam_yaw 0 the offset is (150, 90, 0).
            Vector3 pos = new Vector3(
                (float)(dist * Math.Cos((Math.PI / 180.0) * cam_yaw)),
                height,
                (float)(dist * Math.Sin((Math.PI / 180.0) * cam_yaw)));

            if (MovementPercentage < 1.0f)
            {
                Position = Vector3.Lerp(EndPosition[2], winnerPosition + pos, MovementPercentage);
                // The eye aims 60 units above the winner (height 90 minus 30).
                ViewMatrix = Matrix.CreateLookAt(Position, new Vector3(winnerPosition.X, winnerPosition.Y + height - 30, winnerPosition.Z), Vector3.Up);
                // At 0.005 per call the approach takes about 200 calls.
                MovementPercentage += 0.005f;
            }
            else
            {
                // During the orbit only the view matrix changes; Position keeps its last lerped
                // value. Each call turns 0.3°, so a full circle is 1200 calls.
                cam_yaw -= 0.3f;
                ViewMatrix = Matrix.CreateLookAt(winnerPosition + pos, new Vector3(winnerPosition.X, winnerPosition.Y + height - 30, winnerPosition.Z), Vector3.Up);
            }
        }

        public void FlyByCameraSetUp()
        {
            StartPosition[0] = new Vector3(-100, 100, -1500.0f);
            EndPosition[0] = new Vector3( -100, 100, -900.0f);
            ViewPos[0] = new Vector3(-400, 100, -900.0f);
            cameraSpeeds[0] = 0.002f;

            StartPosition[1] = new Vector3(300, 400, -900);
            EndPosition[1] = new Vector3(300, 400, -1800);
            ViewPos[1] = new Vector3(-400, 400, -900.0f);
            cameraSpeeds[1] = 0.002f;

            StartPosition[2] = new Vector3(705, 1300, 673);// Position which camera sits.
            EndPosition[2] = new Vector3(705, 1300, 673);// Vector 3 lerp finish parameter
            ViewPos[2] = new Vector3(0, 0, 0);// LookAt()
            cameraSpeeds[2] = 1.00f;

            StartPosition[3] = new Vector3(705, 1300, 673);
            EndPosition[3] = new Vector3(705, 1300, 673);
            ViewPos[3] = new Vector3(0, 0, 0);
            cameraSpeeds[3] = 1.00f;
        }

        /// <summary>
        /// Five segments, each aimed at the origin: a sweep in from far left, across the front,
        /// down on the right side, backwards, and then toward the arena.
        /// </summary>
        public void FlyByCamera2SetUp()
        {
            StartPosition[0] = new Vector3(-4000.0f, 2000.0f, 0f);
            EndPosition[0] = new Vector3(-1000, 2000, -1000);
            ViewPos[0] = new Vector3(0, 0, 0);
            cameraSpeeds[0] = 0.005f;

            //Rotate to face form straight on (right)
            StartPosition[1] = new Vector3(-1000, 2000, -1000.0f);
            EndPosition[1] = new Vector3(1000, 2000, -500.0f);
            cameraSpeeds[1] = 0.005f;
            ViewPos[1] = new Vector3(0, 0, 0);

            //On the right rotate to face downwards.
            StartPosition[2] = new Vector3(1000.0f, 2000, -500.0f);
            EndPosition[2] = new Vector3(1000.0f, 1000.0f, 0.0f);
            cameraSpeeds[2] = 0.005f;
            ViewPos[2] = new Vector3(0, 0, 0);

            //On the right move backwards.
            StartPosition[3] = new Vector3(1000.0f, 1000f, 0);
            EndPosition[3] = new Vector3(1000, 1000, 1500);
            cameraSpeeds[3] = 0.005f;
            ViewPos[3] = new Vector3(0, 0, 0);

            StartPosition[4] = new Vector3(1000.0f, 1000f, 1500.0f);
            EndPosition[4] = new Vector3(0.0f, 700.0f, 200.0f);
            cameraSpeeds[4] = 0.005f;
            ViewPos[4] = new Vector3(0, 0, 0);
        }
     

        //Flyby Cam
        public void Update(Vector3[] Players, Vector3 BuildCameraPosition)
        {

            Vector3 TargetCamPos = Vector3.Zero;

            // Ray tests use Position from the previous call, because pos is only updated further
            // down.
            CheckViewIntersection(Players);

            #region Not1stPerson
            sceneSphere = CreateSceneSphere(Players);
            // The players' XZ sphere is inflated by a global factor to leave margin around them.
            sceneSphere.Radius *= EngineGlobals.camBackAmount;

            // r / sin(half FOV) is the distance at which a sphere of radius r just fits the 45°
            // view cone; radius 50 gives about 130.7.
            fDistanceToCenter = sceneSphere.Radius / sinHalfFov;

            centrePos = sceneSphere.Center;

            // v3Back is not unit length (about 1.62), so the eye ends up about 1.62 times that
            // distance from the centre, plus a global offset.
            TargetCamPos = v3Back * fDistanceToCenter + EngineGlobals.cameraPosition;

            // Shaking centrePos moves the eye and the target together, so the view jolts sideways
            // without changing its direction.
            Shake(ref centrePos);

            ViewMatrix = Matrix.CreateLookAt(
                centrePos + TargetCamPos,
                centrePos,
                Vector3.Up);
            #endregion

            // pos includes the shake offset, so ray tests and ActivateShake see the shaken
            // position.
            pos = centrePos + TargetCamPos;

            // Frustums are rebuilt each frame from the new view, for culling against the light and
            // the camera.
            lightFrustum.Matrix = ViewMatrix * LightProjection;
            cameraFrustum.Matrix = ViewMatrix * ProjectionMatrix;

            // Reflection matrix
            Vector3 reflectedCamPos = centrePos + TargetCamPos;
            // Mirrors the eye and the target in the plane y = waterHeight using y' = 2h - y; with
            // h = 10, y = 200 becomes -180.
            reflectedCamPos.Y = -reflectedCamPos.Y + EngineGlobals.waterHeight * 2;

            Vector3 targetpos = centrePos;
            targetpos.Y = -centrePos.Y + EngineGlobals.waterHeight * 2;

            ReflectionViewMatrix = Matrix.CreateLookAt(reflectedCamPos, targetpos, Vector3.Up);
        }

        /// <summary>
        /// For each part, one ray goes from the camera toward every player. Each ray that hits the
        /// part's box lowers ModelAlpha by 5 while it is above 0. A part with no hits rises by 5
        /// while it is below 255. From 255, 51 blocked frames with one hit each reach exactly 0.
        /// </summary>
        private void CheckViewIntersection(Vector3[] Players)
        {
            float transparencyDegree = 5.0f;

            for (int i = 0; i < modelParts.Count; i++)
            {
                if (modelParts[i] != null)
                {
                    bool dontRevert = false;

                    for (int j = 0; j < Players.Length; j++)
                    {
                        collisionRay.Direction = Geometry.GetDirection(Position, Players[j]);
                        collisionRay.Position = Position;

                        BoundingBox colBox = modelParts[i].GetMeshBoundingBox();

                        float? collisionDistance = collisionRay.Intersects(colBox);

                        // Intersects returns null on a miss, and a null makes the lifted
                        // comparison false, so only real hits count.
                        if (collisionDistance >= 0.0f && collisionDistance != null)
                        {
                            if (modelParts[i].ModelAlpha > 0.0f)
                            {
                                modelParts[i].ModelAlpha -= transparencyDegree;                                
                            }
                            dontRevert = true;
                        }
                    }

                    if (!dontRevert)
                    {
                        if (modelParts[i].ModelAlpha < 255.0f)
                            modelParts[i].ModelAlpha += transparencyDegree;
                    }
                }
            }
        }

        public void AddCollisionModel(ModelPart modelPart)
        {
            modelParts.Add(modelPart);
        }

        /// <summary>
        /// Merges current's box with every box in list and assigns the merged box to all of them,
        /// so a group fades as one. Only the list parts are added to modelParts, and list is
        /// enumerated twice.
        /// </summary>
        public void MergeModelsBoundingBox(ModelPart current, IEnumerable<ModelPart> list)
        {
            BoundingBox merged = current.GetMeshBoundingBox();

            foreach (ModelPart part in list)
            {
                merged = BoundingBox.CreateMerged(merged, part.GetMeshBoundingBox());
            }

            current.SetMeshBoundingBox(merged);

            foreach (ModelPart part in list)
            {
                part.SetMeshBoundingBox(merged);
                modelParts.Add(part);
            }
        }

        public void MergeModelsBoundingBox(string currentModelName, ModelPart newModelPart)
        {
           
        }

        public void DrawBoundBoxes(VectorRenderComponent vectorRender) //Testing purpose
        {
            // Boxes are already in world space, so the world matrix is identity.
            vectorRender.SetViewProjMatrix(ViewMatrix * ProjectionMatrix);
            vectorRender.SetWorldMatrix(Matrix.Identity);

            for (int i = 0; i < modelParts.Count; i++)
            {
                vectorRender.DrawBoundingBox(EngineResources.camera.modelParts[i].GetMeshBoundingBox());
            }
        }

        /// <summary>
        /// Builds a flat box over the players' X and Z ranges at Y = 0 and wraps a sphere around
        /// it. Players at (0, 0, 0) and (60, 0, 80) give centre (30, 0, 40) and radius 50, half the
        /// box diagonal.
        /// </summary>
        public BoundingSphere CreateSceneSphere(Vector3[] Players)
        {
            minX = float.MaxValue;
            maxX = float.MinValue;
            minZ = float.MaxValue;
            maxZ = float.MinValue;

            for (int i = 0; i < Players.Length; i++)
            {
                current = Players[i];

                if (current.X > maxX)
                {
                    maxX = current.X;
                }

                if (current.X < minX)
                {
                    minX = current.X;
                }

                if (current.Z > maxZ)
                {
                    maxZ = current.Z;
                }

                if (current.Z < minZ)
                {
                    minZ = current.Z;
                }
            }

            boundingBox.Min.X = minX;
            boundingBox.Min.Y = 0f;
            boundingBox.Min.Z = minZ;

            boundingBox.Max.X = maxX;
            boundingBox.Max.Y = 0f;
            boundingBox.Max.Z = maxZ;

            BoundingSphere newSphere = BoundingSphere.CreateFromBoundingBox(boundingBox);

            // A single player gives a zero-size box, so the radius is set to 30 to keep the camera
            // from collapsing onto them.
            if (Players.Length == 1)
            {
                newSphere.Radius = 30.0f;
            }

            return newSphere;

        }


        #region Screen Shake

        float shakeTimer = 0.0f, shakeTime = 2000.0f;
        float elapsedTime = 0.0f;
        bool ShakeActive = false;
        Vector3 basePosition;
        Vector3 minShake = Vector3.Zero;
        Vector3 maxShake = Vector3.Zero;

        /// <summary>
        /// Starts a shake lasting length, compared against a timer that counts elapsed seconds.
        /// </summary>
        public void ActivateShake(int length)
        {
            ShakeActive = true;
            basePosition = pos;
            shakeTime = length;
            minShake = new Vector3(1, 0, 1) * 6;
            maxShake = new Vector3(1, 0, 1) * 6;
        }

        private void Shake(ref Vector3 MovePosition)
        {
            if (ShakeActive)
            {
                // Milliseconds / 1000 turns each frame's elapsed time into seconds; once the total
                // passes shakeTime, the timer resets and the shake ends.
                shakeTimer += (EngineResources.gameTime.ElapsedGameTime.Milliseconds) / 1000.0f;

                if (shakeTimer <= shakeTime)
                {
                    Vector3 ShakeComponent = Vector3.Zero;

                    // NextDouble is in [0, 1), so each axis jitters within [-15, 15) units and
                    // gets a fresh value every frame.
                    ShakeComponent.X = (float)(EngineResources.random.NextDouble() - 0.5) * 30;
                    ShakeComponent.Y = (float)(EngineResources.random.NextDouble() - 0.5) * 30;
                    ShakeComponent.Z = (float)(EngineResources.random.NextDouble() - 0.5) * 30;

                    MovePosition += ShakeComponent;
                }
                else
                {
                    shakeTimer = 0.0f;
                    ShakeActive = false;
                }
            }
        }

        #endregion

        #endregion

    }
}
