/*
 * Pools a fixed set of model particles between an active list and a dead list. The constructor
 * fills the dead list, AddParticle moves the first dead particle to the end of the active list and
 * launches it, and Update advances each active particle and moves any that report inactive back to
 * the dead list. Draw draws only active particles. Cleanup cleans up every particle in both lists
 * and sets both lists to null, so Update, AddParticle and Draw throw if called afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace WellaRia
{
    public class ModelEmiiter
    {
        List<ModelParticle> activeParticles = new List<ModelParticle>();
        List<ModelParticle> deadParticles = new List<ModelParticle>();

        /// <summary>
        /// Every particle is built here, so the pool size never changes; zero or a negative count
        /// gives an empty pool in which AddParticle does nothing.
        /// </summary>
        public ModelEmiiter(ModelManagement model, int numberOfParticles)
        {
            for (int i = 0; i < numberOfParticles; i++)
            {
                deadParticles.Add(new ModelParticle(model));
            }
        }

        public void Cleanup()
        {
            if (activeParticles != null)
            {
                for (int i = 0; i < activeParticles.Count; i++)
                {
                    if (activeParticles[i] != null)
                    {
                        activeParticles[i].Cleanup();
                    }
                    activeParticles[i] = null;
                }
                activeParticles.Clear();
            }
            activeParticles = null;
            if (deadParticles != null)
            {
                for (int i = 0; i < deadParticles.Count; i++)
                {
                    if (deadParticles[i] != null)
                    {
                        deadParticles[i].Cleanup();
                    }
                    deadParticles[i] = null;
                }
                deadParticles.Clear();
            }
            deadParticles = null;


        }
        public void Update()
        {
            // Walking backwards means RemoveAt(i) only shifts items that have already been
            // visited.
            for (int i = activeParticles.Count - 1; i >= 0; i--)
            {
                activeParticles[i].Update();
                if (activeParticles[i].Active == false)
                {
                    deadParticles.Add(activeParticles[i]);
                    activeParticles.RemoveAt(i);
                }
            }
        }

        public void AddParticle(Vector3 position, float acceleration)
        {
            // When every particle is in use the request is dropped without any signal to the
            // caller.
            if (deadParticles.Count > 0)
            {
                activeParticles.Add(deadParticles[0]);
                deadParticles.RemoveAt(0);

                // The particle just moved is the last item of the active list, so it is launched
                // at that index.
                activeParticles[activeParticles.Count - 1].LauchObject(position, acceleration);
            }
        }

        public void Draw(string Technique)
        {
            for (int i = 0; i < activeParticles.Count; i++)
            {
                activeParticles[i].Draw(Technique);
            }
        }
    }
}
