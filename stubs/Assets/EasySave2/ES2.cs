// Stand-in for Easy Save 2 (ES2, ES2Writer, ES2Reader): files under Application.persistentDataPath, each a map of tag -> value bytes (own binary format); the reader decodes a value as the type the caller asks for.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ES2
{
	// a whole-file path (no tags in the path) keeps its value under the empty tag
	const string file_tag = "";

	public static bool Exists(string path) {
		return File.Exists(FullPath(path));
	}

	public static void Save<T>(T data, string path) {
		Dictionary<string, byte[]> map = ReadFile(path);
		map[file_tag] = Encode(w => WriteValue(w, typeof(T), data));
		WriteFile(path, map);
	}

	public static T Load<T>(string path) {
		return (T)ReadValue(Decode(ReadFile(path)[file_tag]), typeof(T));
	}

	public static void Load(string path, Transform t) {
		ReadTransform(Decode(ReadFile(path)[file_tag]), t);
	}

	public static byte[] LoadRaw(string path) {
		return File.ReadAllBytes(FullPath(path));
	}

	public static void SaveRaw(byte[] bytes, string path) {
		File.WriteAllBytes(FullPath(path), bytes);
	}

	/// <summary>
	/// Paths are combined as given; Easy Save 2's ?tag= syntax in a path is not parsed here.
	/// </summary>
	static string FullPath(string path) {
		return Path.Combine(Application.persistentDataPath, path);
	}

	internal static Dictionary<string, byte[]> ReadFile(string path) {
		Dictionary<string, byte[]> map = new Dictionary<string, byte[]>();
		if(!Exists(path)) return map;
		using(BinaryReader r = new BinaryReader(File.OpenRead(FullPath(path)))) {
			int count = r.ReadInt32();
			for(int i = 0; i < count; i++) {
				string tag = r.ReadString();
				map[tag] = r.ReadBytes(r.ReadInt32());
			}
		}
		return map;
	}

	internal static void WriteFile(string path, Dictionary<string, byte[]> map) {
		using(BinaryWriter w = new BinaryWriter(File.Create(FullPath(path)))) {
			w.Write(map.Count);
			foreach(KeyValuePair<string, byte[]> kv in map) {
				w.Write(kv.Key);
				w.Write(kv.Value.Length);
				w.Write(kv.Value);
			}
		}
	}

	internal static byte[] Encode(Action<BinaryWriter> write) {
		MemoryStream ms = new MemoryStream();
		using(BinaryWriter w = new BinaryWriter(ms)) {
			write(w);
		}
		return ms.ToArray();
	}

	internal static BinaryReader Decode(byte[] bytes) {
		return new BinaryReader(new MemoryStream(bytes));
	}

	internal static void WriteValue(BinaryWriter w, Type t, object v) {
		if(t == typeof(string)) w.Write((string)v);
		else if(t == typeof(int)) w.Write((int)v);
		else if(t == typeof(float)) w.Write((float)v);
		else if(t == typeof(bool)) w.Write((bool)v);
		else if(t == typeof(ushort)) w.Write((ushort)v);
		else if(t.IsEnum) w.Write(Convert.ToInt32(v));
		else if(t == typeof(Vector2)) {
			Vector2 a = (Vector2)v;
			w.Write(a.x); w.Write(a.y);
		} else if(t == typeof(Vector3)) {
			WriteVector3(w, (Vector3)v);
		} else if(t == typeof(Color)) {
			Color c = (Color)v;
			w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a);
		} else if(t == typeof(Transform)) {
			Transform tr = (Transform)v;
			WriteVector3(w, tr.position);
			Quaternion q = tr.rotation;
			w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
			WriteVector3(w, tr.localScale);
		} else throw new NotSupportedException("ES2 cannot write " + t);
	}

	/// <summary>
	/// Handles far fewer types than Easy Save 2, which also reads lists, dictionaries, meshes and
	/// textures; any other type throws NotSupportedException here.
	/// </summary>
	internal static object ReadValue(BinaryReader r, Type t) {
		if(t == typeof(string)) return r.ReadString();
		if(t == typeof(int)) return r.ReadInt32();
		if(t == typeof(float)) return r.ReadSingle();
		if(t == typeof(bool)) return r.ReadBoolean();
		if(t == typeof(ushort)) return r.ReadUInt16();
		if(t.IsEnum) return Enum.ToObject(t, r.ReadInt32());
		if(t == typeof(Vector2)) return new Vector2(r.ReadSingle(), r.ReadSingle());
		if(t == typeof(Vector3)) return ReadVector3(r);
		if(t == typeof(Color)) return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		throw new NotSupportedException("ES2 cannot read " + t);
	}

	internal static void ReadTransform(BinaryReader r, Transform t) {
		t.position = ReadVector3(r);
		t.rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		t.localScale = ReadVector3(r);
	}

	static void WriteVector3(BinaryWriter w, Vector3 v) {
		w.Write(v.x); w.Write(v.y); w.Write(v.z);
	}

	static Vector3 ReadVector3(BinaryReader r) {
		return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
	}
}

public class ES2Writer : IDisposable
{
	string path;
	Dictionary<string, byte[]> map;

	// writing to an existing file keeps its other tags, as Easy Save does
	public static ES2Writer Create(string path) {
		return new ES2Writer { path = path, map = ES2.ReadFile(path) };
	}

	public void Write<T>(T value, string tag) {
		map[tag] = ES2.Encode(w => ES2.WriteValue(w, typeof(T), value));
	}

	public void Write<T>(T[] values, string tag) {
		map[tag] = ES2.Encode(w => {
			w.Write(values.Length);
			foreach(T v in values) ES2.WriteValue(w, typeof(T), v);
		});
	}

	public void Write<T>(T[,] values, string tag) {
		map[tag] = ES2.Encode(w => {
			w.Write(values.GetLength(0));
			w.Write(values.GetLength(1));
			foreach(T v in values) ES2.WriteValue(w, typeof(T), v);
		});
	}

	public void Save() {
		ES2.WriteFile(path, map);
	}

	public void Dispose() {
	}
}

public class ES2Reader : IDisposable
{
	Dictionary<string, byte[]> map;

	public static ES2Reader Create(string path) {
		return new ES2Reader { map = ES2.ReadFile(path) };
	}

	public bool TagExists(string tag) {
		return map.ContainsKey(tag);
	}

	public T Read<T>(string tag) {
		return (T)ES2.ReadValue(ES2.Decode(map[tag]), typeof(T));
	}

	/// <summary>
	/// Only Transforms are filled here; for any other component, obj as Transform is null, whereas
	/// Easy Save 2 also self-assigns other supported component types.
	/// </summary>
	public void Read<T>(string tag, T obj) where T : Component {
		ES2.ReadTransform(ES2.Decode(map[tag]), obj as Transform);
	}

	public T[] ReadArray<T>(string tag) {
		BinaryReader r = ES2.Decode(map[tag]);
		T[] values = new T[r.ReadInt32()];
		for(int i = 0; i < values.Length; i++) values[i] = (T)ES2.ReadValue(r, typeof(T));
		return values;
	}

	public T[,] Read2DArray<T>(string tag) {
		BinaryReader r = ES2.Decode(map[tag]);
		T[,] values = new T[r.ReadInt32(), r.ReadInt32()];
		for(int i = 0; i < values.GetLength(0); i++) {
			for(int j = 0; j < values.GetLength(1); j++) values[i, j] = (T)ES2.ReadValue(r, typeof(T));
		}
		return values;
	}

	public void Dispose() {
	}
}
