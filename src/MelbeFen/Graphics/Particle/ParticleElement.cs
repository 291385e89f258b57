/*
 * Pooled particle drawn as a mesh; ParticleMgr creates it, calls init once and later setParam on
 * each reuse. setParam samples a CreateArgs either into the element's own fields, for per-frame
 * motion in LateUpdate, or into a hidden PhysPoint that moves and collides it. A null mShader
 * marks the element idle: LateUpdate then does nothing, and expiry clears it again. LateUpdate
 * advances life, interpolates scale and colour, moves the particle and deactivates it when life
 * runs out.
 */
using System;
using UnityEngine;
using MelbeFen.Object;
using MelbeFen.Collision;
using MelbeFen.Graphics;
using Math = MelbeFen.Math;

namespace MelbeFen.Graphics.Particle
{
public class ParticleElement : MeshObject
{
	private float			mGravity		= -0.98f;
	private float			mFriction		=  1f;
	private float			mReflect		=  1f;
	private Vector3			mSpeed			= Vector3.zero;
	private Vector2			mScaleBase		= Vector2.one;
	private float			mLife			= 30f;
	private float			mLifeLength		= 30f;
	private Shader			mShader			= null;
	private Math.MinMaxFloat mScaleFromTo	= null;
	private Math.MinMaxColor mColorFromTo	= null;
	private bool			mHitGround		= false;
	private PhysPoint		mPhysPoint		= null;

	public delegate void HitCallBackDelegate(ParticleElement self);
	/// <summary>
	/// The empty default lets LateUpdate invoke the callback without a null check.
	/// </summary>
	public HitCallBackDelegate HitCallBack { get; set; } = (ParticleElement self) => { };

	public static GameObject Create()
	{
		return GameObject.Instantiate(PrefabCache.load("MelbeFen/Prefabs/Particle"));
	}

	/// <summary>
	/// Must run before setParam, which uses mPhysPoint; the companion object starts hidden and
	/// inactive.
	/// </summary>
	public void init()
	{
		var point_go				= new GameObject("ParticlePoint");
		point_go.hideFlags			= HideFlags.HideInHierarchy;
		point_go.transform.position	= this.transform.position;
		mPhysPoint					= point_go.AddComponent<PhysPoint>();
		point_go.SetActive(false);
	}

	public void setParam(CreateArgs args)
	{
		var image_info = ParticleMgr.getImageInfo(args.ImageIndex);
		loadImage(image_info.Path, image_info.Num, image_info.Center);

		mShader		= ShaderMgr.GetShader(args.ShaderType);
		mFriction	= args.Friction.getValue();
		mReflect	= args.Reflect.getValue();
		mSpeed		= args.Speed.getValue();
		mLife		= args.Life.getValue();
		mLifeLength	= mLife;
		mHitGround	= args.HitGround;
		Angle		= args.Angle.getValue();
		DrawOrder	= (int)args.Order.getValue();

		mScaleBase			= args.Scale.getValueKeepScale();
		mScaleFromTo		= args.ScaleFromTo;
		// Starts at the range's value for time 0 so the first frame matches what LateUpdate
		// computes.
		this.Scale			= mScaleBase * mScaleFromTo.getValue(0f);

		mColorFromTo		= args.ColorFromTo;
		this.Color			= mColorFromTo.getValue(0f);

		var pos = args.Position.getValue();
		// Ground-hitting particles hand position, speed and gravity to the physics point; free
		// particles integrate them here instead.
		if(mHitGround == true)
		{
			mPhysPoint.transform.position	= pos;
			// The physics point pulls down by a positive gravity, the args by a negative one.
			mPhysPoint.Gravity				= -args.Gravity.getValue();
			// Per-frame speed to the body's per-second velocity, replacing a reused element's.
			mPhysPoint.getRigidbody().velocity	= mSpeed * 30f;
			mPhysPoint.gameObject.SetActive(true);
		}
		else
		{
			this.Position					= pos;
			mGravity						= args.Gravity.getValue();
			mPhysPoint.gameObject.SetActive(false);
		}
	}

	protected override void Start()
	{
		base.Start();
		// Nothing is drawn until LateUpdate installs the shader picked in setParam.
		this.MeshRenderer.enabled			= false;
		this.MeshRenderer.material.shader	= null;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if(mShader == null){ return; }

		// The shader is swapped in only while the renderer is still hidden, which is the first
		// frame after setParam; on an element's first activation Start runs after setParam and
		// clears the material shader, and this reapplies it.
		if(this.MeshRenderer.enabled == false)
		{
			this.MeshRenderer.material.shader = mShader;
		}

		// With mLife 30, time is 0 on the first frame and 1 once mLife reaches 0.
		var time = 1f - mLife / mLifeLength;
		this.Scale = mScaleBase * mScaleFromTo.getValue(time);
		this.Color = mColorFromTo.getValue(time);

		// Calls back once, on the frame the physics point lands.
		if(mHitGround == true && mPhysPoint.IsContactNow == true)
		{
			this.HitCallBack(this);
		}

		// Compares the value before decrementing: from 30 the particle survives frames with 30
		// down to 0 and expires on the 32nd LateUpdate, leaving it inactive with no shader so Emit
		// can reuse it.
		if(mLife-- < 0f)
		{
			if(mHitGround == true)
			{
				mPhysPoint.gameObject.SetActive(false);
			}
			gameObject.SetActive(false);
			mShader						= null;
			this.MeshRenderer.enabled	= false;
			return;
		}

		if(mHitGround == false)
		{
			// Gravity is added to speed before moving, so the first step already includes one
			// frame of fall.
			mSpeed.y	+= mGravity;
			this.Position += mSpeed;
		}
		else
		{
			this.Position = mPhysPoint.getPosition();
		}

		// Enabled only after the new position is set; the expiry path returns before this with the
		// renderer off.
		this.MeshRenderer.enabled = true;
	}
}

} // namespace MelbeFen.Graphics.Particle
