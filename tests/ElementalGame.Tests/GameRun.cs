using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElementalGame.Tests
{
    /// <summary>
    /// Runs the game to the end of a frame script in a fresh copy of its output folder, keeping
    /// what it printed and the game for the test to read.
    /// </summary>
    public class GameRun
    {
        public readonly string Folder;
        public string Output;
        public ElementalGame Game;

        public GameRun()
        {
            // Each run starts as a new process would: every static field back at its initializer.
            // Reflection runs a type initializer only once, so it is called from emitted code.
            ResetStatics(typeof(ElementalGame).Assembly);
            ResetStatics(typeof(Microsoft.Xna.Framework.Game).Assembly);
            Folder = Path.Combine(Path.GetTempPath(), "ElementalGame.Tests", Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(AppContext.BaseDirectory, file);
                if (relative.StartsWith("_") || relative == "GamePicture.png")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, relative)));
                    File.Copy(file, Path.Combine(Folder, relative));
                }
            }
        }

        private static void ResetStatics(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.TypeInitializer == null || type.ContainsGenericParameters) continue;
                DynamicMethod reset = new DynamicMethod("Reset", null, null, type.Module, true);
                ILGenerator il = reset.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                reset.Invoke(null, null);
            }
        }

        public string SettingsFile { get { return Path.Combine(Folder, "_xml", "GameSettings.xml"); } }

        public GameRun Run(params string[] frames)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            string oldDirectory = Directory.GetCurrentDirectory();
            StringWriter output = new StringWriter();
            try
            {
                Directory.SetCurrentDirectory(Folder);
                Console.SetIn(new StringReader(string.Join("\n", frames) + "\n"));
                Console.SetOut(output);
                using (Game = new ElementalGame())
                {
                    Game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Directory.SetCurrentDirectory(oldDirectory);
                Output = output.ToString();
            }
            return this;
        }

        public GameFlow Flow
        {
            get { return (GameFlow)typeof(ElementalGame).GetField("gameFlow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }
    }
}
