using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the player does: a fresh host, the scenes of player/Scenes.cs, one
/// data folder for the test process (emptied unless a save is kept), and the game's static state
/// of an earlier test dropped; tutorials stay off unless a test asks for them.
/// </summary>
public static class Game
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "senia-tests-" + Environment.ProcessId);

    public static void Start(string scene = "Bootup", bool keepSave = false, bool tutorials = false)
    {
        if (!keepSave && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Host.Start(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"), DataPath);
        ResetStatics();
        SeniaDefineScriptableObject.instance.IgnoreTutorial = !tutorials;
        Scenes.Define();
        Host.LoadScene(scene);
        Host.Step();
    }

    /// <summary>Runs frames until the condition holds, for at most the given simulated seconds.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Host.Step();
        }
        return condition();
    }

    /// <summary>The last (topmost) active component of that type.</summary>
    public static T Top<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault();
    }

    /// <summary>A field of the running BattleScene, as the battle holds it.</summary>
    public static T BattleField<T>(string field)
    {
        var scene = UnityEngine.Object.FindObjectOfType<BattleScene>();
        return (T)typeof(BattleScene).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(scene);
    }

    static void ResetStatics()
    {
        foreach (var name in new[] { "SeniaPlayerData", "LocalizationManager" })
        {
            var type = Type.GetType(name + ", Senia");
            if (type == null) continue;
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
    }
}
