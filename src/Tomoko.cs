/*
 * Defines a fighting character whose Start loads seven cloth sounds and a doll chosen by player
 * slot, sizes four collision boxes and attaches each to a named part, registers parts with the
 * Blood, Aza and Yogore setters, and appends damage motions after PostStart. Each frame,
 * charaUpdate_ applies breathing sway and a head-height offset toward the enemy. It then plays
 * swing sounds and fires strike collisions on attack frames, and runs a motion state machine keyed
 * by the motion name read near the top of the update. The parry and guard callbacks choose a
 * motion and an effect position by hit zone, emit one additive light particle, and then call the
 * base handler.
 */
using System.Collections.Generic;
using System.Diagnostics;
using MelbeFen;
using MelbeFen.ToolBase;
using UnityEngine;
using MelbeFen.Graphics.Particle;
using static MelbeFen.Math;
using MelbeFen.Graphics;

public class Tomoko : CharaBase
{
	/// <summary>
	/// Holds "Cloth_00" through "Cloth_06", filled once in Start; each name is also the key given
	/// to loadSound, and charaUpdate_ picks one at random with every swing sound, so the list must
	/// not be empty when a swing event fires.
	/// </summary>
	protected List<string> ClothSound = new List<string>();

	/// <summary>
	/// Phase accumulator for the breathing sway; it grows on every non-edit frame by rate plus
	/// getTsukareRate() and is never reset here.
	/// </summary>
	float Breath;
	/// <summary>
	/// Copy of Breath used for drawing, updated only when IsFrameSkip is false, so skipped frames
	/// keep the last drawn phase.
	/// </summary>
	float DrawBreath;
	/*  @brief  スタート  */
	protected override void Start()
	{
		Stopwatch	sw	=	new Stopwatch();
		base.Start();
		// The stopwatch starts only after base.Start(), so the logged time covers sound and doll
		// loading and the first motion change, not the base setup.
		sw.Start();

		// i.ToString("00") pads to two digits: i = 3 gives "Cloth_03".
		for (int i = 0; i < 7; ++i) {
			ClothSound.Add("Cloth_" + i.ToString("00"));
		}

		foreach (string cloth in ClothSound) {
			loadSound(cloth, "Sound/" + cloth);
		}


		// Player slot 1 gets "Tomoko_2P" only when an enemy exists and its DollName is "Tomoko";
		// every other case loads "Tomoko".
		if (PlayerId == 0)
		{
			loadDoll("Tomoko");
		}
		else if (PlayerId == 1)
		{
            if (Enemy && Enemy.DollName == "Tomoko")
			{
				loadDoll("Tomoko_2P");
			}
			else
			{
				loadDoll("Tomoko");
			}
		}
		else
		{
			loadDoll("Tomoko");
		}


		changeMotion("Wait",0);

		sw.Stop();
		LogWindow.AddLog("Tomoko", "LoadTime:" + sw.ElapsedMilliseconds + "ms");

		// All four boxes are 32 by 32, and each is registered with one named doll part as its
		// parent: head, mid body, and the second segment of each leg.
		CharaPointOffset			    =	new Vector3(0, 5, 0);
		CollisionHead.Size			    =	Vector2.one * 32;
		CollisionBody.Size			    =	Vector2.one * 32;
		CollisionLeg1.Size			    =	Vector2.one * 32;
		CollisionLeg2.Size			    =	Vector2.one * 32;
		registCollisionParent(CollisionHead , getPart("Head"));
		registCollisionParent(CollisionBody , getPart("BodyMid"));
		registCollisionParent(CollisionLeg1 , getPart("LegL2"));
		registCollisionParent(CollisionLeg2 , getPart("LegR2"));

		// The cHead zone gets blood on seven parts, from the front hair down to both upper arms.
		setApplyBloodParts_(cHead , getPart("FrontHair"));
		setApplyBloodParts_(cHead , getPart("Head"));
		setApplyBloodParts_(cHead , getPart("Neck"));
		setApplyBloodParts_(cHead , getPart("BodyTop"));
		setApplyBloodParts_(cHead , getPart("BodyMid"));
		setApplyBloodParts_(cHead , getPart("ArmL1"));
		setApplyBloodParts_(cHead , getPart("ArmR1"));

		
		//あざ反応パーツ登録
		setApplyAzaParts_(cHead , getPart("Head"));
		setApplyAzaParts_(cHead , getPart("Neck"));

		//よごれ反応パーツ登録
		setApplyYogoreParts_(cHead , getPart("FrontHair"));
		setApplyYogoreParts_(cBody , getPart("ArmL1"));
		setApplyYogoreParts_(cBody , getPart("ArmL2"));
        
        // The hand parts are registered through setApplyAzaParts_ under cBody, in between the
        // cBody Yogore registrations.
        setApplyAzaParts_ ( cBody , getPart ( "HandL" ) );
		setApplyYogoreParts_(cBody, getPart("ArmR1"));
		setApplyYogoreParts_(cBody, getPart("ArmR2"));

        setApplyAzaParts_ ( cBody , getPart ( "HandR" ) );
		setApplyYogoreParts_(cBody, getPart("BodyTop"));
		setApplyYogoreParts_(cBody, getPart("BodyMid"));
		setApplyYogoreParts_(cBody, getPart("BodyBottom"));

		// Each leg zone covers its own side's two leg segments and two foot parts.
		setApplyYogoreParts_(cLeg1, getPart("LegL1"));
		setApplyYogoreParts_(cLeg1, getPart("LegL2"));
		setApplyYogoreParts_(cLeg1, getPart("FootL"));
		setApplyYogoreParts_(cLeg1, getPart("FootL2"));

		setApplyYogoreParts_(cLeg2, getPart("LegR1"));
		setApplyYogoreParts_(cLeg2, getPart("LegR2"));
		setApplyYogoreParts_(cLeg2, getPart("FootR"));
		setApplyYogoreParts_(cLeg2, getPart("FootR2"));


		// PostStart runs before the damage lists are filled, and the Add calls below need lists
		// that already exist at cBody, cLeg1 and cLeg2.
		PostStart();

		// Light damage on the body and both legs reuses "Damage_Head_Light_00". Hard damage uses a
		// body motion and one leg motion shared by both legs, and no cHead entry is added here.
		MotionDamageCommonLight [cBody].Add( "Damage_Head_Light_00" );
		MotionDamageCommonLight [cLeg1].Add( "Damage_Head_Light_00" );
		MotionDamageCommonLight [cLeg2].Add( "Damage_Head_Light_00" );

		MotionDamageCommonHard [cBody].Add( "Damage_Body_Hard_00" );		
		MotionDamageCommonHard [cLeg1].Add( "Damage_Leg_Hard_00" );
		MotionDamageCommonHard [cLeg2].Add( "Damage_Leg_Hard_00" );
	}


	/// <summary>
	/// The head parry stuns the enemy with 20 and the body and leg parries with 10, and both leg
	/// zones take their position from the left leg part. An unmatched kind leaves pos at zero, so
	/// the particle appears at the origin. The particle lives 6 to 10, scales from 0.5 to 2.5 and
	/// fades from cyan to clear, and the base handler runs last.
	/// </summary>
	protected override   void parryCallback_( int kind )
	{
		Vector2    pos	=	Vector2.zero;
		switch( kind )
		{
            case cHead:
		            pos				=	getPart( getHeadIndex() ).Position;
			        changeMotion( "ParryTop"	, 0, 1, false );
				    Enemy.setParryStun(20);
                    break;
            case cBody:
                    changeMotion( "ParryMid"	, 0, 1, false );
			        pos				=	getPart( getBodyIndex () ).Position;
				    Enemy.setParryStun(10);
                    break;
            case cLeg1:
            case cLeg2:
		            changeMotion( "ParryLow"	, 0, 1, false );
			        pos				=	getPart( getLegLIndex () ).Position;
					Enemy.setParryStun(10);
                    break;
		}
		ParticleMgr.Emit( new CreateArgs( )
		{
			ImageIndex			=	Particle.Type_Light,
			Position			=	new MinMaxVector3( pos ),
			Speed				=	new MinMaxVector3( Vector3.zero ),			
			Life				=	new MinMaxFloat( 6, 10 ),
			Scale				=	new MinMaxVector3( Vector2.one ),
			ScaleFromTo			=	new MinMaxFloat( 0.5f, 2.5f ),
			Gravity				=	new MinMaxFloat( 0 ),
			Order				=	new MinMaxFloat( 10000 ),
			ColorFromTo			=	new MinMaxColor( new Color( 0, 1, 1, 1 ), Color.clear ),
			ShaderType			=	ShaderMgr.ShaderTypeId.Add,
		} , 1);

		base.parryCallback_(kind);
	}

	/// <summary>
	/// Works like parryCallback_ without an enemy stun. The head guard shakes the camera with (5,
	/// 1) and the body and leg guards with (2, 0.5f). GuardLow's second argument comes from the
	/// integer Random.Range(0, 2), which returns 0 or 1 because the upper bound is excluded. The
	/// particle is smaller and shorter-lived, fading from white at 0.4 alpha.
	/// </summary>
	protected override   void guardCallback_( int kind )
	{
		Vector2	pos	=	Vector2.zero;
		switch( kind )
		{
			case cHead:
					CameraSetting.setQuake(5 , 1);	//@brief 画面ブレ設定
		            pos				=	getPart( getHeadIndex() ).Position;
			        changeMotion( "GuardTop"	, 0, 1, false );
			        break;
            case cBody:
					CameraSetting.setQuake(2 , 0.5f);	//@brief 画面ブレ設定
		            changeMotion( "GuardMid"	, 0, 1, false );
			        pos				=	getPart( getBodyIndex () ).Position;
			        break;
            case cLeg1:
            case cLeg2:
					CameraSetting.setQuake(2 , 0.5f);	//@brief 画面ブレ設定
		            changeMotion( "GuardLow"	, Random.Range(0, 2 ), 1, false );
			        pos				=	getPart( getLegLIndex () ).Position;
                    break;
		}
		ParticleMgr.Emit( new CreateArgs( )
		{
			ImageIndex			=	Particle.Type_Light,
			Position			=	new MinMaxVector3( pos ),
			Speed				=	new MinMaxVector3( Vector3.zero ),			
			Life				=	new MinMaxFloat( 3 , 6 ),
			Scale				=	new MinMaxVector3( Vector2.one ),
			ScaleFromTo			=	new MinMaxFloat( 0.5f, 1.5f ),
			Gravity				=	new MinMaxFloat( 0 ),
			Order				=	new MinMaxFloat( 10000 ),
			ColorFromTo			=	new MinMaxColor( new Color( 1, 1, 1 , 0.4f ), Color.clear ),
			ShaderType			=	ShaderMgr.ShaderTypeId.Add,
		} , 1);

		base.guardCallback_(kind);
	}


	/// <summary>
	/// Adds nothing to the base damage handling.
	/// </summary>
	protected override void damageCallback_( int kind , DamageType type )
	{
		base.damageCallback_( kind , type );
	}


	/*  @brief  フレーム更新  */
	protected override void charaUpdate_()
	{
		// The base update runs first. IsTurnable is then cleared every frame and set again only in
		// the "Wait" case below, so turning is allowed only while waiting.
		base.charaUpdate_();

		IsTurnable		=	false;

		//@brief 呼吸
		if( !IsEdit )
		{
			// Rate 0.075 and amplitude 1 apply normally, doubled to 0.15 and 2 in any down state.
			// With getTsukareRate() at 0 while standing, Breath rises 0.075 per frame, which gives
			// one sine period in about 84 frames (2π / 0.075).
			float	rate		=	0.075f;
			float	angle		=	1.0f;
			if( CurrentDownState != DownState.None )
			{
				rate	=	0.15f;
				angle	=	2.0f;
			}       
			Breath	+=	rate + getTsukareRate();
			if( !IsFrameSkip )
			{
				DrawBreath		=	Breath;
			}

			// Parts 0 and 1 tilt against the sine and part 2 with it, part 0 at half amplitude;
			// with angle 1 and sine 0.5, that gives -0.25, -0.5 and +0.5. The parts two indices
			// below each hand get a tilt and a vertical offset of the same size.
			addAnglePart(0 , Mathf.Sin(DrawBreath) * -angle * 0.5f );
			addAnglePart(1 , Mathf.Sin(DrawBreath) * -angle );
			addAnglePart(2 , Mathf.Sin(DrawBreath) *  angle );
			addAnglePart(getHandLIndex() - 2 , Mathf.Sin(DrawBreath) * -angle );
			addAnglePart(getHandRIndex() - 2 , Mathf.Sin(DrawBreath) * -angle );
			addOffsetPart(getHandLIndex() - 2 , new Vector2(0 , Mathf.Sin( DrawBreath) * angle ));		
			addOffsetPart(getHandRIndex() - 2 , new Vector2(0 , Mathf.Sin( DrawBreath) * angle ));		




			// This block needs an enemy that reports IsReady. If any of the cNum zones has life
			// below zero (exactly 0 does not count), parts 32 and 33 get a zero offset. Otherwise
			// both shift vertically by 5% of the head-height difference, clamped to ±3. A
			// difference of 40 gives 2, and 100 gives 5, clamped to 3. The enemy's head is read
			// with this character's getHeadIndex().
			if( Enemy && Enemy.IsReady )
			{
				bool	bDead		=	false;
				for( int k = 0 ; k < cNum ; k ++)
				{
					if( getLife( k ) < 0 )
					{
						bDead		=	true;
						break;
					}
				}
				if( !bDead )
				{
					float	posy	=	(getPart(getHeadIndex()).Position.y - Enemy.getPart(getHeadIndex()).Position.y) * 0.05f;
					posy			=	Mathf.Clamp( posy , -3 , 3 );
					addOffsetPart(32 , new Vector2(0 , posy ));		
					addOffsetPart(33 , new Vector2(0 , posy ));		
				}
				else
				{
					addOffsetPart( 32 , new Vector2( 0 , 0 ) );
					addOffsetPart( 33 , new Vector2( 0 , 0 ) );
				}
			}
		}

		setAnimDriven(4);

		input();

		// MotionName is read once, so the switches below follow the motion from the start of this
		// frame. getTemplateData() is null-checked before its Name is compared, and on a match the
		// character is sent to "Wait".
		string	MotionName	=	CurrentMotionName;
		if( ( getTemplateData() != null ) && ( MotionName == getTemplateData().Name ) )
		{
			changeOtherMotion("Wait" , 1 );
		}

		#region 奥手側の当たり判定
		bool	isAttackFrame	=	false;
		if( CurrentMotionEvent != null )
		{
			// isAttackFrame gates the strikeCollision_ calls in the next switch, so hits land only on
			// frames whose motion event contains "Attack".
			isAttackFrame	=	CurrentMotionEvent.Contains( "Attack" );
			// Sound events match by substring and are checked separately. "LightSwing" also
			// contains "Swing", so such an event plays a light swing, a normal swing and two cloth
			// sounds.
			if( CurrentMotionEvent.Contains( "LightSwing" ) )
			{
				playSound( LightSwingSound[ Random.Range( 0 , LightSwingSound.Count ) ] );
				playSound( ClothSound[ Random.Range( 0 , ClothSound.Count ) ] );
			}

			if( CurrentMotionEvent.Contains( "Swing" ) )
			{
				playSound( SwingSound[ Random.Range( 0 , SwingSound.Count  ) ] );
				playSound( ClothSound[ Random.Range( 0 , ClothSound.Count  ) ] );
			}

		}

		#endregion



		// This switch uses MotionName as it was read before the template check, not any
		// motion changed since.
		switch(  MotionName )
		{
			// addTsukare runs on every frame of these motions, not just attack frames: 0.0005 for
			// walking, 0.01 for punches, 0.02 for KickLow and KickMid, and 0.04 for KickMae and
			// KickHigh.
			case "Walk":
			case "Walk2":
			case "Back":
				{
					addTsukare( 0.0005f );
					break;
				}
			case "Punch1":
				{
					addTsukare( 0.01f );
					if( isAttackFrame )
					{
						// strikeCollision_ takes the striking part index and then three numbers.
						// Punch1 passes 25 as the first number, Punch2 and PunchUpper pass 50, and
						// KickMae and KickHigh pass 100.
						strikeCollision_( getHandLIndex() , 25 , 30 , 2);
					}
					break;
				}
			case "Punch2":
				{
					addTsukare( 0.01f );
					if( isAttackFrame )
					{
						strikeCollision_( getHandRIndex() , 50 , 30 , 2);
					}
					break;
				}
			case "PunchUpper":
				{
					addTsukare( 0.01f);
					if( isAttackFrame )
					{
						strikeCollision_( getHandLIndex() , 50 , 30 , 3);
					}
					break;
				}
			case "KickLow":
				{
					addTsukare( 0.02f );
					if( isAttackFrame )
					{
						strikeCollision_( getFootLIndex() , 50 , 30 , 2);
					}
					break;
				}
			case "KickMid":
				{
					addTsukare( 0.02f );
					if( isAttackFrame )
					{
						strikeCollision_( getFootLIndex() , 50 , 30 , 2);
					}
					break;
				}
			case "KickMae":
				{
					addTsukare( 0.04f) ;
					if( isAttackFrame )
					{
						strikeCollision_( getFootLIndex() , 100 , 30 , 3);
					}
					break;
				}
			case "KickHigh":
				{
					addTsukare( 0.04f );
					if( isAttackFrame )
					{
						strikeCollision_( getFootLIndex() , 100 , 30 , 2);
					}
					break;
				}
		}


		#region 防御処理終了
		// Guard and hard-damage motions add 0.01 per frame and go to "Wait" once IsEndMotion is
		// set. The next switch can also call changeOtherMotion for the hard-damage motions in the
		// same frame.
		if(  (MotionName == "GuardTop" )
		  || (MotionName == "GuardMid" )
		  || (MotionName == "GuardLow" )
		  || (MotionName == "Damage_Head_Hard_00" )
		  || (MotionName == "Damage_Body_Hard_00" )
		  || (MotionName == "Damage_Leg_Hard_00" )
		  )
		{
			addTsukare( 0.01f );
			if( IsEndMotion )
			{
				changeOtherMotion( "Wait" , 0 );
			}
		}
		#endregion

		// The parry flags are cleared every frame. ParryWaitHigh sets head and body, and
		// ParryWaitLow sets body and leg, so the flags hold only on frames that start in those
		// stances.
		IsParryHead	=	false;
		IsParryBody	=	false;
		IsParryLeg	=	false;
		#region モーションチェンジ
		switch(  MotionName )
		{
			case "Damage_Head_Hard_00":
			case "Damage_Body_Hard_00":
			case "Damage_Leg_Hard_00":
				{
					// A parry stance can cut into hard damage from key frame 7 onward while parry
					// is held, and holding down picks the low stance.
					if( ( KeyFrameIndex > 6) && IsKeyParry )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "ParryWaitLow", 0, 2 );
						}
						else
						{
							changeOtherMotion( "ParryWaitHigh", 0, 2 );
						}
					}
					break;
				}
			case "ParryWaitHigh":
				{
					IsParryHead	=	true;
					IsParryBody	=	true;
					// When the stance ends with parry still held, it restarts two key frames
					// before its end; with 10 key frames it resumes at 8 and loops that tail.
					// Releasing parry after key frame 1 returns to "Wait" early.
					if( IsEndMotion )
					{
						if( IsKeyParry )
						{
							changeMotion( MotionName , getMotionData().getKeyLength() - 2 , 2 , false );
						}
						else
						{
							changeOtherMotion( "Wait", 0, 2 );
						}
					}
					else if( !IsKeyParry && ( KeyFrameIndex > 1 ))
					{
						changeOtherMotion( "Wait", 0, 2 );
					}
					break;
				}
			// Same rules as ParryWaitHigh, but this stance sets the body and leg flags.
			case "ParryWaitLow":
				{
					IsParryBody	=	true;
					IsParryLeg	=	true;
					if( IsEndMotion )
					{
						if( IsKeyParry )
						{
							changeMotion( MotionName , getMotionData().getKeyLength() - 2 , 2 , false );
						}
						else
						{
							changeOtherMotion( "Wait", 0, 2 );
						}
					}
					else if( !IsKeyParry && ( KeyFrameIndex > 1 ))
					{
						changeOtherMotion( "Wait", 0, 2 );
					}
					break;
				}
			case "ParryTop":
			case "ParryMid":
			case "ParryLow":
				{
					// After a parry, front sets a horizontal push of -5·Frip and back sets
					// +5·Frip; if both are held, back is written last. Punches and kicks can chain
					// in from any key frame.
					if( IsKeyFront )
					{
						MainCharaPoint.ExtMoveHorizon	=	Frip * -5;
					}
					if( IsKeyBack  )
					{
						MainCharaPoint.ExtMoveHorizon	=	Frip * 5;
					}
					if( IsKeyPunch )
					{
						if( IsKeyUp )
						{
							changeOtherMotion( "PunchUpper"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "Punch1"		, 0	,1);
						}
					}
					if( IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 0	,2);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 0	,2);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 0	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"	, 0);
					}
					break;
				}
			case "Wait":
				{
					// Parry, movement, punch and kick are each checked in turn and call
					// changeOtherMotion on their own, so one frame can request several motions.
					IsTurnable	=	true;
					if( IsKeyParry )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "ParryWaitLow", 0, 2 );
						}
						else
						{
							changeOtherMotion( "ParryWaitHigh", 0, 2 );
						}
					}
					if( IsKeyBack )
					{
						changeOtherMotion( "Back"					,0);
					}
					else if( IsKeyFront )
					{
						changeOtherMotion( "Walk"					,0);
					}
					if( IsKeyPunch )
					{
						if( IsKeyUp )
						{
							changeOtherMotion( "PunchUpper"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "Punch1"		, 0	,1);
						}
					}
					if( IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 0	,2);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 0	,2);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 0	,1);
						}
					}
					break;
				}

			case "Walk":
				{
					// Walk hands over to "Walk2" only if front is held at exactly key frame 4.
					if( IsKeyFront && ( KeyFrameIndex == 4 ) )
					{
						changeOtherMotion( "Walk2"				,0,2);
					}
					if( IsKeyBack )
					{
						changeOtherMotion( "Back"				,0,3);
					}
					if( IsKeyPunch )
					{
						changeOtherMotion( "Punch1"				,2,2);
					}
					if( IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 1	,1);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 0	,1);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 2	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0);
					}
					break;
				}
			// Walk2 has no forward transition. Once it ends, "Wait" can start "Walk" again on a
			// later frame.
			case "Walk2":
				{
					if( IsKeyBack )
					{
						changeOtherMotion( "Back"				,0,3);
					}
					if( IsKeyPunch )
					{
						changeOtherMotion( "Punch1"				,2,2);
					}
					if( IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 1	,1);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 0	,1);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 0	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 2	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0);
					}
					break;
				}
			// Back can only turn into "Walk" or end in "Wait"; it has no attack transitions.
			case "Back":
				{
					if( IsKeyFront )
					{
						changeOtherMotion( "Walk"				,0,2);
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0,2);
					}
					break;
				}

			// PunchUpper chains only into kicks, so a punch press does nothing until it ends.
			case "PunchUpper":
				{
					if( IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 1	,1);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 1	,3);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 1	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 2	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0,2);
					}
					break;
				}
			case "Punch1":
			case "Punch2":
				{
					// After key frame 1, repeated punch presses alternate Punch1 → Punch2 →
					// Punch1, and holding up switches to PunchUpper instead. Kicks can cancel
					// after key frame 2.
					if( ( KeyFrameIndex > 1 ) && IsKeyPunch )
					{
						if( IsKeyUp )
						{
							changeOtherMotion( "PunchUpper"	, 2	,2);
						}
						else if( MotionName == "Punch1" )
						{
							changeOtherMotion( "Punch2"	, 2	,2);
						}
						else
						{
							changeOtherMotion( "Punch1"	, 2	,2);
						}
					}
					if( ( KeyFrameIndex > 2) &&  IsKeyKick )
					{
						if( IsKeyDown )
						{
							changeOtherMotion( "KickLow"	, 1	,1);
						}
						else if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 1	,3);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 1	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 2	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0);
					}
					break;
				}

			case "KickLow":
				{
					// KickLow takes a kick after key frame 3 but a punch only after key frame 5. A
					// kick with no direction goes to KickMid, and KickLow never chains into
					// itself.
					if( ( KeyFrameIndex > 5 ) && IsKeyPunch )
					{
						if( IsKeyUp )
						{
							changeOtherMotion( "PunchUpper"	, 2	,2);
						}
						else
						{
							changeOtherMotion( "Punch1", 1 ,1);
						}
					}
					if( ( KeyFrameIndex > 3) && IsKeyKick )
					{
						if( IsKeyFront )
						{
							changeOtherMotion( "KickMae"	, 1	,1);
						}
						else if( IsKeyUp )
						{
							changeOtherMotion( "KickHigh"	, 2	,1);
						}
						else
						{
							changeOtherMotion( "KickMid"	, 2	,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0);
					}
					break;
				}
			case "KickMid":
				{
					// The punch, the up-kick to KickHigh and the return to "Wait" are all checked
					// only after key frame 5.
					if( KeyFrameIndex > 5 )
					{
						if( IsKeyPunch )
						{
							if( IsKeyUp )
							{
								changeOtherMotion( "PunchUpper"	, 2	,2);
							}
							else
							{
								changeOtherMotion( "Punch1", 1 ,1);
							}
						}
						if( IsKeyKick )
						{
							if( IsKeyUp )
							{
								changeOtherMotion( "KickHigh"	, 2	,1);
							}
						}
						if( IsEndMotion )
						{
							changeOtherMotion( "Wait"				,0);
						}
					}
					break;
				}
			case "KickHigh":
				{
					// After key frame 7, KickHigh allows a Punch1 follow-up and the return to
					// "Wait"; it has no kick follow-up.
					if( KeyFrameIndex > 7 )
					{
						if( IsKeyPunch )
						{
							changeOtherMotion( "Punch1", 1 ,1);
						}
						if( IsEndMotion )
						{
							changeOtherMotion( "Wait"				,0);
						}
					}
					break;
				}
			case "KickMae":
				{
					// KickMae chains only into punches, after key frame 5.
					if( ( KeyFrameIndex > 5 ) && IsKeyPunch )
					{
						if( IsKeyUp )
						{
							changeOtherMotion( "PunchUpper"	, 2	,2);
						}
						else
						{
							changeOtherMotion( "Punch1", 1 ,1);
						}
					}
					if( IsEndMotion )
					{
						changeOtherMotion( "Wait"				,0);
					}
					break;
				}
		}
#endregion
	}
}
