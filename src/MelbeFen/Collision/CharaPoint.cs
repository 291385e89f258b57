/*
 * Drives a 2D character body on top of PhysPoint by turning per-frame movement requests into a
 * Rigidbody2D velocity. Callers write MoveHorizon, ExtMoveHorizon, JumpRequest, SetSpeedRequest
 * and ImpulseRequest. FixedUpdate consumes them after the base class has applied gravity and
 * looked for a floor, then raycasts against the Floor layer to follow slopes, stop at walls and
 * flag an upcoming landing. Update moves State between Normal, GroundMove and Jump using the base
 * class's air and landing flags.
 */
using UnityEngine;

namespace MelbeFen.Collision
{
    /** 状態は「キャラクタが動くために必須な当たり判定」は持つ。
     * 攻撃判定はCharacterModelで持つ
    */
    public class CharaPoint:PhysPoint
    {
        /** キャラクタ状態 */
        public StateKind State { get; private set; }

        /// <summary>
        /// Horizontal displacement per frame. The two fields are summed and multiplied by
        /// cFrameInSecond, so 0.1 becomes a velocity of 3.
        /// </summary>
        public float MoveHorizon=0;
        public float ExtMoveHorizon=0;
        /// <summary>
        /// Upward displacement per frame for one jump. Any value above zero is consumed by the next
        /// FixedUpdate that is not in free-move mode.
        /// </summary>
        public float JumpRequest=0;

        public bool IsFall;
        public bool IsPrepareLanding;
        public bool IsFreeMove;

        /// <summary>
        /// One-shot requests, also in per-frame units. SetSpeedRequest replaces the velocity,
        /// ImpulseRequest adds to it, and each is cleared after use. Unless IsFreeMove is set, only
        /// their y part can survive, since the x velocity is rebuilt from the move amounts or a
        /// raycast.
        /// </summary>
        public Vector2 SetSpeedRequest = Vector2.zero;
        public Vector2 ImpulseRequest = Vector2.zero;

        public Vector2 VelocityVector
        {
            get
            {
                // Converts the Rigidbody2D velocity in units per second back to per-frame
                // displacement by dividing by cFrameInSecond.
                return this.getRigidbody().velocity / cFrameInSecond;
            }
        }

        public RaycastHit2D checkFloorCollision(Vector2 vec, float length_extend = 0)
        {
            var mask = Layer.GetLayerMask(Layer.LayerId.Floor);

            // Casts from the transform position along vec for its own length plus length_extend,
            // and hits only Floor layer colliders.
            return Physics2D.Raycast(this.getPosition(), vec, vec.magnitude + length_extend, mask);
        }
        public void moveContactToFloor(Vector2 vec, float length_extend = 0)
        {
        }

        protected override void initialize_()
        {
            base.initialize_();

            // A fresh material per body with zero bounciness keeps landings from bouncing.
            // Rotation is frozen, and continuous detection limits tunnelling at high speed.
            this.getRigidbody().sharedMaterial = new PhysicsMaterial2D();
            this.getRigidbody().sharedMaterial.bounciness = 0.0f;
            this.getRigidbody().constraints = RigidbodyConstraints2D.FreezeRotation;
            this.getRigidbody().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

            this.AirCheckRayLength = 3.0f;

            var col = this.gameObject.AddComponent<CircleCollider2D>();
            // Radius 1 against a ray length of 3, so floor checks from the centre reach 2 units
            // below the circle's edge.
            col.radius = this.AirCheckRayLength - 2.0f;

            this.mCollider = col;

            this.gameObject.layer = (int)Layer.LayerId.Character;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // The base FixedUpdate has already zeroed the velocity in this case, so requests wait
            // until the stop is lifted.
            if (this.IsForceStop)
            {
                return;
            }

            // 速度セット
            if (this.SetSpeedRequest != Vector2.zero)
            {
                this.getRigidbody().velocity = this.SetSpeedRequest * cFrameInSecond;
                this.SetSpeedRequest = Vector2.zero;
            }

            // 撃力
            if (this.ImpulseRequest != Vector2.zero)
            {
                this.getRigidbody().velocity += this.ImpulseRequest * cFrameInSecond;
                this.ImpulseRequest = Vector2.zero;
            }

            // 移動量を解釈する
            if (!this.IsFreeMove)
            {
                var move_x = this.MoveHorizon + this.ExtMoveHorizon;
                var v_x = move_x * cFrameInSecond;
                // v_y starts from the current y velocity, which already includes this step's
                // gravity and any speed or impulse request.
                var v_y = Speed.y;

                // Only Normal and GroundMove swap here. A Jump state is left alone until Update
                // sees a landing.
                if (move_x != 0.0f)
                {
                    if (this.State == StateKind.Normal)
                    {
                        this.State = StateKind.GroundMove;
                    }
                }
                else
                {
                    if (this.State == StateKind.GroundMove)
                    {
                        this.State = StateKind.Normal;
                    }
                }

                // Cleared every step and set again only by the falling check in the Jump case.
                IsPrepareLanding = false;

                var mask = Layer.GetLayerMask(Layer.LayerId.Floor);

                var pos = this.getRigidbody().position;
                switch (this.State)
                {
                    case StateKind.Normal:
                        {
                            // 空中ではｙ以外の座標補正、ただし下方向
                            var ray = Physics2D.Raycast(pos, Vector2.down, this.AirCheckRayLength,mask);
                            // A floor hit within AirCheckRayLength replaces both velocity parts,
                            // so the body covers the gap to the hit point in one 1/cFrameInSecond
                            // interval.
                            if (ray.collider != null)
                            {
                                var dir = ray.point - this.getRigidbody().position;
                                v_x = dir.x * cFrameInSecond;
                                v_y = dir.y * cFrameInSecond;
                            }
                        }
                        break;
                    // Example with move_x 0.2: cast 0.2 to the right. If that is blocked, cast 0.2
                    // up from the point 0.2 to the right; otherwise cast 0.2 down from it. A hit
                    // aims the velocity at the hit point, and no hit keeps v_x at 6 and the
                    // current v_y.
                    case StateKind.GroundMove:
                        {
                            // 移動量ベクトル
                            var move_vec_length = Mathf.Abs(move_x);
                            var move_vec = new Vector2(move_x, 0);

                            var ray = Physics2D.Raycast(pos, move_vec, move_vec_length, mask);
                            if (ray.collider != null)
                            {
                                // 壁に埋まっているので上側にめり込まないように地形追従する

                                pos += move_vec;
                                move_vec = Vector2.up * Mathf.Abs(move_vec_length);

                                ray = Physics2D.Raycast(pos, move_vec, move_vec_length, mask);
                                if (ray.collider != null)
                                {
                                    // 上になにかある
                                    var dir = ray.point - this.getRigidbody().position;
                                    v_x = dir.x * cFrameInSecond;
                                    v_y = dir.y * cFrameInSecond;
                                }
                            }
                            else
                            {
                                pos += move_vec;
                                move_vec = Vector2.down * Mathf.Abs(move_vec_length);

                                ray = Physics2D.Raycast(pos, move_vec, move_vec_length, mask);
                                if (ray.collider != null)
                                {
                                    // 下の坂道を落ちたので下側にめり込まないように地形追従する
                                    var dir = ray.point - this.getRigidbody().position;
                                    v_x = dir.x * cFrameInSecond;
                                    v_y = dir.y * cFrameInSecond;
                                }
                            }
                        }
                        break;
                    case StateKind.Jump:
                        {
                            // ジャンプ中なので動く
                            var dir = new Vector2(move_x, this.VelocityVector.y + this.Gravity * this.GravityFactor);
                            var ray = Physics2D.Raycast(pos, dir, dir.magnitude, mask);
                            if (ray.collider != null)
                            {
                                var floor = ray.collider.gameObject.GetComponent<Map.Floor>();
                                // 壁ならまだしも、床に埋まること無いやろ
                                if (floor != null && floor.IsWall)
                                {
                                    // 壁にぶつかった場合は交点を交差した、進行方向軸の直線上に名前が存在するにして、壁の中の座標へ移動する

                                    Vector3 wall_vec = floor.getVector();
                                    // Flips the wall direction so it never points upward before
                                    // the crossing search.
                                    if (wall_vec.y > 0.0f)
                                    {
                                        wall_vec *= -1.0f;
                                    }

                                    var from = this.getRigidbody().position;
                                    var to = this.getRigidbody().position + this.VelocityVector;
                                    var cross_pos = (Vector3)to;
                                    // cross_pos starts at to, the position one frame ahead. The
                                    // call is given the horizontal line through to and a segment
                                    // running from the hit point along the wall for 1.5 times the
                                    // floor size.
                                    Math.getCrossPoint(ref cross_pos, to, new Vector3(from.x, to.y), ray.point, new Vector3(ray.point.x, ray.point.y) + wall_vec * floor.getSize() * 1.5f);

                                    var move = cross_pos - new Vector3(from.x, from.y);

                                    // The velocity is set so the body reaches cross_pos from its
                                    // current position in one 1/cFrameInSecond interval.
                                    v_x = move.x * cFrameInSecond;
                                    v_y = move.y * cFrameInSecond;

                                }
                            }

                            // While falling, the ray is lengthened by this step's fall. A y
                            // velocity of -15 gives 0.5, so the cast reaches 3.5 with the length
                            // of 3 set in initialize_.
                            if(this.getRigidbody().velocity.y < 0)
                            {
                                // 落下中
                                var floor_detectionDelta = -this.getRigidbody().velocity.y / cFrameInSecond;
                                ray = Physics2D.Raycast(pos, Vector2.down, this.AirCheckRayLength + floor_detectionDelta, mask);
                                if (ray.collider != null)
                                {
                                    var floor = ray.collider.gameObject.GetComponent<Map.Floor>();
                                    // 壁ならまだしも、床に埋まること無いやろ
                                    if (floor != null && !floor.IsWall)
                                    {
                                        // 地表がある
                                        this.IsPrepareLanding = true;
                                    }
                                }
                            }
                        }
                        break;
                }

                // Applied after the state cases, so a jump overrides any floor-following y and
                // switches straight to Jump. A request of 0.5 gives v_y 15.
                if (this.JumpRequest > 0.0f)
                {
                    v_y = this.JumpRequest * cFrameInSecond;
                    this.State = StateKind.Jump;

                    this.JumpRequest = 0.0f;
                }

                // Writes both velocity parts every step, replacing what the base class and the
                // requests set.
                this.getRigidbody().velocity = new Vector2(v_x, v_y);
            }
        }
        protected override void Update()
        {
            base.Update();

            // IsContactNow holds only for the first Update after the floor returns, so State is
            // reset once per landing.
            if (this.IsContactNow)
            {
                // 着地したら

                if (this.MoveHorizon + this.ExtMoveHorizon != 0.0f)
                {
                    this.State = StateKind.GroundMove;
                }
                else
                {
                    this.State = StateKind.Normal;
                }
            }

            if (this.IsAir)
            {
                switch (this.State)
                {
                    case StateKind.Normal:
                    case StateKind.GroundMove:
                        // Needs two consecutive airborne Updates, so a single missed floor ray
                        // does not turn a walk into Jump.
                        if (this.IsPreAir)
                        {
                            this.State = StateKind.Jump;
                        }
                        break;
                }
            }
        }

        /** 移動を直感的なものにする */
        public enum StateKind
        {
            Normal,
            GroundMove,
            Jump,
        }
    } // end class
} // end namespace
