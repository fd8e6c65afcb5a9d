// Plays the game's part for a moment: fills EngineResources, flies the camera in while a level
// timer runs, then frames four players for one frame.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WellaRia;

ExampleGame game = new ExampleGame();
GraphicsDevice device = new GraphicsDevice(800, 600);
game.Services.AddService(typeof(IGraphicsDeviceService), device);

EngineResources.game = game;
EngineResources.graphicsDevice = device;
EngineResources.content = new ContentManager(game.Services, "Content");
EngineResources.SpriteBatch = new SpriteBatch(device);
EngineResources.camera = new Camera();
EngineResources.camera.setUp(device);

Timer.CreateNewTimer("level");
Timer.StartTimer("level");
while (!EngineResources.camera.StartCameraFinish)
{
    game.Tick();
}
Console.WriteLine("fly-in ends at " + EngineResources.camera.Position);

game.Players = new[] { new Vector3(-200, 0, -100), new Vector3(150, 0, -50), new Vector3(-50, 0, 200), new Vector3(100, 0, 120) };
EngineGlobals.camBackAmount = 1;
game.Tick();
Console.WriteLine("following the players from " + EngineResources.camera.Position);

Time time = Timer.GetTime("level");
Console.WriteLine("level time " + time.minutes + ":" + time.seconds.ToString("00") + "." + time.milliseconds.ToString("000"));

class ExampleGame : Game
{
    public Vector3[] Players;

    protected override void Update(GameTime gameTime)
    {
        EngineResources.gameTime = gameTime;
        if (Players == null)
            EngineResources.camera.startCameraUpdate();
        else
            EngineResources.camera.Update(Players, Vector3.Zero);
        Timer.Update("level");
        base.Update(gameTime);
    }
}
