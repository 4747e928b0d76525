using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    /// <summary>
    /// Batches points, lines or triangles between Begin and End and draws them with a BasicEffect
    /// in screen pixels, origin top-left and y down.
    /// </summary>
    public class MEDraw : IDisposable
    {
        // Keep the buffer at a size that can be cycled through, but doesnt take a lot of memory
        const int DefaultBufferSize = 500;

        // Array for storing the vertices in the current batch.
        VertexPositionColor[] vertices = new VertexPositionColor[DefaultBufferSize];

        // Counter for the vertices stored in the current batch.
        int positionInBuffer = 0;

        // Need a declaration to tell what vertex type we are using.
        VertexDeclaration vertexDeclaration;
        BasicEffect basicEffect;
        GraphicsDevice device;
        PrimitiveType primitiveType;

        // Keeps track of how many vertices we need for each primitive, so we can flush at the right times, etc.
        int numVertsPerPrimitive;
        bool hasBegun;
        bool isDisposed;

        // Standard constructor
        public MEDraw(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }

            device = graphicsDevice;
            vertexDeclaration = new VertexDeclaration(VertexPositionColor.VertexDeclaration.GetVertexElements());
            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.VertexColorEnabled = true;
            // The projection is fixed to the viewport size at construction; a later resize keeps
            // the old mapping.
            basicEffect.Projection = Matrix.CreateOrthographicOffCenter(0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 0, 0, 1);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                if (vertexDeclaration != null)
                {
                    vertexDeclaration.Dispose();
                }

                if (basicEffect != null)
                {
                    basicEffect.Dispose();
                }
                isDisposed = true;
            }
        }

        public void Begin(PrimitiveType primitiveType)
        {
            if (hasBegun)
            {
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            }

            //These primitive types are not supported by PrimitiveBatch.

            if ((primitiveType == PrimitiveType.LineStrip) ||
                (primitiveType == PrimitiveType.TriangleStrip))
            {
                // Flush splits a batch at multiples of numVertsPerPrimitive, which keeps list
                // primitives whole but would cut a strip apart.
                throw new NotSupportedException
                    ("The specified primitiveType is not supported by PrimitiveBatch.");
            }

            this.primitiveType = primitiveType;
            this.numVertsPerPrimitive = NumVertsPerPrimitive(primitiveType);
            // The effect is applied once here, so changes to basicEffect after Begin take effect
            // only at the next Begin.
            basicEffect.CurrentTechnique.Passes[0].Apply();

            hasBegun = true;
        }

        /* Adds a vertex to the current batch, Current batch cannot exceed array buffer
         *   this method is the method that fills the array which will then be drawn.
         *   
         *   Add color as well
         */
        public void AddVertex(Vector2 vertex, Color color)
        {
            // The buffer is flushed only when a new primitive starts, so no primitive spans two
            // draws. With 500 slots, a draw holds at most 498 vertices for triangles or lines and
            // 499 for points.
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before AddVertex can be called.");
            }

            // Dependant on which way the triangles are wound the first vertex needs to be shifted
            // to keep the primitive culling the right way.
            bool shiftFirstVertex = ((positionInBuffer % numVertsPerPrimitive) == 0);

            // If this vertex would exceed the buffer size
            if (shiftFirstVertex && ((positionInBuffer + numVertsPerPrimitive) >= vertices.Length))
            {
                // Draw the current buffer.
                Flush();
            }

            // enter the vertices in order of the winding direction 
            vertices[positionInBuffer].Position = new Vector3(vertex, 0);
            vertices[positionInBuffer].Color = color;
            positionInBuffer++;
        }


        // This ends the current Begining primitive.
        public void End()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before End can be called.");
            }
            // Flush must run before hasBegun is cleared, since it throws outside Begin and End.
            Flush();
            hasBegun = false;
        }

        // This draws the buffer even if it isn't full.
        private void Flush()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before Flush can be called.");
            }

            // No need to flush if there are no vertices in the buffer.
            if (positionInBuffer == 0) return;

            // Integer division: vertices of an unfinished primitive are not drawn and are dropped
            // with the reset; 7 vertices in a TriangleList draw 2 triangles.
            int primitiveCount = positionInBuffer / numVertsPerPrimitive;
            device.DrawUserPrimitives(primitiveType, vertices, 0, primitiveCount);

            positionInBuffer = 0;
        }

        // Given the specified primitive, this returns the number of verts to draw the primitive.
        // Sort of self-explanitory
        private static int NumVertsPerPrimitive(PrimitiveType primitive)
        {
            int numVertsPerPrimitive;
            switch (primitive)
            {
                case PrimitiveType.PointList:
                    numVertsPerPrimitive = 1;
                    break;

                case PrimitiveType.LineList:
                    numVertsPerPrimitive = 2;
                    break;

                case PrimitiveType.TriangleList:
                    numVertsPerPrimitive = 3;
                    break;

                default:
                    throw new InvalidOperationException("primitive is not valid");
            }

            return numVertsPerPrimitive;
        }

        #region Draw... Methods

        //  Adds a rectangle to fill the given area, to fit the corners, you will need vertical and horizontal 
        //  thickness
        public void DrawRectangle(Rectangle rectangle, Color color)
        {
            if (device != null)
            {
                // Each Draw method runs its own Begin and End, so calling one between Begin and
                // End throws.
                Begin(PrimitiveType.TriangleList);
                // Both triangles share one winding, so the cull mode keeps or drops them together.
                AddVertex(new Vector2(rectangle.Right, rectangle.Top), color);
                AddVertex(new Vector2(rectangle.Left, rectangle.Bottom), color);
                AddVertex(new Vector2(rectangle.Left, rectangle.Top), color);

                AddVertex(new Vector2(rectangle.Left, rectangle.Bottom), color);
                AddVertex(new Vector2(rectangle.Right, rectangle.Top), color);
                AddVertex(new Vector2(rectangle.Right, rectangle.Bottom), color);
                End();
            }
        }

        // Assuming 360 degrees on a full circle / the detail = 4 points will be a square ( 45 / 90 / 180 / 360 )
        public void DrawCircle(Vector2 center, float radius, int detail, Color color)
        {
            if (device != null)
            {
                // The step is 360/detail: detail 4 gives 0, 90, 180 and 270, and each triangle
                // joins two rim points to the center.
                detail = MathHelper.Clamp(detail, 3, 360);
                // A detail above 166 fills more than one buffer; AddVertex then flushes between
                // whole triangles.
                Begin(PrimitiveType.TriangleList);
                for (int i = 0; i < detail; i++)
                {
                    AddVertex(MEMath.CosSinVec(360f / detail * i, false, radius) + center, color);
                    AddVertex(MEMath.CosSinVec(360f / detail * (i + 1), false, radius) + center, color);
                    AddVertex(center, color);
                }
                End();
            }
        }

        #endregion

        public static void DrawString(ref SpriteBatch sBatch, ref SpriteFont font, string str, Vector2 pos, Vector2 scale, float rot, Vector2 align, Color color, float depth, SpriteEffects m)
        {
            Vector2 measure = font.MeasureString(str);
            // The origin is align times the text size, in unscaled text space: (0.5, 0.5) centers
            // the text on pos, and (1, 0) puts its top right there.
            measure.X *= align.X;
            measure.Y *= align.Y;
            // This overload never shrinks text, since each scale axis is at least 1; the other
            // overload takes scale as given.
            scale.X = Math.Max(1, scale.X);
            scale.Y = Math.Max(1, scale.Y);
            sBatch.DrawString(font, str, pos, color, rot, measure, scale, m, depth);
        }

        public static void DrawString(SpriteBatch sBatch, SpriteFont font, string str, Vector2 pos, Vector2 scale, float rot, Vector2 align, Color color, float depth, SpriteEffects m)
        {
            Vector2 measure = font.MeasureString(str);
            measure.X *= align.X;
            measure.Y *= align.Y;
            sBatch.DrawString(font, str, pos, color, rot, measure, scale, m, depth);
        }

        public static void DrawLine(ref SpriteBatch sBatch, ref Texture2D tex, Vector2 pnt1, Vector2 pnt2, Color color, float thick, float depth)
        {
            float hypotenuse = (float)Math.Sqrt(Math.Pow(pnt1.X - pnt2.X, 2) + Math.Pow(pnt1.Y - pnt2.Y, 2));
            float angle = (float)Math.Atan2(pnt2.Y - pnt1.Y, pnt2.X - pnt1.X);

            // The texture is stretched to length by thick and rotated about its top-left corner,
            // placed half a thickness above pnt1: (0,0) to (10,0) with thick 4 and a 1x1 texture
            // covers x 0..10, y -2..2.
            sBatch.Draw(
                tex,
                new Vector2(pnt1.X, pnt1.Y - thick * 0.5f),
                null,
                color,
                angle,
                Vector2.Zero,
                new Vector2(hypotenuse / tex.Width, thick / tex.Height),
                SpriteEffects.None,
                depth
                );
        }

        public static void DrawRect(ref SpriteBatch sBatch, ref Texture2D tex, Rectangle rect, Color color, float depth, bool outline, float thick)
        {
            // The texture is scaled to the rectangle, so a 1x1 texture is drawn at the rectangle's
            // full size.
            if (!outline)
            {
                sBatch.Draw(
                    tex,
                    new Vector2(rect.X, rect.Y),
                    null,
                    color,
                    0,
                    Vector2.Zero,
                    new Vector2((float)rect.Width / tex.Width, (float)rect.Height / tex.Height),
                    SpriteEffects.None,
                    depth
                    );
            }
            else
            {
                // DrawShape closes the loop back to the first corner.
                Vector2[] pnts = new Vector2[4]
                        {
                            new Vector2(rect.Left, rect.Top),
                            new Vector2(rect.Right, rect.Top),
                            new Vector2(rect.Right, rect.Bottom),
                            new Vector2(rect.Left,  rect.Bottom)
                        };
                DrawShape(ref sBatch, ref tex, pnts, color, depth, thick);
            }
        }

        public static void DrawRect(SpriteBatch sBatch, Texture2D tex, Rectangle rect, Color color, float depth, bool outline, float thick)
        {
            if (!outline)
            {
                sBatch.Draw(
                    tex,
                    new Vector2(rect.X, rect.Y),
                    null,
                    color,
                    0,
                    Vector2.Zero,
                    new Vector2((float)rect.Width / tex.Width, (float)rect.Height / tex.Height),
                    SpriteEffects.None,
                    depth
                    );
            }
            else
            {
                Vector2[] pnts = new Vector2[4]
                        {
                            new Vector2(rect.Left, rect.Top),
                            new Vector2(rect.Right, rect.Top),
                            new Vector2(rect.Right, rect.Bottom),
                            new Vector2(rect.Left,  rect.Bottom)
                        };
                DrawShape(ref sBatch, ref tex, pnts, color, depth, thick);
            }
        }

        public static void DrawShape(ref SpriteBatch sBatch, ref Texture2D tex, Vector2[] _pnts, Color color, float depth, float thick)
        {
            // Fewer than two points draw nothing; two points draw the same segment twice, once
            // each way.
            if (_pnts.Length > 1)
            {
                for (int i = 0; i < _pnts.Length; i++)
                {
                    int temp = i + 1;
                    if (i == _pnts.Length - 1)
                        temp = 0;

                    DrawLine(ref sBatch, ref tex, _pnts[i], _pnts[temp], color, thick, depth);
                }
            }
        }
    }
}
