/*
 * A MonoBehaviour base for 2D physics bodies. Awake adds a Rigidbody2D and then calls initialize_,
 * so subclasses can configure it. Each FixedUpdate adds gravity, or zeroes the velocity when
 * IsForceStop is set, and casts down for a non-wall Map.Floor. The next Update turns that result
 * into IsAir, IsPreAir and IsContactNow, and LateUpdate records the position that getPrePosition
 * returns.
 */
using UnityEngine;


namespace MelbeFen.Collision
{
    public class PhysPoint:MonoBehaviour
    {
        /// <summary>
        /// A frames-per-second scale shared by all subclasses. Per-frame amounts are multiplied by
        /// it to get velocities in units per second.
        /// </summary>
        static protected float cFrameInSecond = 30.0f;

        Vector3 mPrePos;

        private Rigidbody2D mRigidbody;
        protected Collider2D mCollider;

        protected Map.Floor mContactFloor;

        public float AirCheckRayLength { get; protected set; } = 1.0f;

        /** 物理特性 */
        public Color Color = Color.red;

        public float Gravity = 0.98f;
        public float GravityFactor = 1.0f;

        /** Rigidbodyの取得 */
        public Rigidbody2D getRigidbody()
        {
            return this.mRigidbody;
        }

        /** 速さの取得 */
        public Vector2 Speed
        {
            get { return mRigidbody.velocity; }
        }

        /** 現在の座標 */
        public Vector3 getPosition() { return this.transform.position; }
        /** １フレーム前の座標の取得 */
        public Vector3 getPrePosition() { return this.mPrePos; }

        public void forceSetPos(Vector3 pos)
        {
            this.getRigidbody().position = pos;
        }

        /** コンタクトしている床 */
        public Map.Floor getContactFloor() { return this.mContactFloor; }

        /** 空中にいるか */
        public bool IsAir { get; private set; }

        /** １フレーム前の空中状態 */
        public bool IsPreAir { get; private set; }

        /** 着地中か */
        public bool IsContactNow
        {
            // True only on the Update where IsAir changes from true to false.
            get { return !this.IsAir && this.IsPreAir; }
        }

        public bool IsForceStop { get; set; } = false;

        void Awake()
        {
            this.mRigidbody = this.gameObject.AddComponent<Rigidbody2D>();

            this.initialize_();
        }
        protected virtual void initialize_()
        {
        }

        /** 初期化 */
        protected virtual void Start()
        {
            this.mPrePos = this.transform.position;
        }

        /** 物理演算更新 */
        protected virtual void FixedUpdate()
        {
            if (this.IsForceStop)
            {
                this.mRigidbody.velocity = Vector2.zero;

            }
            else
            {
                // Adds GravityFactor * Gravity * cFrameInSecond downward each physics step. The
                // defaults subtract 29.4 from the y velocity every step.
                this.mRigidbody.velocity = this.mRigidbody.velocity + new Vector2(0.0f, this.GravityFactor * -this.Gravity * cFrameInSecond);
            }

            // 衝突する床を求める
            this.mContactFloor = null;
            var mask = Layer.GetLayerMask(Layer.LayerId.Floor);
            // Starts from the rigidbody position and looks only at the Floor layer. A hit without
            // a Map.Floor, or with IsWall set, leaves mContactFloor null.
            var ray = Physics2D.Raycast(this.getRigidbody().position, Vector2.down, this.AirCheckRayLength, mask);
            if (ray.collider != null)
            {
                var floor = ray.collider.gameObject.GetComponent<Map.Floor>();
                if (floor != null && !floor.IsWall)
                {
                    this.mContactFloor = floor;
                }
            }
        }

        /** 更新 */
        protected virtual void Update()
        {
            // 着地判定
            this.IsPreAir = this.IsAir;
            // Reads the floor found by the latest FixedUpdate. IsPreAir keeps the value from the
            // previous Update.
            this.IsAir = (this.mContactFloor == null);
        }

        protected virtual void LateUpdate()
        {
            this.mPrePos = this.transform.position;
        }

    } // end class
} // end namespace
