/*
 * A plain collision shape, not a MonoBehaviour, with a position, size and validity flag, plus a
 * static overlap test and optional debug drawing. When Parent is set, update copies the parent's
 * transform position plus ParentOffset before drawing. Otherwise Position stays wherever it was
 * last put.
 */
using UnityEngine;

namespace MelbeFen.Collision
{
    public class CollisionBase
    {
        /// <summary>
        /// Not assigned here, so it keeps the enum default cCircle unless a subclass sets it.
        /// </summary>
        public ShapeId Shape { get; protected set; }

        public GameObject Parent { get; set; }

        public Vector2 Size { get; set; } = Vector2.one;

        public Vector3 Position { get; set; } = Vector3.zero;

        public Vector3 ParentOffset { get; set; } = Vector3.zero;

        public Color Color { get; set; } = new Color(1.0f, 0.0f, 0.0f, 0.25f);

        public bool IsValid { get; set; } = true;

        public CollisionBase(Vector3 pos, float size)
        {
            this.init_(pos, new Vector2(size, size));
        }

        public CollisionBase(Vector3 pos, Vector2 size)
        {
            this.init_(pos, size);
        }


        /** 更新 */
        public virtual void update()
        {
            if (this.Parent != null)
            {
                this.Position = this.Parent.transform.position + this.ParentOffset;
            }

            this.debugDraw_();
        }

        public static bool checkCollision(CollisionBase source, CollisionBase target)
        {
            // A disabled shape on either side means no hit, whatever the positions.
            if (!source.IsValid || !target.IsValid) return false;

            bool result = false;

            switch (source.Shape)
            {
                case ShapeId.cCircle:
                    switch (target.Shape)
                    {
                        case ShapeId.cCircle:
                            {
                                var len = (source.Position - target.Position).magnitude;
                                // A strict test of the distance against source.Size.x plus
                                // target.Size.y. Radii 1 and 0.5 hit at distance 1.4 but not at
                                // 1.5.
                                if ((source.Size.x + target.Size.y) > len)
                                {
                                    result = true;
                                }
                            }
                            break;
                    }
                    // Any pair that is not circle against circle stays false.
                    break;
            }

            return result;
        }

        public enum ShapeId
        {
            cCircle,
        }

        private void init_(Vector3 init_pos, Vector2 size)
        {
            this.Position = init_pos;
            this.Size = size;
            this.Parent = null;
        }
        /** デバッグ描画 */
        public virtual void debugDraw_()
        {

            switch (this.Shape)
            {
                case ShapeId.cCircle:
                    if (Framework.IsDebugDraw)
                    {
                        // Drawn only when the framework's debug flag is on, using Size.x and the
                        // Color property.
                        Graphics.Primitive.PrimitiveDrawer.AddSphere(this.Position, this.Size.x, this.Color);
                    }
                    break;
            }
        }
    } // end class
} // end namespace
