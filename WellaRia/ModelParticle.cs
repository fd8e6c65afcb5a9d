using Microsoft.Xna.Framework;

namespace WellaRia
{
    /// <summary>
    /// A model launched from a point that rises ever faster by its acceleration for a fixed number
    /// of updates, then goes inactive so its emitter can launch it again.
    /// </summary>
    public class ModelParticle
    {
        /// <summary>
        /// Updates a launch lasts: one second at 60 updates a second.
        /// </summary>
        const int LifeTime = 60;

        ModelManagement model;
        Vector3 position;
        float acceleration;
        float speed;
        int age;
        bool active;

        public ModelParticle(ModelManagement model)
        {
            this.model = model;
        }

        public bool Active
        {
            get { return active; }
        }

        public void LauchObject(Vector3 position, float acceleration)
        {
            this.position = position;
            this.acceleration = acceleration;
            speed = 0;
            age = 0;
            active = true;
        }

        public void Update()
        {
            speed += acceleration;
            position += Vector3.Up * speed;
            age++;
            if (age >= LifeTime)
            {
                active = false;
            }
        }

        /// <summary>
        /// Draws the model at the particle's position with the camera's view.
        /// </summary>
        public void Draw(string technique)
        {
            Matrix world = Matrix.CreateTranslation(position);
            model.Begin(world, EngineResources.camera.ViewMatrix, technique);
            model.Draw(world, EngineResources.camera.ViewMatrix);
            model.End();
        }

        public void Cleanup()
        {
            model = null;
        }
    }
}
