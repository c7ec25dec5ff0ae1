using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the game from ManagerScript.Start in a fresh Player with its own data folder.
    public sealed class Play
    {
        readonly StringWriter _out = new StringWriter();
        public readonly Player Player;

        public Play()
        {
            global::Player.DataDir = Directory.CreateTempSubdirectory("game-test-").FullName;
            Player = new Player(_out);
        }

        // Runs the commands (one a line) and returns what the Player printed for them.
        public string Run(string commands)
        {
            int start = _out.GetStringBuilder().Length;
            Player.Run(commands.Split('\n'));
            string printed = _out.ToString().Substring(start);
            Assert.DoesNotMatch(@"\w*Exception: ", printed);
            return printed;
        }

        public string Scene => global::Player.CurrentScene;
    }
}
