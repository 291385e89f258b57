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
			child.ParentOffsetRate = 0.5f;
			parent.Offset.ValueView = new Vector2(10, 20);
			parent.DrawAngle.ValueView = 30;
			child.Offset.ValueView = new Vector2(0, -40);
			child.DrawAngle.ValueView = 10;
			child.Frip.ValueView = Vector2.one;
			parent.IsRagDoll = child.IsRagDoll = false;
			parent.postUpdateStatus();
			child.postUpdateStatus();

			parent.updatePosition();
			child.updatePosition();

			// data space (facing left): child at parent + (0,-40) turned 30 degrees, i.e. (10 + 20, 20 - 34.641)
			Near(new Vector3(100 + 10 * frip, 70), parent.Position);
			Near(new Vector3(100 + 30 * frip, 50 + 20 - 34.641f), child.Position);
			Assert.Equal(30f * frip, parent.Angle, 3);
			Assert.Equal((30f * 0.5f + 10f) * frip, child.Angle, 3);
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
			attack.regist(head);
			Player.Frame("");
			Near(head.transform.position, chara.CollisionHead.Position, 5);
			Near(head.transform.position, attack.Position, 5);

			// collisions take the part's pose of the previous frame; the whole doll moves with its physics point
			chara.MainCharaPoint.forceSetPos(chara.MainCharaPoint.getPosition() + new Vector3(-100, 0));
			var before = head.transform.position;
			Player.Frame("");
			Player.Frame("");
			Assert.True(head.transform.position.x < before.x - 90, before + " -> " + head.transform.position);
			Near(head.transform.position, chara.CollisionHead.Position, 5);
			Near(head.transform.position, attack.Position, 5);

			attack.unregist();
			var held = attack.Position;
			chara.MainCharaPoint.forceSetPos(chara.MainCharaPoint.getPosition() + new Vector3(50, 0));
			Player.Frame("");
			Player.Frame("");
			Near(held, attack.Position);
		}
	}
}
