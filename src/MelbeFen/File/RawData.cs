/*
 * Reads and writes a JSON tree of named nodes. load parses the top-level array and builds each
 * node and its children recursively with fromJson. save turns each top-level node back into
 * compact JSON, one per line. Node values are kept as JSON tokens and converted only when getValue
 * asks for a type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelbeFen.File
{
	/// <summary>
	/// 構造化テキストデータ（JSON）。ファイルはノードの配列で、
	/// ノードは {"Name": 名前, "Value": 値, "Child": [ノード]}（Value, Child は省略可）。
	/// 値は文字列、整数、実数、真偽値、[x, y]（Vector2）。同名ノード可、順序を保つ
	/// </summary>
	public class RawData
	{
		public class Node
		{
			private JToken mValue;
			private List<Node> mChild = new List<Node>();

			public string Name { get; set; }

			public Node(string name)
			{
				Name = name;
			}

			// 値が無ければ default(T)
			public T getValue<T>()
			{
				// A node with no value gives the type's default, for example false for bool and
				// (0, 0) for Vector2.
				if (mValue == null) { return default(T); }
				if (typeof(T) == typeof(Vector2))
				{
					// A Vector2 is stored as a two-element array, so [3, 4.5] reads as (3, 4.5).
					return (T)(object)new Vector2((float)mValue[0], (float)mValue[1]);
				}
				return mValue.ToObject<T>();
			}

			public void setValue(object value)
			{
				if (value is Vector2)
				{
					var v = (Vector2)value;
					// Written as [x, y], the same shape getValue reads back.
					mValue = new JArray(v.x, v.y);
				}
				else
				{
					mValue = new JValue(value);
				}
			}

			public void addChild(string name, object value)
			{
				var node = new Node(name);
				node.setValue(value);
				mChild.Add(node);
			}
			public void addChild(Node node) { mChild.Add(node); }

			public List<Node> getChild() { return mChild; }
			public int getChildNum() { return mChild.Count; }

			internal JObject toJson()
			{
				var obj = new JObject(new JProperty("Name", Name));
				// Value and Child are left out when they are empty, matching the optional fields
				// that fromJson accepts.
				if (mValue != null) { obj.Add("Value", mValue); }
				if (mChild.Count > 0)
				{
					var child = new JArray();
					foreach (var c in mChild) { child.Add(c.toJson()); }
					obj.Add("Child", child);
				}
				return obj;
			}

			internal static Node fromJson(JToken obj)
			{
				var node = new Node((string)obj["Name"]);
				// A missing "Value" stays null, so getValue later returns the default.
				node.mValue = obj["Value"];
				JToken child = obj["Child"];
				if (child != null)
				{
					foreach (var c in child) { node.mChild.Add(fromJson(c)); }
				}
				return node;
			}
		}

		private List<Node> mNode = new List<Node>();

		public string Path { get; set; }

		public List<Node> getNode() { return mNode; }
		public void addNode(Node node) { mNode.Add(node); }

		// ファイルが無ければログを出してノード無しのまま
		public void load(string path)
		{
			Path = path;
			// The list is cleared before the existence check, so a missing file leaves no stale
			// nodes behind.
			mNode.Clear();
			if (!System.IO.File.Exists(path))
			{
				Debug.Logger.AddLog("RawData", "File not found. " + path);
				return;
			}

			// Stops Json.NET from turning date-like strings into DateTime values, so they come
			// back as plain strings.
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			var root = JsonConvert.DeserializeObject<JArray>(System.IO.File.ReadAllText(path), settings);
			foreach (var obj in root) { mNode.Add(Node.fromJson(obj)); }
		}

		// 最上位のノードを 1 行ずつ書く
		public void save(string path)
		{
			Path = path;
			var lines = new List<string>();
			foreach (var node in mNode) { lines.Add(node.toJson().ToString(Formatting.None)); }
			// Two nodes produce "[\n{…},\n{…}\n]\n"; with no nodes the output is "[\n\n]\n", which
			// is still a valid empty array.
			System.IO.File.WriteAllText(path, "[\n" + string.Join(",\n", lines) + "\n]\n");
		}
	}
}
