/*
 * Holds the settings that ParticleElement.setParam reads for each emitted particle. Most entries
 * are MinMax ranges read once through getValue, while ScaleFromTo and ColorFromTo are kept by the
 * element and evaluated against its life progress every frame.
 */
using System;
using UnityEngine;
using MelbeFen.Graphics;
using Math = MelbeFen.Math;

namespace MelbeFen.Graphics.Particle
{

public class CreateArgs
{
	public ShaderMgr.ShaderTypeId ShaderType { get; set; }

	/// <summary>
	/// Index into the list filled by ParticleMgr.registImageInfo, so it has to be set to a
	/// registered entry before emitting.
	/// </summary>
	public int ImageIndex { get; set; }

	public Math.MinMaxVector3 Position { get; set; }

	public Math.MinMaxFloat Order { get; set; }

	public Math.MinMaxFloat Angle { get; set; }

	public Math.MinMaxFloat Gravity { get; set; }

	public Math.MinMaxFloat Friction { get; set; }

	public Math.MinMaxFloat Reflect { get; set; }

	public Math.MinMaxVector3 Speed { get; set; }

	public Math.MinMaxVector3 Scale { get; set; }

	public Math.MinMaxFloat ScaleFromTo { get; set; }

	public Math.MinMaxColor ColorFromTo { get; set; }

	public Math.MinMaxFloat Life { get; set; }

	public bool HitGround { get; set; }

	/// <summary>
	/// Defaults give a white, unit-scale particle at the origin that falls by 0.98 per frame and
	/// lasts about 30 LateUpdate frames.
	/// </summary>
	public CreateArgs()
	{
		this.ShaderType			= ShaderMgr.ShaderTypeId.cNormal;
		this.ImageIndex			= -1;
		this.Position			= new Math.MinMaxVector3(Vector3.zero);
		this.Order				= new Math.MinMaxFloat(0f);
		this.Angle				= new Math.MinMaxFloat(0f);
		this.Gravity			= new Math.MinMaxFloat(-0.98f);
		this.Friction			= new Math.MinMaxFloat(1f);
		this.Reflect			= new Math.MinMaxFloat(1f);
		this.Speed				= new Math.MinMaxVector3(Vector3.zero);
		this.Scale				= new Math.MinMaxVector3(Vector3.one);
		this.ScaleFromTo		= new Math.MinMaxFloat(1f);
		this.ColorFromTo		= new Math.MinMaxColor(Color.white);
		this.Life				= new Math.MinMaxFloat(30f);
		this.HitGround			= false;
	}
}

} // namespace MelbeFen.Graphics.Particle
