// Test helper: boots the game the way the start does (example/Player), in a new save folder with its own backend
// store and a fixed random seed, and reads back what the player sees and what is saved.
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string Root = Path.Combine(Path.GetTempPath(), "clicker-tests", Guid.NewGuid().ToString("N"));
	protected string Save => Path.Combine(Root, "save");

	protected GameTest()
	{
		Directory.CreateDirectory(Root);
		Environment.SetEnvironmentVariable("NCMB_STORE", Path.Combine(Root, "ncmb.json"));
		Boot(Save);
	}

	/// <summary>Starts the game on a save folder (again), as the player's start does.</summary>
	protected void Boot(string save)
	{
		UnityEngine.Random.InitState(1);
		var log = new StringWriter();
		TextWriter stderr = Console.Error;
		Console.SetError(log);
		try { Player.Boot(save); }
		finally { Console.SetError(stderr); }
		Assert.DoesNotContain("Exception", log.ToString());
	}

	/// <summary>One command of the start (wait, call, set, touch, show, quit); fails on any error it prints.</summary>
	protected string Run(string command)
	{
		string output = Player.Execute(command);
		Assert.DoesNotContain("error", output, StringComparison.OrdinalIgnoreCase);
		Assert.DoesNotContain("Exception", output);
		return output;
	}

	/// <summary>The text shown at a path that ends with the given name, as the start's show prints it.</summary>
	protected string Shown(string name, string target = "")
	{
		string line = Run(("show " + target).Trim()).Split('\n').Select(l => l.TrimEnd('\r'))
			.FirstOrDefault(l => l.Contains("/" + name + ": "));
		Assert.True(line != null, name + " is not shown");
		return line.Substring(line.IndexOf(": ", StringComparison.Ordinal) + 2);
	}

	/// <summary>A touch, with the drag handler, on the screen point that shows this world point.</summary>
	protected string TouchAt(UnityEngine.Vector3 world) =>
		Run(FormattableString.Invariant($"touch {(world.x / 5.625f + 0.5f) * 1080} {(world.y / 10 + 0.5f) * 1920} PlayManager.OnDrag"));

	protected static T Get<T>() where T : UnityEngine.MonoBehaviour => SingletonMonoBehaviour<T>.Instance;

	/// <summary>The scene objects active in the hierarchy that match.</summary>
	protected static UnityEngine.GameObject[] Active(Func<UnityEngine.GameObject, bool> which) =>
		UnityEngine.Engine.SceneObjects.Where(g => g.activeInHierarchy && which(g)).ToArray();

	public void Dispose()
	{
		UnityEngine.Engine.Reset();
		try { Directory.Delete(Root, true); } catch (IOException) { }
	}
}
