/*
 * Runs the real fight through Root with scripted input and checks motions, life, hits, parries,
 * fighter swaps and the camera. xUnit builds a new GameTests per test, so each test starts a fresh
 * game via Game.Start and finds both fighters by PlayerId. Most tests turn off player 2's CPU so
 * only the given keys move anyone. Close also puts player 2 right next to player 1, and Until runs
 * frames until a condition holds or a frame limit is reached.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelbeFen;
using MelbeFen.Graphics.Particle;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
	// The fight as the host runs it: Root starts Tsukiko (player 1, x = -200) and Tomoko (player 2, CPU, x = 200).
	// Player 2's keys: J L I K arrows, T punch, Y kick, U parry.
	[Collection("Player")]
	public class GameTests
	{
		readonly CharaBase mP1, mP2;

		public GameTests()
		{
			Start();
			// Found by PlayerId, since FindObjectsOfType gives no fixed order.
			mP1 = Object.FindObjectsOfType<CharaBase>().First(c => c.PlayerId == 0);
			mP2 = Object.FindObjectsOfType<CharaBase>().First(c => c.PlayerId == 1);
		}

		/// <summary>
		/// Example: player 1 at x = -200 puts player 2 at -70; five frames let the move settle.
		/// </summary>
		void Close() { mP2.IsCPU = false; mP2.MainCharaPoint.forceSetPos(mP1.MainCharaPoint.getPosition() + new Vector3(130, 0)); Frames(5); }

		static bool Until(Func<bool> done, int max, string line = "")
		{
			// The condition is checked before each frame, so a condition already true costs no
			// frame; max 3 means up to 3 frames and 4 checks.
			for (int i = 0; i < max; i++) { if (done()) return true; Player.Frame(line); }
			return done();
		}

		/// <summary>
		/// Sums life over all cNum body areas.
		/// </summary>
		static float Life(CharaBase c) => Enumerable.Range(0, CharaBase.cNum).Sum(k => c.getLife(k));

		[Fact]
		public void PlayExampleRunsOneFramePerLineAndPrintsTheLog()
		{
			// Only Clean: the Play program's Main starts the game itself.
			Clean();
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out;
			var output = new StringWriter();
			// 25 lines of RightArrow, one frame each per the test's name.
			Console.SetIn(new StringReader(string.Concat(Enumerable.Repeat("RightArrow\n", 25))));
			Console.SetOut(output);
			// Loads the Play assembly and invokes its private static parameterless Main; the
			// finally restores the console for later tests.
			try { System.Reflection.Assembly.Load("Play").GetType("Program").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); }
			finally { Console.SetIn(stdin); Console.SetOut(stdout); }
			// Tsukiko starts at -200, so this means she walked right.
			Assert.True(Find<Tsukiko>().MainCharaPoint.getPosition().x > -180);
			Assert.Contains("[Tomoko] LoadTime:", output.ToString());
		}

		[Fact]
		public void BothFightersLoadAndPlayWait()
		{
			mP2.IsCPU = false;
			Frames(3);
			Assert.Equal(new[] { "Tsukiko", "Tomoko" }, new[] { mP1.DollName, mP2.DollName });
			Assert.All(new[] { mP1, mP2 }, c => { Assert.Equal("Wait", c.CurrentMotionName); Assert.Equal(34, c.getPartsNum()); });
			Assert.DoesNotContain("Load Failed", MelbeFen.Debug.Logger.Text);
			// A missing motion gives -1 without logging the not-found message.
			Assert.Equal(-1, mP1.getMotionIndex("NoSuchMotion"));
			Assert.DoesNotContain("見つかりません", MelbeFen.Debug.Logger.Text);
		}

		[Fact]
		public void HoldingAnArrowWalksPlayerOne()
		{
			mP2.IsCPU = false;
			float x = mP1.MainCharaPoint.getPosition().x;
			Assert.True(Until(() => mP1.CurrentMotionName == "Walk", 5, "RightArrow"));
			Frames(20, "RightArrow");
			Assert.True(mP1.MainCharaPoint.getPosition().x > x + 20);
			x = mP1.MainCharaPoint.getPosition().x;
			// Holding left turns the Walk into Back; 40 frames allow the walk to end first.
			Assert.True(Until(() => mP1.CurrentMotionName == "Back", 40, "LeftArrow"));
			Frames(20, "LeftArrow");
			Assert.True(mP1.MainCharaPoint.getPosition().x < x - 10);
		}

		[Fact]
		public void ZPunchesXKicksAndCHoldsAParry()
		{
			mP2.IsCPU = false;
			Frames(2);
			// One frame press; the punch must start within 3 frames and end within 60.
			Player.Frame("Z");
			Assert.True(Until(() => mP1.CurrentMotionName == "Punch1", 3));
			Assert.True(Until(() => mP1.CurrentMotionName == "Wait", 60));
			Player.Frame("X");
			Assert.True(Until(() => mP1.CurrentMotionName == "KickMid", 3));
			Assert.True(Until(() => mP1.CurrentMotionName == "Wait", 60));
			// Holding C keeps the parry pose, which guards head and body.
			Assert.True(Until(() => mP1.CurrentMotionName == "ParryWaitHigh", 5, "C"));
			Frames(2, "C");
			Assert.True(mP1.IsParryHead && mP1.IsParryBody);
		}

		[Fact]
		public void LandedStrikeLowersLifePlaysAHitSoundAndEmitsParticles()
		{
			Close();
			float life = Life(mP2);
			Player.Frame("Z");
			// A drop of more than 5 counts as a landed strike.
			Assert.True(Until(() => Life(mP2) < life - 5, 30));
			Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name.Contains("Hit"));
			Assert.NotEmpty(Object.FindObjectsOfType<ParticleElement>());
		}

		[Fact]
		public void HeavyHitStopsTheActionAndAHardHitKnocksDownUntilTheFighterGetsUp()
		{
			Close();
			Player.Frame("I Y");
			Assert.True(Until(() => mP1.getLife(CharaBase.cHead) <= 0, 30));
			// Hit stop starts within 3 frames and ends within 10 more.
			Assert.True(Until(() => CharaMgr.IsHitStop, 3));
			Assert.True(Until(() => !CharaMgr.IsHitStop, 10));
			Assert.True(Until(() => mP2.CurrentMotionName == "Wait", 60));
			// A second strike from the same close position must knock down.
			Close();
			Player.Frame("I Y");
			Assert.True(Until(() => mP1.CurrentMotionName.StartsWith("Down_"), 40));
			Player.Frame("");
			Assert.True(mP1.CurrentDownState != CharaBase.DownState.None);
			// Getting up may take up to 300 frames.
			Assert.True(Until(() => mP1.CurrentMotionName == "Wait", 300));
		}

		[Fact]
		public void ParriedStrikeStunsTheStriker()
		{
			Close();
			// Player 1 punches while player 2 parries; U stays held afterwards.
			Player.Frame("Z U");
			Assert.True(Until(() => mP1.IsParryStun, 30, "U"));
			Assert.StartsWith("Parry", mP2.CurrentMotionName);
		}

		[Fact]
		public void CpuFighterWalksStrikesAndParriesByItself()
		{
			var seen = new HashSet<string>();
			// The CPU stays on here; every motion name of 600 frames is kept.
			for (int i = 0; i < 600; i++) { Player.Frame(""); seen.Add(mP2.CurrentMotionName); }
			Assert.Contains(seen, m => m.StartsWith("Walk") || m == "Back");
			Assert.Contains(seen, m => m.StartsWith("Punch") || m.StartsWith("Kick"));
			Assert.Contains(seen, m => m.StartsWith("Parry"));
		}

		[Fact]
		public void KeysOneAndTwoSwapEachFighterForTheOther()
		{
			// a key held for two frames swaps once
			Frames(2, "Alpha2");
			// Frames without the key between presses, so each press counts as new.
			Frames(2);
			Frames(2, "Alpha1");
			Frames(2);
			Frames(2, "Alpha2");
			Frames(2);
			// Single also proves that each replaced fighter is gone.
			var p1 = Object.FindObjectsOfType<CharaBase>().Single(c => c.PlayerId == 0);
			var p2 = Object.FindObjectsOfType<CharaBase>().Single(c => c.PlayerId == 1);
			Assert.IsType<Tomoko>(p1);
			Assert.Equal("Tomoko_2P", p2.DollName);
			// Both Enemy links must point at the new fighters.
			Assert.Same(p2, p1.Enemy);
			Assert.Same(p1, p2.Enemy);
			// the mirror match's second look swaps back too
			Frames(1, "Alpha2");
			Frames(2);
			Assert.IsType<Tsukiko>(Object.FindObjectsOfType<CharaBase>().Single(c => c.PlayerId == 1));
		}

		[Fact]
		public void CameraFollowsTheFightersMidpointAndZoomsWithTheirDistance()
		{
			mP2.IsCPU = false;
			Frames(3);
			float mid = (mP1.MainCharaPoint.getPosition().x + mP2.MainCharaPoint.getPosition().x) * 0.5f;
			// Camera x equals the midpoint to one decimal place.
			Assert.Equal(mid, Framework.Camera.transform.position.x, 1);
			float size = Framework.Camera.orthographicSize;
			Close();
			Frames(60);
			// After 60 frames close up, zoom and orthographic size must both shrink.
			Assert.True(CameraSetting.Zoom < 0.95f);
			Assert.True(Framework.Camera.orthographicSize < size);
		}
	}
}
