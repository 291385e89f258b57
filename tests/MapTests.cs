/*
 * Checks the Default stage's floor, walls, BGM area, doll create area and the debug drawing, by
 * placing Tsukiko with forceSetPos and running frames. Each test starts a fresh game and turns
 * Tomoko's CPU off so she stays put. Probe reads the size of PrimitiveDrawer's static draw queue.
 */
using MelbeFen.Graphics.Primitive;
using MelbeFen.Sound;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
	// The stage Default: floor at y = -1, walls at x = -600/600, BGM area at x = -350, doll create area at x = -470.
	[Collection("Player")]
	public class MapTests
	{
		class Probe : MonoBehaviour
		{
			public static int Count;
			/// <summary>
			/// Read in LateUpdate, after every Update of the frame has run.
			/// </summary>
			void LateUpdate() { Count = ((System.Collections.IList)typeof(PrimitiveDrawer).GetField("sQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Count; }
		}

		readonly Tsukiko mP1;

		public MapTests()
		{
			Start();
			Find<Tomoko>().IsCPU = false;
			mP1 = Find<Tsukiko>();
		}

		int TemplateDolls() { return Object.FindObjectsOfType<TemplateDoll>().Length; }

		[Fact]
		public void FightersStandOnTheFloorAndLandAgain()
		{
			Frames(30);
			foreach (var chara in Object.FindObjectsOfType<CharaBase>())
			{
				Assert.False(chara.MainCharaPoint.IsAir);
				// The floor is at y = -1, so standing means about 0.
				Assert.InRange(chara.MainCharaPoint.getPosition().y, -0.5f, 0.5f);
			}
			// 100 units up: airborne within 3 frames, landed again within 60.
			mP1.MainCharaPoint.forceSetPos(new Vector3(-200, 100));
			Frames(3);
			Assert.True(mP1.MainCharaPoint.IsAir);
			Frames(60);
			Assert.False(mP1.MainCharaPoint.IsAir);
			Assert.InRange(mP1.MainCharaPoint.getPosition().y, -0.5f, 0.5f);
		}

		[Fact]
		public void WalkingIntoTheWallStopsThere()
		{
			mP1.MainCharaPoint.forceSetPos(new Vector3(-580, 0));
			Frames(90, "LeftArrow");
			// From -580, 90 frames of walking left stop within 5 units of the wall at -600.
			Assert.InRange(mP1.MainCharaPoint.getPosition().x, -600f, -595f);
		}

		[Fact]
		public void EnteringTheBgmAreaPlaysItsBgm()
		{
			Assert.Null(BgmMgr.instance.getAudioSource().clip);
			mP1.MainCharaPoint.forceSetPos(new Vector3(-350, 0));
			Frames(3);
			Assert.Equal("Default", BgmMgr.instance.getAudioSource().clip.name);
		}

		[Fact]
		public void CreateAreaCreatesOneDollPerEntry()
		{
			mP1.MainCharaPoint.forceSetPos(new Vector3(-470, 0));
			Frames(10);
			Assert.Equal(1, TemplateDolls());
			var doll = Find<TemplateDoll>();
			// The created doll appears at -580.
			Assert.Equal(-580f, doll.transform.position.x, 1);

			mP1.MainCharaPoint.forceSetPos(new Vector3(-200, 0));
			Frames(3);
			mP1.MainCharaPoint.forceSetPos(new Vector3(-470, 0));
			Frames(3);
			// Leaving and entering again creates a second doll.
			Assert.Equal(2, TemplateDolls());
		}

		[Fact]
		public void HoldingPDrawsAreasAndCollisions()
		{
			new GameObject("Probe").AddComponent<Probe>();
			Frames(2);
			int plain = Probe.Count;
			// 2 circles + 1 label + 2 fighters × (1 + 4) collisions = 13 more queued shapes.
			Frames(2, "P");
			// two area circles, the create area's label, each fighter's main and four body collisions
			Assert.True(Probe.Count >= plain + 13, plain + " -> " + Probe.Count);
		}
	}
}
