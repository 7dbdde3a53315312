/*
 * Draws a camera-facing ribbon that trails behind a point fixed on a scene object, fading toward
 * black and optionally narrowing with age. Points live in a doubly linked list whose head is the
 * newest point and follows the emitter. Update prepends a new head once the head is an interval
 * old. Draw ages every point, trims the tail once a point reaches the lifetime, and builds two
 * vertices per point and two triangles per gap between points. Only Draw advances point ages, so
 * Update adds points only as fast as Draw is called.
 */
using System;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SynapseGaming.LightingSystem.Rendering;

namespace TheTraverse.Entities
{
    public class EngineTrail
    {
        public EngineTrail(SceneObject Parent, Vector3 Position, Color Color, float Width, float Lifetime, int Segments, bool Tapered = false)
        {
            parent = Parent;

            localPosition = Position;
            // Half the requested width, because each point gets one vertex on either side, offset
            // by this amount.
            width = Width/2;
            srcColor = Color;
            lifetime = Lifetime;

            segments = 0;
            
            // Spacing in seconds between points; for example, a lifetime of 2 and 20 segments
            // gives a new point every 0.1 seconds.
            interval = Lifetime / Segments;
            maxSegments = Segments;
            tapered = Tapered;
            
            vertices = new VertexPositionColor[Segments * 2];
            indices = new int[(Segments + 1) * 6];

            points = new TrailPoint();
            points.position = Vector3.Transform(Position, Parent.World);
            // Starting the head at a full interval makes the first Update prepend a second point
            // at once, so the ribbon has a segment to draw.
            points.time = interval;

            effect = new BasicEffect(Application.Graphics.GraphicsDevice);
            effect.World = Matrix.Identity;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;

            depthstate = new DepthStencilState();
            // With depth testing off, the ribbon draws regardless of what lies in front of it.
            depthstate.DepthBufferEnable = false;
        }

        public void Update(GameTime time)
        {
            if (points.time >= interval)
            {
                TrailPoint newEnd = new TrailPoint();

                // The new head inherits the overshoot, so with an interval of 0.1 and a head aged
                // 0.13, the new head starts at 0.03 and the spacing does not drift.
                newEnd.time = points.time - interval;
                newEnd.next = points;
                points.prev = newEnd;

                points = newEnd;

                segments++;
            }

            // Only the head moves to the emitter's current world position; older points stay where
            // they were placed, which is what leaves the trail behind.
            points.position = Vector3.Transform(localPosition, parent.World);
        }

        public void Draw(GameTime time)
        {
            // Before any segment exists nothing is drawn, but the points still age so their times
            // stay consistent for later frames.
            if (segments <= 0)
            {
                for (TrailPoint p = points; p != null; p = p.next)
                {
                    // A lone point has no neighbour to form a segment with, so the walk stops.
                    if (p.prev == null && p.next == null)
                        break;

                    p.time += (float)time.ElapsedGameTime.TotalSeconds;
                }

                return;
            }

            // Transforming the origin by ViewToWorld yields the camera's world position.
            Vector3 cameraPosition = Vector3.Transform(Vector3.Zero, Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState.ViewToWorld);

            int vert, prim;
            vert = prim = 0;

            for (TrailPoint p = points; p != null; p = p.next)
            {
                if (p.prev == null && p.next == null)
                    break;

                p.time += (float)time.ElapsedGameTime.TotalSeconds;

                if (p.time >= lifetime)
                {
                    // Trimming removes the list's last point, not p, and decrements segments; the
                    // rest of the walk is skipped for this frame.
                    TrimTrail(p);
                    break;
                }

                Vector3 direction;
                // Endpoints use a one-sided difference and interior points use both neighbours, so
                // the ribbon follows the local direction of the path.
                if (p.prev == null)
                    direction = p.next.position - p.position;
                else if (p.next == null)
                    direction = p.position - p.prev.position;
                else
                    direction = p.next.position - p.prev.position;

                Vector3 toCamera = cameraPosition - p.position;

                // Crossing the path direction with the direction to the camera gives a sideways
                // vector, so the ribbon is widened across the view rather than toward the camera.
                Vector3 normal = Vector3.Cross(direction, toCamera);
                normal.Normalize();

                if (tapered)
                    normal *= MathHelper.Lerp(width, 0f, p.time / lifetime);
                else
                    normal *= width;

                // Colour fades toward black with age; under the additive blend set below, black
                // adds nothing, so old points vanish.
                vertices[vert] = new VertexPositionColor(p.position + normal, Color.Lerp(srcColor, Color.Black, p.time / lifetime));
                vertices[vert+1] = new VertexPositionColor(p.position - normal, Color.Lerp(srcColor, Color.Black, p.time / lifetime));

                if (p.prev != null)
                {
                    // x indexes the previous point's vertex pair; for the second point vert is 2,
                    // giving triangles 0,1,2 and 2,1,3 across the gap.
                    int x = vert - 2;
                    indices[prim*6] = x;
                    indices[prim*6+1] = x+1;
                    indices[prim*6+2] = x+2;
                    indices[prim*6+3] = x+2;
                    indices[prim*6+4] = x+1;
                    indices[prim*6+5] = x+3;
                    prim++;
                }

                vert += 2;
            }

            Application.Graphics.GraphicsDevice.BlendState = BlendState.Additive;
            Application.Graphics.GraphicsDevice.DepthStencilState = depthstate;

            effect.View = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState.View;
            effect.Projection = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState.Projection;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Two triangles per segment, with the segment count capped at maxSegments.
                Application.Graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, Math.Min(segments, maxSegments) * 2);
            }
        }

        /// <summary>
        /// Recurses to the end of the list and detaches the final point from its predecessor.
        /// </summary>
        private void TrimTrail(TrailPoint p)
        {
            if (p.next == null)
            {
                p.prev.next = null;
                p.prev = null;

                segments -= 1;
            }
            else
                TrimTrail(p.next);
        }

        /// <summary>
        /// Static, so it is shared by all trails; every constructor replaces it with an identical
        /// new state.
        /// </summary>
        private static DepthStencilState depthstate;

        private SceneObject parent;

        private Vector3 localPosition;

        private float width;
        private Color srcColor;
        private float lifetime;

        private float interval;

        /// <summary>
        /// Number of segments, kept at one less than the number of points in the list.
        /// </summary>
        private int segments;
        private int maxSegments;

        private bool tapered;

        private BasicEffect effect;

        private VertexPositionColor[] vertices;
        private int[] indices;

        /// <summary>
        /// Head of the list, which is the newest point.
        /// </summary>
        private TrailPoint points;
    }

    /// <summary>
    /// Node of the trail list; time is the point's age in seconds, and only Draw advances it.
    /// </summary>
    public class TrailPoint
    {
        public TrailPoint prev;
        public TrailPoint next;

        public Vector3 position;
        public float time;
    }
}
