/*
 * Sets the models evenly around a ring and orbits the camera around its look-at point. Update only
 * advances the orbit angle; Draw turns that angle into the view matrix before drawing each model,
 * so the camera always lags one Update behind.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// The background object that houses all the rotating shapes. The shapes stand on a ring
    /// that the camera circles, and each is drawn through GameRoot.DrawModel.
    /// </summary>
    public class ConvexBG
    {
        GameRoot game;
        Model[] models;
        Vector3[] positions;
        float angle = 0;

        public ConvexBG(GameRoot game, Model[] models)
        {
            this.game = game;
            this.models = models;

            positions = new Vector3[models.Length];
            for (int i = 0; i < models.Length; i++)
            {
                // The angle argument spaces the models evenly: four models sit at 0, 90, 180 and
                // 270.
                Vector2 ring = MEMath.CosSinVec(360f / models.Length * i, false, 35f);
                positions[i] = new Vector3(ring.X, 0, ring.Y);
            }

            game.cameraProjectMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                game.GraphicsDevice.Viewport.AspectRatio, 1f, 1000f);
        }

        public void Update(GameTime gameTime)
        {
            // CreateRotationY takes radians, so one full orbit takes about 25 seconds (2π / 0.25).
            angle += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.25f;
        }

        public void Draw(GameTime gameTime)
        {
            // The offset from the look-at point is tilted, then spun, then added back, so the
            // camera keeps its distance.
            Vector3 eye = Vector3.Transform(game.cameraPosition - game.cameraLookAt,
                Matrix.CreateRotationX(-0.35f) * Matrix.CreateRotationY(angle)) + game.cameraLookAt;
            game.cameraViewMatrix = Matrix.CreateLookAt(eye, game.cameraLookAt, Vector3.Up);

            for (int i = 0; i < models.Length; i++)
                game.DrawModel(i, positions[i]);
        }
    }
}
