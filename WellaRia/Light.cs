/*
 * Holds a light's position, colour, range, falloff, strength, active flag and cone direction as
 * plain get/set properties, and gives it a point sprite loaded from a texture at construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace WellaRia
{
	public class Light
	{
		EffectParameter positionParameter;
		public EffectParameter instanceParameter;
		Vector4 positionValue;
		public PointSprites pointSprite;
		bool active;
		float rangeValue = 30.0f;
		float falloffValue = 2.0f;
		Color colorValue = Color.White;
		Matrix worldViewProjection = Matrix.Identity;
		float strength = 1.0f;
		Vector3 coneDirection = new Vector3(0, -1, 0);
		float LightSpotInnerCone = 0.349f;
		float LightSpotOuterCone = 0.6981f;
		public Light(Vector4 initialPosition, Texture2D texture)
		{
			pointSprite = new PointSprites(2, Color.White, 1, 120, 1, 120);
			// The sprite's content is loaded immediately, so a texture must be available when the
			// light is created.
			pointSprite.LoadContent(texture);
			Position = initialPosition;
			active = true;
		}
		/// <summary>
		/// Only the two effect parameter references are dropped; the point sprite and all property
		/// values stay as they were.
		/// </summary>
		public void Cleanup()
		{
			positionParameter = null;
			instanceParameter = null;
		}
		public Vector4 Position
		{
			get { return positionValue; }
			set { positionValue = value; }
		}
		public bool Active
		{
			get { return active; }
			set { active = value; }
		}
		public Vector3 Direction
		{
			get { return coneDirection; }
			set { coneDirection = value; }
		}
		public Color Color
		{
			get { return colorValue; }
			set { colorValue = value; }
		}
		public float Range
		{
			get { return rangeValue; }
			set { rangeValue = value; }
		}
		public float Falloff
		{
			get { return falloffValue; }
			set { falloffValue = value; }
		}
		public float Strength
		{
			get
			{
				return strength;
			}
			set
			{
				strength = value;
			}
		}
	}
}
