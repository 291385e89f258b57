using System.IO;
using System.Linq;
using MelbeFen.File;
using MelbeFen.Graphics.Particle;
using UnityEngine;
using Xunit;
using M = MelbeFen.Math;

namespace Tests
{
	[Collection("Player")]
	public class CoreTests
	{
		/// <summary>
		/// Fixed names under the system temp folder, so each run reuses the same files.
		/// </summary>
		static string Temp(string name) => Path.Combine(Path.GetTempPath(), "core_" + name);

		/// <summary>
		/// Writes generation 1 from src and generation 2 from generation 1, then returns the text
		/// of generation 2; matching it against the source shows that a round trip changes nothing.
		/// </summary>
		static string SaveLoadSave(string src, string name)
		{
			var a = new RawData(); a.load(src); a.save(Temp(name + "1"));
			var b = new RawData(); b.load(Temp(name + "1")); b.save(Temp(name + "2"));
			return File.ReadAllText(Temp(name + "2"));
		}

		[Fact]
		public void RawDataKeepsNodesOrderAndValueKindsThroughLoadAndSave()
		{
			var data = new RawData();
			var info = new RawData.Node("CharaInfo");
			info.addChild("Name", "Tsukiko");
			data.addNode(info);
			var parts = new RawData.Node("PartsList");
			parts.addChild("Count", 2);
			foreach (var n in new[] { "Head", "Neck" })
			{
				var p = new RawData.Node("PartInfo");
				p.addChild("Name", n);
				p.addChild("ParentOffsetRate", 0.25f);
				p.addChild("IsBaseDoll", n == "Neck");
				p.addChild("Center", new Vector2(1.5f, -2f));
				parts.addChild(p);
			}
			data.addNode(parts);
			var part = new RawData.Node("Part");
			part.setValue("Head");
			part.addChild("Angle", -30f);
			data.addNode(part);
			data.save(Temp("doll.dat"));

			// This leaves Temp("doll2") on disk, and the next lines load it, so the checks run on
			// twice-resaved data.
			var text = SaveLoadSave(Temp("doll.dat"), "doll");
			Assert.Equal(File.ReadAllText(Temp("doll.dat")), text);

			var back = new RawData();
			back.load(Temp("doll2"));
			var top = back.getNode();
			// Top-level nodes must come back in the order addNode gave them.
			Assert.Equal(new[] { "CharaInfo", "PartsList", "Part" }, top.Select(n => n.Name));
			Assert.Equal("Tsukiko", top[0].getChild()[0].getValue<string>());
			// list[0] is the Count child, and list[1] and list[2] are the Head and Neck PartInfo
			// nodes; their children are Name, ParentOffsetRate, IsBaseDoll and Center at indexes 0
			// to 3.
			var list = top[1].getChild();
			Assert.Equal(2, list[0].getValue<int>());
			Assert.Equal(new[] { "Head", "Neck" }, list.Skip(1).Select(p => p.getChild()[0].getValue<string>()));
			Assert.Equal(0.25f, list[2].getChild()[1].getValue<float>());
			Assert.False(list[1].getChild()[2].getValue<bool>());
			Assert.True(list[2].getChild()[2].getValue<bool>());
			Assert.Equal(new Vector2(1.5f, -2f), list[2].getChild()[3].getValue<Vector2>());
			Assert.Equal("Head", top[2].getValue<string>());
			Assert.Equal(-30f, top[2].getChild()[0].getValue<float>());
			// PartsList was never given a value, so its string value is expected to be null.
			Assert.Null(top[1].getValue<string>());
		}

		[Fact]
		public void BinaryDataReadsBackWhatItWrote()
		{
			var bin = new BinaryData();
			bin.writeUnSigned1byte(200);
			bin.writeUnSigned1byte(0xFE);
			bin.writeUnSigned1byte(0xFF);
			bin.writeUnSigned4byte(-5);
			bin.writeUnSigned4byte(123456);
			bin.writeString("位置 abc");
			bin.writeUnSigned1byte(0x7F);
			bin.save(Temp("bin"));

			var r = new BinaryData(Temp("bin"));
			// Three 1-byte writes give 3 bytes, two 4-byte writes give 8, and the string takes 2 +
			// 10: "位置 abc" is 10 bytes in UTF-8 (3 for each ideograph and 4 for " abc"). The final
			// byte makes 24 in all.
			Assert.Equal(1 + 2 + 4 + 4 + 2 + 10 + 1, r.ByteSize);
			Assert.Equal(200, r.readUnSigned1byte());
			// 0xFE and 0xFF read as one signed 2-byte value give -2 only if the low byte comes
			// first (0xFFFE); high byte first would give 0xFEFF, which is -257.
			Assert.Equal(-2, r.readSigned2byte());
			// -5 written as 4 bytes carries the two's-complement bits 0xFFFFFFFB, which read back
			// unsigned.
			Assert.Equal(0xFFFFFFFBu, r.readUnSigned4byte());
			Assert.Equal(123456u, r.readUnSigned4byte());
			Assert.Equal("位置 abc", r.readString());
			Assert.False(r.IsEOF);
			// 0x7F is 127, so it stays positive even when read as signed.
			Assert.Equal(0x7F, r.readSigned1byte());
			Assert.True(r.IsEOF);
			// After the end, the test expects 0xFF rather than an exception.
			Assert.Equal(0xFF, r.readUnSigned1byte());
		}

		[Fact]
		public void CrossPointOfCrossingLines()
		{
			var p = Vector3.zero;
			// The lines y = x and y = 10 - x meet at (5, 5); the result comes back through p.
			M.getCrossPoint(ref p, new Vector3(0, 0), new Vector3(10, 10), new Vector3(0, 10), new Vector3(10, 0));
			Assert.Equal(new Vector3(5, 5), p);
		}

		/// <summary>
		/// Counts particle elements that are not destroyed and whose GameObject is active.
		/// </summary>
		static int ActiveParticles() => Object.FindObjectsOfType<ParticleElement>().Length;

		[Fact]
		public void EmittedParticleLivesForItsLifeThenFreesItsElement()
		{
			Game.Clean();
			ParticleMgr.registImageInfo(new ParticleMgr.ImageInfo("Circle.spr", 1, new Vector2(16, 16)));
			ParticleMgr.Initialize();
			// One frame lets newly added components run Start before anything is counted.
			Player.Frame("");
			Assert.Equal(0, ActiveParticles());

			var args = new CreateArgs { ImageIndex = 0, Life = new M.MinMaxFloat(5f) };
			ParticleMgr.Emit(args);
			// A life of 5 must not be over after five frames.
			for (int i = 0; i < 5; ++i) { Player.Frame(""); }
			Assert.Equal(1, ActiveParticles());
			// It must be over after eight frames in all.
			for (int i = 0; i < 3; ++i) { Player.Frame(""); }
			Assert.Equal(0, ActiveParticles());

			ParticleMgr.Emit(args);
			// Emit must activate an element at once, before any frame runs.
			Assert.Equal(1, ActiveParticles());

			// a ground-hitting one moves with its physics point and calls back once, when it lands
			new GameObject().AddComponent<MelbeFen.Map.Floor>().setup(new Vector2(-100, 0), new Vector2(100, 0), false);
			// Eight frames let the life-5 particle from the previous Emit end before the next one
			// is emitted.
			for (int i = 0; i < 8; ++i) { Player.Frame(""); }
			// It starts 3 above the floor at y = 0, which spans x from -100 to 100. It drifts
			// right and is pulled down by gravity -0.1.
			ParticleMgr.Emit(new CreateArgs { ImageIndex = 0, HitGround = true, Position = new M.MinMaxVector3(new Vector3(0, 3)),
				Speed = new M.MinMaxVector3(new Vector3(0.1f, 0)), Gravity = new M.MinMaxFloat(-0.1f) });
			var ground = Game.Find<ParticleElement>();
			int hits = 0;
			// The hook is set before any frame runs, so every landing is counted.
			ground.HitCallBack = e => hits++;
			for (int i = 0; i < 8; ++i) { Player.Frame(""); }
			Assert.Equal(1, hits);
			// It must have moved right and dropped below its start.
			Assert.True(ground.Position.x > 0 && ground.Position.y < 3);
		}
	}
}
