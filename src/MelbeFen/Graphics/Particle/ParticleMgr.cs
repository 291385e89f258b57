/*
 * Keeps a fixed pool of particle elements and a list of image descriptions looked up by index.
 * Initialize must run before Emit to build the pool; Emit reuses inactive elements rather than
 * creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.Object;
using MelbeFen.Graphics;
using Math = MelbeFen.Math;

namespace MelbeFen.Graphics.Particle
{

public class ParticleMgr
{
	public class ImageInfo
	{
		public ImageInfo(string path, int num, Vector2 center)
		{
			// Every registered path is taken relative to the particle data folder.
			this.Path	= "data/System/Particle/" + path;
			this.Num	= num;
			this.Center	= center;
		}
		public string Path { get; set; }
		public int    Num  { get; set; }
		public Vector2 Center { get; set; }
	}

	private static List<ParticleElement> mParticle	= new List<ParticleElement>(1000);

	private static List<ImageInfo> sImageList		= new List<ImageInfo>();

	/// <summary>
	/// The index for getImageInfo is the registration order, so the first entry registered is 0.
	/// </summary>
	public static void registImageInfo(ImageInfo info)
	{
		sImageList.Add(info);
	}

	public static ImageInfo getImageInfo(int idx)
	{
		return sImageList[idx];
	}

	public static void Initialize()
	{
		// The list starts empty, so its preset capacity of 1000 sets the pool size.
		for(int i = 0; i < mParticle.Capacity; ++i)
		{
			var go						= ParticleElement.Create();
			go.hideFlags				= HideFlags.HideInHierarchy;
			var element					= go.AddComponent<ParticleElement>();

			element.init();
			mParticle.Add(element);

			go.SetActive(false);
		}
	}

	/// <summary>
	/// Emits up to emit_num particles; with fewer inactive elements it silently emits fewer.
	/// </summary>
	public static void Emit(CreateArgs args, int emit_num = 1)
	{
		int n = 0;
		foreach(var it in mParticle)
		{
			var go = it.gameObject;
			if(go.activeSelf == false)
			{
				// For emit_num 2 the first two inactive elements pass with n 0 and 1, and the
				// third breaks; emit_num 0 emits none.
				if(n++ >= emit_num) {break;}

				go.SetActive(true);
				it.setParam(args);
			}
		}
	}
}

} // namespace MelbeFen.Graphics.Particle
