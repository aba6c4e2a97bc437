using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>Reads what the host printed and the save files the game wrote.</summary>
static class Read
{
	/// <summary>The screens printed by each `show`, in order, each as its trimmed lines.</summary>
	public static List<string[]> Shows(string output)
	{
		return output.Split("[scene ").Skip(1).Select(Lines).ToList();
	}

	public static string[] Lines(string text)
	{
		return text.Split('\n').Select(l => l.Trim()).ToArray();
	}

	/// <summary>The one line of a screen that starts with the object's name.</summary>
	public static string Line(string[] show, string name)
	{
		return show.Single(l => l == name || l.StartsWith(name + " "));
	}

	public static bool Has(string[] show, string name)
	{
		return show.Any(l => l == name || l.StartsWith(name + " "));
	}

#pragma warning disable SYSLIB0011
	/// <summary>The object serialized in a save file of the data folder.</summary>
	public static object Save(HostProcess game, string file)
	{
		using (FileStream stream = File.OpenRead(Path.Combine(game.Data, file)))
			return new BinaryFormatter().Deserialize(stream);
	}

	public static void Write(HostProcess game, string file, object data)
	{
		using (FileStream stream = File.Create(Path.Combine(game.Data, file)))
			new BinaryFormatter().Serialize(stream, data);
	}
#pragma warning restore SYSLIB0011

	/// <summary>A field of the object serialized in a save file.</summary>
	public static object Saved(HostProcess game, string file, string field)
	{
		object data = Save(game, file);
		return data.GetType().GetField(field).GetValue(data);
	}
}
