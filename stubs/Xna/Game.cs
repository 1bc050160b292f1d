// A stand-in for the XNA Framework: the game loop, its clock and its window. Run reads one line
// of input a frame from Console.In (see Input.cs) and runs at a fixed 1/60 s step.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// This stub always gives null, and it has nothing to add services with. XNA's container
        /// returns the services added to it, such as the graphics device service that
        /// GraphicsDeviceManager registers.
        /// </summary>
        public object GetService(Type serviceType) { return null; }
    }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }
        public TimeSpan TotalRealTime { get; internal set; }
    }

    public class GameWindow
    {
        internal GraphicsDeviceManager graphics;

        /// <summary>
        /// The client area follows the applied back buffer, as a windowed XNA game's does.
        /// </summary>
        public Rectangle ClientBounds
        {
            get { return new Rectangle(0, 0, graphics.GraphicsDevice.backBufferWidth, graphics.GraphicsDevice.backBufferHeight); }
        }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan frameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private bool exiting;
        internal GraphicsDeviceManager graphicsDeviceManager;

        public GameServiceContainer Services { get; } = new GameServiceContainer();
        public GameWindow Window { get; } = new GameWindow();

        protected virtual void Initialize() { LoadGraphicsContent(true); }
        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
        protected virtual void OnActivated(object sender, EventArgs args) { }
        protected virtual void OnDeactivated(object sender, EventArgs args) { }

        public void Run()
        {
            graphicsDeviceManager.CreateDevice();
            Window.graphics = graphicsDeviceManager;
            Initialize();
            OnActivated(this, EventArgs.Empty);
            Stopwatch clock = Stopwatch.StartNew();
            GameTime gameTime = new GameTime();
            gameTime.ElapsedGameTime = frameTime;
            while (!exiting && InputScript.NextFrame())
            {
                TimeSpan frameStart = clock.Elapsed;
                gameTime.TotalRealTime = frameStart;
                Update(gameTime);
                if (exiting) break;
                Draw(gameTime);
                TimeSpan rest = frameTime - (clock.Elapsed - frameStart);
                if (rest > TimeSpan.Zero) Thread.Sleep(rest);
            }
            UnloadGraphicsContent(true);
        }

        public void Exit() { exiting = true; }

        /// <summary>
        /// This stub disposes nothing. XNA's Game.Dispose releases its components and graphics
        /// device.
        /// </summary>
        public void Dispose() { }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;

        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
        }

        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice();
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            GraphicsDevice.ResetBackBuffer(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }
}
