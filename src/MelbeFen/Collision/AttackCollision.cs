/*
 * An attack hit area, drawn and tested as a circle, that carries a damage value and a serial Id.
 * regist binds it to a Doll.Parts so that its position follows that part on each of the part's
 * update callbacks.
 */
using UnityEngine;

namespace MelbeFen.Collision
{
    /** 攻撃判定 */
    public class AttackCollision : CollisionBase
    {
        /// <summary>
        /// Shared by every instance. Each constructor call takes the current value and then
        /// increments it, so Ids run 0, 1, 2 in creation order.
        /// </summary>
        private static int sCollisionId = 0;


        /** 攻撃力 */
        public float Damage { get; private set; }

        /** 判定毎のユニーク */
        public int Id { get; private set; }

        public AttackCollision(float damage, Vector3 init_pos, float size) : base(init_pos, new Vector2(size, size))
        {
            this.init_(damage);
        }

        public AttackCollision(float damage, Vector3 init_pos, Vector2 size) : base(init_pos, size)
        {
            this.init_(damage);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void init_(float damage)
        {
            this.Damage = damage;
            this.Id = sCollisionId++;    // 識別ID
        }

        /** 追従している部品 */
        private Doll.Parts mPart;

        /** 部品に追従させる */
        public void regist(Doll.Parts part)
        {
            // Setting Parent makes the inherited update copy the part's transform position plus
            // ParentOffset into Position.
            this.mPart = part;
            this.Parent = part.gameObject;
            part.UpdateCallBack += this.update;
        }

        /** 追従をやめる */
        public void unregist()
        {
            // Needs an earlier regist, because with mPart still null this line throws.
            this.mPart.UpdateCallBack -= this.update;
            this.mPart = null;
            this.Parent = null;
        }

        /** デバッグ描画 */
        public override void debugDraw_()
        {
            switch (this.Shape)
            {
                case ShapeId.cCircle:
                    if (Framework.IsDebugDraw)
                    {
                        // Ignores the Color property and always draws translucent blue.
                        Graphics.Primitive.PrimitiveDrawer.AddSphere(this.Position, this.Size.x, new Color(0.0f, 0.0f, 1.0f, 0.25f));
                    }
                    break;
            }
        }
    } // end class
} // end namespace
