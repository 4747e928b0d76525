/*
 * Holds a 2D view transform for SpriteBatch drawing, built so that focalPoint lands on screenPoint
 * after rotation and scale. Most setters store one value and rebuild drawMatrix through
 * CreateMatrix, which derives translation from the other fields. Setting DrawMatrix goes the other
 * way and decomposes the supplied matrix back into scale, rotation and translation. BeginCamera
 * and EndCamera bracket drawing with the current matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class MECamera2D
    {
        private Matrix drawMatrix = new Matrix();
        private float rotation;
        public Matrix DrawMatrix { 
            get {
                return drawMatrix;
            } 
            set 
            {
                drawMatrix = value;

                Vector3 MatrixScale;
                Quaternion MatrixRot;
                Vector3 Translation;

                drawMatrix.Decompose(out MatrixScale, out MatrixRot, out Translation);

                scale = new Vector2(MatrixScale.X, MatrixScale.Y);
                // For a pure Z rotation by a, the quaternion has Z = sin(a/2) and W = cos(a/2), so
                // doubling Atan2 recovers a. For example, a quarter turn gives Z = W ≈ 0.707,
                // Atan2 gives π/4, and doubling gives π/2.
                rotation = 2 * (float)System.Math.Atan2(MatrixRot.Z, MatrixRot.W);
                translation = new Vector2(Translation.X, Translation.Y);
                // Only screenPoint is re-derived here; focalPoint and rotatedFocalPoint keep their
                // previous values.
                screenPoint = Vector2.Transform(focalPoint, drawMatrix);
            } 
        }

        /// <summary>
        /// Used by the BeginCamera overload that takes no modes.
        /// </summary>
        public SpriteBlendMode blendMode = SpriteBlendMode.AlphaBlend;
        public SpriteSortMode sortMode = SpriteSortMode.BackToFront;
        public SaveStateMode saveMode = SaveStateMode.SaveState;

        public Vector2 Translation
        {
            get
            {
                return translation;
            }
            set
            {
               if (translation != value)
               {
                   translation = value;

                   // Replaces only the matrix's translation row, leaving rotation and scale in
                   // place. screenPoint is then recomputed so it still matches where focalPoint is
                   // drawn. CreateMatrix is not called.
                   drawMatrix.Translation = new Vector3(translation, 0);
                   screenPoint = Vector2.Transform(focalPoint, drawMatrix);
               }
            }
        }

        public Vector2 ScreenPoint
        {
            get {
                return screenPoint;
            }
            set {
                screenPoint = value;

                // CreateMatrix recomputes translation so the focal point moves to the new screen
                // position.
                CreateMatrix();
            }
        }

        public float ScreenX
        {
            get {
                return screenPoint.X;
            }
            set {
                screenPoint.X = value;

                CreateMatrix();
            }
        }
        public float ScreenY
        {
            get
            {
                return screenPoint.Y;
            }
            set
            {
                screenPoint.Y = value;

                CreateMatrix();
            }
        }

        public Vector2 FocalPoint
        {
            get
            {
                return focalPoint;
            }
            set
            {
                focalPoint = value;

                CreateMatrix();
            }
        }

        public float FocalX
        {
            get
            {
                return focalPoint.X;
            }
            set
            {
                focalPoint.X = value;

                CreateMatrix();
            }
        }
        public float FocalY
        {
            get
            {
                return focalPoint.Y;
            }
        }

        /// <summary>
        /// The focal point rotated about the origin, refreshed only inside CreateMatrix.
        /// </summary>
        public Vector2 RotatedFocalPoint
        {
            get
            {
                return rotatedFocalPoint;
            }
        }

        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                if (rotation != value)
                {
                    rotation = value;

                    CreateMatrix();
                }
            }
        }

        public Vector2 Scale
        {
            get
            {
                return scale;
            }
            set
            {
                if (scale != value)
                {
                    scale = value;

                    CreateMatrix();
                }
            }
        }
        public float scaleX
        {
            get
            {
                return scale.X;
            }
            set
            {
                if (scale.X != value)
                {
                    scale.X = value;

                    CreateMatrix();
                }
            }
        }
        public float scaleY
        {
            get
            {
                return scale.Y;
            }
            set
            {
                if (scale.Y != value)
                {
                    scale.Y = value;

                    CreateMatrix();
                }
            }
        }

        private Vector2 translation = Vector2.Zero;
        private Vector2 screenPoint = Vector2.Zero;
        private Vector2 focalPoint = Vector2.Zero;
        private Vector2 rotatedFocalPoint = Vector2.Zero;
        private Vector2 scale = Vector2.One;

        /// <summary>
        /// With zero rotation, unit scale and zero points, CreateMatrix yields the identity matrix.
        /// </summary>
        public MECamera2D()
        {
            CreateMatrix();
        }

        public MECamera2D(Vector2 screenPoint, Vector2 focalPoint, float rotation, Vector2 scale)
        {
            this.screenPoint = screenPoint;
            this.focalPoint = focalPoint;
            this.rotation = rotation;
            this.scale = scale;

            CreateMatrix();
        }

        /// <summary>
        /// The matrix applies rotation first, then scale, then translation, because XNA row vectors
        /// multiply left to right. Translation is chosen so that rotated, scaled focalPoint plus
        /// translation equals screenPoint. Example: focal (100,50), screen (400,300), rotation 0
        /// and scale (2,2) give translation (200,200), and (100,50)·2 + (200,200) = (400,300).
        /// </summary>
        private void CreateMatrix()
        {
            // At zero rotation the trig is skipped and focalPoint is copied as is.
            if (rotation != 0)
            {
                rotatedFocalPoint.X = (focalPoint.X * MEMath.Cos(rotation, true)) - (focalPoint.Y * MEMath.Sin(rotation, true));
                rotatedFocalPoint.Y = (focalPoint.X * MEMath.Sin(rotation, true)) + (focalPoint.Y * MEMath.Cos(rotation, true));
            }
            else
            {
                rotatedFocalPoint = focalPoint;
            }

            translation = screenPoint - rotatedFocalPoint * scale;

            drawMatrix = Matrix.CreateRotationZ(rotation) * Matrix.CreateScale(scale.X, scale.Y, 1f) * Matrix.CreateTranslation(new Vector3(translation, 0));
        }

        /// <summary>
        /// Replaces every camera field at once, then rebuilds. The translation passed in is
        /// overwritten by CreateMatrix, which derives it from screenPoint, focalPoint, rotation and
        /// scale.
        /// </summary>
        public void UpdateMatrix(Vector2 translation, float rotation, Vector2 scale, Vector2 screenPoint, Vector2 focalPoint)
        {
            if (this.translation != translation)
            {
                this.translation = translation;
            }

            if (this.scale != scale)
            {
                this.scale = scale;
            }

            // A NaN rotation is ignored, and the previous angle is kept in the matrix.
            if (this.rotation != rotation && !float.IsNaN(rotation))
            {
                this.rotation = rotation;
            }

            if (this.screenPoint != screenPoint)
            {
                this.screenPoint = screenPoint;
            }

            if (this.focalPoint != focalPoint)
            {
                this.focalPoint = focalPoint;
            }

            CreateMatrix();
        }

        /// <summary>
        /// Begins the batch with this camera's matrix and stored modes. EndCamera must close it
        /// before the same batch begins again.
        /// </summary>
        public void BeginCamera(ref SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(blendMode, sortMode, saveMode, drawMatrix);
        }
        public void BeginCamera(ref SpriteBatch spriteBatch, SpriteBlendMode spriteBlendMode, SpriteSortMode spriteSortMode, SaveStateMode saveStateMode)
        {
            spriteBatch.Begin(spriteBlendMode, spriteSortMode, saveStateMode, drawMatrix);
        }

        public void EndCamera(ref SpriteBatch spriteBatch)
        {
            spriteBatch.End();
        }
    }
}
