/*
 * Runs a two-character fighting body on top of DollObject, with four hit regions (head, body and
 * two legs) that each have their own life, parry counter and collision circle. Awake loads the
 * sound names and mark images and creates the per-region lists. Subclasses then register mark
 * parts through the setApply methods. Start builds the collisions and life values, and PostStart
 * builds the motion lists and the per-part sub-textures before setting IsReady. Each Update
 * advances stun, regeneration, parry timing, facing, push-back and this character's attacks, and
 * sends each attack to Enemy.isHit. On the defender, isHit picks a parry, a guard or a damage
 * reaction, and the damage reaction plays effects and paints bruises onto part textures.
 */
using System.Collections.Generic;
using UnityEngine;
using MelbeFen;
using MelbeFen.Object;
using MelbeFen.Collision;
using MelbeFen.Doll;
using MelbeFen.Graphics;
using MelbeFen.Controller;
using MelbeFen.Graphics.Particle;
using MelbeFen.Graphics.Primitive;
using MelbeFen.Map;
using static MelbeFen.Math;

/// <summary>
/// Both characters are instances of this class and point at each other through Enemy: each one
/// resolves its own attacks by calling the other's isHit.
/// </summary>
public class CharaBase : DollObject
{
    /// <summary>
    /// isHit assigns High when the scaled damage is 50 or more and Light otherwise; damageCallback_
    /// handles Mid and Light together for sounds.
    /// </summary>
    protected enum DamageType
    {
        High,
        Mid,
        Light
    }

    /// <summary>
    /// In the shown code CurrentDownState moves from None to Unknwon when a down motion starts, and
    /// to Crouch on a motion event containing "Crouch".
    /// </summary>
    public enum DownState
    {
        None,

        Unknwon,
        Utsubuse,
        Aomuke,
        Crouch,
        Yotunbai,
    }

    /// <summary>
    /// Each character has its own Keyboard. setPlayer can rebind it, Update polls it once per
    /// frame, and input() and the bind/dash logic read it.
    /// </summary>
    protected Keyboard mInput = new Keyboard();

    /// <summary>
    /// Amount taken off mTsukare on each Update in which addTsukare was not called: from the 4.5
    /// maximum, 0.075 per frame reaches zero in 60 frames.
    /// </summary>
    private float mTsukareRecover = 0.075f; //!< 気力回復量
    /// <summary>
    /// Upper clamp for mTsukare, and the divisor in getTsukareRate.
    /// </summary>
    private float mTsukareMax = 4.5f; //!< 気力最大量

    //! 気力増減
    private float mTsukare = 0;

    /// <summary>
    /// Set by addTsukare and cleared at the end of each Update, so the automatic decrease is
    /// skipped on any frame in which something added mTsukare.
    /// </summary>
    private bool mIsAddTsukare = false;

    //! あざ画像
    private Image mAza;

    //----------------------------------------------------

    public bool IsCPU { get; set; } //!< 敵操作

    /// <summary>
    /// Used for recoil direction, for turning to face, for push-back distance and as the target of
    /// this character's attack collisions; several uses check it for null through Unity's bool
    /// conversion.
    /// </summary>
    public CharaBase Enemy { get; set; } //!< 敵

    //! 振り向き可能かどうか
    public bool IsTurnable { get; set; }

    //! 振り向き禁止（大ダメージなどで強制的に立っている時に真正面を向かなくするため）
    public bool IsProhibitTurn { get; set; }

    //! 準備出来た
    public bool IsReady { get; private set; }

    //! ダウン状態
    public DownState CurrentDownState { get; private set; }

    /// <summary>
    /// input() writes these flags each time it runs. Awake starts them all as true, and Update
    /// reads IsKeyParry to soften the push-back.
    /// </summary>
    public bool IsKeyUp { get; private set; }
    public bool IsKeyDown { get; private set; }
    public bool IsKeyFront { get; private set; }
    public bool IsKeyBack { get; private set; }
    public bool IsKeyPunch { get; private set; }
    public bool IsKeyKick { get; private set; }
    public bool IsKeyParry { get; private set; }

    //----------------------------------------------------

    private int mTurnableCounter = 0;

    //----------------------------------------------------

    protected void addTsukare(float tsukare)
    {
        // Setting the flag first suppresses this frame's decrease in Update. The sum is clamped,
        // so 4.4 + 0.2 is stored as 4.5.
        mIsAddTsukare = true;
        mTsukare += tsukare;
        if( mTsukare > mTsukareMax ) mTsukare = mTsukareMax;
    }

    protected float getTsukare( float max = 999 )
    {
        // The default cap of 999 is far above the 4.5 maximum, so without an argument this returns
        // mTsukare itself.
        return Mathf.Min( max, mTsukare );
    }

    public float getTsukareRate()
    {
        // Returns a value from 0 to 1 because mTsukare is kept between 0 and mTsukareMax: for
        // example, 2.25 / 4.5 = 0.5. The CPU branch of input() reads it.
        return mTsukare / mTsukareMax;
    }


    protected void changeMotion_( string key, int frm, int step )
    {
        // Scales the step by the current mTsukare: with mTsukare 0 the step passed on is 0, and
        // with mTsukare 4.5 a step of 2 becomes 9.
        changeOtherMotion( key, frm, step * mTsukare );
    }

    //! プレイヤー番号
    public int PlayerId { get; private set; }

    //! プレイヤーセットアップ
    public void setPlayer( int player )
    {
        // Player 0, and any value other than 1, keeps the Keyboard's default bindings. Player 1
        // moves the directions to J/L/I/K and Z/X/C to T/Y/U.
        PlayerId = player;
        switch( player )
        {
            case 0:
                {
                }
                break;
            case 1:
                {
                    mInput.setKey( Keyboard.Key.Left, KeyCode.J );
                    mInput.setKey( Keyboard.Key.Right, KeyCode.L );
                    mInput.setKey( Keyboard.Key.Up, KeyCode.I );
                    mInput.setKey( Keyboard.Key.Down, KeyCode.K );
                    mInput.setKey( Keyboard.Key.Z, KeyCode.T );
                    mInput.setKey( Keyboard.Key.X, KeyCode.Y );
                    mInput.setKey( Keyboard.Key.C, KeyCode.U );
                }
                break;
        }
    }

    /// <summary>
    /// These virtual part indices locate body parts on the rig. damageCallback_ uses the head, body
    /// and left-leg ones to place hit effects, so a subclass with a different part layout overrides
    /// them.
    /// </summary>
    public virtual int getHeadIndex()
    {
        return 0;
    }

    public virtual int getBodyIndex()
    {
        return 4;
    }

    public virtual int getHandLIndex()
    {
        return 8;
    }

    public virtual int getHandRIndex()
    {
        return 11;
    }

    public virtual int getLegLIndex()
    {
        return 13;
    }

    public virtual int getLegRIndex()
    {
        return 17;
    }

    public virtual int getFootLIndex()
    {
        return 15;
    }

    public virtual int getFootRIndex()
    {
        return 19;
    }

    /// <summary>
    /// Links a part to the Texture2D assigned as its SubTexture and to the RenderTexture that marks
    /// are painted into. After each edit, the pixels are read back into the Texture2D.
    /// </summary>
    private class HurtTexture
    {
        public Parts TargetParts { get; set; }
        public Texture2D PartSubTexture { get; set; }
        public RenderTexture PartRenderTexture { get; set; }
    }

    /// <summary>
    /// Filled once in PostStart, with at most one entry for each part that prepareSubTexture_ set
    /// up successfully.
    /// </summary>
    private List<HurtTexture> mSubTexture = new List<HurtTexture>();

    /// <summary>
    /// Each list holds names registered with loadSound in Awake. The callbacks index them with
    /// Random.Range(0, Count), so a list must be non-empty before its sound is played.
    /// </summary>
    protected List<string> DownSound = new List<string>();
    protected List<string> ParrySound = new List<string>();
    protected List<string> GuardSound = new List<string>();
    protected List<string> MidHitSound = new List<string>();
    protected List<string> MidHitBodySound = new List<string>();
    protected List<string> HeavyHitSound = new List<string>();
    protected List<string> HeavyHitBodySound = new List<string>();
    protected List<string> LightSwingSound = new List<string>();
    protected List<string> SwingSound = new List<string>();
    protected List<string> CriticalHitSound = new List<string>();

    // ダメージ時に起動するコールバック
    protected virtual void damageCallback_( int kind, DamageType type )
    {
        // A hit ends any parry stun at once.
        IsParryStun = false;
        if( Enemy )
        {
            // Pushes this character away from the enemy: if the enemy stands to the right
            // (positive x difference), ExtMoveHorizon drops by 5, 10 or 30 for Light, Mid or High.
            int recoil = 0;
            switch( type )
            {
                case DamageType.Light: recoil = 5; break;
                case DamageType.Mid: recoil = 10; break;
                case DamageType.High: recoil = 30; break;
            }
            if( Enemy.MainCharaPoint.getPosition().x - MainCharaPoint.getPosition().x > 0.0f ) MainCharaPoint.ExtMoveHorizon -= recoil;
            else MainCharaPoint.ExtMoveHorizon += recoil;
        }

        // Stays at the origin if kind is not one of the three handled region cases, and the ring
        // and spark effects below then appear there.
        Vector2 pos = Vector2.zero;
        switch( kind )
        {
            // Head hits shake the camera harder than body or leg hits (10 against 5), and only a
            // High head hit spills the fluid particles.
            case cHead:
                {
                    CameraSetting.setQuake( 10.0f, 1.0f );
                    pos = getPart( getHeadIndex() ).Position;
                    switch( type )
                    {
                        case DamageType.High:
                            {
                                // The same args are emitted three times with different colours:
                                // dark red and bright red bursts of 0 to 49 particles each (the
                                // integer Random.Range excludes its upper bound), then 10 faint
                                // white ones.
                                var args = new CreateArgs
                                {
                                    ImageIndex = Particle.Type_Fluid,
                                    Position = new MinMaxVector3( pos ),
                                    Speed = new MinMaxVector3( new Vector3( 6, 10.0f ), new Vector3( -6, 20.0f ) ),
                                    Scale = new MinMaxVector3( new Vector2( 0.01f, 0.01f ), new Vector2( 0.1f, 0.1f ) ),
                                    Life = new MinMaxFloat( 10.0f, 40.0f ),
                                    ScaleFromTo = new MinMaxFloat( 0.5f, 0.2f ),
                                    Angle = new MinMaxFloat( 0.0f, 360.0f ),
                                    Order = new MinMaxFloat( 10000 ),
                                    ColorFromTo = new MinMaxColor( new Color( 0.7f, 0, 0, 1 ), new Color( 0.7f, 0, 0, 0 ) ),
                                    ShaderType = ShaderMgr.ShaderTypeId.Default,
                                };
                                ParticleMgr.Emit( args, Random.Range( 0, 50 ) );
                                args.ColorFromTo = new MinMaxColor( new Color( 1, 0.2f, 0.2f, 1 ), new Color( 0.7f, 0, 0, 0 ) );
                                ParticleMgr.Emit( args, Random.Range( 0, 50 ) );
                                args.ColorFromTo = new MinMaxColor( new Color( 1, 1, 1, 0.5f ), new Color( 1, 1, 1, 0 ) );
                                ParticleMgr.Emit( args, 10 );
                                playSound( HeavyHitSound[Random.Range( 0, HeavyHitSound.Count )] );
                            }
                            break;

                        case DamageType.Mid:
                        case DamageType.Light:
                            {
                                playSound( MidHitSound[Random.Range( 0, MidHitSound.Count )] );
                            }
                            break;
                    }
                }
                break;

            case cBody:
                {
                    CameraSetting.setQuake( 5.0f, 0.5f );
                    pos = getPart( getBodyIndex() ).Position;
                    switch( type )
                    {
                        case DamageType.High:
                            {
                                playSound( HeavyHitBodySound[Random.Range( 0, HeavyHitBodySound.Count )] );
                            }
                            break;

                        case DamageType.Mid:
                        case DamageType.Light:
                            {
                                playSound( MidHitBodySound[Random.Range( 0, MidHitBodySound.Count )] );
                            }
                            break;
                    }
                }
                break;

            // Both leg regions place their effects at the left leg's part index.
            case cLeg1:
            case cLeg2:
                {
                    CameraSetting.setQuake( 5.0f, 0.5f );
                    pos = getPart( getLegLIndex() ).Position;
                    switch( type )
                    {
                        case DamageType.High:
                            {
                                playSound( HeavyHitBodySound[Random.Range( 0, HeavyHitBodySound.Count )] );
                            }
                            break;

                        case DamageType.Mid:
                        case DamageType.Light:
                            {
                                playSound( MidHitBodySound[Random.Range( 0, MidHitBodySound.Count )] );
                            }
                            break;
                    }
                }
                break;
        }

        // Every damaging hit, whatever the region, gets one expanding white ring and 20
        // yellow-to-red sparks at the chosen position.
        ParticleMgr.Emit( new CreateArgs
        {
            ImageIndex = Particle.Type_Ring,
            Position = new MinMaxVector3( pos ),
            Speed = new MinMaxVector3( Vector3.zero ),
            Life = new MinMaxFloat( 3.0f, 6.0f ),
            Scale = new MinMaxVector3( Vector2.one ),
            ScaleFromTo = new MinMaxFloat( 0.5f, 1.5f ),
            Gravity = new MinMaxFloat( 0 ),
            Order = new MinMaxFloat( 10000 ),
            ColorFromTo = new MinMaxColor( Color.white, Color.clear ),
            ShaderType = ShaderMgr.ShaderTypeId.AlphaMax,
        }, 1 );

        ParticleMgr.Emit( new CreateArgs
        {
            ImageIndex = Particle.Type_Fluid,
            Position = new MinMaxVector3( pos ),
            Speed = new MinMaxVector3( new Vector3( -10.0f, -10 ), new Vector3( 10.0f, 10 ) ),
            Scale = new MinMaxVector3( new Vector2( 0.01f, 0.01f ), new Vector2( 0.1f, 0.1f ) ),
            Life = new MinMaxFloat( 10.0f, 20.0f ),
            Gravity = new MinMaxFloat( 0 ),
            ScaleFromTo = new MinMaxFloat( 0.5f, 0.2f ),
            Angle = new MinMaxFloat( 0.0f, 360.0f ),
            Order = new MinMaxFloat( 10000 ),
            ColorFromTo = new MinMaxColor( new Color( 1, 1, 0, 1 ), new Color( 1, 0, 0, 0 ) ),
            ShaderType = ShaderMgr.ShaderTypeId.Default,
        }, 20 );

        // Picks the reaction motion from the lists that PostStart built. getRandomlyName_ returns
        // null for an empty list, so a region with no matching motions keeps its current motion.
        if( type == DamageType.Light )
        {
            string motion = getRandomlyName_( MotionDamageCommonLight[kind] );
            if( motion != null )
            {
                changeMotion( motion, Random.Range( 0, 2 ) );
            }
        }
        else if( type == DamageType.High )
        {
            // 致命傷
            if( getLife(kind) < 0.0f )
            {
                // A High hit that has pushed this region's life below zero counts as a knockdown.
                // The ray starts 100 units above the character and reaches 64 units in the Frip
                // direction. A null result picks the plain down set, and anything else picks the
                // CommonWall set.
                var info = new FloorMgr.HitInfo();
                if( MapMgr.instance.FloorMgr.rayCastFloor( ref info, MainCharaPoint.getPosition() + Vector3.up * 100.0f, new Vector3( Frip * 64, 0 ) ) == null )
                {
                    // ダウン
                    string motion = getRandomlyName_( MotionDownCommon[kind] );
                    if( motion != null )
                    {
                        changeMotion( motion, Random.Range( 0, 2 ) );
                    }
                }
                else
                {
                    string motion = getRandomlyName_( MotionDownCommonWall[kind] );
                    if( motion != null )
                    {
                        changeMotion( motion, Random.Range( 0, 2 ) );
                    }
                }
            }
            else
            {
                string motion = getRandomlyName_( MotionDamageCommonHard[kind] );
                if( motion != null )
                {
                    changeMotion( motion, Random.Range( 0, 2 ) );
                }
            }
        }

        // Runs after the motion change, so marks are painted on every damaging hit, whatever
        // motion was picked.
        damageSubTextureCallback_( kind, type );
    }

    protected virtual void parryCallback_( int kind )
    {
        playSound( ParrySound[Random.Range( 0, ParrySound.Count )] );
    }

    protected virtual void guardCallback_( int kind )
    {
        playSound( GuardSound[Random.Range( 0, GuardSound.Count )] );
    }

    //----

    protected void setApplyAzaParts_( int kind, Parts parts )
    {
        // Subclasses record which parts get bruise, blood or dirt marks when region kind is hit.
        // The per-kind lists exist only after Awake, and PostStart reads them to create the
        // sub-textures, so these calls belong between the two.
        mApplyAzaParts[kind].Add( parts );
    }

    protected void setApplyBloodParts_( int kind, Parts parts )
    {
        mApplyBloodParts[kind].Add( parts );
    }

    protected void setApplyYogoreParts_( int kind, Parts parts )
    {
        mApplyYogoreParts[kind].Add( parts );
    }

    private HurtTexture prepareSubTexture_( Parts part )
    {
        try
        {
            // Starts each part with an all-white 128×128 texture and assigns it to the part before
            // the render target exists.
            var texture = new Texture2D( cSubTextureSize, cSubTextureSize );
            for( int x = 0; x < texture.width; x++ )
            {
                for( int y = 0; y < texture.height; y++ )
                {
                    texture.SetPixel( x, y, Color.white );
                }
            }
            texture.Apply();
            part.SubTexture = texture;

            // LoadPixelMatrix(0, 128, 128, 0) gives pixel coordinates with y growing downward, and
            // drawing the white texture over the full rect fills the new target with white.
            var rt = new RenderTexture( cSubTextureSize, cSubTextureSize, 0, RenderTextureFormat.ARGB32 );
            RenderTexture.active = rt;
            GL.PushMatrix();
            GL.LoadPixelMatrix( 0, cSubTextureSize, cSubTextureSize, 0 );
            UnityEngine.Graphics.DrawTexture( new Rect( 0, 0, rt.width, rt.height ), Texture2D.whiteTexture );
            GL.PopMatrix();
            if( !rt.IsCreated() )
            {
                rt.Create();
            }

            return new HurtTexture
            {
                TargetParts = part,
                PartRenderTexture = rt,
                PartSubTexture = texture,
            };
        }
        catch( System.Exception e )
        {
            // Any exception is logged and null is returned. PostStart skips null results, so that
            // part simply gets no marks.
            Debug.Log( e );
        }
        return null;
    }

    protected virtual void damageSubTextureCallback_( int kind, DamageType type )
    {
        // Every prepared texture is offered to editTexture_, which itself filters by the parts
        // registered for this kind.
        foreach( var texture in mSubTexture )
        {
            editTexture_( kind, type, texture );
        }
    }

    private void editTexture_( int kind, DamageType type, HurtTexture texture )
    {
        // Binds the part's render target and draws one random image for each matching
        // registration: bruises at alpha 0.25 and scale 0.15–0.5, dirt at 0.25 and 0.05–1, blood
        // at 0.5 and 0.15–0.5. The target is never cleared between hits, so marks accumulate. For
        // example, a 100-pixel-wide image at scale 0.3 is drawn 30 pixels wide, at an x from 0 to
        // 127, so it can run past the edge and be clipped.
        RenderTexture.active = texture.PartRenderTexture;
        GL.PushMatrix();
        GL.LoadPixelMatrix( 0, cSubTextureSize, cSubTextureSize, 0 );
        foreach( var parts in mApplyAzaParts[kind] )
        {
            if( parts == texture.TargetParts )
            {
                var image = mAzaList[Random.Range( 0, mAzaList.Count )].Texture;
                float scale = Random.Range( 0.15f, 0.5f );
                float w = scale * image.width;
                float h = scale * image.height;

                int x = Random.Range( 0, cSubTextureSize );
                int y = Random.Range( 0, cSubTextureSize );
                var rect = new Rect( x, y, w, h );

                // A source rect of 0..1 in normalised coordinates draws the whole image.
                var source_rect = new Rect( 0, 0, 1, 1 );
                UnityEngine.Graphics.DrawTexture( rect, image, source_rect, 0, 0, 0, 0, new Color( 1.0f, 1.0f, 1.0f, 0.25f ) );
            }
        }

        foreach( var parts in mApplyYogoreParts[kind] )
        {
            if( parts == texture.TargetParts )
            {
                var image = mYogoreList[Random.Range( 0, mYogoreList.Count )].Texture;
                float scale = Random.Range( 0.05f, 1 );
                float w = scale * image.width;
                float h = scale * image.height;

                int x = Random.Range( 0, cSubTextureSize );
                int y = Random.Range( 0, cSubTextureSize );
                var rect = new Rect( x, y, w, h );

                var source_rect = new Rect( 0, 0, 1, 1 );
                UnityEngine.Graphics.DrawTexture( rect, image, source_rect, 0, 0, 0, 0, new Color( 1.0f, 1.0f, 1.0f, 0.25f ) );
            }
        }

        foreach( var parts in mApplyBloodParts[kind] )
        {
            if( parts == texture.TargetParts )
            {
                var image = mBloodList[Random.Range( 0, mBloodList.Count )].Texture;
                float scale = Random.Range( 0.15f, 0.5f );
                float w = scale * image.width;
                float h = scale * image.height;

                int x = Random.Range( 0, cSubTextureSize );
                int y = Random.Range( 0, cSubTextureSize );
                var rect = new Rect( x, y, w, h );

                var source_rect = new Rect( 0, 0, 1, 1 );
                UnityEngine.Graphics.DrawTexture( rect, image, source_rect, 0, 0, 0, 0, new Color( 1.0f, 1.0f, 1.0f, 0.5f ) );
            }
        }

        GL.PopMatrix();
        // ReadPixels copies from the currently active RenderTexture, so it has to run before
        // active is reset. Apply then uploads the copied pixels so the part shows the new marks.
        texture.PartSubTexture.ReadPixels( new Rect( 0, 0, texture.PartRenderTexture.width, texture.PartRenderTexture.height ), 0, 0 );
        texture.PartSubTexture.Apply();
        RenderTexture.active = null;
    }

    //----------------------------------------------------

    private List<List<Parts>> mApplyAzaParts = new List<List<Parts>>( cNum );
    /// <summary>
    /// The constructor argument only sets capacity. The cNum inner lists are added in Awake, so
    /// indexing by kind before then throws.
    /// </summary>
    private List<List<Parts>> mApplyBloodParts = new List<List<Parts>>( cNum );
    private List<List<Parts>> mApplyYogoreParts = new List<List<Parts>>( cNum );

    /// <summary>
    /// Pools of mark images filled in Awake; editTexture_ picks from them at random, so each must
    /// be non-empty if any part is registered for that mark.
    /// </summary>
    private List<Image> mAzaList = new List<Image>();
    private List<Image> mBloodList = new List<Image>();
    private List<Image> mYogoreList = new List<Image>();

    //----------------------------------------------------

    private const int cSubTextureSize = 128;

    //----------------------------------------------------

    // コリジョン
    public const int cNone = -1;
    /// <summary>
    /// Region indices used by every per-region list in the class. cNum is the region count, and
    /// cNone is what isHit returns when nothing was hit.
    /// </summary>
    public const int cHead = 0;
    public const int cBody = 1;
    public const int cLeg1 = 2;
    public const int cLeg2 = 3;
    public const int cNum = 4;

    //----------------------------------------------------

    //! 体コリジョン
    private List<CollisionBase> mBodyCollision = new List<CollisionBase>( cNum );
    //! ライフ
    private class LifeInfo
    {
        /// <summary>
        /// The defaults here are replaced per region in Start.
        /// </summary>
        public float Life = 100.0f;
        public float LifeMax = 100.0f;
        public float Recover = 0.1f;
    }
    /// <summary>
    /// One entry per region, in cHead..cLeg2 order. Life can go below zero, which the down logic
    /// and the damage bonus test for.
    /// </summary>
    private List<LifeInfo> mBodyLife = new List<LifeInfo>( cNum );
    //! パリィ判定カウンター
    protected List<int> mParryThreshold = new List<int>( cNum );
    /// <summary>
    /// Frames the parry has been held on each region. Update counts them up or resets them, and
    /// isHit compares them with mParryThreshold, which Start sets to 15.
    /// </summary>
    private List<int> mParryCount = new List<int>( cNum );
    //! パリィ状態
    private List<bool> mIsParry = new List<bool>( cNum );

    // モーションアドレス

    //! ダウン時
    protected List<List<string>> MotionDownCommon = new List<List<string>>( cNum );
    /// <summary>
    /// Each of these holds one list of motion names per region, built in PostStart. charaUpdate_
    /// also uses them to tell whether the current motion is a damage or down reaction.
    /// </summary>
    protected List<List<string>> MotionDownCommonWall = new List<List<string>>( cNum );
    //! 共通
    protected List<List<string>> MotionDamageCommonLight = new List<List<string>>( cNum );
    protected List<List<string>> MotionDamageCommonHard = new List<List<string>>( cNum );

    //! 最後HIT
    private int mLastHitCollision = -1;

    //----------------------------------------------------

    //! 攻撃コリジョン
    private class TimerAttackCollision : AttackCollision
    {
        private Parts mPart;
        /// <summary>
        /// Remaining lifetime in updates.
        /// </summary>
        private int mLife;

        /// <summary>
        /// A collision created with time 3 goes 3→2→1→0→-1, so IsEnd becomes true after its fourth
        /// update.
        /// </summary>
        public bool IsEnd { get { return 0 > mLife; } }

        public TimerAttackCollision( float damage, Vector3 init_pos, float size, int time )
           : base( damage, init_pos, size )
        {
            mLife = time;
        }

        public TimerAttackCollision( float damage, Vector3 init_pos, Vector2 size, int time )
           : base( damage, init_pos, size )
        {
            mLife = time;
        }

        public override void update()
        {
            // The base update runs before the countdown, so the collision still acts on the update
            // that ends it.
            base.update();
            mLife--;
        }
    };

    //! 攻撃中のコリジョン
    private List<TimerAttackCollision> mAttackCollision = new List<TimerAttackCollision>();

    /// <summary>
    /// These read mBodyCollision, which stays empty until Start, so they throw if used earlier.
    /// </summary>
    public CollisionBase CollisionHead { get { return mBodyCollision[cHead]; } }
    public CollisionBase CollisionBody { get { return mBodyCollision[cBody]; } }
    public CollisionBase CollisionLeg1 { get { return mBodyCollision[cLeg1]; } }
    public CollisionBase CollisionLeg2 { get { return mBodyCollision[cLeg2]; } }

    public float getLife( int kind )
    {
        // Can be negative after heavy damage. damageCallback_ treats below zero as a knockdown,
        // and charaUpdate_ keeps a downed character down while any region is below zero.
        return mBodyLife[kind].Life;
    }

    //! ダッシュ
    public bool IsDash { get; private set; }
    /// <summary>
    /// Double-tap window for dashing: a signed countdown that starts at -10 for Left and +10 for
    /// Right, moving one step toward zero each Update.
    /// </summary>
    private int mDashCount = 0;

    //! 拘束状態
    public bool IsBind { get; set; }
    //! 拘束抜け
    public int BindCount { get; private set; }

    //! 対峙時の距離
    public float DistanceToEnemy { get; private set; }

    //! パリィ状態
    public bool IsParryHead
    {
        get; protected set;
    }
    public bool IsParryBody
    {
        get; protected set;
    }
    public bool IsParryLeg
    {
        get; protected set;
    }

    //! パリィ硬直
    public bool IsParryStun { get; private set; }
    /// <summary>
    /// Update decrements the count after each comparison and clears the stun once it has gone below
    /// zero. While stunned, strikeCollision_ creates no attacks and input() clears every key flag.
    /// </summary>
    public void setParryStun( int count )
    {
        IsParryStun = true;
        mParryStunCount = count;
    }
    private int mParryStunCount = 0;

    public float getJustParryRate( int kind )
    {
        // Fraction of the just-parry window used on region kind: 6 frames held with threshold 15
        // gives 0.4. At 1 or above, a hit on a parrying region is a plain guard, and the value
        // keeps rising while the parry is held.
        return (float)mParryCount[kind] / (float)mParryThreshold[kind];
    }

    //----------------------------------------------------

    protected override void Awake()
    {
        // The key flags start true and stay so until input() first runs.
        base.Awake();

        IsKeyUp = true;
        IsKeyDown = true;
        IsKeyFront = true;
        IsKeyBack = true;
        IsKeyPunch = true;
        IsKeyKick = true;
        IsKeyParry = true;

        IsCPU = false;

        CurrentDownState = DownState.None;

        // Builds names with two-digit indices such as Down_00 to Down_06. These names are the keys
        // that playSound receives from the callbacks.
        for( int i = 0; i < 7; i++ )
        {
            DownSound.Add( "Down_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 5; i++ )
        {
            ParrySound.Add( "Parry_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 4; i++ )
        {
            GuardSound.Add( "Guard_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 5; i++ )
        {
            HeavyHitSound.Add( "HeavyHit_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 4; i++ )
        {
            MidHitSound.Add( "MidHit_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 5; i++ )
        {
            HeavyHitBodySound.Add( "HeavyHitBody_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 1; i++ )
        {
            MidHitBodySound.Add( "MidHitBody_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 6; i++ )
        {
            LightSwingSound.Add( "LightSwing_" + i.ToString( "00" ) );
        }

        // This loop starts at 1, so the swing names run from Swing_01 to Swing_04.
        for( int i = 1; i < 5; i++ )
        {
            SwingSound.Add( "Swing_" + i.ToString( "00" ) );
        }

        for( int i = 0; i < 2; i++ )
        {
            CriticalHitSound.Add( "CriticalHit_" + i.ToString( "00" ) );
        }

        // Each name is registered under itself and loaded from the same name under the Sound/
        // folder.
        foreach( var name in DownSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in ParrySound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in GuardSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in MidHitSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in MidHitBodySound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in HeavyHitSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in HeavyHitBodySound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in LightSwingSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in SwingSound )
        {
            loadSound( name, "Sound/" + name );
        }

        foreach( var name in CriticalHitSound )
        {
            loadSound( name, "Sound/" + name );
        }

        // One list per collision kind.
        for( int i = 0; i < cNum; i++ )
        {
            mApplyAzaParts.Add( new List<Parts>() );
            mApplyBloodParts.Add( new List<Parts>() );
            mApplyYogoreParts.Add( new List<Parts>() );
        }

        {
            // Mark images are loaded by fixed path into the three pools that editTexture_ draws
            // from.
            Image image = null;
            image = new Image(); image.load( "data/System/Hurt/Aza_0.spr" ); mAzaList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Aza_1.spr" ); mAzaList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Aza_2.spr" ); mAzaList.Add( image );

            image = new Image(); image.load( "data/System/Hurt/Blood_0.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_1.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_2.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_3.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_4.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_5.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_6.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_7.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_8.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_9.spr" ); mBloodList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Blood_10.spr" ); mBloodList.Add( image );

            image = new Image(); image.load( "data/System/Hurt/Yogore_0.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_1.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_2.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_3.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_4.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_5.spr" ); mYogoreList.Add( image );
            image = new Image(); image.load( "data/System/Hurt/Yogore_6.spr" ); mYogoreList.Add( image );
        }
    }

    /// <summary>
    /// For each region, probes base_name_Head/Body/Leg_category_00, _01, … until isExistMotion
    /// fails, so numbering must be continuous from 00. For example, "Down_Head_Common_00" and "_01"
    /// existing with "_02" missing gives two head entries. Both leg regions probe the same "_Leg_"
    /// names and so get identical lists. Calling this twice on one list appends a second set of
    /// cNum lists.
    /// </summary>
    private void setupCommonMotion_( ref List<List<string>> list, string base_name, string category )
    {
        for( int i = 0; i < cNum; i++ )
        {
            var sub_list = new List<string>();
            switch( i )
            {
                case cHead:
                    {
                        for( int j = 0; ; j++ )
                        {
                            string name = base_name + "_Head_" + category + "_" + j.ToString( "00" );
                            if( isExistMotion( name ) == false ) break;

                            sub_list.Add( name );
                        }
                    }
                    break;

                case cBody:
                    {
                        for( int j = 0; ; j++ )
                        {
                            string name = base_name + "_Body_" + category + "_" + j.ToString( "00" );
                            if( isExistMotion( name ) == false ) break;

                            sub_list.Add( name );
                        }
                    }
                    break;

                case cLeg1:
                case cLeg2:
                    {
                        for( int j = 0; ; j++ )
                        {
                            string name = base_name + "_Leg_" + category + "_" + j.ToString( "00" );
                            if( isExistMotion( name ) == false ) break;

                            sub_list.Add( name );
                        }
                    }
                    break;
            }

            list.Add( sub_list );
        }
    }

    //! 初期化
    protected override void Start()
    {
        // Region collisions, life and parry state are created here, not in Awake, so anything that
        // indexes them must wait until Start has run.
        base.Start();
        setAnimDriven( 0 );

        // 振り向き
        IsTurnable = true;
        IsProhibitTurn = false;

        for( int i = 0; i < cNum; i++ )
        {
            // Each region gets a collision of size 48 at the object's position.
            // registCollisionParent is how such a collision can be made to follow a part.
            mBodyCollision.Add( new CollisionBase( transform.position, 48 ) );

            var info = new LifeInfo();
            // Head 100 life regenerating 1.0 per Update, body 300 at 0.25, legs 250 at 0.1. An
            // emptied head therefore refills in 100 frames, while an emptied leg needs 2500.
            switch( i )
            {
                case cHead:
                    {
                        info.Life = 100;
                        info.Recover = 1.0f;
                    }
                    break;

                case cBody:
                    {
                        info.Life = 300;
                        info.Recover = 0.25f;
                    }
                    break;

                case cLeg1:
                case cLeg2:
                    {
                        info.Life = 250;
                        info.Recover = 0.1f;
                    }
                    break;
            }
            info.LifeMax = info.Life;
            mBodyLife.Add( info );
            mIsParry.Add( false );
            mParryThreshold.Add( 15 );
            mParryCount.Add( 0 );

        }

        // ダッシュ
        IsDash = false;

        // 拘束状態
        IsBind = false;
        BindCount = 0;

        // パリィ
        IsParryHead = false;
        IsParryBody = false;
        IsParryLeg = false;
        IsParryStun = false;

        DistanceToEnemy = 0;
    }

    /// <summary>
    /// Must run after the subclass's setApply calls, because the set of parts given sub-textures is
    /// fixed here. Setting IsReady last lets the enemy's facing and push-back code know the motion
    /// lists and textures exist.
    /// </summary>
    protected virtual void PostStart()
    {
        setupCommonMotion_( ref MotionDownCommon, "Down", "Common" );
        setupCommonMotion_( ref MotionDownCommonWall, "Down", "CommonWall" );
        setupCommonMotion_( ref MotionDamageCommonLight, "Damage", "CommonLight" );
        setupCommonMotion_( ref MotionDamageCommonHard, "Damage", "CommonHard" );

        // Collects each part once across all regions: dirt and blood parts are added only if no
        // listed part has the same name, so a part registered for several marks or regions gets a
        // single texture.
        var parts_list = new List<Parts>();
        for( int i = 0; i < cNum; i++ )
        {
            foreach( var parts in mApplyAzaParts[i] )
            {
                parts_list.Add( parts );
            }
            foreach( var parts in mApplyYogoreParts[i] )
            {
                bool is_listed = false;
                foreach( var same in parts_list )
                {
                    if( parts.name == same.name )
                    {
                        is_listed = true;
                    }
                }
                if( is_listed == false )
                {
                    parts_list.Add( parts );
                }
            }
            foreach( var parts in mApplyBloodParts[i] )
            {
                bool is_listed = false;
                foreach( var same in parts_list )
                {
                    if( parts.name == same.name )
                    {
                        is_listed = true;
                    }
                }
                if( is_listed == false )
                {
                    parts_list.Add( parts );
                }
            }
        }

        foreach( var parts in parts_list )
        {
            var hurt_texture = prepareSubTexture_( parts );
            if( hurt_texture != null ) mSubTexture.Add( hurt_texture );
        }

        IsReady = true;
    }

    /// <summary>
    /// Returns a random element, or null for an empty list; callers skip the motion change on null.
    /// </summary>
    protected string getRandomlyName_( List<string> list )
    {
        if( list.Count > 0 )
        {
            return list[Random.Range( 0, list.Count )];
        }
        return null;
    }

    //! 攻撃受け判定
    public int isHit( AttackCollision collision )
    {
        // An attack with the same Id as the last one to land is ignored, as is an invalidated one.
        // Regions are tested in head, body, leg order, and the first overlap decides the result.
        if( mLastHitCollision == collision.Id ) return cNone;
        if( !collision.IsValid ) return cNone;
        for( int i = 0; i < cNum; i++ )
        {
            if( CollisionBase.checkCollision( collision, mBodyCollision[i] ) )
            {
                if( mIsParry[i] )
                {
                    // Within the first 15 held frames the parry is a just parry, and it resets
                    // every region's count, so holding on needs a fresh press to get another one.
                    // Once the window has passed it becomes a guard. Neither case deals damage.
                    if( mParryCount[i] < mParryThreshold[i] )
                    {
                        // 特殊成功
                        parryCallback_( i );

                        // 勝負あり
                        for( int j = 0; j < cNum; j++ )
                        {
                            mParryCount[j] = 0;
                        }
                    }
                    else
                    {
                        // 防御モーション
                        guardCallback_( i );
                    }
                }
                else
                {
                    // パリィ失敗にもダメージ補正
                    float damage = collision.Damage;
                    // Damage is raised by 25% while parry-stunned or when the region is already at
                    // or below zero: 40 becomes 50, which then counts as High.
                    if( IsParryStun || mBodyLife[i].Life <= 0 )
                    {
                        damage *= 1.25f;
                    }

                    mBodyLife[i].Life -= damage;

                    // あたり種類算出
                    DamageType type = DamageType.Mid;
                    if( damage >= 50 )
                    {
                        type = DamageType.High;
                    }
                    else
                    {
                        type = DamageType.Light;
                    }

                    // 超高ダメージの場合
                    if( damage > 95 )
                    {
                        // For damage 120, quake is 25: the shake is min(12.5, 10) = 10, a critical
                        // sound plays and hit stop is min(25, 10) = 10. For damage 100, quake is
                        // 5, which gives only 5 of hit stop and no shake.
                        int quake = (int)damage - 95;
                        if( quake > 10 )
                        {
                            CameraSetting.setQuake( Mathf.Min( quake * 0.5f, 10 ), 0.35f );
                            playSound( CriticalHitSound[Random.Range( 0, CriticalHitSound.Count )] );
                        }

                        CharaMgr.setHitStop( Mathf.Min( quake, 10 ) );
                    }

                    damageCallback_( i, type );
                }

                // Invalidating the attack and recording its Id keeps the same attack from landing
                // again on later frames or on other regions. The returned index lets the attacker
                // apply its knockback.
                collision.IsValid = false;
                mLastHitCollision = collision.Id;

                return i;
            }
        }
        return cNone;
    }

    //! 方向転換
    private void doTurn_()
    {
        // A turn locks further turning for a 10-frame countdown. Frip becomes -1 when the enemy is
        // to the right and 1 otherwise, including at the same x.
        if( IsTurnable && !IsProhibitTurn )
        {
            IsTurnable = false;
            mTurnableCounter = 10;

            // 敵の方向に向く
            if( Enemy && Enemy.IsReady )
            {
                if( Enemy.MainCharaPoint.getPosition().x > MainCharaPoint.getPosition().x )
                {
                    Frip = -1;
                }
                else
                {
                    Frip = 1;
                }
            }
        }
    }

    //! 部位追従コリジョン登録
    protected void registCollisionParent( CollisionBase collision, Parts part )
    {
        // The collision is parented to the part's GameObject and its update is hooked to the
        // part's update callback, so it follows that part.
        collision.Parent = part.gameObject;
        part.UpdateCallBack += collision.update;
    }

    //! 攻撃コリジョン出現
    protected void strikeCollision_( int part_idx, int damage, int size, int time )
    {
        // No attack is created while parry-stunned. Each created attack is checked against the
        // enemy every Update until its timer ends, then it is unregistered and dropped.
        if( IsParryStun ) return;

        var pos = getPartPos( part_idx );
        var attack = new TimerAttackCollision( damage, pos, size, time );
        attack.regist( getPart( part_idx ) );
        mAttackCollision.Add( attack );
    }

    protected virtual void charaUpdate_()
    {
        // While any damage reaction motion plays, mTsukare rises by 0.01 each frame (which also
        // blocks the automatic decrease), and the Wait motion takes over when it ends.
        string current_motion = CurrentMotionName;

        // ダメージ時
        bool is_hit = false;
        for( int i = 0; i < cNum; i++ )
        {
            if( MotionDamageCommonHard[i].Contains( current_motion )
            || MotionDamageCommonLight[i].Contains( current_motion ) )
            {
                is_hit = true;
                break;
            }
        }
        if( is_hit )
        {
            addTsukare( 0.01f );
            if( IsEndMotion )
            {
                changeOtherMotion( "Wait", 0 );
            }
        }

        // ダウン時
        bool down = false;
        for( int i = 0; i < cNum; i++ )
        {
            if( MotionDownCommon[i].Contains( current_motion )
            || MotionDownCommonWall[i].Contains( current_motion ) )
            {
                down = true;
                break;
            }
        }
        if( down )
        {
            if( DownState.None == CurrentDownState )
            {
                CurrentDownState = DownState.Unknwon;
            }
            // When a down motion ends, it is restarted two keys before its end, which holds the
            // character down. Only once no region is below zero does it switch to Wait with step
            // 4.
            if( IsEndMotion )
            {
                changeMotion( current_motion, getMotionData().getKeyLength() - 2 );
            }
            bool all_end = true;
            foreach( var life in mBodyLife )
            {
                if( life.Life < 0 )
                {
                    all_end = false;
                    break;
                }
            }
            if( all_end )
            {
                changeOtherMotion( "Wait", 0, 4 );
            }
        }

        // Motion events can set the crouch down state, and a "Down" event shakes the camera and
        // plays a random down sound.
        if( CurrentMotionEvent != null )
        {
            if( CurrentMotionEvent.Contains( "Crouch" ) )
            {
                CurrentDownState = DownState.Crouch;
            }

            if( CurrentMotionEvent.Contains( "Down" ) )
            {
                CameraSetting.setQuake( 10.0f, 1.0f );
                playSound( DownSound[Random.Range( 0, DownSound.Count )] );
            }
        }
    }

    protected override void Update()
    {
        // The game logic is skipped entirely in edit mode; the hit-stop and tint handling below
        // still runs.
        if( !IsEdit )
        {
            // イベント取得
            updateEvent();

            charaUpdate_();

            if( IsParryStun )
            {
                IsTurnable = false;
                mTurnableCounter = 10;
                // Post-decrement: a stun set with count 3 checks 3, 2, 1, 0, -1, so it clears on
                // the fifth Update. Turning stays locked throughout.
                if( mParryStunCount-- < 0 )
                {
                    IsParryStun = false;
                }
            }

            // Each region regains its Recover amount every Update, capped at LifeMax, so negative
            // life climbs back through zero over time.
            foreach( var life in mBodyLife )
            {
                life.Life += life.Recover;
                if( life.LifeMax < life.Life ) life.Life = life.LifeMax;
            }
            // Both leg regions follow the one IsParryLeg flag.
            mIsParry[cHead] = IsParryHead;
            mIsParry[cBody] = IsParryBody;
            mIsParry[cLeg1] = IsParryLeg;
            mIsParry[cLeg2] = IsParryLeg;

            // ここから更新
            for( int i = 0; i < cNum; i++ )
            {
                // Counts consecutive frames of parrying per region; releasing the parry resets the
                // count, which reopens the just-parry window.
                if( mIsParry[i] )
                {
                    mParryCount[i]++;
                }
                else
                {
                    mParryCount[i] = 0;
                }
            }

            doTurn_();
            // With the counter at 10, the checks run on values 10 down to -1, so turning is
            // allowed again on the twelfth Update.
            if( mTurnableCounter-- < 0 )
            {
                IsTurnable = true;
            }

            mInput.update();

            // そん対峙
            if( Enemy && Enemy.IsReady )
            {
                float dir_sign = (Enemy.MainCharaPoint.getPosition().x - MainCharaPoint.getPosition().x);
                DistanceToEnemy = Mathf.Abs( dir_sign );

                // Within 128 units the characters push apart by 5 per frame, or by 1 while parry
                // is held. Farther apart, the horizontal push decays to a tenth each frame.
                if( DistanceToEnemy < 32.0f * 4.0f )
                {
                    // 押し戻し
                    if( dir_sign >= 0.0f )
                    {
                        MainCharaPoint.ExtMoveHorizon = IsKeyParry ? -1 : -5;
                    }
                    if( dir_sign < 0.0f )
                    {
                        MainCharaPoint.ExtMoveHorizon = IsKeyParry ? 1 : 5;
                    }
                }
                else
                {
                    MainCharaPoint.ExtMoveHorizon *= 0.1f;
                }

                // Finished collisions are gathered first and removed afterwards, because removing
                // from mAttackCollision inside its own foreach would throw.
                var end_collision_list = new List<TimerAttackCollision>();
                foreach( var collision in mAttackCollision )
                {
                    if( Enemy.isHit( collision ) >= 0 )
                    {
                        // A landed hit, parried or not, knocks the enemy 5 units up and 5 units
                        // against this character's Frip.
                        Enemy.MainCharaPoint.ImpulseRequest = new Vector2( Frip * -5, 5 );
                    }

                    if( collision.IsEnd )
                    {
                        end_collision_list.Add( collision );
                    }
                }

                foreach( var collision in end_collision_list )
                {
                    collision.unregist();
                    mAttackCollision.Remove( collision );
                }
            }

            // 拘束状態
            if( IsBind )
            {
                // While bound, each fresh press of any of the seven keys adds to BindCount, and
                // dashing is cancelled.
                if( mInput.isTrig( Keyboard.Key.Left )
                || mInput.isTrig( Keyboard.Key.Right )
                || mInput.isTrig( Keyboard.Key.Up )
                || mInput.isTrig( Keyboard.Key.Down )
                || mInput.isTrig( Keyboard.Key.Z )
                || mInput.isTrig( Keyboard.Key.X )
                || mInput.isTrig( Keyboard.Key.C ) )
                {
                    BindCount++;
                }
                IsDash = false;
                mDashCount = 0;
            }
            else
            {
                BindCount = 0;
                // ダッシュ
                if( mInput.isTrig( Keyboard.Key.Left ) )
                {
                    if( mDashCount < 0 )
                    {
                        IsDash = true;
                    }
                    mDashCount = -10;
                }
                else if( mInput.isTrig( Keyboard.Key.Right ) )
                {
                    if( mDashCount > 0 )
                    {
                        IsDash = true;
                    }
                    mDashCount = 10;
                }
                if( !mInput.isOn( Keyboard.Key.Left ) && !mInput.isOn( Keyboard.Key.Right ) )
                {
                    IsDash = false;
                }
                if( mDashCount > 0 ) mDashCount--;
                if( mDashCount < 0 ) mDashCount++;
            }

            // 気力自動回復
            if( !mIsAddTsukare )
            {
                mTsukare -= mTsukareRecover;
            }
            mIsAddTsukare = false;
            if( mTsukare < 0 ) mTsukare = 0;

            // ゲージ描画
            int n = 0;
            // Draws one bar per region, each 4 units above the previous one, starting 400 above
            // the character. The fill width is 64 times the life ratio, and the 0.5×(w−64) offset
            // keeps it left-aligned: at ratio 0.5, w is 32 and the fill moves 16 units left. A
            // region at or below zero shows a full red bar.
            foreach( var life in mBodyLife )
            {
                Vector3 pos = MainCharaPoint.getPosition() + Vector3.up * (400.0f + n * 4);
                float w = 64.0f * (life.Life / life.LifeMax);

                if( life.Life > 0.0f )
                {
                    PrimitiveDrawer.AddCube( pos + Vector3.right * (0.5f * (w - 64)), new Vector3( w, 3 ), new Color( 0.5f, 1, 0.5f ) );
                    PrimitiveDrawer.AddCube( pos, new Vector3( 64, 3 ), new Color( 0, 0.1f, 0 ) );
                }
                else
                {
                    PrimitiveDrawer.AddCube( pos, new Vector3( 64, 3 ), new Color( 0.5f, 0, 0 ) );

                }
                n++;
            }
         }
 
        //----

        // ヒットストップ処理
        if( CharaMgr.IsHitStop )
        {
            MainCharaPoint.IsForceStop = true;
            return; //! 処理しない
        }

        MainCharaPoint.IsForceStop = false;

        Color color = Color.white;
        // While stunned, the base update runs only when the stun count is even, so the character
        // animates at roughly half speed and flickers between two tints.
        if( IsParryStun )
        {
            if(mParryStunCount % 2 == 0)
            {
                color = new Color(0.93f, 0.93f, 0.93f);
                base.Update();
            }
            else
            {
                color = new Color(0.9f, 0.85f, 0.85f);
            }
        }
        else
        {
            base.Update();
        }


        // Every part is tinted each frame, so the white tint also clears the stun colours once the
        // stun ends.
        for( int i = 0; i < getPartsNum(); i++ )
        {
            getPart( i ).Color = color;
        }

    }

    // 入力
    protected void input()
    {
        // CPU: within 256 units it rolls, on each call, 7% punch, 7% kick and 5% parry; farther
        // away, those three keep their previous values. Up and Down have 25% each. Beyond 128
        // units it steps forward at 5% only while the tsukare rate is below 0.5, and closer in it
        // backs off at 15%.
        if( IsCPU )
        {
            // 攻撃
            if( DistanceToEnemy < (32.0f * 8.0f) )
            {
                IsKeyPunch = false;
                if( Random.Range( 0, 100 ) < 7 ) IsKeyPunch = true;
                IsKeyKick = false;
                if( Random.Range( 0, 100 ) < 7 ) IsKeyKick = true;
                IsKeyParry = false;
                if( Random.Range( 0, 100 ) < 5 ) IsKeyParry = true;
            }
            IsKeyUp = false;
            if( Random.Range( 0, 100 ) < 25 ) IsKeyUp = true;
            IsKeyDown = false;
            if( Random.Range( 0, 100 ) < 25 ) IsKeyDown = true;
            IsKeyFront = false;
            IsKeyBack = false;
            if( DistanceToEnemy > 32 * 4 )
            {
                if( 0.5f > getTsukareRate() && Random.Range( 0, 100 ) < 5 ) IsKeyFront = true;
            }
            else
            {
                if( Random.Range( 0, 100 ) < 15 ) IsKeyBack = true;
            }
        }
        else
        {
            // 入力
            IsKeyUp = mInput.isOn( Keyboard.Key.Up );
            IsKeyDown = mInput.isOn( Keyboard.Key.Down );
            IsKeyFront = false;
            IsKeyBack = false;
            // Frip is 1 when the last turn faced an enemy on the left or at the same x, so Left
            // then means toward the enemy, and the mapping flips for Frip -1.
            if( mInput.isOn( Keyboard.Key.Left ) )
            {
                if( Frip == 1 )
                {
                    IsKeyFront = true;
                }
                else
                {
                    IsKeyBack = true;
                }
            }
            else if( mInput.isOn( Keyboard.Key.Right ) )
            {
                if( Frip == 1 )
                {
                    IsKeyBack = true;
                }
                else
                {
                    IsKeyFront = true;
                }
            }
            // Punch and kick fire only on the frame the key is pressed, while parry stays on for
            // as long as it is held, which is what drives the frame counting in Update.
            IsKeyPunch = mInput.isTrig( Keyboard.Key.Z );
            IsKeyKick = mInput.isTrig( Keyboard.Key.X );
            IsKeyParry = mInput.isOn( Keyboard.Key.C );
        }

        // Parry stun overrides both the CPU and the keyboard results, leaving every key off.
        if( IsParryStun )
        {
            IsKeyUp = false;
            IsKeyDown = false;
            IsKeyFront = false;
            IsKeyBack = false;
            IsKeyPunch = false;
            IsKeyKick = false;
            IsKeyParry = false;
        }
    }
}
