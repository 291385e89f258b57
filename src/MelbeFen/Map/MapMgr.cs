/*
 * Loads a stage area file into floors and area objects and checks every frame whether dolls enter
 * those areas. changeStage clears the previous floors and areas, builds new ones from the file's
 * nodes, and only then calls prepare on each area, so prepare sees the complete list. Update runs
 * each area's update before its entry check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// マップの管理 (床とエリア)
	/// </summary>
	public class MapMgr : MonoBehaviour
	{
		public static MapMgr instance;

		public FloorMgr FloorMgr { get; private set; } = new FloorMgr();

		private List<MapAreaObjBase> mAreaList = new List<MapAreaObjBase>();

		void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// ステージ変更 (data/Map/ステージ名/エリア名.dat)
		/// </summary>
		public void changeStage(string stage, string area, int point)
		{
			// If the area file is missing, RawData logs it and the stage is left with no floors or
			// areas.
			FloorMgr.clear();
			mAreaList.Clear();

			var data = new File.RawData();
			data.load("data/Map/" + stage + "/" + area + ".dat");
			foreach (File.RawData.Node node in data.getNode())
			{
				if (node.Name == "Floor")
				{
					// Endpoints and the wall flag that are missing from the file stay at (0, 0)
					// and false.
					Vector2 from = Vector2.zero, to = Vector2.zero;
					bool is_wall = false;
					foreach (File.RawData.Node info in node.getChild())
					{
						if (info.Name == "From") from = info.getValue<Vector2>();
						else if (info.Name == "To") to = info.getValue<Vector2>();
						else if (info.Name == "IsWall") is_wall = info.getValue<bool>();
					}
					FloorMgr.addFloor(from, to, is_wall);
				}
				else if (node.Name == "Area")
				{
					// Value はクラス名、子はパラメータ
					Type type = Type.GetType("MelbeFen.Map." + node.getValue<string>());
					// The Value must name a class in MelbeFen.Map that derives from MapAreaObjBase
					// and has a (Vector3, float) constructor; each child node's name and value are
					// then applied through getParam.
					var obj = (MapAreaObjBase)Activator.CreateInstance(type, Vector3.zero, 0.0f);
					foreach (File.RawData.Node info in node.getChild())
					{
						obj.getParam(info.Name, toParam_(info));
					}
					mAreaList.Add(obj);
				}
			}

			foreach (MapAreaObjBase obj in mAreaList)
			{
				obj.prepare();
			}
		}

		void Update()
		{
			// Every DollObject in the scene is searched for again on each frame.
			var dolls = FindObjectsOfType<Doll.DollObject>();
			foreach (MapAreaObjBase obj in mAreaList)
			{
				obj.update();
				obj.checkEnter(dolls);
			}
		}

		// ノードの値をその型のままパラメータにする
		private static Util.Param toParam_(File.RawData.Node node)
		{
			// Json.NET gives long for whole numbers and double for decimals, so 32 becomes an int
			// Param and 1.5 becomes a float Param.
			object value = node.getValue<object>();
			if (value is string) return new Util.Param((string)value);
			if (value is bool) return new Util.Param((bool)value);
			if (value is long) return new Util.Param((int)(long)value);
			if (value is double) return new Util.Param((float)(double)value);
			// Anything else, including an array or a missing value, is read as a Vector2; a
			// missing value gives (0, 0).
			return new Util.Param(node.getValue<Vector2>());
		}
	}
}
