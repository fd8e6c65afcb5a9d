using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;
namespace WellaRia
{
    /// <summary>
    /// A triangle-strip trail of 40 segments behind a moving point. It shrinks and fades from the
    /// newest segment to the oldest.
    /// </summary>
    public class RibbonTrail
    {
        // Based off of the vertices and the position of the ship. Is directed by the ship's current direction
        VertexPositionColor[] vertices;
        const int RibbonLength = 40; // How long does this ribbon trail-- 1/2 second when the ship goes full speed.

        Vector3 position;
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Keeps Track of the previous points that were added
        /// </summary>
        LinkedList<RibbonSegment> segments;

        Color startColor;

        public Color StartColor
        {
            get
            {
                return startColor;
            }
            set
            {
                startColor = value;
            }
        }

        Color endColor;

        public Color EndColor
        {
            get
            {
                return endColor;
            }
            set
            {
                endColor = value;
            }
        }

        float DefaultRadius = 10.0f;

        /// <summary>
        /// Creates a ribbon trail.
        /// </summary>
        /// <param name="pos">Position to start the ribbon trail at.</param>
        public RibbonTrail(Vector3 pos)
        {
            position = pos;
            segments = new LinkedList<RibbonSegment>();
            startColor = new Color(255, 255, 255, 255);
            // The end color has zero alpha, so the oldest segment is fully transparent.
            endColor = new Color(255, 255, 10, 0);
           
            SetupVertices();
        }

        /// <summary>
        /// Sets up the ribbon with vertices and adding in the ribbon segments in.
        /// </summary>
        void SetupVertices()
        {
            Vector3 shipRadius = new Vector3(-DefaultRadius, 0, 0);
            // Three leading vertices plus a top and bottom vertex per segment: 40 * 2 + 3 = 83.
            vertices = new VertexPositionColor[RibbonLength * 2 + 3];

            // All three leading vertices share one position, so the first two strip triangles have
            // no area.
            vertices[0].Position = position + shipRadius;
            vertices[0].Color = Color.Red;

            // Vertices for the ribbons
            vertices[1].Position = position + shipRadius;
            vertices[1].Color = Color.Yellow;

            //the three is not a mistake
            // one extra vertex is kept so that it can be dropped at the end.
            vertices[2].Position = position + shipRadius;
            vertices[2].Color = Color.Green;

            // This is the position of the segments. Using a linked list to position segments
            Vector3 pos = position; // Position to place the segments
            for (int i = 0; i < RibbonLength; i++)
            {
                // Radius shrinks linearly by position: the first segment is 0.975 * 10 = 9.75 and
                // the fortieth is 0.
                float t = 1.0f - 0.025f * (i + 1);
                float radius = t * DefaultRadius;
                RibbonSegment seg = new RibbonSegment(pos, Vector3.Zero, radius);
                segments.AddLast(seg);
            }

            // Calculates the pertices to connect the points to form a bilboard effect.
            CalcVertices();
        }

        public void SetInitialDirection(float angle)
        {
        }

        /// <summary>
        /// Adds new segments to the ribbon trail.
        /// </summary>
        /// <param name="time">Game time.</param>
        public void Update(GameTime time)
        {
            if (segments.Count == 0)
                return;

            // The oldest segment is recycled as the new head, which keeps the count at 40 with no
            // allocation per frame.
            RibbonSegment newSegment = segments.Last.Value;
            segments.RemoveLast();

            // direction of generic ship
            Vector3 direction = position - segments.First.Value.Position;
            // Direction is measured against the previous head. When there is no movement, the head
            // is copied instead, so no zero vector gets normalized.
            if (direction.LengthSquared() > 0)
            {
                newSegment.Position = position;
                newSegment.Radius = DefaultRadius;
                // A quarter turn about Y puts the width across the motion.
                newSegment.RadiusDirection = new Vector3(-direction.Z, direction.Y, direction.X);
                newSegment.RadiusDirection.Normalize();
            }
            else
            {
                // The ship is'nt moving.
                newSegment.Position = segments.First.Value.Position;
                newSegment.Radius = segments.First.Value.Radius;
                newSegment.RadiusDirection = segments.First.Value.RadiusDirection;
            }

            segments.AddFirst(newSegment);
        }

        /// <summary>
        /// Draws the ribbon.
        /// </summary>
        /// <param name="device">The graphics device to draw to.</param>
        /// <param name="time">The current game time.</param>
        public void Draw(GraphicsDevice device, GameTime time)
        {
            // Updating the vertices
            CalcVertices();

            // A strip of N vertices forms N - 2 triangles, so 83 vertices give 81.
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, vertices.Length - 2);
        }


        /// <summary>
        /// Updates all the vertices of the triangle strip.
        /// </summary>
        void CalcVertices()
        {
            // Vertices are only rebuilt here, so Update changes nothing on screen until the next
            // Draw.
            Vector3 shipRadius = new Vector3(-DefaultRadius, 0, 0);
            vertices[0].Position = position + shipRadius;
            vertices[0].Color = Color.Red; 

            vertices[1].Position = position + shipRadius;
            vertices[1].Color = Color.Yellow;

            // Overwrite the last position to close off the triangle strip and clear it out.
            vertices[2].Position = position + shipRadius;
            vertices[2].Color = Color.Green;

            // Segment vertices start after the three leading ones.
            int vertexIndex = 3;
            int ribbonLen = 1;

            // This is to get the ribbon to vanish the further back it goes
            foreach (RibbonSegment seg in segments)
            {
                // Radius is reassigned by list position each frame, which overrides the radius
                // Update gave the head.
                float t = 1.0f - 0.025f * ribbonLen;
                float radius = t * DefaultRadius;
                seg.Radius = radius;

                Vector4 startColor = this.startColor.ToVector4();
                Vector4 endColor = this.endColor.ToVector4();
                Vector4 lerp;
                // The blend moves toward the end color by 1 - t, from 0.025 at the head to 1 at
                // the tail.
                Vector4.Lerp(ref startColor, ref endColor, 1 - t, out lerp);
                Color c = new Color(lerp);

                // Setup the ribbon shape. Begins at the generic ship and ends at the goal
                vertices[vertexIndex].Position = seg.TopPoint;
                vertices[vertexIndex].Color = c; 
                vertices[vertexIndex + 1].Position = seg.BottomPoint;
                vertices[vertexIndex + 1].Color = c;
                vertexIndex += 2;
                ribbonLen++;
            }
        }


        /// <summary>
        /// Sets the point to begin drawing the ribbon from.
        /// </summary>
        /// <param name="position">The new position for the ribbon trail.</param>
        public void ResetVertices(Vector3 position)
        {
            foreach (RibbonSegment seg in segments)
            {
                // With a zero direction the top and bottom points coincide, so the trail has no
                // width until Update moves the head.
                seg.Position = position; // Sets all the segments to the ship position
                seg.RadiusDirection = Vector3.Zero;
            }
        }


        /// <summary>
        /// A segment in the ribbon that gets tracked.
        /// </summary>
        private class RibbonSegment
        {
            public Vector3 Position;
            public Vector3 RadiusDirection;
            public float Radius;

            public Vector3 TopPoint
            {
                get
                {
                    // Top and bottom sit Radius away on either side of Position along
                    // RadiusDirection.
                    return Position + RadiusDirection * Radius;
                }
            }

            public Vector3 BottomPoint
            {
                get
                {
                    return Position - RadiusDirection * Radius;
                }
            }

            /// <summary>
            /// Creates a new ribbon.
            /// </summary>
            /// <param name="position">Position of the ribbon.</param>
            /// <param name="velocity">Velocity of this ribbon.</param>
            /// <param name="radius">Radius of this ribbon.</param>
            public RibbonSegment(Vector3 position, Vector3 velocity, float radius)
            {
                Position = position;
                Radius = radius;
                RadiusDirection = new Vector3(-velocity.Z, velocity.Y, velocity.X);
                if (RadiusDirection.LengthSquared() > 0)
                    RadiusDirection.Normalize();
            }
        }

       
    }
}
