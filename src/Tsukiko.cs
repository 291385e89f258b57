/*
 * Defines a playable fighter on top of CharaBase. Start loads cloth sounds and the doll, sizes
 * four collision boxes and attaches them to doll parts, and assigns which parts take blood, aza
 * and yogore marks for each hit kind. It then fills the damage motions and parry thresholds. The
 * parry and guard callbacks pick a reaction motion for the hit kind and emit one light particle at
 * the matching part. Each frame, charaUpdate_ applies breathing sway and head tracking, plays
 * sounds named by motion events, and charges fatigue and strikes for the captured motion name; a
 * second switch on that same name then turns key flags into the next motion.
 */
using MelbeFen;
using MelbeFen.Graphics;
using MelbeFen.Graphics.Particle;
using System.Collections.Generic;
using UnityEngine;

public class Tsukiko : CharaBase
{
    //=========================================================
    // メンバ変数
    //=========================================================

    protected List<string> ClothSound = new List<string>();

    /// <summary>
    /// Phase accumulator for the idle sway. It grows on every non-edit frame by breathRate plus
    /// getTsukareRate, so fatigue speeds up the sway.
    /// </summary>
    float Breath = 0;
    /// <summary>
    /// Phase actually used for the sway angles. It is refreshed from Breath only on frames where
    /// IsFrameSkip is false, so skipped frames keep the previous phase.
    /// </summary>
    float DrawBreath = 0;
    //=========================================================
    // public
    //=========================================================
    /// <summary>
    /// 頭部のPart番号を返します
    /// </summary>
    public override int getHeadIndex()
    {
        // charaUpdate_ also looks up the enemy's part at this same index when tracking head
        // height, so the value is used against both dolls.
        return 0;
    }

    /// <summary>
    /// 胴体のPart番号を返します
    /// </summary>
    public override int getBodyIndex()
    {
        return 4;
    }

    /// <summary>
    /// 左腕のPart番号を返します
    /// </summary>
    public override int getHandLIndex()
    {
        // charaUpdate_ sways part 5 (this index minus 2) as the left upper arm; the right side
        // uses 10 minus 2, which is part 8.
        return 7;
    }

    /// <summary>
    /// 右腕のPart番号を返します
    /// </summary>
    public override int getHandRIndex()
    {
        return 10;
    }

    /// <summary>
    /// 左足のPart番号を返します
    /// </summary>
    public override int getLegLIndex()
    {
        // Both leg kinds in the parry and guard callbacks take their effect position from this
        // part, so a right-leg hit also flashes at the left leg.
        return 12;
    }

    /// <summary>
    /// 右足のPart番号を返します
    /// </summary>
    public override int getLegRIndex()
    {
        return 16;
    }

    /// <summary>
    /// 左脚のPart番号を返します
    /// </summary>
    public override int getFootLIndex()
    {
        // KickLow and KickMid strike with this part, while KickHigh uses getFootRIndex.
        return 14;
    }

    /// <summary>
    /// 右脚のPart番号を返します
    /// </summary>
    public override int getFootRIndex()
    {
        return 18;
    }

    //=========================================================
    // プロテクト
    //=========================================================

    protected override void Start()
    {
        // Timing starts only after base.Start, so the logged time covers sound loading, the doll
        // load and the first motion change.
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        base.Start();

        sw.Start();

        // Builds the names Cloth_00 through Cloth_06; the "00" format pads single digits to two
        // places.
        for (int i = 0; i < 7; ++i)
        {
            ClothSound.Add("Cloth_" + i.ToString("00"));
        }

        foreach (string name in ClothSound)
        {
            // Each sound is loaded under its bare name, and playSound later receives the same bare
            // name from ClothSound.
            loadSound(name, "Sound/" + name);
        }

        // Both player ids load the same doll; any other PlayerId skips loadDoll entirely.
        if (PlayerId == 0)
        {
            loadDoll("Tsukiko");
        }
        else if (PlayerId == 1)
        {
            loadDoll("Tsukiko");
        }

        changeMotion("Wait", 0, 0, true);
        sw.Stop();
        // Elapsed milliseconds go to the log window under the character's name after the Wait
        // motion has been set.
        MelbeFen.ToolBase.LogWindow.AddLog("Tsukiko", "LoadTime:" + sw.ElapsedMilliseconds + "ms");

        CharaPointOffset = new Vector3(0, 10, 0);

        // All four collision boxes are 32 by 32. Each is then registered against a named doll
        // part.
        CollisionHead.Size = Vector2.one * 32;
        CollisionBody.Size = Vector2.one * 32;
        CollisionLeg1.Size = Vector2.one * 32;
        CollisionLeg2.Size = Vector2.one * 32;

        registCollisionParent(CollisionHead, getPart("Head"));
        registCollisionParent(CollisionBody, getPart("BodyMid"));
        registCollisionParent(CollisionLeg1, getPart("LegL2"));
        registCollisionParent(CollisionLeg2, getPart("LegR2"));

        // Marks which doll parts show blood, aza and yogore for hits of each collision kind. A
        // head hit covers hair, head, neck, upper torso and both upper arms for blood.
        setApplyBloodParts_(cHead, getPart("FrontHair"));
        setApplyBloodParts_(cHead, getPart("Head"));
        setApplyBloodParts_(cHead, getPart("Neck"));
        setApplyBloodParts_(cHead, getPart("BodyTop"));
        setApplyBloodParts_(cHead, getPart("BodyMid"));
        setApplyBloodParts_(cHead, getPart("ArmL1"));
        setApplyBloodParts_(cHead, getPart("ArmR1"));

        setApplyAzaParts_(cHead, getPart("Head"));
        setApplyAzaParts_(cHead, getPart("Neck"));

        setApplyYogoreParts_(cHead, getPart("FrontHair"));

        // A body hit marks both arms and hands with aza and the three torso parts with yogore.
        setApplyAzaParts_(cBody, getPart("ArmL1"));
        setApplyAzaParts_(cBody, getPart("ArmL2"));
        setApplyAzaParts_(cBody, getPart("HandL"));
        setApplyAzaParts_(cBody, getPart("ArmR1"));
        setApplyAzaParts_(cBody, getPart("ArmR2"));
        setApplyAzaParts_(cBody, getPart("HandR"));
        setApplyYogoreParts_(cBody, getPart("BodyTop"));
        setApplyYogoreParts_(cBody, getPart("BodyMid"));
        setApplyYogoreParts_(cBody, getPart("BodyBottom"));

        // Each leg kind marks only the leg and foot parts of its own side with yogore.
        setApplyYogoreParts_(cLeg1, getPart("LegL1"));
        setApplyYogoreParts_(cLeg1, getPart("LegL2"));
        setApplyYogoreParts_(cLeg1, getPart("FootL"));
        setApplyYogoreParts_(cLeg1, getPart("FootL2"));
        setApplyYogoreParts_(cLeg1, getPart("FootL3"));

        setApplyYogoreParts_(cLeg2, getPart("LegR1"));
        setApplyYogoreParts_(cLeg2, getPart("LegR2"));
        setApplyYogoreParts_(cLeg2, getPart("FootR"));
        setApplyYogoreParts_(cLeg2, getPart("FootR2"));
        setApplyYogoreParts_(cLeg2, getPart("FootR3"));

        PostStart();

        // These lists are indexed by collision kind. cHead receives no extra motions here, and
        // both leg kinds share the same light and hard entries.
        MotionDamageCommonLight[cBody].Add("Damage_Head_Light_00");
        MotionDamageCommonLight[cLeg1].Add("Damage_Head_Light_00");
        MotionDamageCommonLight[cLeg2].Add("Damage_Head_Light_00");
        MotionDamageCommonHard[cBody].Add("Damage_Body_Hard_00");
        MotionDamageCommonHard[cLeg1].Add("Damage_Leg_Hard_00");
        MotionDamageCommonHard[cLeg2].Add("Damage_Leg_Hard_00");

        // All four kinds share the same parry threshold of 60.
        mParryThreshold[cHead] = 60;
        mParryThreshold[cBody] = 60;
        mParryThreshold[cLeg1] = 60;
        mParryThreshold[cLeg2] = 60;
    }

    /// <summary>
    /// Receives the collision kind that was parried. It picks a parry motion, stuns the enemy,
    /// flashes a cyan light at the parried part and then defers to the base.
    /// </summary>
    protected override void parryCallback_(int kind)
    {
        // Stays zero for any kind outside the switch cases, so the flash would then be emitted at
        // the origin.
        Vector2 pos = Vector2.zero;

        switch(kind)
        {
            // Head and body each pick between two motions at even odds, since Random.Range(0, 100)
            // < 50 covers 0 to 49. The int overload excludes its upper bound, so the second
            // argument is 0, 1 or 2.
            case cHead: pos = getPart(getHeadIndex()).Position; if (Random.Range(0, 100) < 50) { changeMotion("ParryTop", Random.Range(0, 3), 1.0f); } else { changeMotion("ParryTop2", Random.Range(0, 3), 1.0f); } break;
            case cBody: if (Random.Range(0, 100) < 50) { changeMotion("ParryMid", Random.Range(0, 3), 1.0f); } else { changeMotion("ParryMid2", Random.Range(0, 3), 1.0f); } pos = getPart(getBodyIndex()).Position; break;
            // Low parries always pass 0 as the second argument and have only one motion.
            case cLeg1: case cLeg2: changeMotion("ParryLow", 0, 1.0f); pos = getPart(getLegLIndex()).Position; break;
        }

        // A just-parry rate below 0.15 gives a stun of 30; anything else, including exactly 0.15,
        // gives 3.
        if (getJustParryRate(kind) < 0.15f)
        {
            Enemy.setParryStun(30);
        }
        else
        {
            Enemy.setParryStun(3);
        }

        // Emits one additive particle with life drawn from 6 to 10, scale range 0.5 to 2.5, no
        // gravity, and color running from opaque cyan to clear.
        ParticleMgr.Emit(new CreateArgs
        {
            ImageIndex = Particle.Type_Light,
            Position = new MelbeFen.Math.MinMaxVector3(pos),
            Speed = new MelbeFen.Math.MinMaxVector3(Vector3.zero),
            Life = new MelbeFen.Math.MinMaxFloat(6, 10),
            Scale = new MelbeFen.Math.MinMaxVector3(Vector2.one),
            ScaleFromTo = new MelbeFen.Math.MinMaxFloat(0.5f, 2.5f),
            Gravity = new MelbeFen.Math.MinMaxFloat(0),
            Order = new MelbeFen.Math.MinMaxFloat(10000),
            ColorFromTo = new MelbeFen.Math.MinMaxColor(new Color(0, 1, 1, 1), Color.clear),
            ShaderType = ShaderMgr.ShaderTypeId.Add
        }, 1);

        // Base handling runs last, after the motion and the effect are set.
        base.parryCallback_(kind);
    }

    /// <summary>
    /// Guard reaction for the blocked kind: a camera quake, a guard motion and a faint light at the
    /// guarded part, followed by the base call.
    /// </summary>
    protected override void guardCallback_(int kind)
    {
        Vector2 pos = Vector2.zero;

        switch (kind)
        {
            // Head guards shake the camera with (5, 1), which is stronger than the (2, 0.5) used
            // for body and legs.
            case cHead: CameraSetting.setQuake(5, 1);  pos = getPart(getHeadIndex()).Position; changeMotion("GuardTop", 0, 1.0f); break;
            case cBody: CameraSetting.setQuake(2, 0.5f); changeMotion("GuardMid", 0, 1.0f); pos = getPart(getBodyIndex()).Position; break;
            // Leg guards pass a random 0 or 1 as the second argument to the motion change.
            case cLeg1: case cLeg2: CameraSetting.setQuake(2, 0.5f); changeMotion("GuardLow", Random.Range(0, 2), 1); pos = getPart(getLegLIndex()).Position; break;
        }

        // Uses the same setup as the parry flash but shorter (life 3 to 6), smaller (0.5 to 1.5)
        // and a faint white at alpha 0.4.
        ParticleMgr.Emit(new CreateArgs
        {
            ImageIndex = Particle.Type_Light,
            Position = new MelbeFen.Math.MinMaxVector3(pos),
            Speed = new MelbeFen.Math.MinMaxVector3(Vector3.zero),
            Life = new MelbeFen.Math.MinMaxFloat(3, 6),
            Scale = new MelbeFen.Math.MinMaxVector3(Vector2.one),
            ScaleFromTo = new MelbeFen.Math.MinMaxFloat(0.5f, 1.5f),
            Gravity = new MelbeFen.Math.MinMaxFloat(0),
            Order = new MelbeFen.Math.MinMaxFloat(10000),
            ColorFromTo = new MelbeFen.Math.MinMaxColor(new Color(1, 1, 1, 0.4f), Color.clear),
            ShaderType = ShaderMgr.ShaderTypeId.Add
        }, 1);

        base.guardCallback_(kind);
    }

    protected override void damageCallback_(int kind, DamageType type)
    {
        base.damageCallback_(kind, type);
    }

    /// <summary>
    /// Per-frame logic in three stages: procedural sway and enemy tracking, then motion-event
    /// sounds with fatigue and strikes, then a motion-name state machine that reads keys and
    /// requests the next motion.
    /// </summary>
    protected override void charaUpdate_()
    {
        base.charaUpdate_();

        // Cleared every frame and set again only in the Wait and Wait2 cases below, so turning is
        // allowed only while idle.
        IsTurnable = false;

        // Sway and tracking are skipped entirely in edit mode, and Breath then stops advancing.
        if (IsEdit == false)
        {
            // Normal sway advances 0.075 per frame with amplitude 1. While down it doubles to 0.15
            // and 2.
            float breathRate = 0.075f;
            float moveRate = 1;

            if (CurrentDownState != DownState.None)
            {
                breathRate = 0.15f; moveRate = 2;
            }

            // 常時アニメーション.
            Breath += breathRate + getTsukareRate();
            // Example: at rest with a getTsukareRate of 0.025, the phase grows 0.1 per frame,
            // completing a full sine cycle of 2π in about 63 frames.
            if (!IsFrameSkip)
            {
                DrawBreath = Breath;
            }

            // Parts 0, 1 and 2 and the upper arms (5 and 8) swing with one sine. Part 0 moves at
            // half amplitude, and part 2 moves opposite to the others.
            addAnglePart(0, Mathf.Sin(DrawBreath) * -moveRate * 0.5f);
            addAnglePart(1, Mathf.Sin(DrawBreath) * -moveRate);
            addAnglePart(2, Mathf.Sin(DrawBreath) * moveRate);
            addAnglePart(getHandLIndex() - 2, Mathf.Sin(DrawBreath) * -moveRate);
            addAnglePart(getHandRIndex() - 2, Mathf.Sin(DrawBreath) * -moveRate);

            // The same two upper-arm parts also bob vertically in step with that sine.
            addOffsetPart(getHandLIndex() - 2, new Vector2(0, Mathf.Sin(DrawBreath) * moveRate));
            addOffsetPart(getHandRIndex() - 2, new Vector2(0, Mathf.Sin(DrawBreath) * moveRate));

            // 追従.
            if (Enemy && Enemy.IsReady)
            {
                // Tracking stops once any collision kind has negative life; a life of exactly 0
                // still counts as alive.
                bool bDead = false;

                for (int i = 0; i < cNum; ++i)
                {
                    if (getLife(i) < 0) { bDead = true; break; }
                }

                if (!bDead)
                {
                    // Offset is this head's height minus the enemy's, times 0.05. Example: a 40
                    // unit difference gives 2, and any difference beyond 60 clamps to 3 (or to -3
                    // on the other side).
                    float ofs = (getPart(getHeadIndex()).Position.y - Enemy.getPart(getHeadIndex()).Position.y) * 0.05f;

                    ofs = Mathf.Clamp(ofs, -3, 3);
                    addOffsetPart(32, new Vector2(0, ofs)); // 左.
                    addOffsetPart(33, new Vector2(0, ofs)); // 右.
                }
                else
                {
                    // In the dead case a zero offset is still added to both parts.
                    addOffsetPart(32, new Vector2(0, 0));
                    addOffsetPart(33, new Vector2(0, 0));
                }
            }
        }

        setAnimDriven(3);

        // Runs before the key-driven switches below read their key flags.
        input();

        // The name is captured once, so a motion change made by the first switch does not alter
        // which case the second switch runs this frame.
        string name = CurrentMotionName;

        // When the current motion is the template data's own motion, it is replaced by Wait at
        // once.
        if ((getTemplateData() != null) && (name == getTemplateData().Name))
        {
            changeOtherMotion("Wait", 1, 1, false);
        }

        bool isAttackFrame = false;

        // Null when the frame has no event. Matching is by substring, so one event can trigger
        // several sounds. An event containing LightSwing also contains Swing, so both swing sounds
        // play.
        if(CurrentMotionEvent != null)
        {
            isAttackFrame = CurrentMotionEvent.Contains("Attack");

            if (CurrentMotionEvent.Contains("LightSwing"))
            {
                // With int arguments, Random.Range excludes the upper bound, so each index lands
                // inside its list; ClothSound always holds the seven names added in Start.
                playSound(LightSwingSound[Random.Range(0, LightSwingSound.Count)]);
            }

            if (CurrentMotionEvent.Contains("Swing"))
            {
                playSound(SwingSound[Random.Range(0, SwingSound.Count)]);
            }

            if(CurrentMotionEvent.Contains("Cloth"))
            {
                playSound(ClothSound[Random.Range(0, ClothSound.Count)]);
            }
        }

        // Stays false without an enemy; when true, every strike below uses the larger of its two
        // values.
        bool bParryTarget = false;
        if (Enemy)
        {
            bParryTarget = Enemy.IsParryStun;
        }

        // First switch: charges fatigue every frame of the motion and, on frames whose event
        // contains Attack, calls strikeCollision_ with the limb for that attack.
        switch (name)
        {
            case "Walk":
            case "Back":
                {
                    // Walking costs 0.0005 per frame, one twentieth of a punch frame's 0.01.
                    addTsukare(0.0005f);
                }
                break;

            case "Punch1":
                {
                    addTsukare(0.01f);

                    if (isAttackFrame)
                    {
                        // Punch1 strikes with the right hand and Punch2 with the left. The last
                        // argument is 3 only here; every other attack passes 2.
                        strikeCollision_(getHandRIndex(), bParryTarget ? 25 : 10, 30, 3);
                    }
                }
                break;

            case "Punch2":
                {
                    addTsukare(0.01f);

                    if (isAttackFrame)
                    {
                        strikeCollision_(getHandLIndex(), bParryTarget ? 25 : 10, 30, 2);
                    }
                }
                break;

            case "PunchUpper":
                {
                    addTsukare(0.02f);

                    if (isAttackFrame)
                    {
                        // The uppercut costs double a plain punch in fatigue and strikes for 15,
                        // or 30 against a stunned enemy.
                        strikeCollision_(getHandRIndex(), bParryTarget ? 30 : 15, 30, 2);
                    }
                }
                break;

            case "KickLow":
                {
                    addTsukare(0.02f);

                    if (isAttackFrame)
                    {
                        // KickLow has the smallest first value (5, or 15 against a stunned enemy)
                        // and is the only attack whose third argument is 50 instead of 30.
                        strikeCollision_(getFootLIndex(), bParryTarget ? 15 : 5, 50, 2);
                    }
                }
                break;

            case "KickMid":
                {
                    addTsukare(0.02f);

                    if (isAttackFrame)
                    {
                        // KickMid strikes for 35, or 50 when the enemy is stunned, at the same
                        // 0.02 fatigue as KickLow.
                        strikeCollision_(getFootLIndex(), bParryTarget ? 50 : 35, 30, 2);
                    }
                }
                break;

            case "KickHigh":
                {
                    addTsukare(0.04f);

                    if (isAttackFrame)
                    {
                        // KickHigh is the only attack with the right foot, and it has the highest
                        // values (40 or 60) and the highest fatigue (0.04).
                        strikeCollision_(getFootRIndex(), bParryTarget ? 60 : 40, 30, 2);
                    }
                }
                break;


            case "GuardTop":
            case "GuardMid":
            case "GuardLow":
            case "Damage_Head_Hard_00":
            case "Damage_Body_Hard_00":
            case "Damage_Leg_Hard_00":
                {
                    // Guard and hard-damage motions cost 0.01 per frame and request Wait once the
                    // motion ends.
                    addTsukare(0.01f);

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait");
                    }
                }
                break;
        }

        // Default parry flags for this frame: with the parry key held, head, body and leg each
        // pass an independent 50% roll. The stance and parry cases below overwrite them.
        IsParryHead = IsKeyParry && (Random.Range(0, 100) < 50);
        IsParryBody = IsKeyParry && (Random.Range(0, 100) < 50);
        IsParryLeg = IsKeyParry && (Random.Range(0, 100) < 50);

        switch (name)
        {
            case "Damage_Head_Hard_00":
            case "Damage_Body_Hard_00":
            case "Damage_Leg_Hard_00":
                {
                    // Hard damage can be cancelled into a parry stance only after keyframe 6, with
                    // the down key choosing the low stance.
                    if(KeyFrameIndex > 6)
                    {
                        if(IsKeyParry)
                        {
                            if (IsKeyDown)
                            {
                                changeOtherMotion("ParryWaitLow", 0, 2);
                            }
                            else
                            {
                                changeOtherMotion("ParryWaitHigh", 0, 2);
                            }
                        }
                    }
                }
                break;

            case "ParryWaitHigh":
                {
                    // The high stance always covers head and body and covers the legs 75% of the
                    // time.
                    IsParryHead = true;
                    IsParryBody = true;
                    IsParryLeg = Random.Range(0, 100) < 75;


                    // Holding down moves to the low stance, and releasing the parry key drops to
                    // Wait2; both pass the current KeyFrameIndex along.
                    if (IsKeyParry)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("ParryWaitLow", KeyFrameIndex, 2);
                        }
                    }
                    else
                    {
                        changeOtherMotion("Wait2", KeyFrameIndex, 2);
                    }
                }
                break;

            case "ParryWaitLow":
                {
                    // Mirror of the high stance: body and legs are always covered, the head 75% of
                    // the time, and the up key switches back to high.
                    IsParryHead = Random.Range(0, 100) < 75;
                    IsParryBody = true;
                    IsParryLeg = true;

                    if (IsKeyParry)
                    {
                        if (IsKeyUp)
                        {
                            changeOtherMotion("ParryWaitHigh", KeyFrameIndex, 2);
                        }
                    }
                    else
                    {
                        changeOtherMotion("Wait2", KeyFrameIndex, 2);
                    }
                }
                break;

            case "ParryTop":
            case "ParryTop2":
            case "ParryMid":
            case "ParryMid2":
            case "ParryLow":
                {
                    // Every area is parried while a parry motion plays. Front pushes by -15 times
                    // Frip and back by +15 times Frip.
                    IsParryHead = true;
                    IsParryBody = true;
                    IsParryLeg = true;

                    if (IsKeyFront)
                    {
                        MainCharaPoint.ExtMoveHorizon = -15 * Frip;
                    }

                    if (IsKeyBack)
                    {
                        MainCharaPoint.ExtMoveHorizon = 15 * Frip;
                    }

                    // Punch is checked before kick, so with both keys held the kick's
                    // changeOtherMotion call is made second.
                    if (IsKeyPunch)
                    {
                        if(IsKeyFront)
                        {
                            changeOtherMotion("Punch2", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Punch1", 0, 1);
                        }
                    }

                    if (IsKeyKick)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("KickLow", 0, 2);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("KickHigh", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("KickMid", 0, 1);
                        }
                    }

                    // When the motion ends, a held parry key re-enters a stance (down picks low);
                    // otherwise the character returns to Wait.
                    if (IsEndMotion)
                    {
                        if (IsKeyParry)
                        {
                            if (IsKeyDown)
                            {
                                changeOtherMotion("ParryWaitLow", 0, 2);
                            }
                            else
                            {
                                changeOtherMotion("ParryWaitHigh", 0, 2);
                            }
                        }
                        else
                        {
                            changeOtherMotion("Wait");
                        }
                    }
                }
                break;

            case "Wait":
                {
                    IsTurnable = true;

                    // Checks run in the order parry, movement, punch, kick, so several presses in
                    // one frame issue their changes in that order.
                    if (IsKeyParry)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("ParryWaitLow", KeyFrameIndex, 2);
                        }
                        else
                        {
                            changeOtherMotion("ParryWaitHigh", KeyFrameIndex, 2);
                        }
                    }

                    if (IsKeyBack)
                    {
                        changeOtherMotion("Back", 0, 1);
                    }
                    else if (IsKeyFront)
                    {
                        changeOtherMotion("Walk", 0, 1);
                    }

                    if (IsKeyPunch)
                    {
                        if (IsKeyFront)
                        {
                            // Punch2 from idle passes 3 as its second argument, as the Punch1
                            // combo does, while PunchUpper and Punch1 pass 0.
                            changeOtherMotion("Punch2", 3, 1);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("PunchUpper", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Punch1", 0, 1);
                        }
                    }

                    if (IsKeyKick)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("KickLow", 0, 2);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("KickHigh", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("KickMid", 0, 1);
                        }
                    }

                    // At the end of an idle motion there is a 15% chance of a new pick, half Wait
                    // and half Wait2 (7.5% each); otherwise no change is requested here.
                    if(IsEndMotion && (Random.Range(0, 100) < 15))
                    {
                        if(Random.Range(0, 100) < 50)
                        {
                            changeOtherMotion("Wait", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Wait2", 0, 1);
                        }
                    }
                }
                break;
            // Wait2 handles keys exactly like Wait, including the 15% reshuffle at the end.
            case "Wait2":
                {
                    IsTurnable = true;

                    if (IsKeyParry)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("ParryWaitLow", KeyFrameIndex, 2);
                        }
                        else
                        {
                            changeOtherMotion("ParryWaitHigh", KeyFrameIndex, 2);
                        }
                    }

                    if (IsKeyBack)
                    {
                        changeOtherMotion("Back", 0, 1);
                    }
                    else if (IsKeyFront)
                    {
                        changeOtherMotion("Walk", 0, 1);
                    }

                    if (IsKeyPunch)
                    {
                        if (IsKeyFront)
                        {
                            changeOtherMotion("Punch2", 3, 1);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("PunchUpper", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Punch1", 0, 1);
                        }
                    }

                    if (IsKeyKick)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("KickLow", 0, 2);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("KickHigh", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("KickMid", 0, 1);
                        }
                    }

                    if (IsEndMotion && (Random.Range(0, 100) < 15))
                    {
                        if (Random.Range(0, 100) < 50)
                        {
                            changeOtherMotion("Wait", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Wait2", 0, 1);
                        }
                    }
                }
                break;

            // Back here passes 3 as the last argument, where the idle states pass 1.
            case "Walk":
                {
                    if (IsKeyBack)
                    {
                        changeOtherMotion("Back", 0, 3);
                    }

                    if (IsKeyPunch)
                    {
                        // Punch2 needs front held and the enemy more than 200 away. Closer than
                        // that, the press falls through to the up check and then to Punch1.
                        if (IsKeyFront && (DistanceToEnemy > 200.0f))
                        {
                            changeOtherMotion("Punch2", 0, 2);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("PunchUpper", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("Punch1", 0, 1);
                        }
                    }

                    if (IsKeyKick)
                    {
                        if (IsKeyDown)
                        {
                            // KickLow from a walk passes 1 as the last argument, where the idle
                            // states pass 2.
                            changeOtherMotion("KickLow", 0, 1);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("KickHigh", 0, 1);
                        }
                        else
                        {
                            changeOtherMotion("KickMid", 0, 1);
                        }
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait");
                    }
                }
                break;

            case "Back":
                {
                    // Back only reads the front key and the end of the motion; attacks and parry
                    // are not checked here.
                    if (IsKeyFront)
                    {
                        changeOtherMotion("Walk", 0, 2);
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait", 0, 2);
                    }
                }
                break;

            case "PunchUpper":
                {
                    // Only kicks can follow an uppercut, with KickHigh and KickMid passing 1 and 2
                    // as the second argument instead of 0.
                    if (IsKeyKick)
                    {
                        if (IsKeyDown)
                        {
                            changeOtherMotion("KickLow", 0, 1);
                        }
                        else if (IsKeyUp)
                        {
                            changeOtherMotion("KickHigh", 1, 1);
                        }
                        else
                        {
                            changeOtherMotion("KickMid", 2, 1);
                        }
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait", 0, 2);
                    }
                }
                break;

            case "Punch1":
            case "Punch2":
                {
                    // Combo windows open by keyframe: punch after 1, kick after 2, back-step after
                    // 4. Example: at keyframe 3 a held punch and kick both issue changes, with the
                    // kick's coming second.
                    if (KeyFrameIndex > 1)
                    {
                        if (IsKeyPunch)
                        {
                            // Only Punch1 chains into Punch2; Punch2 cannot chain into another
                            // punch.
                            if (name == "Punch1")
                            {
                                changeOtherMotion("Punch2", 3, 1);
                            }
                        }
                    }

                    if (KeyFrameIndex > 2)
                    {
                        if (IsKeyKick)
                        {
                            if (IsKeyDown)
                            {
                                changeOtherMotion("KickLow", 0, 1);
                            }
                            else if (IsKeyUp)
                            {
                                changeOtherMotion("KickHigh", 1, 1);
                            }
                            else
                            {
                                changeOtherMotion("KickMid", 2, 1);
                            }
                        }
                    }

                    if (KeyFrameIndex > 4)
                    {
                        if (IsKeyBack)
                        {
                            changeOtherMotion("Back", 0, 1);
                        }
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait", 0, 1);
                    }
                }
                break;

            case "KickLow":
                {
                    // Punches are accepted after keyframe 2 and follow-up kicks after 3. Without a
                    // down check here, any kick press other than up goes to KickMid.
                    if (KeyFrameIndex > 2)
                    {
                        if (IsKeyPunch)
                        {
                            if (IsKeyUp)
                            {
                                changeOtherMotion("PunchUpper", 0, 1);
                            }
                            else
                            {
                                // The only transition in this switch that relies entirely on
                                // changeOtherMotion's default arguments.
                                changeOtherMotion("Punch1");
                            }
                        }
                    }

                    if (KeyFrameIndex > 3)
                    {
                        if (IsKeyKick)
                        {
                            if (IsKeyUp)
                            {
                                changeOtherMotion("KickHigh", 2, 1);
                            }
                            else
                            {
                                changeOtherMotion("KickMid", 2, 1);
                            }
                        }
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait", 0, 1);
                    }
                }
                break;

            case "KickMid":
                {
                    // Punch and KickHigh follow-ups open only after keyframe 5; a kick press
                    // without up is ignored.
                    if (KeyFrameIndex > 5)
                    {
                        if (IsKeyPunch)
                        {
                            if (IsKeyUp)
                            {
                                changeOtherMotion("PunchUpper", 2, 2);
                            }
                            else
                            {
                                changeOtherMotion("Punch1", 1);
                            }
                        }

                        if (IsKeyKick)
                        {
                            if (IsKeyUp)
                            {
                                changeOtherMotion("KickHigh", 2, 1);
                            }
                        }
                    }

                    if (IsEndMotion)
                    {
                        changeOtherMotion("Wait", 0, 1);
                    }
                }
                break;

            case "KickHigh":
                {
                    // KickHigh has the latest window, after keyframe 7, and its return to Wait
                    // sits inside the same check, so it fires only when the motion ends past that
                    // keyframe.
                    if (KeyFrameIndex > 7)
                    {
                        if (IsKeyPunch)
                        {
                            changeOtherMotion("Punch1", 1);
                        }
                        if (IsEndMotion)
                        {
                            changeOtherMotion("Wait", 0, 1);
                        }
                    }
                }
                break;
        }
    }
}
