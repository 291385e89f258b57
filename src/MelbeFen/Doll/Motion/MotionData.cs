/*
 * Holds one doll motion: a list of keyframes with a step and a skip each, one value set per part
 * for every keyframe, and a list of step-labelled events. Data comes in from a pair of binary
 * files through load, or from a named node tree through loadRawData. It goes out through
 * saveRawData. While editing, addParts and addKeyFrame grow the tables, and the get/set pairs read
 * or write a single cell. Most methods index mPartsData[part][key] with the same keyframe numbers
 * as mBaseData, so each parts list is meant to hold one PartData per keyframe. When a template
 * motion is given, part values are saved and loaded as differences from the template's values, so
 * the same template has to be passed on both sides.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using System.Diagnostics;

namespace MelbeFen.Doll.Motion
{
    public class MotionData
    {
        /// <summary>
        /// Events stay in the order they were added; steps are not sorted and duplicates are kept.
        /// </summary>
        public List<EventData> EventList { get; private set; } = new List<EventData>();

        /// <summary>
        /// Set from the load argument or from the node tree's path; MotionWindow makes the name
        /// read-only when this path contains "..".
        /// </summary>
        public string Path { get; set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// One BaseData per keyframe; its Count is the keyframe count that getKeyLength returns and
        /// that saveRawData writes as KeyFrameNum.
        /// </summary>
        private List<BaseData> mBaseData = new List<BaseData>();

        // 部位の角度やオフセット
        // ある部位のあるキーの値を求める
        // mPartsData[部位][キー].Angle;
        private List<List<PartData>> mPartsData = new List<List<PartData>>();

        /// <summary>
        /// Record kinds of the .motbase file; a cEnd (0xFF) byte stops reading.
        /// </summary>
        private enum BaseKind: int
        {
            cStep,
            cSkip,
            cEnd = 0xFF,
        }
        /// <summary>
        /// Record kinds of the .motpart file; several have no PartData field and load only reads
        /// past their value.
        /// </summary>
        private enum PartKind: int
        {
            cPosx,
            cPosy,
            cAngle,
            cOrder,
            cScaleX1,
            cScaleY1,
            cScaleX2,
            cScaleY2,
            cScaleX3,
            cScaleY3,
            cScaleX4,
            cScaleY4,
            cScaleAccuracy,
            cAnimInd,
            cAnimSpd,
            cBlur,
            cIsRagDoll,
            cRagDollAngMin,
            cRagDollAngMax,
            cRagDollDump,
            cRagDollFric,
            cRagDollNormal,
            cRagDollGrav,
            cRagDollAngMinHard,
            cRagDollAngMaxHard,
            cRagDollLen,
            cIsApplyTemplate,
            cEnd = 0xFF,
        }
        
        /// <summary>
		/// イベントの追加
		/// </summary>
		/// <param name="step">ステップ</param>
		/// <param name="content">内容</param>
        public void AddEvent(int step, string content)
        {
            // Appends without checking the step, so a -1 from an event node without Step is stored
            // as is.
            EventList.Add(new EventData()
            {
                Step = step,
                Label = content,
            });
        }
        
        /// <summary>
		/// イベント削除
		/// </summary>
        public void ClearEvent()
        {
            EventList.Clear();
        }

        /// <summary>
        /// Reads name.motbase and name.motpart into the keyframe and part tables. Each file starts
        /// with a two-byte value that is ignored, then a run of records: a kind byte, index bytes,
        /// then a value whose size depends on the kind. Both tables grow on demand, so a record for
        /// keyframe 3 in an empty list first adds four entries.
        /// </summary>
        public void load(string name, MotionData template_data = null)
        {
            Path = name;
            // GetFileNameWithoutExtension keeps only the last path segment, so "motion/walk" gives
            // "walk".
            Name = System.IO.Path.GetFileNameWithoutExtension(name);
            var base_data = new File.BinaryData(name + ".motbase");
            // Two-byte leading value, read only so the first record starts after it.
            base_data.readUnSigned2byte();
            // The file's byte size is only an upper bound on the record count, because every
            // record takes at least one byte; the loop also stops at a cEnd record.
            for (int i = 0, ie = base_data.ByteSize; i < ie; ++i)
            {
                BaseKind base_kind_;

                base_kind_ = (BaseKind)base_data.readUnSigned1byte();
                if (base_kind_ == BaseKind.cEnd)
                {
                    break;
                }

                // The keyframe index is one unsigned byte, so at most 256 keyframes can be
                // addressed. The list is padded with default BaseData up to that index.
                int base_keyframe_ = base_data.readUnSigned1byte();
                while (base_keyframe_ + 1 > mBaseData.Count)
                {
                    mBaseData.Add(new BaseData());
                }

                BaseData base_target_ = mBaseData[base_keyframe_];

                // A step is a two-byte unsigned value and a skip a single byte; other kinds read
                // no value.
                switch (base_kind_)
                {
                    case BaseKind.cStep: base_target_.Step = base_data.readUnSigned2byte(); break;
                    case BaseKind.cSkip: base_target_.Skip = base_data.readUnSigned1byte(); break;
                    default:
                        { }
                        break;
                }
            }

            // Part records carry a part byte and a keyframe byte before the value, and both table
            // levels are padded the same way as the base table.
            var part_data = new File.BinaryData(name + ".motpart");
            part_data.readUnSigned2byte();
            for (int i = 0, ie = part_data.ByteSize; i < ie; ++i)
            {
                PartKind part_kind_;

                part_kind_ = (PartKind)part_data.readUnSigned1byte();
                if (part_kind_ == PartKind.cEnd)
                {
                    break;
                }

                int part_ = part_data.readUnSigned1byte();
                // For example, part 2 with no lists yet adds three lists. Cells made by padding
                // keep PartData's initializers, so scales and Frip are zero until a record sets
                // them.
                while (part_ + 1 > mPartsData.Count)
                {
                    mPartsData.Add(new List<PartData>());
                }

                int part_keyframe_ = part_data.readUnSigned1byte();
                while (part_keyframe_ + 1 > mPartsData[part_].Count)
                {
                    mPartsData[part_].Add(new PartData());
                }

                PartData part_target_ = mPartsData[part_][part_keyframe_];

                switch (part_kind_)
                {
                    // Positions, angle and order are signed 16-bit values stored as whole numbers.
                    case PartKind.cPosx: part_target_.Offset.x = part_data.readSigned2byte(); break;
                    case PartKind.cPosy: part_target_.Offset.y = part_data.readSigned2byte(); break;
                    case PartKind.cAngle: part_target_.Angle = part_data.readSigned2byte(); break;
                    case PartKind.cOrder: part_target_.Order = part_data.readSigned2byte(); break;
                    // Scales are stored in hundredths: a stored 150 becomes 1.5.
                    case PartKind.cScaleX1: part_target_.ScaleLT.x = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleY1: part_target_.ScaleLT.y = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleX2: part_target_.ScaleRT.x = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleY2: part_target_.ScaleRT.y = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleX3: part_target_.ScaleLB.x = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleY3: part_target_.ScaleLB.y = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleX4: part_target_.ScaleRB.x = part_data.readSigned2byte() / 100f; break;
                    case PartKind.cScaleY4: part_target_.ScaleRB.y = part_data.readSigned2byte() / 100f; break;
                    // Kinds without a PartData field are still read, so the next record starts
                    // after their value bytes.
                    case PartKind.cScaleAccuracy: part_data.readSigned1byte(); break;
                    case PartKind.cAnimInd: part_target_.Index = part_data.readSigned1byte(); break;
                    case PartKind.cAnimSpd: part_data.readSigned1byte(); break;
                    case PartKind.cBlur: part_data.readUnSigned1byte(); break;
                    // Any non-zero byte turns the rag doll flag on.
                    case PartKind.cIsRagDoll: part_target_.IsRagDoll = part_data.readUnSigned1byte() != 0; break;
                    case PartKind.cRagDollAngMin: part_data.readSigned2byte(); break;
                    case PartKind.cRagDollAngMax: part_data.readSigned2byte(); break;
                    case PartKind.cRagDollAngMinHard: part_data.readSigned2byte(); break;
                    case PartKind.cRagDollAngMaxHard: part_data.readSigned2byte(); break;
                    case PartKind.cRagDollDump: part_data.readUnSigned1byte(); break;
                    case PartKind.cRagDollFric: part_data.readUnSigned1byte(); break;
                    // The cRagDollNormal value is the one that fills RagDollGravDir.
                    case PartKind.cRagDollNormal: part_target_.RagDollGravDir = part_data.readSigned2byte(); break;
                    case PartKind.cRagDollGrav: part_data.readUnSigned2byte(); break;
                    case PartKind.cRagDollLen: part_data.readUnSigned2byte(); break;
                    case PartKind.cIsApplyTemplate: part_data.readUnSigned1byte(); break;

                    // Unknown kinds read no value bytes.
                    default:
                        { }
                        break;
                }
            }
            
            // ファイルではスケールを適用しないので自動で適用値を設定する
            foreach (var v in mPartsData)
            {
                foreach (var w in v)
                {
                    w.Frip = Vector2.one;
                }
            }
        }

        /// <summary>
        /// Fills the motion from a node tree, handling nodes in file order. Later nodes depend on
        /// earlier ones: PartsNum must come before KeyFrameNum, which creates the cells that
        /// KeyFrameData writes into. saveRawData writes them in that order. Part nodes are matched
        /// to the owner's parts by name, not by position. An exception ends reading at the node
        /// that threw and is only logged, so the motion keeps whatever was read up to then.
        /// </summary>
        public void loadRawData(File.RawData data, DollObject owner, MotionData template_data = null)
        {
            Path = data.Path;

            try
            {
                foreach (var node in data.getNode())
                {
                    string node_name = node.Name;
                    switch (node_name)
                    {
                        case "Version":
                            {
                                // The version is only logged; it does not change how the other
                                // nodes are read.
                                Debug.Logger.AddLog("MotionData", "バージョン: " + node.getValue<string>());
                            }
                            break;
                        case "Name":
                            {
                                Name = node.getValue<string>();
                                Debug.Logger.AddLog("MotionData", "Name: " + Name);
                            }
                            break;
                        case "TemplateData":
                            {
                                // The template itself comes from the caller; this node only adds a
                                // log line when none was passed.
                                if (template_data == null)
                                {
                                    Debug.Logger.AddLog("MotionData", "テンプレート[" + node.getValue<string>() + "]が必要なモーションですがテンプレートが指定されていません");
                                }
                            }
                            break;
                        case "PartsNum":
                            {
                                int PartsNum = node.getValue<int>();
                                
                                int parts = owner.getPartsNum();

                                // Clearing drops every cell already loaded, so KeyFrameNum has to
                                // follow to fill the new lists.
                                mPartsData.Clear();

                                // 一応人形データも足りないパーツがあったら増やす
                                int parts_num = System.Math.Max(PartsNum, parts);
                                // Taking the larger count keeps a slot for every file part and
                                // every doll part: a file with 5 and a doll with 7 give 7 lists,
                                // and a file with 9 gives 9.
                                for(int i = 0; i< parts_num; i++)
                                {
                                    mPartsData.Add(new List<PartData>());
                                }
                            }
                            break;
                        case "KeyFrameNum":
                            {
                                int key_frame_num = node.getValue<int>();
                                
                                // Both tables are emptied before rebuilding, so each parts list
                                // ends with exactly key_frame_num cells, which the KeyFrameData
                                // indexes rely on.
                                mBaseData.Clear();
                                foreach (var v in mPartsData)
                                {
                                    v.Clear();
                                }

                                for (int i = 0; i < key_frame_num; ++i)
                                {
                                    // JSONのデータにはスケールは入っていないので自動的に初期値で入れる
                                    addKeyFrame(false,template_data);
                                }
                            }
                            break;
                        // イベント
                        case "EventList":
                            {
                                // Replaces the current events rather than merging with them.
                                ClearEvent();

                                foreach (var event_node in node.getChild())
                                {
                                    // An event without Step keeps -1 and one without Content gets
                                    // an empty label; both are still added.
                                    int step = -1;
                                    string event_name = "";

                                    foreach (var child_node in event_node.getChild())
                                    {
                                        string event_node_name = child_node.Name;
                                        switch (event_node_name)
                                        {
                                            case "Content":
                                                event_name = child_node.getValue<string>();
                                                break;
                                            case "Step":
                                                step = child_node.getValue<int>();
                                                break;
                                        }
                                    }
                                    AddEvent(step, event_name);
                                }
                            }
                            break;
                        case "KeyFrameData":
                            {
                                // Index must come before Step, Skip and Parts inside a
                                // KeyFrameData node, because those cases write into
                                // mBaseData[index]; saveRawData writes Index first.
                                int index = -1;
                                foreach (var key_node in node.getChild())
                                {
                                    string key_node_name = key_node.Name;
                                    switch (key_node_name)
                                    {
                                        case "Index":
                                            index = key_node.getValue<int>();
                                            break;
                                        case "Step":
                                            mBaseData[index].Step = key_node.getValue<int>();
                                            break;
                                        case "Skip":
                                            mBaseData[index].Skip = key_node.getValue<int>();
                                            break;

                                        case "Parts":

                                            foreach (var parts_node in key_node.getChild())
                                            {
                                                int part_index = -1;

                                                // A part node's own value is the part name, and its
                                                // children hold the values.
                                                string target_name = parts_node.getValue<string>();
                                                if (target_name != null)
                                                {
                                                    // A name the doll lacks gives a negative index, and
                                                    // that part node is skipped.
                                                    part_index = owner.searchPartIndex(target_name);
                                                }

                                                if (part_index >= 0)
                                                {
                                                    loadRawPartData_(part_index, index, parts_node, template_data);
                                                }
                                            }

                                            break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception goes both to the tool's log and to the Unity console.
                Debug.Logger.AddLog("MotionData", e);
                UnityEngine.Debug.Log(e);
            }

        }

        // テンプレートデータやデフォルトのパーツの値をセットする
        private void setPartDefaultValue_(int part_index, int keyframe, MotionData template_data = null, int template_index = 0)
        {
            // Resets one cell to its base. The base is fixed defaults when there is no template or
            // the part lies past the template's part count; otherwise it is a copy of the
            // template's values for that part at template_index. The index wraps by the template's
            // keyframe count: with 4 template keyframes, index 6 reads keyframe 2.
            // loadRawPartData_ adds file differences onto this base and saveRawData subtracts the
            // same base, so the two must stay in step.
            PartData target = mPartsData[part_index][keyframe];

            if (template_data == null || part_index >= template_data.getPartsNum())
            {
                // テンプレートが無い
                target.Index = 0;
                target.Angle = 0;
                target.Order = 0;
                target.RagDollGravDir = -90;

                target.Offset = Vector2.zero;
                target.ScaleLT = Vector2.one;
                target.ScaleRT = Vector2.one;
                target.ScaleLB = Vector2.one;
                target.ScaleRB = Vector2.one;
                target.Frip = Vector2.one;
                target.IsRagDoll = false;
            }
            else
            {
                // テンプレートが有る
                int key_length = template_data.getKeyLength();
                template_index %= key_length;

                target.Index = template_data.getIndex(part_index, template_index);
                target.Angle = template_data.getAngle(part_index, template_index);
                target.Order = template_data.getOrder(part_index, template_index);
                target.RagDollGravDir = template_data.getRagDollGravDir(part_index, template_index);

                target.Offset = template_data.getOffset(part_index, template_index);
                target.ScaleLT = template_data.getScaleLT(part_index, template_index);
                target.ScaleRT = template_data.getScaleRT(part_index, template_index);
                target.ScaleLB = template_data.getScaleLB(part_index, template_index);
                target.ScaleRB = template_data.getScaleRB(part_index, template_index);
                target.Frip = template_data.getFrip(part_index, template_index);
                target.IsRagDoll = template_data.isRagDoll(part_index, template_index);

            }
        }
        
        // パーツデータをノードから読み取る
        private void loadRawPartData_(int part_index , int keyframe , File.RawData.Node node, MotionData template_data = null)
        {

            // テンプレートのデータを適用
            if (template_data != null)
            {
                // The template frame must be known before any difference is added, so
                // TemplateIndex is found in a separate first pass. Without a template, the cell
                // keeps what addKeyFrame set.
                int template_index = 0;

                foreach (var parts_node in node.getChild())
                {
                    if (parts_node.Name == "TemplateIndex")
                    {
                        template_index = parts_node.getValue<int>();
                        break;
                    }
                }


                setPartDefaultValue_(part_index, keyframe, template_data, template_index);

            }

            
            // Index, TemplateIndex and IsRagDoll are assigned as absolute values; the other fields
            // are added to the base. For example, a template angle of 10 and a saved Angle of 20
            // give 30; a saved Frip of (-2, 0) on the default (1, 1) gives (-1, 1).
            PartData target = mPartsData[part_index][keyframe];

            foreach (var parts_node in node.getChild())
            {
                string parts_node_name = parts_node.Name;
                switch (parts_node_name)
                {
                    case "TemplateIndex": target.TemplateIndex = parts_node.getValue<int>(); break;
                    case "Index": target.Index = parts_node.getValue<int>(); break;
                    case "Angle": target.Angle += parts_node.getValue<float>(); break;
                    case "Order": target.Order += parts_node.getValue<int>(); break;
                    case "RagDollGravDir": target.RagDollGravDir += parts_node.getValue<float>(); break;

                    case "Offset": target.Offset += parts_node.getValue<Vector2>(); break;
                    case "Frip": target.Frip += parts_node.getValue<Vector2>(); break;
                    case "ScaleLT": target.ScaleLT += parts_node.getValue<Vector2>(); break;
                    case "ScaleRT": target.ScaleRT += parts_node.getValue<Vector2>(); break;
                    case "ScaleLB": target.ScaleLB += parts_node.getValue<Vector2>(); break;
                    case "ScaleRB": target.ScaleRB += parts_node.getValue<Vector2>(); break;

                    case "IsRagDoll": target.IsRagDoll = parts_node.getValue<bool>(); break;
                }
            }
            
        }
        
        // パーツデータをノードに保存(Vector2)
        private void saveRawPartData_(ref File.RawData.Node node, string name, Vector2 value, Vector2 def_value)
        {
            // Writes only the difference from the base, and nothing when they are equal; that is
            // why loading adds. ScaleLT (1.5, 1) over a base of (1, 1) writes (0.5, 0).
            if (value != def_value)
            {
                node.addChild(name, value - def_value);
            }
        }

        // パーツデータをノードに保存(int)
        private void saveRawPartData_(ref File.RawData.Node node, string name, int value, int def_value)
        {
            // Same rule for integers: Order 3 over a base of 1 writes 2.
            if (value != def_value)
            {
                node.addChild(name, value - def_value);
            }
        }

        // パーツデータをノードに保存(float)
        private void saveRawPartData_(ref File.RawData.Node node, string name, float value, float def_value)
        {
            // The comparison is exact, so any float difference, however small, is written.
            if (value != def_value)
            {
                node.addChild(name, value - def_value);
            }
        }

        // パーツデータをノードに保存(bool)
        private void saveRawPartData_(ref File.RawData.Node node, string name, bool value, bool def_value)
        {
            // A bool cannot be differenced, so the value itself is written when it differs from
            // the base.
            if (value != def_value)
            {
                node.addChild(name, value);
            }
        }
        
        /// <summary>
        /// Writes the motion as a node tree in the order loadRawData needs: Version, Name, optional
        /// TemplateData, PartsNum, KeyFrameNum, optional EventList, then one KeyFrameData per
        /// keyframe. Part values are written as differences from the same base that
        /// loadRawPartData_ rebuilds. Only parts the owner doll has are written, each under the
        /// doll's part name.
        /// </summary>
        public void saveRawData(string path, DollObject owner , MotionData template_data = null)
        {
            File.RawData data = new File.RawData();
            // バージョン
            var node_version = new File.RawData.Node("Version");
            node_version.setValue("1.0.0");
            data.addNode(node_version);
            
            //モーション名
            var node_name = new File.RawData.Node("Name");
            node_name.setValue(Name);
            data.addNode(node_name);

            // テンプレートがある場合
            if (template_data != null)
            {
                var node_template = new File.RawData.Node("TemplateData");
                node_template.setValue(template_data.Name);
                data.addNode(node_template);
            }

            //パーツ数
            var node_parts_num = new File.RawData.Node("PartsNum");
            // This is the table's count, which can exceed the doll's; loadRawData takes the larger
            // of the file and doll counts.
            node_parts_num.setValue(mPartsData.Count);
            data.addNode(node_parts_num);

            //キーフレーム数
            var node_key_num = new File.RawData.Node("KeyFrameNum");
            node_key_num.setValue(mBaseData.Count);
            data.addNode(node_key_num);

            // イベント
            if (EventList.Count > 0)
            {
                var event_list_node = new File.RawData.Node("EventList");
                foreach (var e in EventList)
                {
                    var event_node = new File.RawData.Node("Event");
                    event_node.addChild("Step", e.Step);
                    event_node.addChild("Content", e.Label);

                    event_list_node.addChild(event_node);
                }
                data.addNode(event_list_node);
            }

            // key_i follows mBaseData's order and also indexes each parts list, which relies on
            // every list holding one cell per keyframe.
            int key_i = 0;
            foreach (var key_data in mBaseData)
            {
                var node_key_data = new File.RawData.Node("KeyFrameData");

                node_key_data.addChild("Index", key_i);
                node_key_data.addChild("Step", key_data.Step);
                node_key_data.addChild("Skip", key_data.Skip);


                var node_parts_list = new File.RawData.Node("Parts");

                int parts_i = 0;
                foreach (var parts_data in mPartsData)
                {
                    // Parts past the owner's count have no doll name to save under, so the rest
                    // are left out.
                    if (owner.getPartsNum() <= parts_i)
                    {// モーションを読ませるには足りない
                        break;
                    }

                    PartData keyframe_data = parts_data[key_i];

                    var node_parts = new File.RawData.Node("Part");

                    // The part node's value is the part name, which loadRawData resolves with
                    // searchPartIndex.
                    node_parts.setValue(owner.getPart(parts_i).name);



                    // テンプレート番号
                    int template_num = keyframe_data.TemplateIndex;
                    // Template index 0 is left out, since loadRawPartData_ uses 0 when the node is
                    // missing.
                    if (template_num != 0)
                    {
                        node_parts.addChild("TemplateIndex", template_num);
                    }

                    // Stays null without a template or for a part past the template's part count,
                    // which matches the fixed-default branch of setPartDefaultValue_.
                    PartData template_data_partdata = null;
                    if (template_data != null && parts_i < template_data.getPartsNum())
                    {
                        int key_length = template_data.getKeyLength();
                        // Uses the same wrapping as setPartDefaultValue_, so the saved difference
                        // matches the base the loader will rebuild.
                        template_data_partdata = template_data.mPartsData[parts_i][template_num % key_length];
                    }


                    // パーツではテンプレートデータが０の値を設定しているので、画像の値も0
                    if (keyframe_data.Index != 
                        (template_data_partdata != null ? template_data_partdata.Index : 0)
                        )
                    {
                        // Index is written as an absolute value, just as loadRawPartData_ assigns
                        // it.
                        node_parts.addChild("Index", keyframe_data.Index);
                    }


                    saveRawPartData_(ref node_parts, "Angle", keyframe_data.Angle, template_data_partdata != null ? template_data_partdata.Angle : 0);
                    saveRawPartData_(ref node_parts, "Order", keyframe_data.Order, template_data_partdata != null ? template_data_partdata.Order : 0);
                    // -90 matches the RagDollGravDir default in setPartDefaultValue_; both must
                    // change together or saved files change meaning.
                    saveRawPartData_(ref node_parts, "RagDollGravDir", keyframe_data.RagDollGravDir, template_data_partdata != null ? template_data_partdata.RagDollGravDir : -90f);

                    saveRawPartData_(ref node_parts, "Offset", keyframe_data.Offset, template_data_partdata != null ? template_data_partdata.Offset : Vector2.zero);
                    saveRawPartData_(ref node_parts, "ScaleLT", keyframe_data.ScaleLT, template_data_partdata != null ? template_data_partdata.ScaleLT : Vector2.one);
                    saveRawPartData_(ref node_parts, "ScaleRT", keyframe_data.ScaleRT, template_data_partdata != null ? template_data_partdata.ScaleRT : Vector2.one);
                    saveRawPartData_(ref node_parts, "ScaleLB", keyframe_data.ScaleLB, template_data_partdata != null ? template_data_partdata.ScaleLB : Vector2.one);
                    saveRawPartData_(ref node_parts, "ScaleRB", keyframe_data.ScaleRB, template_data_partdata != null ? template_data_partdata.ScaleRB : Vector2.one);
                    saveRawPartData_(ref node_parts, "Frip", keyframe_data.Frip, template_data_partdata != null ? template_data_partdata.Frip : Vector2.one);
                    saveRawPartData_(ref node_parts, "IsRagDoll", keyframe_data.IsRagDoll, template_data_partdata != null ? template_data_partdata.IsRagDoll : false);



                    // A part equal to its base writes no node; on load, that part keeps the base
                    // set by addKeyFrame.
                    if (node_parts.getChildNum() > 0)
                    { // 保存するデータがある時だけ追加
                        node_parts_list.addChild(node_parts);
                    }

                    ++parts_i;
                }

                if (node_parts_list.getChildNum() > 0)
                { // 保存するデータがある時だけ追加
                    node_key_data.addChild(node_parts_list);
                }


                if (node_key_data.getChildNum() > 0)
                { // 保存するデータがある時だけ追加
                    data.addNode(node_key_data);
                }

                ++key_i;
            }



            data.save(path);
        }


        /// <summary>
        /// Appends one part whose list gets one cell per existing keyframe, so the table stays
        /// square. Within the template's part count, each cell copies the template's keyframe 0,
        /// because template_index defaults to 0. Otherwise only the four scales are set to one, and
        /// the other fields keep PartData's initializers.
        /// </summary>
        public void addParts(MotionData template_data = null)
        {
            var v = new List<PartData>();
            mPartsData.Add(v);

            int index = mPartsData.Count - 1;

            int i = 0;
            foreach (var t in mBaseData)
            {
                var pd = new PartData();
                v.Add(pd);

                // setPartDefaultValue_ writes into the entry just added, so v.Add must happen
                // first.
                if (template_data != null && index < template_data.getPartsNum())
                {
                    setPartDefaultValue_(index, i, template_data);
                }
                else
                {
                    pd.ScaleLT = Vector2.one;
                    pd.ScaleRT = Vector2.one;
                    pd.ScaleLB = Vector2.one;
                    pd.ScaleRB = Vector2.one;
                }
                ++i;
            }
        }

        /// <summary>
        /// Appends a keyframe and one cell to every parts list, each reset from the template's
        /// keyframe 0 or from the fixed defaults. With is_set_step, the step is one past the
        /// previous keyframe's, so 40 gives 41; without it the step stays 0.
        /// </summary>
        public void addKeyFrame(bool is_set_step, MotionData template_data)
        {
            var key_data = new BaseData();
            mBaseData.Add(key_data);

            int key_index = mBaseData.Count - 1;

            if (is_set_step)
            {

                key_data.Step = mBaseData[key_index - 1].Step + 1;
            }

            int i = 0;
            foreach (var parts_data in mPartsData)
            {
                mPartsData[i].Add(new PartData());

                // パーツデータ
                setPartDefaultValue_(i, key_index, template_data);

                ++i;
            }
        }

        public bool isValid()
        {
            // A motion counts as valid with at least two keyframes to move between and at least
            // one part.
            return (mBaseData.Count > 1 && mPartsData.Count > 0);
        }

        public int getPartsNum()
        {
            // Counts part lists, which can be more than the doll's parts after loadRawData.
            return mPartsData.Count;
        }

        public int getKeyLength()
        {
            return mBaseData.Count;
        }

        /// <summary>
        /// These getters index mBaseData[key] or mPartsData[part][key] directly, so an out-of-range
        /// index throws from List.
        /// </summary>
        public int getStep(int key)
        {
            return mBaseData[key].Step;
        }

        public int getSkip(int key)
        {
            return mBaseData[key].Skip;
        }

        public float getAngle(int part, int key)
        {
            return mPartsData[part][key].Angle;
        }

        public Vector2 getOffset(int part, int key)
        {
            return mPartsData[part][key].Offset;
        }

        public Vector2 getFrip(int part, int key)
        {
            return mPartsData[part][key].Frip;
        }

        public int getOrder(int part, int key)
        {
            return mPartsData[part][key].Order;
        }

        public int getIndex(int part, int key)
        {
            return mPartsData[part][key].Index;
        }

        public Vector2 getScaleLT(int part, int key)
        {
            return mPartsData[part][key].ScaleLT;
        }

        public Vector2 getScaleRT(int part, int key)
        {
            return mPartsData[part][key].ScaleRT;
        }

        public Vector2 getScaleLB(int part, int key)
        {
            return mPartsData[part][key].ScaleLB;
        }

        public Vector2 getScaleRB(int part, int key)
        {
            return mPartsData[part][key].ScaleRB;
        }
        
        public bool isRagDoll(int part, int key)
        {
            return mPartsData[part][key].IsRagDoll;
        }

        public float getRagDollGravDir(int part, int key)
        {
            return mPartsData[part][key].RagDollGravDir;
        }



        /// <summary>
        /// Setters write one cell with no range or value checks; MainWindow clamps Index itself
        /// before calling setIndex.
        /// </summary>
        public void setStep(int value, int key) { mBaseData[key].Step = value; }
        public void setSkip(int value, int key) { mBaseData[key].Skip = value; }

        public void setAngle(float value, int part, int key) { mPartsData[part][key].Angle = value; }
        public void setOffset(Vector2 value, int part, int key) { mPartsData[part][key].Offset = value; }
        public void setFrip(Vector2 value, int part, int key) { mPartsData[part][key].Frip = value; }
        public void setOrder(int value, int part, int key) { mPartsData[part][key].Order = value; }
        public void setIndex(int value, int part, int key) { mPartsData[part][key].Index = value; }
        public void setScaleLT(Vector2 value, int part, int key) { mPartsData[part][key].ScaleLT = value; }
        public void setScaleRT(Vector2 value, int part, int key) { mPartsData[part][key].ScaleRT = value; }
        public void setScaleLB(Vector2 value, int part, int key) { mPartsData[part][key].ScaleLB = value; }
        public void setScaleRB(Vector2 value, int part, int key) { mPartsData[part][key].ScaleRB = value; }
        public void setIsRagDoll(bool value, int part, int key) { mPartsData[part][key].IsRagDoll = value; }
        public void setRagDollGravDir(float value, int part, int key) { mPartsData[part][key].RagDollGravDir = value; }
    }
}
