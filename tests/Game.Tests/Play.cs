using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the game from ManagerScript.Start in a fresh Player with its own data folder.
    public sealed class Play
    {
        // Command snippets: the title after the intro, a new player's first stage (hero DT) up to its Ready screen, Go,
        // the up and down buttons, the Complete screen's Back; the select-stage screen's inside.
        public const string Title = "wait 5\ntap\nwait 3\n";
        public const string Launch = Title + "click /Game/SelectHero/Inside/Ddotty\nclick /Game/SelectHero/Inside/Ddotty\nclick /Game/YesNo/Inside/Yes\nwait 6\n";
        public const string Go = "click /Game/ReadyHeartChecker/Inside/Start/Go\n";
        public const string Up = "press /Interface/UpBtn\nrelease /Interface/UpBtn\n";
        public const string Down = "press /Interface/DownBtn\nrelease /Interface/DownBtn\n";
        // The Complete screen's Back, its animator taken to Off and, for the next stage, back to Idle.
        public const string Back = "click /Game/Complete/Back\nwait 1\nanim /Game/Complete Off\nwait 3\nanim /Game/Complete Idle\n";
        public const string In = "/Game/SelectStage/Inside/";

        readonly StringWriter _out = new StringWriter();
        public readonly Player Player;

        // The game's static fields as a fresh launch has them, put back before each Play: a launch is a new process.
        static readonly (FieldInfo, object)[] Launched = Snapshot();

        static (FieldInfo, object)[] Snapshot()
        {
            var fields = new List<(FieldInfo, object)>();
            foreach (System.Type t in typeof(ManagerScript).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) fields.Add((f, f.GetValue(null)));
            }
            return fields.ToArray();
        }

        public Play()
        {
            foreach (var (field, value) in Launched) field.SetValue(null, value);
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
