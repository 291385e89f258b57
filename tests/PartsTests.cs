/*
 * Checks how a part's pose comes from its parent and the doll's mirroring, that collisions follow
 * parts, and that a doll in the old binary form loads, plays and survives a save in the new form.
 * The first test sets two parts by hand and calls postUpdateStatus then updatePosition on parent
 * before child. The last builds a scratch data tree in the temp folder and runs a DollObject
 * subclass that loads "Old" from it. Near compares vectors by distance.
 */
using System.IO;
using System.Linq;
using MelbeFen.Collision;
using MelbeFen.Doll;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
	[Collection("Player")]
	public class PartsTests
	{
		static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
		}

		[Fact]
		public void ChildFollowsParentRotationAndMirroring()
		{
			// Mirroring is -1, so each expected x offset and angle is multiplied by it.
			const int frip = -1;
			Start();
			var doll = Find<Tsukiko>();
			doll.transform.position = new Vector3(100, 50);
			doll.Frip = frip;
			var parent = doll.getPart(0);
			var child = doll.getPart(1);
			parent.Parent = null;
			child.Parent = parent;
			child.IsApplyParentScale = false;
			// With parent scale off and rate 0.5 the child takes half the parent angle: (30 × 0.5
			// + 10) × -1 = -25.
			child.ParentOffsetRate = 0.5f;
			parent.Offset.ValueView = new Vector2(10, 20);
			parent.DrawAngle.ValueView = 30;
			child.Offset.ValueView = new Vector2(0, -40);
			child.DrawAngle.ValueView = 10;
			child.Frip.ValueView = Vector2.one;
			parent.IsRagDoll = child.IsRagDoll = false;
			parent.postUpdateStatus();
			child.postUpdateStatus();

			// Parent first, so the child reads the parent's new pose.
			parent.updatePosition();
			child.updatePosition();

			// data space (facing left): child at parent + (0,-40) turned 30 degrees, i.e. (10 + 20, 20 - 34.641)
			Near(new Vector3(100 + 10 * frip, 70), parent.Position);
			// (0, -40) turned 30 degrees gives (20, -34.641); plus the parent's (10, 20) that is
			// (30, -14.641); mirrored from (100, 50) it becomes (70, 35.359).
			Near(new Vector3(100 + 30 * frip, 50 + 20 - 34.641f), child.Position);
			Assert.Equal(30f * frip, parent.Angle, 3);
			Assert.Equal((30f * 0.5f + 10f) * frip, child.Angle, 3);
			// Scale x is -1 though the child's own Frip is one: the doll's mirroring applies.
			Assert.Equal((float)frip, child.Scale.x, 3);
		}

		[Fact]
		public void DollPartsAndTheirCollisionsFollowTheDoll()
		{
			Start();
			Frames(10);
			var chara = Find<Tsukiko>();
			var head = chara.getPart(chara.getHeadIndex());
			var attack = new AttackCollision(1, Vector3.zero, 8);
			// Registered to the head, the attack collision follows it.
			attack.regist(head);
			Player.Frame("");
			Near(head.transform.position, chara.CollisionHead.Position, 5);
			Near(head.transform.position, attack.Position, 5);

			// collisions take the part's pose of the previous frame; the whole doll moves with its physics point
			chara.MainCharaPoint.forceSetPos(chara.MainCharaPoint.getPosition() + new Vector3(-100, 0));
			var before = head.transform.position;
			// Two frames, since collisions take the previous frame's pose.
			Player.Frame("");
			Player.Frame("");
			Assert.True(head.transform.position.x < before.x - 90, before + " -> " + head.transform.position);
			Near(head.transform.position, chara.CollisionHead.Position, 5);
			Near(head.transform.position, attack.Position, 5);

			// Once unregistered, the collision keeps its last position while the doll moves 50.
			attack.unregist();
			var held = attack.Position;
			chara.MainCharaPoint.forceSetPos(chara.MainCharaPoint.getPosition() + new Vector3(50, 0));
			Player.Frame("");
			Player.Frame("");
			Near(held, attack.Position);
		}

		class OldDoll : DollObject
		{
			/// <summary>
			/// Loads "Old" after the base start-up.
			/// </summary>
			protected override void Start() { base.Start(); loadDoll("Old"); }
		}

		// version (2 bytes), then records, then the end tag 0xFF; 2-byte values little endian
		static void Bin(string path, params int[] bytes) => File.WriteAllBytes(path, new byte[] { 1, 0 }.Concat(bytes.Select(b => (byte)b)).Concat(new byte[] { 0xFF }).ToArray());

		[Fact]
		public void OldBinaryDollLoadsPartsAndPlaysItsMotion()
		{
			// Clean makes the repository root the working directory, so the relative source paths
			// below resolve.
			Clean();
			string dir = Path.Combine(Path.GetTempPath(), "parts_old"), doll = Path.Combine(dir, "data/Doll/Old"), prefab = "Assets/Resources/MelbeFen/Prefabs/Parts.prefab";
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
			Directory.CreateDirectory(doll);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, prefab)));
			// The scratch tree gets the Parts prefab and the sprite file at the same relative
			// paths.
			File.Copy(prefab, Path.Combine(dir, prefab));
			File.Copy("data/Doll/TemplateDoll/Parts.spr", Path.Combine(doll, "Parts.spr"));
			File.WriteAllText(Path.Combine(doll, "image.dat"), "1,16,16,Parts.spr\n");
			File.WriteAllText(Path.Combine(doll, "motion.dat"), "Wave\n");
			Bin(Path.Combine(doll, "chrbase.dat"), 0, 2);                          // two parts
			Bin(Path.Combine(doll, "chrpart.dat"), 1, 0, 0, 1, 1, 0, 0, 1, 0);    // sprites 0, 0; part 1's parent is part 0
			// template: two keys, part 1 at y 0 then y 20
			Bin(Path.Combine(doll, "template.motbase"), 0, 0, 0, 0, 0, 1, 10, 0);
			Bin(Path.Combine(doll, "template.motpart"), 1, 0, 1, 0, 0, 1, 1, 1, 20, 0);
			// Wave: step 0 and 10; part 1 on picture 1, its angle 0 then 90
			Bin(Path.Combine(doll, "Wave.motbase"), 0, 0, 0, 0, 0, 1, 10, 0);
			Bin(Path.Combine(doll, "Wave.motpart"), 2, 0, 1, 0, 0, 13, 1, 0, 1, 2, 1, 1, 90, 0, 13, 1, 1, 1);
			// From here data/Doll/Old resolves to the scratch tree.
			Directory.SetCurrentDirectory(dir);

			var old = new GameObject("Old").AddComponent<OldDoll>();
			Frames(4);
			Assert.Equal(new[] { "Part_0", "Part_1" }, new[] { old.getPart(0).name, old.getPart(1).name });
			Assert.Null(old.getPart(0).Parent);
			Assert.Same(old.getPart(0), old.getPart(1).Parent);
			Assert.Equal("Wave", old.CurrentMotionName);
			// Between 10 and 80: partway through the move, not at either key.
			Assert.InRange(old.getPart(1).DrawAngle.Value, 10f, 80f);

			// saved in the new form and loaded again: the template key is the one the values were saved against
			old.saveRawData("data/Doll/Old/chara.dat");
			// A second doll loads "Old" again, now with chara.dat present.
			var back = new GameObject("Back").AddComponent<OldDoll>();
			Frames(1);
			Assert.Equal(old.getMotionData(0).getOffset(1, 1).y, back.getMotionData(back.getMotionIndex("Wave")).getOffset(1, 1).y);
		}
	}
}
