using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts on a fresh engine with its own empty data folder, as a fresh start of the program.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>What the game logged during the test, and the exceptions among it.</summary>
		protected readonly System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>(), errors = new System.Collections.Generic.List<string>();

		protected EngineTest()
		{
			Debug.Logged += Record;
			Directory.CreateDirectory(DataDir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Restart();
		}

		static System.Collections.Generic.Dictionary<FieldInfo, object> startValues;

		/// <summary>What a new start of the program clears: the engine, the event bus and the game's static state.</summary>
		protected static void Restart()
		{
			Engine.Reset();
			var game = typeof(Globals).Assembly;
			var table = (IDictionary)game.GetType("MessengerInternal").GetField("eventTable", BindingFlags.Static | BindingFlags.Public).GetValue(null);
			table.Clear();
			if (startValues == null)
			{
				startValues = new System.Collections.Generic.Dictionary<FieldInfo, object>();
				foreach (Type t in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
				{
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsLiteral && !f.IsInitOnly) startValues[f] = f.GetValue(null);
				}
			}
			foreach (var start in startValues) start.Key.SetValue(null, start.Value);
			// the stand-ins' static events (Unibill's) keep no subscriber of a former start
			foreach (Type t in typeof(Unibiller).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
		}

		void Record(LogType type, string text)
		{
			lock (log) log.Add(text);
			if (type == LogType.Exception) lock (errors) errors.Add(text);
		}

		public virtual void Dispose()
		{
			Debug.Logged -= Record;
			Engine.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
